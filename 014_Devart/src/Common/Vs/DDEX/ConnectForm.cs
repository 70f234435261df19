/*
 * Hosts a provider's connection UI control in a modal dialog and tries to open the connection on
 * each Connect click. BindConnectionUi must run before the dialog is shown: it parses the current
 * connection string into the property set, loads that set into the control and sizes the form
 * around it. A click writes the edited properties back and opens without prompting. Success closes
 * the dialog with OK and a false result closes it with Abort.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Common.Vs.DDEX
{
	public class ConnectForm : System.Windows.Forms.Form
	{
    private PromptingConnectionSupport _connectionSupport;
    private ConnectionUIControl _ucConnectionUI = null;
    private AdoDotNetConnectionProperties _userProperties = null;
    /// <summary>
    /// Decremented on each failed click: the first two failures (3→2, 2→1) show the error message,
    /// and the third (1→0) closes the dialog with Cancel, which makes the caller rethrow.
    /// </summary>
    private int _failAttempts = 3;

		public ConnectForm()
		{
			InitializeComponent();
		}

    internal void BindConnectionUi(PromptingConnectionSupport connectionSupport, ConnectionUIControl ucConnectionUI, AdoDotNetConnectionProperties userProperties)
    {
      _connectionSupport = connectionSupport;
      _ucConnectionUI = ucConnectionUI;
      _userProperties = userProperties;
      userProperties.Parse(connectionSupport.ConnectionString);
      ucConnectionUI.Initialize(userProperties);
      ucConnectionUI.LoadProperties();

      ucConnectionUI.Parent = this;
      ucConnectionUI.Left = 4;
      ucConnectionUI.Top = 2;
      // Leaves margins around the control, with room below it for the Connect and Cancel buttons
      // anchored at the bottom right.
      Width = ucConnectionUI.Width + 14;
      Height = ucConnectionUI.Height + 75;
    }
    
    private void btConnect_Click(object sender, EventArgs e)
    {
      try
      {
        Cursor.Current = Cursors.WaitCursor;
        _connectionSupport.ConnectionString = _userProperties.ToString();
        DialogResult result;
        if (_connectionSupport.Open(false))
          result = DialogResult.OK;
        else
          result = DialogResult.Abort;
        Cursor.Current = Cursors.Default;
        DialogResult = result;
      }
      catch (Exception ex)
      {
        Cursor.Current = Cursors.Default;
        _failAttempts -= 1;
        if (_failAttempts == 0)
          DialogResult = DialogResult.Cancel;
        else
          MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	  #region Designer generated code
	  private System.ComponentModel.IContainer components;
    private Button btConnect;
    private Button btCancel;

	  private void InitializeComponent()
	  {
		  this.btConnect = new System.Windows.Forms.Button();
		  this.btCancel = new System.Windows.Forms.Button();
		  this.SuspendLayout();
		  // 
		  // btConnect
		  // 
		  this.btConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		  this.btConnect.Location = new System.Drawing.Point(124, 231);
		  this.btConnect.Name = "btConnect";
		  this.btConnect.Size = new System.Drawing.Size(75, 23);
		  this.btConnect.TabIndex = 0;
		  this.btConnect.Text = "Connect";
		  this.btConnect.UseVisualStyleBackColor = true;
		  this.btConnect.Click += new System.EventHandler(this.btConnect_Click);
		  // 
		  // btCancel
		  // 
		  this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		  this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		  this.btCancel.Location = new System.Drawing.Point(205, 231);
		  this.btCancel.Name = "btCancel";
		  this.btCancel.Size = new System.Drawing.Size(75, 23);
		  this.btCancel.TabIndex = 1;
		  this.btCancel.Text = "Cancel";
		  this.btCancel.UseVisualStyleBackColor = true;
		  // 
		  // ConnectForm
		  // 
		  this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		  this.CancelButton = this.btCancel;
		  this.ClientSize = new System.Drawing.Size(292, 266);
		  this.Controls.Add(this.btCancel);
		  this.Controls.Add(this.btConnect);
		  this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		  this.MaximizeBox = false;
		  this.MinimizeBox = false;
		  this.Name = "ConnectForm";
		  this.ShowInTaskbar = false;
		  this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		  this.Text = "Connect";
		  this.ResumeLayout(false);

	  }
	  #endregion
	}
}
