/*
 * The last page of the migration wizard: it tells how many files were converted and how many
 * failed, and lets the user choose whether the migration report opens when the wizard closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
  /// <summary>
  /// Shows how the migration went and keeps the choice to open the report in the wizard, not in the
  /// page. Each time the page is activated, it reads the converted and error counts and the saved
  /// choice from the wizard. Each time it is deactivated, it writes the checkbox state back to the
  /// wizard.
  /// </summary>
  class MigrationFinishPage : StartEndPage
  {
    private Label lbTitle;
    private Label lbResult;
    private CheckBox cbOpenReport;

    public MigrationFinishPage(MigrationWizard wizard)
      : base(wizard)
    {
      lbTitle = new Label();
      lbTitle.Font = new Font("Verdana", 12F, FontStyle.Bold);
      lbTitle.Location = new Point(184, 24);
      lbTitle.Size = new Size(288, 45);
      lbTitle.Text = "Migration is complete";
      lbResult = new Label();
      lbResult.Location = new Point(184, 80);
      lbResult.Size = new Size(288, 60);
      lbResult.Name = "lbResult";
      cbOpenReport = new CheckBox();
      cbOpenReport.Location = new Point(184, 150);
      cbOpenReport.Size = new Size(288, 24);
      cbOpenReport.Text = "Open the migration report";
      cbOpenReport.Name = "cbOpenReport";
      pnPage.Controls.AddRange(new Control[] { lbTitle, lbResult, cbOpenReport });
      pbImage.Image = (Image)resources.GetObject("MigrationWizardTitle");
    }

    MigrationWizard GetWizard()
    {
      return (MigrationWizard)Wizard;
    }

    protected override bool OnActivate(bool forward)
    {
      // The counts are read again on every activation. For example, 12 converted and 2 errors
      // shows "12 file(s) converted, 2 error(s)."
      lbResult.Text = string.Format("{0} file(s) converted, {1} error(s).",
        GetWizard().GetConvertedCount(), GetWizard().GetErrorCount());
      cbOpenReport.Checked = GetWizard().GetOpenReport();
      return base.OnActivate(forward);
    }

    protected override bool OnDeactivate(bool forward)
    {
      // The choice is stored whichever way the page is left, before the base handler runs.
      GetWizard().SetOpenReport(cbOpenReport.Checked);
      return base.OnDeactivate(forward);
    }
  }
}
