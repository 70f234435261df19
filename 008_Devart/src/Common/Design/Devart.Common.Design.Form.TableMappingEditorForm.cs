/*
 * Runs a dialog that edits a DbDataTable's table mapping: the source table name, the data set
 * table name, and the column pairs shown in a grid. Init reads the select command's schema, fills
 * the grid's drop-down columns with deduplicated column names, and loads the grid from the
 * existing mapping or from the schema. A copy of the loaded rows is kept, so AcceptChanges can
 * tell whether the user changed anything. AcceptChanges writes the mapping back and can offer to
 * recreate the table's columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace Devart.Common.Design
{
  /// <summary>
  /// The caller passed to the constructor is exposed through the Caller override.
  /// </summary>
  internal class TableMappingEditorForm : ComponentEditorForm
  {
    /// <summary>
    /// Grid source: one row per column pair, with the source name first and the data set name
    /// second.
    /// </summary>
    private DataTable FMappingTable = new DataTable();
    /// <summary>
    /// Copy of the grid rows as first loaded, used by Different to detect edits.
    /// </summary>
    private DataTable FDefaultMappingTable = new DataTable();
    private IContainer components = null;

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cbSourceTable;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox cbDataSetTable;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.DataGrid dgColumnMappings;
    private System.Windows.Forms.Button btDelete;
    private System.Windows.Forms.Button btReset;
    private IDesignerHost FDesignerHost;
    private DbDataTable FTable;
    private object caller;

    /// <summary>
    /// Builds the grid style after InitializeComponent has created the grid. The style's
    /// MappingName must equal FMappingTable.TableName for the grid to use the two drop-down
    /// columns.
    /// </summary>
    public TableMappingEditorForm(IDesignerHost dh, DbDataTable table, object caller) : base()
    {
      FTable = table;
      FDesignerHost = dh;
      this.caller = caller;
      InitializeComponent();
      FMappingTable.TableName = "ColumnMappings";
      FMappingTable.Columns.Add("Source Columns", typeof(string));
      FMappingTable.Columns.Add("DataSet Columns", typeof(string));
      FDefaultMappingTable.Columns.Add("Source Columns", typeof(string));
      FDefaultMappingTable.Columns.Add("DataSet Columns", typeof(string));

      this.dgColumnMappings.DataSource = FMappingTable;

      DataGridTableStyle gridTableStyle = new DataGridTableStyle();
      gridTableStyle.MappingName = FMappingTable.TableName;
      DataGridColumnStyle gridColumnStyle = new DataGridDropDownColumn();
      gridColumnStyle.MappingName = FMappingTable.Columns[0].ColumnName;
      gridColumnStyle.HeaderText = gridColumnStyle.MappingName;
      gridColumnStyle.Width = 153;
      gridTableStyle.GridColumnStyles.Add(gridColumnStyle);
      gridColumnStyle = new DataGridDropDownColumn();
      gridColumnStyle.MappingName = FMappingTable.Columns[1].ColumnName;
      gridColumnStyle.HeaderText = gridColumnStyle.MappingName;
      gridColumnStyle.Width = 152;
      gridTableStyle.GridColumnStyles.Add(gridColumnStyle);
      
      dgColumnMappings.TableStyles.Add(gridTableStyle);
      Controls.Add(dgColumnMappings);  
    }

    protected override void Dispose(bool disposing) 
    {
      if (disposing && components != null) 
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Appends the smallest free number starting at 1. For example, if Id and Id1 exist, the result
    /// is Id2; a free name comes back unchanged.
    /// </summary>
    public static string MakeUniqueMappingName(IColumnMappingCollection mappings, string name)
    {
      if (mappings.IndexOf(name) == -1)
        return name;

      int index = 1;
      while (mappings.IndexOf(name + index.ToString()) != -1)
        index++;

      return name + index.ToString();
    }

    internal DbDataTable GetDataTable()
    {
      return FTable;
    }

    #region Windows Form Designer generated code
    private void InitializeComponent() {
      this.label1 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.cbSourceTable = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.cbDataSetTable = new System.Windows.Forms.ComboBox();
      this.label5 = new System.Windows.Forms.Label();
      this.btDelete = new System.Windows.Forms.Button();
      this.btReset = new System.Windows.Forms.Button();
      this.dgColumnMappings = new System.Windows.Forms.DataGrid();
      ((System.ComponentModel.ISupportInitialize)(this.dgColumnMappings)).BeginInit();
      this.SuspendLayout();
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.btCancel.Location = new System.Drawing.Point(374, 45);
      this.btCancel.Visible = true;
      // 
      // btOK
      // 
      this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.btOK.Location = new System.Drawing.Point(374, 10);
      this.btOK.Visible = true;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(16, 16);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(312, 32);
      this.label1.TabIndex = 1;
      this.label1.Text = "For each column in the source table, specify the name of the corresponding column"
+" in the data table.";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(16, 56);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(70, 14);
      this.label3.TabIndex = 5;
      this.label3.Text = "&Source table:";
      // 
      // cbSourceTable
      // 
      this.cbSourceTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
      this.cbSourceTable.Location = new System.Drawing.Point(16, 80);
      this.cbSourceTable.Name = "cbSourceTable";
      this.cbSourceTable.Size = new System.Drawing.Size(170, 21);
      this.cbSourceTable.TabIndex = 7;
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(192, 56);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(90, 14);
      this.label4.TabIndex = 6;
      this.label4.Text = "&DataTable name:";
      // 
      // cbDataSetTable
      // 
      this.cbDataSetTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
      this.cbDataSetTable.Location = new System.Drawing.Point(192, 80);
      this.cbDataSetTable.Name = "cbDataSetTable";
      this.cbDataSetTable.Size = new System.Drawing.Size(170, 21);
      this.cbDataSetTable.TabIndex = 8;
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(16, 112);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(98, 14);
      this.label5.TabIndex = 9;
      this.label5.Text = "&Column mappings:";
      // 
      // btDelete
      // 
      this.btDelete.Location = new System.Drawing.Point(376, 272);
      this.btDelete.Name = "btDelete";
      this.btDelete.Size = new System.Drawing.Size(75, 25);
      this.btDelete.TabIndex = 11;
      this.btDelete.Text = "D&elete";
      this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
      // 
      // btReset
      // 
      this.btReset.Location = new System.Drawing.Point(376, 312);
      this.btReset.Name = "btReset";
      this.btReset.Size = new System.Drawing.Size(75, 25);
      this.btReset.TabIndex = 12;
      this.btReset.Text = "&Reset";
      this.btReset.Click += new System.EventHandler(this.btReset_Click);
      // 
      // dgColumnMappings
      // 
      this.dgColumnMappings.CaptionVisible = false;
      this.dgColumnMappings.DataMember = "";
      this.dgColumnMappings.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.dgColumnMappings.Location = new System.Drawing.Point(16, 136);
      this.dgColumnMappings.Name = "dgColumnMappings";
      this.dgColumnMappings.Size = new System.Drawing.Size(344, 200);
      this.dgColumnMappings.TabIndex = 10;
      // 
      // TableMappingEditorForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(462, 351);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btCancel,
            this.btOK,
            this.dgColumnMappings,
            this.btReset,
            this.btDelete,
            this.cbDataSetTable,
            this.label5,
            this.label4,
            this.label3,
            this.cbSourceTable,
            this.label1});
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "DataTableMappingEditorForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Text = "Table Mapping";
      ((System.ComponentModel.ISupportInitialize)(this.dgColumnMappings)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
    
    /// <summary>
    /// Collects the rows first and deletes them afterwards. Deleting a newly added row removes it
    /// from the collection, which would shift the indexes the loop is testing.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e) 
    {
      ArrayList deleteList = new ArrayList();
      for (int i = 0; i < FMappingTable.Rows.Count; i++)
      {
        if (i == dgColumnMappings.CurrentRowIndex || dgColumnMappings.IsSelected(i))
          deleteList.Add(FMappingTable.Rows[i]);
      }
      for (int i = 0; i < deleteList.Count; i++)
        ((DataRow)deleteList[i]).Delete();
  
      dgColumnMappings.Refresh();
    }

    /// <summary>
    /// Reloads the grid from the table's current mapping. Passing a null schema skips the question
    /// about generating mappings.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e) 
    {
      InsertDataTable(null);
    }
    
    /// <summary>
    /// Closes the reader, and closes the connection only when this method opened it. On an error
    /// the message is shown and the grid is still loaded from the mapping.
    /// </summary>
    protected override void Init()
    {
      IDbCommand selectCommand = FTable.SelectCommand;
      DataTable schemaTable = null;
      if (selectCommand != null && selectCommand.Connection != null)
      {
        IDataReader reader = null;
        bool opened = false;
        try
        {
          selectCommand.Connection.Open();
          opened = true;
          // SchemaOnly with KeyInfo returns column metadata without fetching any rows.
          reader = selectCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
          schemaTable = reader.GetSchemaTable();
          FillSourceColumns(schemaTable);
        }
        catch(Exception e)
        {
          MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
          if (reader != null)
            reader.Close();
          if (opened)
            selectCommand.Connection.Close();
        }
      }
      InsertDataTable(schemaTable);
    }

    /// <summary>
    /// Both drop-down columns offer the same list of schema column names.
    /// </summary>
    private void FillSourceColumns(DataTable schemaTable) 
    {
      string[] names = GetColumnNames(schemaTable);

      DataGridDropDownColumn ddColumn;

      ddColumn = (DataGridDropDownColumn)dgColumnMappings.TableStyles[0].GridColumnStyles[0];
      ddColumn.SetItems(names);

      ddColumn = (DataGridDropDownColumn)dgColumnMappings.TableStyles[0].GridColumnStyles[1];
      ddColumn.SetItems(names);
    }

    /// <summary>
    /// Returns the schema column names in order, with duplicates made unique regardless of case.
    /// Null names become empty. For example, ID, Name, id becomes ID, Name, ID1, and A, A, A
    /// becomes A, A1, A2.
    /// </summary>
    private static string[] GetColumnNames(DataTable schemaTable) 
    {
      int count = schemaTable.Rows.Count;
      string[] names = new string[count];
      List<string> rawNames = new List<string>(count);

      for (int i = 0; i < count; i++)
      {
        string name = schemaTable.Rows[i][SchemaTableColumn.ColumnName] as string;
        if (name == null)
          name = string.Empty;

        rawNames.Add(name);
      }

      // Each entry holds a name and the index of the next position where it appears again. A name
      // that appears three times adds two entries, through positions i and i+1.
      List<KeyValuePair<string, int>> replaceData = new List<KeyValuePair<string, int>>(count / 2);
      for (int i = 0; i < count; i++)
      {
        string name = rawNames[i];
        names[i] = name;

        for (int j = i + 1; j < count; j++)
        {
          if (string.Compare(name, rawNames[j], StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            replaceData.Add(new KeyValuePair<string, int>(name, j));
            break;
          }
        }
      }

      // A replacement takes its prefix from the first spelling. Each new name is added to
      // rawNames, so later replacements avoid it.
      foreach (KeyValuePair<string, int> pair in replaceData)
      {
        string sourcePrefix = pair.Key;
        string name = sourcePrefix;
        int regenCount = 1;
        // When Utils.IsEmpty accepts the duplicated name, the prefix becomes Column and numbering
        // starts at Column1. The first empty name itself stays empty.
        if (Utils.IsEmpty(sourcePrefix))
        {
          sourcePrefix = "Column";
          name = "Column1";
          regenCount = 2;
        }
        int repIndex = pair.Value;

        while (ContainsName(rawNames, 0, name))
        {
          name = sourcePrefix + regenCount.ToString();
          regenCount++;
        }

        names[repIndex] = name;
        rawNames.Add(name);
      }

      return names;
    }

    private static bool ContainsName(IList<string> names, int startIndex, string value)
    {
      for (int i = startIndex; i < names.Count; i++)
      {
        if (string.Compare(value, names[i], StringComparison.InvariantCultureIgnoreCase) == 0)
          return true;
      }
      return false;
    }

    /// <summary>
    /// With a schema, and either no DataSetTable or a column count that differs from the mapping,
    /// the user is asked whether to generate the mapping. Otherwise the grid shows the existing
    /// column mappings.
    /// </summary>
    private void InsertDataTable(DataTable schemaTable) 
    {
      DataTableMapping mapping = FTable.TableMapping;
      bool createNewMappings = false;
      if (schemaTable != null && (mapping.DataSetTable == "" || (schemaTable.Rows.Count != mapping.ColumnMappings.Count)))
        createNewMappings = MessageBox.Show("Do you want to generate missing table mapping automatically?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

      string dataSetTableName = mapping.DataSetTable;
      string sourceTableName = mapping.SourceTable;

      FMappingTable.Clear();

      // Generation uses the table's name as the data set table and the first non-null
      // BaseTableName as the source table. Each data set column keeps its existing mapping where
      // the source column is already mapped.
      if (createNewMappings)
      {
        dataSetTableName = FTable.TableName;
        object tmpObj = null;
        for (int i = 0; i < schemaTable.Rows.Count; i++)
        {
          tmpObj = schemaTable.Rows[i]["BaseTableName"];
          if (!Utils.IsNull(tmpObj))
            break;
        }
        if (!Utils.IsNull(tmpObj))
          sourceTableName = tmpObj.ToString();

        string[] names = GetColumnNames(schemaTable);

        for (int i = 0; i < names.Length; i++)
        {
          string sourceName = names[i];
          string dataSetName;
          if (mapping.ColumnMappings.Contains(sourceName))
            dataSetName = mapping.ColumnMappings[sourceName].DataSetColumn;
          else
            dataSetName = sourceName;

          FMappingTable.Rows.Add(new object[2]{sourceName,dataSetName});
        }
      }
      else
      {
        // In this branch the default copy is cleared before it is refilled below.
        FDefaultMappingTable.Clear();
        foreach (DataColumnMapping mappingColumn in mapping.ColumnMappings)
        {
          FMappingTable.Rows.Add(new object[2]{mappingColumn.SourceColumn, mappingColumn.DataSetColumn});
        }
      }

      // Snapshot of the loaded rows, so a later change can be detected.
      foreach (DataRow row in FMappingTable.Rows)
      {
        FDefaultMappingTable.Rows.Add(new object[2]{row[0],row[1]});
      }

      cbDataSetTable.Text = dataSetTableName;
      cbSourceTable.Text = sourceTableName;
    }


    /// <summary>
    /// True when the row counts differ, a source column is missing, or a data set name has changed.
    /// When that holds and ShouldSerializeColumns is found, its result decides instead.
    /// </summary>
    bool Different()
    {
      bool different = false;

      if (FDefaultMappingTable.Rows.Count == FMappingTable.Rows.Count)
      {
        foreach (DataRow defaultRow in FDefaultMappingTable.Rows)
        {
          bool exists = false;
          bool eq2 = false;

          foreach (DataRow row in FMappingTable.Rows)
          {
            if ((string)defaultRow[0] == (string)row[0])
            {
              exists = true;
              eq2 = (string)defaultRow[1] != (string)row[1];
              break;
            }
          }
          if(!exists || eq2)
          {
            different = true;
            break;
          }
        }
      }
      else
        different = true;

      if (!different)
        return false;

      // Calls DbDataTable's non-public ShouldSerializeColumns through reflection on this table.
      MethodInfo mi = typeof(DbDataTable).GetMethod("ShouldSerializeColumns", BindingFlags.Instance | BindingFlags.NonPublic);
      if (mi != null)
        different = (bool)mi.Invoke(FTable, null);

      return different;
    }

    /// <summary>
    /// Replaces the whole column mapping collection with the grid rows, in grid order, before
    /// checking for changes.
    /// </summary>
    protected override bool AcceptChanges()
    {
      DataTableMapping mapping = FTable.TableMapping;
      mapping.DataSetTable = cbDataSetTable.Text;
      mapping.SourceTable = cbSourceTable.Text;
      DataRowCollection rows = FMappingTable.Rows;
      mapping.ColumnMappings.Clear();
      for (int i = 0; i < rows.Count; i++)
      {
        mapping.ColumnMappings.Add(rows[i][0].ToString(), rows[i][1].ToString());
      }

      // Column recreation is offered only when Different reports a change.
      if (Different())
      {
        if (MessageBox.Show("Do you want to recreate columns according to the new column mappings?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
          bool active = FTable.Active;
          // Existing columns, keys and constraints are cleared only for a table without a data
          // set, or for a type exactly two levels below DbDataTable.
          if (FTable.DataSet == null || FTable.GetType().BaseType.BaseType == typeof(DbDataTable))
          {
            FTable.PrimaryKey = null;
            FTable.Constraints.Clear();
            FTable.Columns.Clear();
          }
          FTable.Active = false;
          // Deactivates the table, then calls its non-public CreateColumns. Each new column is
          // added to the designer container under a name built from the table's site name and the
          // column name, so the designer writes it out.
          MethodInfo mi = FTable.GetType().GetMethod("CreateColumns", BindingFlags.Instance | BindingFlags.NonPublic);
          if (mi != null)
            mi.Invoke(FTable, null);
          // hack to write as persisted columns to designer file 
          if (FDesignerHost != null)
            foreach (DataColumn col in FTable.Columns) FDesignerHost.Container.Add(col, DesignUtils.GetColumnName(FDesignerHost, FTable.Site.Name + "_" + col.ColumnName, true));
          // The table is reactivated only if it was active before.
          if (active)
            FTable.Active = true;
        }
      }

      return base.AcceptChanges();
    }
    
    protected override object Caller { get { return caller; } }

  }
}
