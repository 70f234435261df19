/*
 * The add-in's configuration form: shows the provider's version, its settings key and the
 * components it places on the toolbox.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Devart.Common.Addin
{
  /// <summary>
  /// A fixed-size dialog that is filled through Fill after it is built; the Close button ends it.
  /// </summary>
  internal class AddinConfigForm : Form
  {
    private Label lbVersion;
    private ListBox lbComponents;
    private Button btClose;

    public AddinConfigForm()
    {
      InitializeComponent();
    }

    internal void Fill(AddinProviderInfo info, ToolboxItem[] items)
    {
      // The product name and version go on the first line and the registry key on the second.
      lbVersion.Text = info.ProductName + " " + info.Version + Environment.NewLine + info.RegistryKey;
      // The list is cleared first, so calling Fill again does not add the names twice.
      lbComponents.Items.Clear();
      foreach (ToolboxItem item in items)
        lbComponents.Items.Add(item.DisplayName);
    }

    internal ListBox Components
    {
      get { return lbComponents; }
    }

    /// <summary>
    /// Close has DialogResult.Cancel and is the CancelButton, so Escape or a click ends ShowDialog.
    /// </summary>
    private void InitializeComponent()
    {
      lbVersion = new Label();
      lbComponents = new ListBox();
      btClose = new Button();
      SuspendLayout();
      lbVersion.Location = new Point(8, 8);
      lbVersion.Size = new Size(300, 30);
      lbComponents.Location = new Point(8, 44);
      lbComponents.Size = new Size(300, 160);
      lbComponents.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      btClose.Text = "Close";
      btClose.DialogResult = DialogResult.Cancel;
      btClose.Location = new Point(233, 212);
      btClose.Size = new Size(75, 23);
      btClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      ClientSize = new Size(316, 243);
      Controls.Add(lbVersion);
      Controls.Add(lbComponents);
      Controls.Add(btClose);
      CancelButton = btClose;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ResumeLayout(false);
    }
  }
}
