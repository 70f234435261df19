/*
 * The wizard framework of the design-time wizards. DesignWizard builds a fixed-size dialog with a
 * page area and Back, Next and Cancel buttons, asks the subclass for its pages in AddPages and steps
 * through them: leaving a page asks its OnDeactivate, entering one asks its OnActivate, and either
 * may refuse and keep the current page. Next on the last page reads "Finish" and calls Finish.
 * StartEndPage is the welcome/finish layout (a picture on the left, text on the right);
 * InteriorPage has a white header with a title and a subtitle above the page body.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
  /// <summary>
  /// Steps through the pages that AddPages returns, in a modal dialog that ShowWizard opens.
  /// </summary>
  public abstract class DesignWizard
  {
    private Form form;
    private Panel pageArea;
    private ArrayList pages;
    private int pageIndex = -1;
    private IDesignerHost designerHost;
    private IIdeProject project;
    private string documentName;

    public Button ButtonBack;
    public Button ButtonNext;
    public Button ButtonCancel;

    /// <summary>
    /// The dialog that shows the pages; it exists from the start of ShowWizard.
    /// </summary>
    protected Control Parent
    {
      get { return form; }
    }

    public IDesignerHost DesignerHost
    {
      get { return designerHost; }
    }

    public IIdeProject Project
    {
      get { return project; }
    }

    public string DocumentName
    {
      get { return documentName; }
    }

    public WizardPageBase CurrentPage
    {
      get { return pageIndex >= 0 ? (WizardPageBase)pages[pageIndex] : null; }
    }

    /// <summary>
    /// Fills pages in showing order and returns the first one. The base adds nothing.
    /// </summary>
    protected virtual WizardPageBase AddPages(ArrayList pages)
    {
      return null;
    }

    /// <summary>
    /// Builds the dialog, adds the pages, enters the first one and shows the dialog modally.
    /// </summary>
    public DialogResult ShowWizard(IDesignerHost designerHost, IIdeProject project, string documentName)
    {
      this.designerHost = designerHost;
      this.project = project;
      this.documentName = documentName;
      CreateForm();
      try {
        pages = new ArrayList();
        WizardPageBase first = AddPages(pages);
        if (pages.Count == 0)
          throw new InvalidOperationException("The wizard has no pages.");
        foreach (WizardPageBase page in pages) {
          page.Dock = DockStyle.Fill;
          page.Visible = false;
          pageArea.Controls.Add(page);
        }
        int firstIndex = first == null ? 0 : pages.IndexOf(first);
        if (!ShowPage(firstIndex, true))
          return DialogResult.Cancel;
        return form.ShowDialog();
      }
      finally {
        form.Dispose();
        form = null;
        pageIndex = -1;
      }
    }

    /// <summary>
    /// Closes the dialog with OK; subclasses run their last step first and then call the base.
    /// </summary>
    public virtual void Finish()
    {
      form.DialogResult = DialogResult.OK;
      form.Close();
    }

    public void ShowErrorMessage(string message)
    {
      MessageBox.Show(form, message, form != null ? form.Text : "", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>
    /// Leaves the current page forward and enters the next one; on the last page finishes.
    /// </summary>
    public void GoNext()
    {
      WizardPageBase current = CurrentPage;
      if (current != null && !current.Deactivate(true))
        return;
      if (pageIndex == pages.Count - 1)
        Finish();
      else
        ShowPage(pageIndex + 1, true);
    }

    public void GoBack()
    {
      if (pageIndex <= 0)
        return;
      if (!CurrentPage.Deactivate(false))
        return;
      ShowPage(pageIndex - 1, false);
    }

    private bool ShowPage(int index, bool forward)
    {
      WizardPageBase page = (WizardPageBase)pages[index];
      if (!page.Activate(forward))
        return false;
      if (pageIndex >= 0)
        CurrentPage.Visible = false;
      pageIndex = index;
      page.Visible = true;
      ButtonBack.Enabled = index > 0;
      ButtonNext.Text = index == pages.Count - 1 ? "Finish" : "Next >";
      return true;
    }

    private void CreateForm()
    {
      form = new Form();
      form.StartPosition = FormStartPosition.CenterScreen;
      form.ClientSize = new Size(500, 360);
      form.MaximizeBox = false;
      form.MinimizeBox = false;
      form.ShowInTaskbar = false;
      form.Font = new Font("Tahoma", 8.25F);

      Panel buttons = new Panel();
      buttons.Dock = DockStyle.Bottom;
      buttons.Height = 44;
      ButtonBack = new Button();
      ButtonBack.Text = "< Back";
      ButtonBack.Location = new Point(248, 11);
      ButtonBack.Size = new Size(75, 23);
      ButtonBack.Click += delegate { GoBack(); };
      ButtonNext = new Button();
      ButtonNext.Text = "Next >";
      ButtonNext.Location = new Point(325, 11);
      ButtonNext.Size = new Size(75, 23);
      ButtonNext.Click += delegate { GoNext(); };
      ButtonCancel = new Button();
      ButtonCancel.Text = "Cancel";
      ButtonCancel.DialogResult = DialogResult.Cancel;
      ButtonCancel.Location = new Point(413, 11);
      ButtonCancel.Size = new Size(75, 23);
      buttons.Controls.AddRange(new Control[] { ButtonBack, ButtonNext, ButtonCancel });
      Label line = new Label();
      line.BorderStyle = BorderStyle.Fixed3D;
      line.Dock = DockStyle.Top;
      line.Height = 2;
      buttons.Controls.Add(line);

      pageArea = new Panel();
      pageArea.Dock = DockStyle.Fill;
      form.Controls.Add(pageArea);
      form.Controls.Add(buttons);
      form.AcceptButton = ButtonNext;
      form.CancelButton = ButtonCancel;
    }
  }

  /// <summary>
  /// One page of a DesignWizard; the wizard asks it before entering and leaving it.
  /// </summary>
  public class WizardPageBase : UserControl
  {
    private readonly DesignWizard wizard;

    protected WizardPageBase()
    {
    }

    public WizardPageBase(DesignWizard wizard)
    {
      this.wizard = wizard;
      Size = new Size(500, 316);
    }

    public DesignWizard Wizard
    {
      get { return wizard; }
    }

    /// <summary>
    /// Called before the page is shown; false keeps the wizard on the page it was on.
    /// </summary>
    protected virtual bool OnActivate(bool forward)
    {
      return true;
    }

    /// <summary>
    /// Called before the wizard leaves the page; false keeps the page.
    /// </summary>
    protected virtual bool OnDeactivate(bool forward)
    {
      return true;
    }

    internal bool Activate(bool forward)
    {
      return OnActivate(forward);
    }

    internal bool Deactivate(bool forward)
    {
      return OnDeactivate(forward);
    }
  }

  /// <summary>
  /// Layout of the first and the last page: pbImage on the left and the page text in pnPage.
  /// Pictures come from this class's resources.
  /// </summary>
  public class StartEndPage : WizardPageBase
  {
    protected Panel pnPage;
    protected PictureBox pbImage;
    protected ComponentResourceManager resources = new ComponentResourceManager(typeof(StartEndPage));

    public StartEndPage(DesignWizard wizard)
      : base(wizard)
    {
      pnPage = new Panel();
      pnPage.Dock = DockStyle.Fill;
      pnPage.BackColor = Color.White;
      pbImage = new PictureBox();
      pbImage.Location = new Point(0, 0);
      pbImage.Size = new Size(164, 316);
      pbImage.Dock = DockStyle.Left;
      pbImage.SizeMode = PictureBoxSizeMode.StretchImage;
      pnPage.Controls.Add(pbImage);
      Controls.Add(pnPage);
    }
  }

  /// <summary>
  /// Layout of the inner pages: a white header (pnHeader with lbHeaderTitle and lbHeaderSubtitle)
  /// above the page body pnPage.
  /// </summary>
  public class InteriorPage : WizardPageBase
  {
    protected Panel pnHeader;
    protected Panel pnPage;
    protected Label lbHeaderTitle;
    protected Label lbHeaderSubtitle;

    public InteriorPage(DesignWizard wizard)
      : base(wizard)
    {
      pnHeader = new Panel();
      pnHeader.Dock = DockStyle.Top;
      pnHeader.Height = 58;
      pnHeader.BackColor = Color.White;
      lbHeaderTitle = new Label();
      lbHeaderTitle.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
      lbHeaderTitle.Location = new Point(16, 8);
      lbHeaderTitle.AutoSize = true;
      lbHeaderSubtitle = new Label();
      lbHeaderSubtitle.Location = new Point(32, 24);
      lbHeaderSubtitle.Size = new Size(352, 32);
      pnHeader.Controls.Add(lbHeaderTitle);
      pnHeader.Controls.Add(lbHeaderSubtitle);
      Label line = new Label();
      line.BorderStyle = BorderStyle.Fixed3D;
      line.Dock = DockStyle.Bottom;
      line.Height = 2;
      pnHeader.Controls.Add(line);

      pnPage = new Panel();
      pnPage.Dock = DockStyle.Fill;
      Controls.Add(pnPage);
      Controls.Add(pnHeader);
    }
  }
}
