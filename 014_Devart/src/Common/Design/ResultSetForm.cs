/*
 * Runs a data adapter's Fill into a new DataSet, then shows a modal preview dialog or a message
 * box. ShowPreview drives the flow through FillDataSet, which fills Result and lists each table
 * name in the combo box. Setting the combo box selection raises its change handler, which binds
 * the chosen table to the grid. When Fill yields nothing to show, the check flag decides which
 * message appears, and any exception is reported in an error box.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  internal class ResultSetForm : ComponentEditorForm
  {
    DataSet Result;
    IDbDataAdapter da;
    string caption;

    private System.Windows.Forms.Label labelResultSet;
    private System.Windows.Forms.ComboBox comboBoxResultSet;
    /// <summary>
    /// Only the four-argument constructor sets this, so the three-argument constructor leaves it
    /// false and ShowPreview reports "Command execution complete." when there is no data.
    /// </summary>
    bool check;
    private System.Windows.Forms.DataGridView dataGridView;
    private System.ComponentModel.Container components;

    object component;
    public ResultSetForm(IDbDataAdapter adapter,
      string caption, object component) : base()
    {
      this.component = component;

      da = adapter;
      this.caption = caption;
      InitializeComponent();

      dataGridView.AllowUserToAddRows = false;
      dataGridView.DataError += 
        new DataGridViewDataErrorEventHandler(dataGridView1_DataError);

      // This runs after InitializeComponent, which makes btOK visible, so the form ends with only
      // the Close button showing.
      btOK.Visible = false;
    }

    public ResultSetForm(IDbDataAdapter adapter,
      string caption, object component, bool check) : base ()
    {
      this.check = check;
      this.component = component;
      da = adapter;
      this.caption = caption;
      InitializeComponent();

      dataGridView.AllowUserToAddRows = false;
      dataGridView.DataError += 
        new DataGridViewDataErrorEventHandler(dataGridView1_DataError);

      btOK.Visible = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.labelResultSet = new System.Windows.Forms.Label();
      this.dataGridView = new System.Windows.Forms.DataGridView();
      this.comboBoxResultSet = new System.Windows.Forms.ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // btCancel
      // 
      this.btCancel.Location = new System.Drawing.Point(416, 285);
      this.btCancel.Text = "Close";
      this.btCancel.Visible = true;
      //
      // btOK
      // 
      this.btOK.Location = new System.Drawing.Point(336, 285);
      this.btOK.Visible = true;
      // 
      // labelResultSet
      // 
      this.labelResultSet.AutoSize = true;
      this.labelResultSet.Location = new System.Drawing.Point(8, 14);
      this.labelResultSet.Name = "labelResultSet";
      this.labelResultSet.Size = new System.Drawing.Size(44, 14);
      this.labelResultSet.TabIndex = 0;
      this.labelResultSet.Text = "&Results:";
      // 
      // dataGridView
      // 
      this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridView.DataMember = "";
      this.dataGridView.Location = new System.Drawing.Point(8, 40);
      this.dataGridView.Name = "dataGrid";
      this.dataGridView.Size = new System.Drawing.Size(488, 236);
      this.dataGridView.TabIndex = 2;
      // 
      // comboBoxResultSet
      // 
      this.comboBoxResultSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxResultSet.Location = new System.Drawing.Point(56, 8);
      this.comboBoxResultSet.Name = "comboBoxResultSet";
      this.comboBoxResultSet.TabIndex = 1;
      this.comboBoxResultSet.SelectedIndexChanged += new System.EventHandler(this.comboBoxResultSet_SelectedIndexChanged);
      // 
      // ResultSetForm
      // 
      this.AcceptButton = this.btCancel;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(504, 317);
      this.MinimumSize = new System.Drawing.Size(300, 200);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                    this.btCancel,
                    this.btOK,
                    this.labelResultSet,
                    this.comboBoxResultSet,
                    this.dataGridView});
      this.Name = "CommandPreviewForm";
      this.Text = "Preview Data";
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);

    }

    public void ShowPreview()
    {
      try
      {
        // The dialog opens only when FillDataSet reports data to show; otherwise one of two
        // messages appears instead.
        if (FillDataSet())
          ShowDialog();
        else
        {
          string msg = string.Empty;
          if (check)
            msg = "Command returned no result set";
          else
            msg = "Command execution complete.";

          MessageBox.Show(msg, caption,
            MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
      }
      catch (InvalidCastException)
      {
        MessageBox.Show("Invalid parameter or value.",
          "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart",
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    
    private bool FillDataSet()
    {
      Result = new DataSet();
      da.Fill(Result);

      // With no tables, or with one table that has zero rows, there is nothing to preview. Two or
      // more tables count as data even if every one is empty.
      if (Result.Tables.Count == 0)
        return false;
      else if (Result.Tables.Count == 1 &&
               Result.Tables[0].Rows.Count == 0)
        return false;

      comboBoxResultSet.Items.Clear();

      foreach (DataTable dt in Result.Tables)
        comboBoxResultSet.Items.Add(dt.TableName);
     
      // The items must be added before this line, because setting the index fires
      // SelectedIndexChanged, which binds the first table to the grid.
      comboBoxResultSet.SelectedIndex = 0;
      return true;
    }

    private void comboBoxResultSet_SelectedIndexChanged(object sender,
      System.EventArgs e)
    {
      // The table is looked up by the combo text. The name indexer of the table collection returns
      // null for an unknown name, so the grid keeps its old source in that case.
      if (Result.Tables[comboBoxResultSet.Text] != null)
        dataGridView.DataSource = Result.Tables[comboBoxResultSet.Text];
    }

    private void dataGridView1_DataError(object sender, 
      DataGridViewDataErrorEventArgs dataGridViewDataErrorEventArgs)
    {
      // To catch DataError and wont throw an exception.
    }

    /// <summary>
    /// Returns the object passed to the constructor, unchanged.
    /// </summary>
    protected override object Component
    {
      get { return component; }
    }
  }
}
