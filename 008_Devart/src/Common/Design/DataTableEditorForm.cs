/*
 * Shows a designed DbDataTable in a grid and lets the developer open, close, save and page through
 * its rows. The constructor counts the rows the select command returns, activates the table and
 * every parent table it depends on through foreign keys, then binds the grid. Paging is done by
 * writing a start index into tbStartRecord; its TextChanged handler is the single place that moves
 * DataTable.StartRecord and refreshes the buttons. RecordCount is cached from a full scan of the
 * select command and is refreshed only on construction, Open and Update.
 */
namespace Devart.Common.Design
{
  using System;
  using System.ComponentModel.Design;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using global::Devart.Common;
  using System.Data;

  internal class DataTableEditorForm : ComponentEditorForm
  {
    private System.Windows.Forms.Button btOpen;
    private System.Windows.Forms.Button btClose;
    private System.Windows.Forms.Button btUpdate;
    private System.Windows.Forms.Button btFirst;
    private System.Windows.Forms.Button btLast;
    private System.Windows.Forms.Button btPriorPage;
    private System.Windows.Forms.Button btNextPage;
    private System.Windows.Forms.DataGridView dataGrid;
    private System.Windows.Forms.TextBox tbStartRecord;
    /// <summary>
    /// The component being previewed; every handler reads and changes it directly, so edits made
    /// here land on the designed table.
    /// </summary>
    private DbDataTable DataTable;
    /// <summary>
    /// Total row count from the last full scan of the select command, independent of the page size;
    /// paging arithmetic compares StartRecord against it.
    /// </summary>
    private int RecordCount = 0;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.ComponentModel.IContainer components;
    object caller;
    /// <summary>
    /// Set while the form writes tbStartRecord itself so the TextChanged handler does not push the
    /// value back into the table.
    /// </summary>
    private bool settingStartRecord;

    public DataTableEditorForm (DbDataTable dataTable, object context)
    {
      caller = context;
      InitializeComponent();
      this.toolTip1.SetToolTip(this.btFirst, "First record");
      this.toolTip1.SetToolTip(this.btLast, "Last record");
      this.toolTip1.SetToolTip(this.btPriorPage, "Prior page");
      this.toolTip1.SetToolTip(this.btNextPage, "Next page");

      DataTable = dataTable;

      // The field starts at 0, so the count is always taken here; a missing command or connection
      // throws out of the constructor.
      if (RecordCount == 0)
        PerformAvalilableRecordCount();

      try 
      {
        // Activates parent tables before this one so their rows exist when this table's foreign
        // keys are checked.
        EnsureTableRelationIntegrity (dataTable, null);
      }
      finally
      {
        // In the finally block so the grid is bound even when activation throws; the exception
        // still leaves the constructor.
        dataGrid.DataSource = dataTable;
      }

      btOpen.Enabled = true;
      btClose.Enabled = true;
      btUpdate.Enabled = true;
      tbStartRecord.Enabled = true;

      settingStartRecord = true;
      tbStartRecord.Text = dataTable.StartRecord.ToString();
      settingStartRecord = false;

      EnableControles();
    }

    /// <summary>
    /// Activates a table after first activating, depth first, every DbDataTable it references as a
    /// foreign-key parent. For example, if Orders has a key to Customers, calling it on Orders
    /// activates Customers first and then Orders.
    /// </summary>
    private static void EnsureTableRelationIntegrity(DbDataTable table, IList processedTables)
    {
      if (table == null)
        throw new ArgumentNullException("table");

      // Only the outermost call has no list; it owns the visited list and the data set's
      // EnforceConstraints setting.
      bool isRoot = processedTables == null;
      bool enforceConstraints = false;
      if (isRoot)
      {
        processedTables = new ArrayList();
        if (table.DataSet != null)
        {
          enforceConstraints = table.DataSet.EnforceConstraints;
          // Constraints are off while tables fill so rows loaded in any order do not raise key
          // violations.
          table.DataSet.EnforceConstraints = false;
        }
      }

      try
      {
      // The visited check stops endless recursion when tables reference each other in a cycle.
      if (processedTables.IndexOf(table) == -1)
        processedTables.Add(table);
      else
        return;

      foreach (Constraint constraint in table.Constraints)
      {
        ForeignKeyConstraint foreignKey = constraint as ForeignKeyConstraint;
        // Only keys owned by this table (it is the child) and pointing at a different DbDataTable
        // lead to a parent that must be loaded first.
        if (foreignKey != null && foreignKey.Table == table && foreignKey.RelatedTable is DbDataTable && foreignKey.RelatedTable != table)
        {
          if (processedTables.IndexOf(foreignKey.RelatedTable) == -1)
            EnsureTableRelationIntegrity((DbDataTable)foreignKey.RelatedTable, processedTables);
        }
      }

      if (table.SelectCommand == null)
        throw new Exception("SelectCommand property is not specified.");

      table.Active = true;
      }
      finally
      {
      // Only the root call restores the saved setting, after the whole chain has been activated or has failed.
      if (isRoot && table.DataSet != null)
        table.DataSet.EnforceConstraints = enforceConstraints;
      }
    }

