/*
 * Base of a provider's connection UI control: host, port, user, password, persist security info
 * and database fields in a group box, with the resulting connection string below. Each field names
 * its connection property in its Tag; an edit outside LoadProperties writes that property through
 * SetProperty (an empty field removes it). FillHostList lists the servers of the provider's data
 * source enumerator.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;

namespace Devart.Common.Vs.DDEX
{
  internal abstract class ConnectionUIControl : DataConnectionUIControl
  {
    /// <summary>
    /// Raised while LoadProperties fills the fields, so that their change events write nothing.
    /// </summary>
    protected bool loading;

    public ConnectionUIControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Wired to the TextChanged, CheckedChanged and ValueChanged events of the fields in
    /// InitializeComponent; a sender that is not a Control, or whose Tag is not a string, is
    /// ignored.
    /// </summary>
    protected void PropertyChanged(object sender, EventArgs arg)
    {
      if (loading)
        return;
      Control control = sender as Control;
      string name = control == null ? null : control.Tag as string;
      if (name == null)
        return;

      string value;
      // A check box gives "True" or "False" and the port box its decimal Value as text, so 50000
      // becomes "50000"; clearing tbUserId sends SetProperty("User ID", null).
      if (control is CheckBox)
        value = ((CheckBox)control).Checked.ToString();
      else if (control is NumericUpDown)
        value = ((NumericUpDown)control).Value.ToString();
      else
        value = control.Text;
      SetProperty(name, value.Length == 0 ? null : value);
    }

    /// <summary>
    /// Overridable hook; the base stores the value in ConnectionProperties under the name taken
    /// from the field's Tag.
    /// </summary>
    protected virtual void SetProperty(string name, string value)
    {
      ConnectionProperties[name] = value;
    }

    /// <summary>
    /// A failing enumerator leaves the list as it is: the host can still be typed in.
    /// </summary>
    protected void FillHostList(DbDataSourceEnumerator enumerator)
    {
      if (enumerator == null)
        return;
      DataTable sources;
      try
      {
        sources = enumerator.GetDataSources();
      }
      catch
      {
        return;
      }
      // Each row's ServerName column goes through AddHostItem, and a value that is not a string
      // reaches it as null.
      foreach (DataRow row in sources.Rows)
        AddHostItem(row["ServerName"] as string);
    }

    /// <summary>
    /// Appends to cbHost's drop-down list without looking for items already there, so a second
    /// FillHostList call lists the servers twice.
    /// </summary>
    protected virtual void AddHostItem(string host)
    {
      cbHost.Items.Add(host);
    }

    #region Component Designer generated code
    protected GroupBox groupBoxConnectionParameters;
    protected Label lbHost;
    protected ComboBox cbHost;
    protected Label lbPort;
    protected NumericUpDown nudPort;
    protected Label lbUser;
    protected TextBox tbUserId;
    protected Label lbPassword;
    protected TextBox tbPassword;
    protected CheckBox cbPersistSecurityInfo;
    protected Label lbDatabase;
    protected ComboBox cbDatabase;
    protected Label lbConnectionString;
    protected TextBox tbConnectionString;

    /// <summary>
    /// Each editable field's Tag names the connection property it writes, and nudPort's range runs
    /// from 0 to 65535.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBoxConnectionParameters = new GroupBox();
      this.lbHost = new Label();
      this.cbHost = new ComboBox();
      this.lbPort = new Label();
      this.nudPort = new NumericUpDown();
      this.lbUser = new Label();
      this.tbUserId = new TextBox();
      this.lbPassword = new Label();
      this.tbPassword = new TextBox();
      this.cbPersistSecurityInfo = new CheckBox();
      this.lbDatabase = new Label();
      this.cbDatabase = new ComboBox();
      this.lbConnectionString = new Label();
      this.tbConnectionString = new TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.nudPort)).BeginInit();
      this.groupBoxConnectionParameters.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbHost
      // 
      this.lbHost.AutoSize = true;
      this.lbHost.Name = "lbHost";
      this.lbHost.Text = "&Host";
      this.lbHost.TabIndex = 0;
      // 
      // cbHost
      // 
      this.cbHost.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbHost.Name = "cbHost";
      this.cbHost.TabIndex = 1;
      this.cbHost.TextChanged += new EventHandler(this.PropertyChanged);
      // 
      // lbUser
      // 
      this.lbUser.AutoSize = true;
      this.lbUser.Name = "lbUser";
      this.lbUser.Text = "&User Id";
      this.lbUser.TabIndex = 2;
      // 
      // tbUserId
      // 
      this.tbUserId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.tbUserId.Name = "tbUserId";
      this.tbUserId.Tag = "User ID";
      this.tbUserId.TabIndex = 3;
      this.tbUserId.TextChanged += new EventHandler(this.PropertyChanged);
      // 
      // lbPassword
      // 
      this.lbPassword.AutoSize = true;
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Text = "&Password";
      this.lbPassword.TabIndex = 4;
      // 
      // tbPassword
      // 
      this.tbPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.tbPassword.Name = "tbPassword";
      this.tbPassword.PasswordChar = '*';
      this.tbPassword.Tag = "Password";
      this.tbPassword.TabIndex = 5;
      this.tbPassword.TextChanged += new EventHandler(this.PropertyChanged);
      // 
      // cbPersistSecurityInfo
      // 
      this.cbPersistSecurityInfo.AutoSize = true;
      this.cbPersistSecurityInfo.Name = "cbPersistSecurityInfo";
      this.cbPersistSecurityInfo.Tag = "Persist Security Info";
      this.cbPersistSecurityInfo.Text = "Persist security &info";
      this.cbPersistSecurityInfo.TabIndex = 6;
      this.cbPersistSecurityInfo.CheckedChanged += new EventHandler(this.PropertyChanged);
      // 
      // lbDatabase
      // 
      this.lbDatabase.AutoSize = true;
      this.lbDatabase.Name = "lbDatabase";
      this.lbDatabase.Text = "&Database";
      this.lbDatabase.TabIndex = 7;
      // 
      // cbDatabase
      // 
      this.cbDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbDatabase.Name = "cbDatabase";
      this.cbDatabase.Tag = "Database";
      this.cbDatabase.TabIndex = 8;
      this.cbDatabase.TextChanged += new EventHandler(this.PropertyChanged);
      // 
      // lbPort
      // 
      this.lbPort.AutoSize = true;
      this.lbPort.Name = "lbPort";
      this.lbPort.Text = "P&ort";
      this.lbPort.TabIndex = 9;
      // 
      // nudPort
      // 
      this.nudPort.Maximum = 65535;
      this.nudPort.Name = "nudPort";
      this.nudPort.Tag = "Port";
      this.nudPort.TabIndex = 10;
      this.nudPort.ValueChanged += new EventHandler(this.PropertyChanged);
      // 
      // groupBoxConnectionParameters
      // 
      this.groupBoxConnectionParameters.Controls.Add(this.lbHost);
      this.groupBoxConnectionParameters.Controls.Add(this.cbHost);
      this.groupBoxConnectionParameters.Controls.Add(this.lbUser);
      this.groupBoxConnectionParameters.Controls.Add(this.tbUserId);
      this.groupBoxConnectionParameters.Controls.Add(this.lbPassword);
      this.groupBoxConnectionParameters.Controls.Add(this.tbPassword);
      this.groupBoxConnectionParameters.Controls.Add(this.cbPersistSecurityInfo);
      this.groupBoxConnectionParameters.Controls.Add(this.lbDatabase);
      this.groupBoxConnectionParameters.Controls.Add(this.cbDatabase);
      this.groupBoxConnectionParameters.Controls.Add(this.lbPort);
      this.groupBoxConnectionParameters.Controls.Add(this.nudPort);
      this.groupBoxConnectionParameters.Location = new Point(0, 0);
      this.groupBoxConnectionParameters.Name = "groupBoxConnectionParameters";
      this.groupBoxConnectionParameters.Text = "Connection parameters";
      this.groupBoxConnectionParameters.TabIndex = 0;
      // 
      // lbConnectionString
      // 
      this.lbConnectionString.AutoSize = true;
      this.lbConnectionString.Name = "lbConnectionString";
      this.lbConnectionString.Text = "Connection string";
      this.lbConnectionString.TabIndex = 1;
      // 
      // tbConnectionString
      // 
      this.tbConnectionString.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.tbConnectionString.Name = "tbConnectionString";
      this.tbConnectionString.ReadOnly = true;
      this.tbConnectionString.TabIndex = 2;
      // 
      // ConnectionUIControl
      // 
      this.Controls.Add(this.groupBoxConnectionParameters);
      this.Controls.Add(this.lbConnectionString);
      this.Controls.Add(this.tbConnectionString);
      this.Name = "ConnectionUIControl";
      ((System.ComponentModel.ISupportInitialize)(this.nudPort)).EndInit();
      this.groupBoxConnectionParameters.ResumeLayout(false);
      this.groupBoxConnectionParameters.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
