/*
 * Edits DB2 server, user, password, database, schema and persist-security-info settings.
 * LoadProperties copies the property set into the fields, and SetProperty writes one edited value
 * back and refreshes the shown connection string with the password masked. The server list is
 * filled from the provider's data source enumerator on load, while the database and schema
 * drop-downs query the server every time they open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.Common;
using System.Text;
using Microsoft.Win32;
using Devart.Common;
using Devart.Common.Vs.DDEX;

namespace Devart.Data.DB2.Vs.DDEX
{
	internal class DB2ConnectionUIControl : ConnectionUIControl
	{
		public DB2ConnectionUIControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			cbHost.Sorted = true;
		}

		protected void DB2PropertyChanged(object sender, EventArgs arg)
		{
			this.PropertyChanged(sender, arg);
		}
		
    protected override void SetProperty(string name, string value)
    {
      ConnectionProperties[name] = value;
      tbConnectionString.Text = GetUsersConnectionString(ConnectionProperties.ToString());
    }
    
    /// <summary>
    /// Example: a six-character password secret is shown as ******. An empty or missing password is
    /// left as is. Only the displayed text is masked; the property set keeps the real value.
    /// </summary>
    private string GetUsersConnectionString(string connectionString)
    {
      DB2ConnectionStringBuilder connectionStringBuilder = new DB2ConnectionStringBuilder(connectionString);
      if (!String.IsNullOrEmpty(connectionStringBuilder.Password))
      {
        StringBuilder builder = new StringBuilder();
        builder.Append('*', connectionStringBuilder.Password.Length);
        connectionStringBuilder.Password = builder.ToString();
      }
      return connectionStringBuilder.ToString();
    }
    public override void LoadProperties()
    {
      // The flag stays raised while the fields are filled and is cleared in finally, even if a
      // read throws.
      loading = true;
      try
      {
        tbUserId.Text = ConnectionProperties["User ID"] == null ? string.Empty : ConnectionProperties["User ID"].ToString();
        cbHost.Text = ConnectionProperties["Server"] == null ? string.Empty : ConnectionProperties["Server"].ToString();
        cbDatabase.Text = ConnectionProperties["Database"] == null ? string.Empty : ConnectionProperties["Database"].ToString();
        // A null value leaves the box unchecked. A value that Boolean.Parse rejects, or an indexer
        // that throws for this key, hides the checkbox instead of failing the load.
        try  { cbPersistSecurityInfo.Checked = ConnectionProperties["Persist Security Info"] != null && Boolean.Parse(ConnectionProperties["Persist Security Info"].ToString()); } catch { cbPersistSecurityInfo.Visible = false; }
        // If reading Current Schema throws, the schema label and box are both hidden.
        try  { cbSchema.Text = ConnectionProperties["Current Schema"] == null ? string.Empty : ConnectionProperties["Current Schema"].ToString(); } catch { lbSchema.Visible = false; cbSchema.Visible = false; }
        tbPassword.Text = ConnectionProperties["Password"] == null ? string.Empty : ConnectionProperties["Password"].ToString();
        
        tbConnectionString.Text = GetUsersConnectionString(ConnectionProperties.ToString());
        toolTip.SetToolTip(tbConnectionString, tbConnectionString.Text);
      }
      finally
      {
        loading = false;
      }
    }
    
    private void DB2ConnectionUIControl_Load(object sender, EventArgs e)
    {
      FillHostList(DB2ProviderFactory.Instance.CreateDataSourceEnumerator());
    }
    
    protected override void AddHostItem(string host)
    {
      // A host that Utils.IsEmpty reports as empty is listed as localhost, and a name already in
      // the list is not added again.
      if (Utils.IsEmpty(host))
        host = "localhost";
      if (!cbHost.Items.Contains(host))
        cbHost.Items.Add(host);
    }

    private void cbDatabase_DropDown(object sender, EventArgs e)
    {
      Cursor.Current = Cursors.WaitCursor;
      cbDatabase.Items.Clear();
      // Opening the database list always clears the schema text, even when the same database is
      // then kept. Query errors only show a message, leaving the list empty.
      cbSchema.Text = "";
      try
      {
        cbDatabase.Items.AddRange(DB2Utils.GetDatabaseNames(ConnectionProperties["Server"] as string).ToArray());
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
      }
    }

    private void cbSchema_DropDown(object sender, EventArgs e)
    {
      cbSchema.Items.Clear();
      // With no database entered, no query runs. Otherwise the connection uses the real, unmasked
      // properties and is closed in finally whether or not the query succeeds.
      if (cbDatabase.Text.Length == 0)
        return;
      Cursor.Current = Cursors.WaitCursor;
      DB2Connection connection = new DB2Connection(ConnectionProperties.ToString());
      try
      {
        connection.Open();
        cbSchema.Items.AddRange(DB2Utils.GetSchemaNames(connection).ToArray());
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        Cursor.Current = Cursors.Default;
        connection.Close();
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.Label lbSchema;
    protected System.Windows.Forms.ComboBox cbSchema;
    protected System.Windows.Forms.ToolTip toolTip;

    private void InitializeComponent()
    {
      this.lbSchema = new System.Windows.Forms.Label();
      this.cbSchema = new System.Windows.Forms.ComboBox();
      this.toolTip = new System.Windows.Forms.ToolTip();
      ((System.ComponentModel.ISupportInitialize)(this.nudPort)).BeginInit();
      this.groupBoxConnectionParameters.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolTip
      // 
      this.toolTip.ShowAlways = true;
      // 
      // lbPort
      // 
      this.lbPort.Location = new System.Drawing.Point(7, 208);
      this.lbPort.Visible = false;
      // 
      // lbPassword
      // 
      this.lbPassword.Location = new System.Drawing.Point(7, 92);
      // 
      // lbHost
      // 
      this.lbHost.Location = new System.Drawing.Point(7, 31);
      this.lbHost.Size = new System.Drawing.Size(39, 13);
      this.lbHost.Text = "&Server";
      // 
      // lbUser
      // 
      this.lbUser.Location = new System.Drawing.Point(7, 62);
      // 
      // tbConnectionString
      // 
      this.tbConnectionString.Location = new System.Drawing.Point(0, 226);
      this.tbConnectionString.Size = new System.Drawing.Size(247, 21);
      // 
      // tbPassword
      // 
      this.tbPassword.Location = new System.Drawing.Point(68, 89);
      this.tbPassword.Size = new System.Drawing.Size(167, 21);
      // 
      // tbUserId
      // 
      this.tbUserId.Location = new System.Drawing.Point(68, 59);
      this.tbUserId.Size = new System.Drawing.Size(167, 21);
      // 
      // nudPort
      // 
      this.nudPort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
      this.nudPort.Location = new System.Drawing.Point(68, 206);
      this.nudPort.Size = new System.Drawing.Size(165, 21);
      this.nudPort.Visible = false;
      // 
      // groupBoxConnectionParameters
      // 
      this.groupBoxConnectionParameters.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.groupBoxConnectionParameters.Controls.Add(this.lbSchema);
      this.groupBoxConnectionParameters.Controls.Add(this.cbSchema);
      this.groupBoxConnectionParameters.Size = new System.Drawing.Size(247, 203);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.lbPort, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.nudPort, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.lbDatabase, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.cbSchema, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.lbSchema, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.cbDatabase, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.lbPassword, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.lbUser, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.cbPersistSecurityInfo, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.tbPassword, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.tbUserId, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.cbHost, 0);
      this.groupBoxConnectionParameters.Controls.SetChildIndex(this.lbHost, 0);
      // 
      // lbConnectionString
      // 
      this.lbConnectionString.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
      this.lbConnectionString.Location = new System.Drawing.Point(0, 210);
      // 
      // cbDatabase
      // 
      this.cbDatabase.Location = new System.Drawing.Point(68, 141);
      this.cbDatabase.Size = new System.Drawing.Size(167, 21);
      this.cbDatabase.DropDown += new System.EventHandler(this.cbDatabase_DropDown);
      // 
      // lbDatabase
      // 
      this.lbDatabase.Location = new System.Drawing.Point(7, 144);
      // 
      // cbPersistSecurityInfo
      // 
      this.cbPersistSecurityInfo.Location = new System.Drawing.Point(68, 115);
      // 
      // cbHost
      // 
      this.cbHost.Location = new System.Drawing.Point(68, 28);
      this.cbHost.Size = new System.Drawing.Size(167, 21);
      this.cbHost.Tag = "Server";
      // 
      // lbSchema
      // 
      this.lbSchema.AutoSize = true;
      this.lbSchema.Location = new System.Drawing.Point(7, 174);
      this.lbSchema.Name = "lbSchema";
      this.lbSchema.Size = new System.Drawing.Size(44, 13);
      this.lbSchema.TabIndex = 12;
      this.lbSchema.Text = "Sc&hema";
      // 
      // cbSchema
      // 
      this.cbSchema.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.cbSchema.FormattingEnabled = true;
      this.cbSchema.Location = new System.Drawing.Point(68, 171);
      this.cbSchema.Name = "cbSchema";
      this.cbSchema.Size = new System.Drawing.Size(167, 21);
      this.cbSchema.Sorted = true;
      this.cbSchema.TabIndex = 13;
      this.cbSchema.Tag = "Current Schema";
      this.cbSchema.DropDown += new System.EventHandler(this.cbSchema_DropDown);
      this.cbSchema.TextChanged += new System.EventHandler(this.DB2PropertyChanged);
      // 
      // DB2ConnectionUIControl
      // 
      this.MinimumSize = new System.Drawing.Size(250, 250);
      this.Name = "DB2ConnectionUIControl";
      this.Size = new System.Drawing.Size(250, 250);
      ((System.ComponentModel.ISupportInitialize)(this.nudPort)).EndInit();
      this.Load += new System.EventHandler(this.DB2ConnectionUIControl_Load);
      this.groupBoxConnectionParameters.ResumeLayout(false);
      this.groupBoxConnectionParameters.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
	}
}
