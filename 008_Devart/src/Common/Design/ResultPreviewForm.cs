/*
 * Modal preview of a command's results. FillDataSet runs the adapter into a new DataSet and lists
 * each returned table's name in a drop-down, and choosing a name binds that table to the grid.
 * ShowPreview opens the dialog only when there is something to show; otherwise it shows a message
 * box. Exceptions raised while filling or showing are reported in message boxes instead of
 * reaching the caller.
 */
namespace Devart.Common.Design
{
  using System;
  using System.Data;
  using System.Windows.Forms;

  internal class ResultPreviewForm : ComponentEditorForm
  {
    #region Fields

    private DataSet dataSet;
    private IDbDataAdapter adapter;
    private string caption;
    private System.Windows.Forms.Label labelResultSet;
    private System.Windows.Forms.ComboBox comboBoxResultSet;
    private DataGridView dataGrid;
    private bool showNoResultSetMessage = false;
    private object caller;
    private global::System.ComponentModel.Container components = null;

    #endregion Fields

    #region Constructors

    public ResultPreviewForm(IDbDataAdapter adapter, string caption, object caller)
    {
      this.caller = caller;
      this.adapter = adapter;
      this.caption = caption;
      this.InitializeComponent();

      this.dataGrid.AllowUserToAddRows = false;
      // Handling DataError, even with an empty handler, stops the grid from showing its default
      // error dialog for values it cannot display.
      this.dataGrid.DataError += new DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
      // InitializeComponent makes btOK visible, so hiding it must come after that call; only Close
      // remains, and it is also the AcceptButton.
      this.btOK.Visible = false;
    }

    /// <summary>
    /// showNoResultSetMessage set to true reports "no result set" instead of the completion message when nothing can
    /// be shown.
    /// </summary>
    public ResultPreviewForm(IDbDataAdapter adapter, string caption, object caller,bool showNoResultSetMessage)
    {
      this.showNoResultSetMessage = showNoResultSetMessage;
      this.caller = caller;
      this.adapter = adapter;
      this.caption = caption;
      this.InitializeComponent();

      this.dataGrid.AllowUserToAddRows = false;
      this.dataGrid.DataError += new DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
      this.btOK.Visible = false;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Constructors

    #region Component designer generated code

    private void InitializeComponent()
    {
      this.labelResultSet = new Label();
      this.dataGrid = new DataGridView();
      comboBoxResultSet = new System.Windows.Forms.ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
      this.SuspendLayout();

      this.btCancel.Location = new System.Drawing.Point(416, 285);
      this.btCancel.Text = "Close";
      this.btCancel.Visible = true;

      this.btOK.Location = new System.Drawing.Point(336, 285);
      this.btOK.Visible = true;

      this.labelResultSet.AutoSize = true;
      this.labelResultSet.Location = new System.Drawing.Point(8, 14);
      this.labelResultSet.Name = "labelResultSet";
      this.labelResultSet.Size = new System.Drawing.Size(44, 14);
      this.labelResultSet.TabIndex = 0;
      this.labelResultSet.Text = "&Results:";

      this.dataGrid.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                  | AnchorStyles.Left)
                  | AnchorStyles.Right));
      this.dataGrid.DataMember = "";
      this.dataGrid.Location = new System.Drawing.Point(8, 40);
      this.dataGrid.Name = "dataGrid";
      this.dataGrid.Size = new System.Drawing.Size(488, 236);
      this.dataGrid.TabIndex = 2;

      this.comboBoxResultSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxResultSet.Location = new System.Drawing.Point(56, 8);
      this.comboBoxResultSet.Name = "comboBoxResultSet";
      this.comboBoxResultSet.TabIndex = 1;
      this.comboBoxResultSet.SelectedIndexChanged += new EventHandler(this.comboBoxResultSet_SelectedIndexChanged);

      this.AcceptButton = this.btCancel;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
      this.ClientSize = new System.Drawing.Size(504, 317);
      this.MinimumSize = new System.Drawing.Size(300, 200);
      this.Controls.AddRange(new Control[] {
          this.btCancel,
          this.btOK,
          this.labelResultSet,
          this.comboBoxResultSet,
          this.dataGrid
      });
      this.Name = "CommandPreviewForm";
      this.Text = "Preview Data";

      ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion Component designer generated code

    #region Methods
    public void ShowPreview()
    {
      try
      {
        if (this.FillDataSet())
          this.ShowDialog();
        else
        {
          string message = string.Empty;
          if (this.showNoResultSetMessage)
            message = "Command returned no result set";
          else
            message= DbCommandDesigner.CommandCompleteMessage;
          MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
      }
      catch (System.InvalidCastException)
      {
        // An InvalidCastException gets a fixed message about parameters or values instead of its
        // own text.
        MessageBox.Show("Invalid parameter or value.", "Devart", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Devart", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
    }
    private bool FillDataSet()
    {
      dataSet = new DataSet();
      adapter.Fill(dataSet);

      if (dataSet.Tables == null || dataSet.Tables.Count == 0)
        return false;
      
      // A single empty table counts as nothing to show, but two or more tables are listed even if
      // every one is empty.
      if (dataSet.Tables.Count == 1 && dataSet.Tables[0].Rows.Count == 0)
        return false;

      comboBoxResultSet.Items.Clear();
      foreach (DataTable dt in dataSet.Tables)
        this.comboBoxResultSet.Items.Add(dt.TableName);
      // Setting the index raises SelectedIndexChanged, which binds the first table to the grid
      // before the dialog opens.
      comboBoxResultSet.SelectedIndex = 0;

      return true;
    }
    private void comboBoxResultSet_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Looks the table up by the selected name; a name that is not found yields null and the grid
      // keeps its previous source.
      if (dataSet.Tables[comboBoxResultSet.Text] != null)
        dataGrid.DataSource = dataSet.Tables[comboBoxResultSet.Text];
    }
    private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
    }
    #endregion Methods

    #region Properties

    /// <summary>
    /// Returns the object passed to the constructor; DbCommandDesigner passes itself.
    /// </summary>
    protected override object Caller
    {
      get { return this.caller; }
    }
    #endregion Properties
  }
}