    /// <summary> 
    /// Releases unmanaged and managed resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Initializes the component of the form.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.btOpen = new System.Windows.Forms.Button();
      this.btClose = new System.Windows.Forms.Button();
      this.btUpdate = new System.Windows.Forms.Button();
      this.tbStartRecord = new System.Windows.Forms.TextBox();
      this.btFirst = new System.Windows.Forms.Button();
      this.btPriorPage = new System.Windows.Forms.Button();
      this.btLast = new System.Windows.Forms.Button();
      this.btNextPage = new System.Windows.Forms.Button();
      this.dataGrid = new System.Windows.Forms.DataGridView();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);

      ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
      this.SuspendLayout();

      btOK.Location = new System.Drawing.Point(408, 360);
      btCancel.Visible = false;

      this.btOpen.Location = new System.Drawing.Point(8, 8);
      this.btOpen.Enabled = false;
      this.btOpen.Name = "btOpen";
      this.btOpen.Size = new System.Drawing.Size(65, 23);
      this.btOpen.TabIndex = 0;
      this.btOpen.Text = "Open";
      this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
      // 
      // btClose
      // 
      this.btClose.Location = new System.Drawing.Point(80, 8);
      this.btClose.Enabled = false;
      this.btClose.Name = "btClose";
      this.btClose.Size = new System.Drawing.Size(65, 23);
      this.btClose.TabIndex = 1;
      this.btClose.Text = "Close";
      this.btClose.Click += new System.EventHandler(this.btClose_Click);
      // 
      // btUpdate
      // 
      this.btUpdate.Location = new System.Drawing.Point(152, 8);
      this.btUpdate.Name = "btUpdate";
      this.btUpdate.Enabled = false;
      this.btUpdate.Size = new System.Drawing.Size(65, 23);
      this.btUpdate.TabIndex = 2;
      this.btUpdate.Text = "Update";
      this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
      // 
      // tbStartRecord
      // 
      this.tbStartRecord.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.tbStartRecord.Enabled = false;
      this.tbStartRecord.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.tbStartRecord.Enabled = false;
      this.tbStartRecord.Location = new System.Drawing.Point(365, 9);
      this.tbStartRecord.Name = "tbStartRecord";
      this.tbStartRecord.Size = new System.Drawing.Size(70, 21);
      this.tbStartRecord.TabIndex = 3;
      this.tbStartRecord.Text = "0";
      this.tbStartRecord.TextChanged += new System.EventHandler(this.tbStartRecord_TextChanged);
      // 
      // btFirst
      // 
      this.btFirst.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btFirst.Enabled = false;
      this.btFirst.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btFirst.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
      this.btFirst.Location = new System.Drawing.Point(313, 9);
      this.btFirst.Name = "btFirst";
      this.btFirst.Size = new System.Drawing.Size(27, 21);
      this.btFirst.TabIndex = 4;
      this.btFirst.Text = "<<";
      this.btFirst.Click += new System.EventHandler(this.btFirst_Click);
      // 
      // btPriorPage
      // 
      this.btPriorPage.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btPriorPage.Enabled = false;
      this.btPriorPage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btPriorPage.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
      this.btPriorPage.Location = new System.Drawing.Point(339, 9);
      this.btPriorPage.Name = "btPriorPage";
      this.btPriorPage.Size = new System.Drawing.Size(27, 21);
      this.btPriorPage.TabIndex = 5;
      this.btPriorPage.Text = "<";
      this.btPriorPage.Click += new System.EventHandler(this.btPriorPage_Click);
      // 
      // btLast
      // 
      this.btLast.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btLast.Enabled = false;
      this.btLast.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btLast.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
      this.btLast.Location = new System.Drawing.Point(460, 9);
      this.btLast.Name = "btLast";
      this.btLast.Size = new System.Drawing.Size(27, 21);
      this.btLast.TabIndex = 7;
      this.btLast.Text = ">>";
      this.btLast.Click += new System.EventHandler(this.btLast_Click);
      // 
      // btNextPage
      // 
      this.btNextPage.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btNextPage.Enabled = false;
      this.btNextPage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btNextPage.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(2)));
      this.btNextPage.Location = new System.Drawing.Point(434, 9);
      this.btNextPage.Name = "btNextPage";
      this.btNextPage.Size = new System.Drawing.Size(27, 21);
      this.btNextPage.TabIndex = 6;
      this.btNextPage.Text = ">";
      this.btNextPage.Click += new System.EventHandler(this.btNextPage_Click);
      // 
      // dataGrid
      // 
      this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
        | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGrid.DataMember = "";
      this.dataGrid.Location = new System.Drawing.Point(8, 40);
      this.dataGrid.Name = "dataGrid";
      this.dataGrid.Size = new System.Drawing.Size(480, 312);
      this.dataGrid.TabIndex = 10;
      this.dataGrid.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
      this.dataGrid.ShowCellErrors = true;
      // 
      // DataTableEditorForm
      // 
      this.ClientSize = new System.Drawing.Size(496, 397);
      this.Controls.Add(this.dataGrid);
      this.Controls.Add(this.btLast);
      this.Controls.Add(this.btNextPage);
      this.Controls.Add(this.btPriorPage);
      this.Controls.Add(this.btFirst);
      this.Controls.Add(this.tbStartRecord);
      this.Controls.Add(this.btUpdate);
      this.Controls.Add(this.btClose);
      this.Controls.Add(this.btOpen);
      this.Name = "DbDataTablePreviewForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Preview Data";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataTableEditorForm_FormClosing);

      this.Controls.SetChildIndex(this.btOpen, 0);
      this.Controls.SetChildIndex(this.btClose, 0);
      this.Controls.SetChildIndex(this.btUpdate, 0);
      this.Controls.SetChildIndex(this.tbStartRecord, 0);
      this.Controls.SetChildIndex(this.btFirst, 0);
      this.Controls.SetChildIndex(this.btPriorPage, 0);
      this.Controls.SetChildIndex(this.btNextPage, 0);
      this.Controls.SetChildIndex(this.btLast, 0);
      this.Controls.SetChildIndex(this.dataGrid, 0);
      this.Controls.SetChildIndex(this.btOK, 0);
      this.Controls.SetChildIndex(this.btCancel, 0);

      ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      if ((e.Context & DataGridViewDataErrorContexts.Commit) == DataGridViewDataErrorContexts.Commit) 
      {
        // A commit error whose message matches this exact text is not shown; every other commit
        // error gets a message box.
        bool attempDeleteEmptyTable = ((sender.GetType() == typeof(DataGridView)) && (e.Exception.Message == "Parameter is not valid."));
        if (!attempDeleteEmptyTable)
          MessageBox.Show(e.Exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      e.Cancel = false;
    }

    private void btOpen_Click(object sender, System.EventArgs e)
    {
      try 
      {
        PerformAvalilableRecordCount();
        // The count is refreshed before activation so the paging buttons match the current data.
        DataTable.Active = true;

        EnableControles();
      }
      catch (Exception ex) 
      {
        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void btClose_Click(object sender, System.EventArgs e)
    {
      try 
      {
        DataTable.Active = false;      
      }
      catch (Exception ex) 
      {
        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void btUpdate_Click(object sender, System.EventArgs e)
    {
      try 
      {
        // After saving, the count is taken again because inserts and deletes change the total.
        DataTable.Update();
        PerformAvalilableRecordCount();
        EnableControles();
      }
      catch (Exception ex) 
      {
        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void btFirst_Click(object sender, System.EventArgs e)
    {
      tbStartRecord.Text = "0";      
    }

    private void btPriorPage_Click(object sender, System.EventArgs e)
    {
      int startRecord;

      // Steps back one page but never below 0. Example: StartRecord 250, MaxRecords 100,
      // RecordCount 230 gives min(250, 230) - 100 = 130; with StartRecord 80 the result is 0.
      if (DataTable.StartRecord > DataTable.MaxRecords ) 
      {
        startRecord = Math.Min(DataTable.StartRecord, RecordCount);
        startRecord -= DataTable.MaxRecords;
        startRecord = (startRecord < 0) ? 0 : startRecord;
      }
      else
        startRecord = 0;

      tbStartRecord.Text = startRecord.ToString();
    }

    private void tbStartRecord_TextChanged(object sender, System.EventArgs e)
    {
      if (settingStartRecord) return;
      int startRecord = 0;
      try 
      {
        // Text that is not an integer throws and is silently ignored, leaving StartRecord
        // unchanged.
        startRecord = Int32.Parse(tbStartRecord.Text);

        DataTable.StartRecord = startRecord;

        EnableControles();
      }
      catch  
      {
      }

    }

    private void LastRecord ()
    {
      // Start of the final full page. Example: 230 rows and 100 per page give 130; fewer rows than
      // a page give 0.
      int record = RecordCount - DataTable.MaxRecords;
      if (record < 0)
        record = 0;
      tbStartRecord.Text = record.ToString();      
    }

    private void btNextPage_Click(object sender, System.EventArgs e)
    {
      // Moves forward one page, e.g. 100 + 100 = 200; once StartRecord has reached the known count
      // it jumps to the last page.
      if ((RecordCount == 0) || (DataTable.StartRecord < RecordCount)) 
      {
        int record = DataTable.StartRecord + DataTable.MaxRecords;
        tbStartRecord.Text = record.ToString();
      }
      else 
        LastRecord();      
    }

    private void btLast_Click(object sender, System.EventArgs e)
    {
      LastRecord();      
    }

    private void EnableControles()
    {
      // A MaxRecords of 0 turns paging off, and the paging buttons then keep their previous state.
      if (DataTable.MaxRecords != 0) 
      {
        tbStartRecord.Enabled = true;
        btFirst.Enabled = DataTable.StartRecord > 0;
        btPriorPage.Enabled = DataTable.StartRecord > 0;
        // Another page exists while the rows shown do not reach the total, e.g. 100 + 100 < 230.
        btNextPage.Enabled = DataTable.StartRecord + DataTable.Rows.Count < RecordCount;
        btLast.Enabled = btNextPage.Enabled;
      }
    }

    /// <summary>
    /// Returns the context object given to the constructor.
    /// </summary>
    protected override object Caller 
    {
      get 
      {
        return caller;
      }
    }

    private void DataTableEditorForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      try 
      {
        // Leaves the designed table inactive when the preview closes; a failure is reported and
        // closing goes on.
        DataTable.Active = false;
      }
      catch (Exception ex) 
      {
        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Counts rows by running the select command and reading every row, so its cost grows with the
    /// size of the result.
    /// </summary>
    private void PerformAvalilableRecordCount()
    {
      IDbCommand dbCommand = DataTable.SelectCommand;
      var closeConnecton = CommandBehavior.Default;

      if (dbCommand == null)
        throw new Exception("SelectCommand property is not specified.");

      if (dbCommand.Connection == null)
        throw new InvalidOperationException(ResourceStrings.GetString("ConnectionNotInit"));

      if (dbCommand.Connection.State == ConnectionState.Closed)
      {
        dbCommand.Connection.Open();
        // CloseConnection makes closing the reader close the connection again, so a connection
        // found closed is left closed.
        closeConnecton = CommandBehavior.CloseConnection;
      }

      IDataReader dataReader;
      try
      {
        dataReader = dbCommand.ExecuteReader(closeConnecton);
      }
      catch
      {
        if (closeConnecton == CommandBehavior.CloseConnection)
          dbCommand.Connection.Close();
        throw;
      }
      RecordCount = 0;
      try 
      {
        while (dataReader.Read()) 
        {
          RecordCount++;
        }
      } 
      finally
      {
        dataReader.Close();
      }
    }
  }
}
