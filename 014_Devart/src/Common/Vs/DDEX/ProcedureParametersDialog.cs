/*
 * Modal dialog around a parameters frame for running a stored procedure: the frame shows the
 * command's parameters when the dialog loads, and OK writes the edited values back to them. The
 * parameter list itself cannot be changed here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design;

namespace Devart.Common.Vs.DDEX
{
  internal class ProcedureParametersDialog : Form
  {
    private readonly ParametersFrame frame;
    private Button btOK;
    private Button btCancel;

    public ProcedureParametersDialog(ParametersFrame frame)
    {
      this.frame = frame;
      InitializeComponent();
      frame.EditableCollection = false;
    }

    internal ParametersFrame Frame
    {
      get { return frame; }
    }

    private void ProcedureParametersDialog_Load(object sender, EventArgs e)
    {
      frame.FillControls();
    }

    /// <summary>
    /// Values are copied back before DialogResult closes the dialog; Cancel never reaches this, so
    /// the parameters stay as they were.
    /// </summary>
    private void btOK_Click(object sender, EventArgs e)
    {
      frame.GetFromControls();
      DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Sizes follow the frame: a 400 by 300 frame gives a 408 by 343 client area, with Execute at
    /// (248, 312) and Cancel at (329, 312).
    /// </summary>
    private void InitializeComponent()
    {
      this.btOK = new Button();
      this.btCancel = new Button();
      this.SuspendLayout();
      // 
      // frame
      // 
      this.frame.Location = new Point(4, 4);
      this.frame.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      // 
      // btOK
      // 
      this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btOK.Location = new Point(frame.Width - 152, frame.Height + 12);
      this.btOK.Name = "btOK";
      this.btOK.Size = new Size(75, 23);
      this.btOK.TabIndex = 1;
      this.btOK.Text = "Execute";
      this.btOK.Click += new EventHandler(this.btOK_Click);
      // 
      // btCancel
      // 
      this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(frame.Width - 71, frame.Height + 12);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.TabIndex = 2;
      this.btCancel.Text = "Cancel";
      // 
      // ProcedureParametersDialog
      // 
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(frame.Width + 8, frame.Height + 43);
      this.Controls.Add(this.frame);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.btCancel);
      this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.Name = "ProcedureParametersDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Load += new EventHandler(this.ProcedureParametersDialog_Load);
      this.ResumeLayout(false);
    }
  }
}
