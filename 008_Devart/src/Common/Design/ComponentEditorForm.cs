/*
 * The forms and frames of the component editors. ComponentEditorForm is the OK/Cancel dialog every
 * editor derives from; EditorFrame is a page that fills its controls from the edited object and
 * writes them back. CommandEditorForm shows a command's text frame and parameters frame;
 * CommandTextFrame edits the text or picks a table or stored procedure; ParameterValueEditorForm
 * edits one parameter value; DataPreviewForm shows the rows of an adapter or DataSet.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  /// <summary>
  /// Base dialog of the editors. OK runs AcceptChanges and closes only when it returns true; Cancel
  /// closes with DialogResult.Cancel. Only the size and bottom-right anchor of the two buttons are
  /// set here, so each derived form places them itself.
  /// </summary>
  public class ComponentEditorForm : Form
  {
    protected Button btOK;
    protected Button btCancel;
    private IComponent component;
    /// <summary>
    /// Nothing in this class sets or reads it; derived editors and callers use it through Modified.
    /// </summary>
    private bool modified;
    private IDesignerHost designerHost;

    public ComponentEditorForm()
    {
      btOK = new Button();
      btCancel = new Button();
      // Layout is held back while the buttons are added; ResumeLayout(false) lifts the hold
      // without forcing an immediate layout pass.
      SuspendLayout();
      btOK.Text = "OK";
      btOK.Name = "btOK";
      btOK.Size = new Size(75, 23);
      btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      btOK.Click += new EventHandler(btOK_Click);
      btCancel.Text = "Cancel";
      btCancel.Name = "btCancel";
      btCancel.Size = new Size(75, 23);
      btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      // With CancelButton set below, Escape presses this button, so the form closes with a Cancel
      // result like a mouse click does.
      btCancel.DialogResult = DialogResult.Cancel;
      btCancel.Click += new EventHandler(btCancel_Click);
      Controls.Add(btOK);
      Controls.Add(btCancel);
      // Enter presses OK, so AcceptChanges runs exactly as for a click.
      AcceptButton = btOK;
      CancelButton = btCancel;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ResumeLayout(false);
    }

    /// <summary>
    /// The edited component; setting it fills the controls again when the form is already shown.
    /// </summary>
    public virtual IComponent Component
    {
      get { return component; }
      set { component = value; }
    }

    public IDesignerHost DesignerHost
    {
      get { return designerHost; }
      set { designerHost = value; }
    }

    public bool Modified
    {
      get { return modified; }
      set { modified = value; }
    }

    /// <summary>
    /// The designer or editor that opened the form.
    /// </summary>
    protected virtual object Caller
    {
      // Null by default; DataPreviewForm returns the object given to its constructor.
      get { return null; }
    }

    /// <summary>
    /// Fills the controls; runs when the form loads.
    /// </summary>
    protected virtual void Init()
    {
    }

    /// <summary>
    /// Writes the controls to the component; false keeps the form open.
    /// </summary>
    protected virtual bool AcceptChanges()
    {
      return true;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // Init runs after base.OnLoad has raised Load, so Load handlers still see the controls
      // before Init fills them.
      Init();
    }

    /// <summary>
    /// A false result keeps the form open silently; an exception from AcceptChanges is shown as an
    /// error box titled with the form's text, and the form also stays open.
    /// </summary>
    private void btOK_Click(object sender, EventArgs e)
    {
      try {
        if (AcceptChanges()) {
          DialogResult = DialogResult.OK;
          Close();
        }
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }
  }

  /// <summary>
  /// A page of an editor: FillControls copies the edited object into the controls and
  /// GetFromControls copies them back; both do nothing here. CommandTextFrame raises Modified on
  /// user edits.
  /// </summary>
  public class EditorFrame : UserControl
  {
    private bool modified;

    public bool Modified
    {
      get { return modified; }
      set { modified = value; }
    }

    public virtual void FillControls()
    {
    }

    public virtual void GetFromControls()
    {
    }
  }

  /// <summary>
  /// Edits one parameter's value as text; an empty text with "Null" checked gives DBNull.
  /// </summary>
  public class ParameterValueEditorForm : ComponentEditorForm
  {
    /// <summary>
    /// The parameters page that is marked changed when a value is accepted.
    /// </summary>
    private readonly ParametersFrame frame;
    private IDbDataParameter parameter;
    private TextBox edValue;
    private CheckBox cbNull;

    public ParameterValueEditorForm(ParametersFrame frame)
    {
      this.frame = frame;
      edValue = new TextBox();
      cbNull = new CheckBox();
      edValue.Multiline = true;
      edValue.ScrollBars = ScrollBars.Both;
      edValue.Location = new Point(8, 8);
      edValue.Size = new Size(376, 180);
      edValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      cbNull.Text = "Null";
      cbNull.Location = new Point(8, 198);
      cbNull.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      btOK.Location = new Point(228, 196);
      btCancel.Location = new Point(309, 196);
      Controls.Add(edValue);
      Controls.Add(cbNull);
      ClientSize = new Size(392, 228);
      Text = "Parameter Value";
    }

    public IDbDataParameter Parameter
    {
      get { return parameter; }
      set { parameter = value; }
    }

    protected override void Init()
    {
      // A missing parameter, a null value or DBNull checks "Null" and clears the text; otherwise
      // the text is Convert.ToString of the value, so an int 42 shows as "42".
      object value = parameter == null ? null : parameter.Value;
      cbNull.Checked = value == null || value is DBNull;
      edValue.Text = cbNull.Checked ? string.Empty : Convert.ToString(value);
    }

    protected override bool AcceptChanges()
    {
      if (parameter != null) {
        // With "Null" checked, DBNull is stored whatever the text holds. Otherwise the text goes
        // in as a string, with no conversion to the parameter's type, so 42 comes back as the
        // string "42".
        if (cbNull.Checked)
          parameter.Value = DBNull.Value;
        else
          parameter.Value = edValue.Text;
        // The frame is flagged on every OK while a parameter is set, whether or not the value
        // differs.
        frame.Modified = true;
      }
      return true;
    }
  }

  /// <summary>
  /// Edits the command text, or, for tables and stored procedures, picks the object from the
  /// connection's lists.
  /// </summary>
  public abstract class CommandTextFrame : EditorFrame
  {
    private IDbCommand command;
    protected TextBox edText;
    protected ComboBox cbDBObject;
    protected ComboBox cbCommandType;
    protected CheckBox cbAllObjects;
    private Label lbCommandType;
    /// <summary>
    /// Read and cleared by CommandEditorForm when the Parameters tab is entered.
    /// </summary>
    private bool needRegenerateParams;
    /// <summary>
    /// True while FillControls writes the controls, so the change handlers neither mark Modified
    /// nor write the command type back.
    /// </summary>
    private bool filling;

    protected CommandTextFrame()
    {
      edText = new TextBox();
      cbDBObject = new ComboBox();
      cbCommandType = new ComboBox();
      cbAllObjects = new CheckBox();
      lbCommandType = new Label();
      SuspendLayout();
      lbCommandType.Text = "Command &type:";
      lbCommandType.Location = new Point(4, 8);
      lbCommandType.AutoSize = true;
      cbCommandType.DropDownStyle = ComboBoxStyle.DropDownList;
      // The items are CommandType values themselves, so SelectedItem casts straight to CommandType
      // and assigning command.CommandType selects the matching entry.
      cbCommandType.Items.AddRange(new object[] { CommandType.Text, CommandType.StoredProcedure, CommandType.TableDirect });
      cbCommandType.Location = new Point(96, 4);
      cbCommandType.Size = new Size(140, 21);
      cbCommandType.SelectedIndexChanged += new EventHandler(cbCommandType_SelectedIndexChanged);
      cbAllObjects.Text = "All schemas";
      cbAllObjects.Location = new Point(248, 4);
      cbAllObjects.CheckedChanged += new EventHandler(cbAllObjects_CheckedChanged);
      cbDBObject.Location = new Point(4, 32);
      cbDBObject.Size = new Size(400, 21);
      cbDBObject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      cbDBObject.DropDown += new EventHandler(cbDBObject_DropDown);
      // The same handler as edText, so an edit in either control marks the frame modified.
      cbDBObject.TextChanged += new EventHandler(edText_TextChanged);
      edText.Multiline = true;
      edText.AcceptsReturn = true;
      edText.ScrollBars = ScrollBars.Both;
      edText.WordWrap = false;
      edText.Font = new Font("Courier New", 9.75F);
      // Same spot as cbDBObject; ShowEditor keeps only one of the two visible.
      edText.Location = new Point(4, 32);
      edText.Size = new Size(400, 200);
      edText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      edText.TextChanged += new EventHandler(edText_TextChanged);
      Controls.AddRange(new Control[] { lbCommandType, cbCommandType, cbAllObjects, cbDBObject, edText });
      Size = new Size(408, 236);
      ResumeLayout(false);
    }

    public IDbCommand Command
    {
      get { return command; }
      set { command = value; }
    }

    /// <summary>
    /// Set when the text changed so that the parameters must be built again.
    /// </summary>
    public bool NeedRegenerateParams
    {
      get { return needRegenerateParams; }
      set { needRegenerateParams = value; }
    }

    /// <summary>
    /// Called at the end of GetFromControls, where the derived frame writes the text or object name
    /// into the command.
    /// </summary>
    protected abstract void CommandTextChanged();

    protected abstract void GetStoredProcList(IDbConnection connection, IList list, bool allProcedures);

    protected abstract void GetTableList(IDbConnection connection, IList list, bool allTables);

    protected abstract string QuoteIfNeeded(string unquotedIdentifier);

    protected virtual ConnectionHelperService ConnectionHelperService
    {
      get { return null; }
    }

    /// <summary>
    /// Command must be set first; CommandEditorForm.Init sets it just before the call. For Text the
    /// object box is emptied; for the other types it gets the command text, i.e. the table or
    /// procedure name.
    /// </summary>
    public override void FillControls()
    {
      filling = true;
      try {
        cbCommandType.SelectedItem = command.CommandType;
        edText.Text = command.CommandText;
        cbDBObject.Text = command.CommandType == CommandType.Text ? string.Empty : command.CommandText;
        ShowEditor();
      }
      finally {
        filling = false;
      }
    }

    public override void GetFromControls()
    {
      // The type is written only when an entry is selected and differs from the command's current
      // type.
      if (cbCommandType.SelectedItem != null && command.CommandType != (CommandType)cbCommandType.SelectedItem)
        command.CommandType = (CommandType)cbCommandType.SelectedItem;
      CommandTextChanged();
    }

    private void ShowEditor()
    {
      // Text shows the text box; StoredProcedure and TableDirect show the object box and the "All
      // schemas" check instead.
      bool text = command.CommandType == CommandType.Text;
      edText.Visible = text;
      cbDBObject.Visible = !text;
      cbAllObjects.Visible = !text;
    }

    private void cbCommandType_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (filling || command == null || cbCommandType.SelectedItem == null)
        return;
      command.CommandType = (CommandType)cbCommandType.SelectedItem;
      // Emptying the list makes the next drop-down load names for the new type, switching between
      // tables and procedures.
      cbDBObject.Items.Clear();
      ShowEditor();
      Modified = true;
    }

    private void cbAllObjects_CheckedChanged(object sender, EventArgs e)
    {
      // Changing the scope empties the list the same way, so it is read again with the new scope.
      cbDBObject.Items.Clear();
    }

    /// <summary>
    /// Reads the table or procedure names from the command's connection on the first drop-down.
    /// </summary>
    private void cbDBObject_DropDown(object sender, EventArgs e)
    {
      // Names are read only while the list is empty; an empty result or a failure leaves it empty,
      // so the next drop-down tries again.
      if (cbDBObject.Items.Count > 0 || command == null || command.Connection == null)
        return;
      Cursor.Current = SqlCursors.WaitCursor;
      try {
        ArrayList list = new ArrayList();
        IDbConnection connection = command.Connection;
        bool wasOpen = connection.State == ConnectionState.Open;
        if (wasOpen)
          connection.Close();
        // Only StoredProcedure asks for procedures; any other type, TableDirect included, asks for
        // tables.
        if (command.CommandType == CommandType.StoredProcedure)
          GetStoredProcList(connection, list, cbAllObjects.Checked);
        else
          GetTableList(connection, list, cbAllObjects.Checked);
        // Sorted with the default comparer, so the collected names must be mutually comparable,
        // for example all strings.
        list.Sort();
        cbDBObject.Items.AddRange(list.ToArray());
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message, "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally {
        Cursor.Current = Cursors.Default;
      }
    }

    private void edText_TextChanged(object sender, EventArgs e)
    {
      if (!filling)
        Modified = true;
    }
  }

  /// <summary>
  /// The command editor: a text page and a parameters page over a copy-free edit of the command;
  /// OK writes the pages to the command, Cancel puts back what they wrote on the way. "Execute"
  /// previews the command's result.
  /// </summary>
  public abstract class CommandEditorForm : ComponentEditorForm
  {
    protected TabControl tabControl;
    protected TabPage tpText;
    protected TabPage tpParameters;
    protected CommandTextFrame textFrame;
    protected ParametersFrame parametersFrame;
    private Button btExecute;
    /// <summary>
    /// 0 is the text page and 1 the parameters page; the value is applied at the end of Init.
    /// </summary>
    private int initialTab;
    private bool webEnvironment;
    private string savedText;
    private CommandType savedType;
    private ArrayList savedParameters;

    protected CommandEditorForm()
    {
      tabControl = new TabControl();
      tpText = new TabPage("Command Text");
      tpParameters = new TabPage("Parameters");
      btExecute = new Button();
      SuspendLayout();
      tabControl.Location = new Point(8, 8);
      tabControl.Size = new Size(496, 320);
      tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tabControl.TabPages.Add(tpText);
      tabControl.TabPages.Add(tpParameters);
      tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);
      btExecute.Text = "Execute";
      btExecute.Location = new Point(8, 336);
      btExecute.Size = new Size(75, 23);
      btExecute.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      btExecute.Click += new EventHandler(btExecute_Click);
      btOK.Location = new Point(348, 336);
      btCancel.Location = new Point(429, 336);
      Controls.Add(tabControl);
      Controls.Add(btExecute);
      ClientSize = new Size(512, 368);
      MinimumSize = new Size(420, 300);
      FormBorderStyle = FormBorderStyle.Sizable;
      ResumeLayout(false);
    }

    protected abstract CommandTextFrame CreateCommandTextFrame();

    protected abstract ParametersFrame CreateParametersFrame();

    protected abstract IDbDataAdapter CreateDataAdapter(IDbCommand command);

    /// <summary>
    /// Builds the parameters of the command from its text or its stored procedure.
    /// </summary>
    protected abstract void DeriveParameters(IDbCommand command);

    public IDbCommand Command
    {
      get { return (IDbCommand)Component; }
    }

    public CommandTextFrame TextFrame
    {
      get { return textFrame; }
    }

    public ParametersFrame ParametersFrame
    {
      get { return parametersFrame; }
    }

    /// <summary>
    /// The parameters frame offers the DbType values of ASP.NET data source parameters.
    /// </summary>
    public void InitializeForWebEnvironment()
    {
      // Has an effect only when the frames are built on the first Init, so call it before the form
      // loads.
      webEnvironment = true;
    }

    public void SelectTextTab()
    {
      initialTab = 0;
    }

    public void SelectParametersTab()
    {
      initialTab = 1;
    }

    protected override void Init()
    {
      base.Init();
      // The frames are built on the first load only; later loads reuse them and only refill them.
      if (textFrame == null) {
        textFrame = CreateCommandTextFrame();
        textFrame.Dock = DockStyle.Fill;
        tpText.Controls.Add(textFrame);
        parametersFrame = CreateParametersFrame();
        parametersFrame.Dock = DockStyle.Fill;
        tpParameters.Controls.Add(parametersFrame);
        if (webEnvironment)
          parametersFrame.InitializeForWebEnvironment();
      }
      // The pages write into the command as the user goes; Cancel puts this back.
      savedText = Command.CommandText;
      savedType = Command.CommandType;
      savedParameters = new ArrayList();
      // Each parameter must implement ICloneable, or the foreach cast throws. The clones, not the
      // live objects, are what Cancel restores.
      foreach (ICloneable parameter in Command.Parameters)
        savedParameters.Add(parameter.Clone());
      textFrame.Command = Command;
      textFrame.FillControls();
      parametersFrame.Command = Command;
      parametersFrame.FillControls();
      // Choosing page 1 from page 0 raises SelectedIndexChanged, so the text is written and
      // parameters may be derived before the form shows.
      tabControl.SelectedIndex = initialTab;
    }

    /// <summary>
    /// Leaving the text page writes the text; the parameters are built again when the text asks
    /// for it and a connection is set.
    /// </summary>
    private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (textFrame == null || tabControl.SelectedTab != tpParameters)
        return;
      textFrame.GetFromControls();
      // && binds tighter than ||. Parameters are rebuilt when the text asks for it, or when a
      // stored procedure still has no parameters; for example, a procedure command with 0
      // parameters is derived even with the flag clear.
      if (textFrame.NeedRegenerateParams || Command.CommandType == CommandType.StoredProcedure && Command.Parameters.Count == 0) {
        // The flag is cleared before the connection and text checks, so a skipped rebuild is not
        // retried until the text asks again. An empty stored procedure is still retried through
        // the second condition.
        textFrame.NeedRegenerateParams = false;
        if (Command.Connection != null && !Utils.IsEmpty(Command.CommandText)) {
          try {
            DeriveParameters(Command);
          }
          catch (Exception ex) {
            // A failed derivation is only a warning; the page still shows whatever parameters the
            // command has.
            MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        }
      }
      parametersFrame.FillControls();
    }

    protected override bool AcceptChanges()
    {
      // A null frame means Init never ran, so there is nothing to write.
      if (textFrame != null) {
        textFrame.GetFromControls();
        parametersFrame.GetFromControls();
      }
      return base.AcceptChanges();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // Any result but OK, including closing with the window's close button, puts back the type,
      // text and cloned parameters. A null list means Init never ran and the command was never
      // touched.
      if (DialogResult != DialogResult.OK && savedParameters != null) {
        Command.CommandType = savedType;
        Command.CommandText = savedText;
        Command.Parameters.Clear();
        foreach (object parameter in savedParameters)
          Command.Parameters.Add(parameter);
      }
      base.OnFormClosed(e);
    }

    private void btExecute_Click(object sender, EventArgs e)
    {
      // The pages are written into the command first so the preview uses the current edits; the
      // result is ignored. A later Cancel still undoes them through OnFormClosed.
      AcceptChanges();
      IDbCommand command = Command;
      if (command.Connection == null) {
        MessageBox.Show("Connection property has not been initialized", "Devart", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return;
      }
      // The connection is opened here when needed and is left open afterwards.
      if (command.Connection.State != ConnectionState.Open)
        command.Connection.Open();
      IDbDataAdapter adapter = CreateDataAdapter(command);
      // The preview is titled with the command's site name, or with this form's text when the
      // command is not sited.
      ResultPreviewForm form = new ResultPreviewForm(adapter, Component.Site != null ? Component.Site.Name : Text, this, true);
      form.ShowPreview();
    }
  }

  /// <summary>
  /// Shows the rows of an adapter (Fill) or of a DataSet, one table at a time.
  /// </summary>
  public class DataPreviewForm : ComponentEditorForm
  {
    private readonly object caller;
    private DataSet dataSet;
    private ComboBox cbTables;
    private DataGridView grid;
    private Label lbRows;

    /// <summary>
    /// dataSet may be null; Init then leaves the table list empty.
    /// </summary>
    public DataPreviewForm(IDesignerHost host, DataSet dataSet, object caller)
    {
      DesignerHost = host;
      this.dataSet = dataSet;
      this.caller = caller;
      InitializeComponent();
    }

    public DataPreviewForm(DataSet dataSet)
      : this(null, dataSet, null)
    {
    }

    /// <summary>
    /// The grid is read-only with no new-row line, and cell data errors are swallowed rather than
    /// thrown. OK is hidden and Cancel is relabelled "Close", so closing always gives a Cancel
    /// result.
    /// </summary>
    private void InitializeComponent()
    {
      cbTables = new ComboBox();
      grid = new DataGridView();
      lbRows = new Label();
      ((ISupportInitialize)grid).BeginInit();
      SuspendLayout();
      cbTables.DropDownStyle = ComboBoxStyle.DropDownList;
      cbTables.Location = new Point(8, 8);
      cbTables.Size = new Size(200, 21);
      cbTables.SelectedIndexChanged += new EventHandler(cbTables_SelectedIndexChanged);
      lbRows.Location = new Point(220, 11);
      lbRows.AutoSize = true;
      grid.Location = new Point(8, 36);
      grid.Size = new Size(488, 240);
      grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      grid.AllowUserToAddRows = false;
      grid.ReadOnly = true;
      grid.DataError += delegate(object sender, DataGridViewDataErrorEventArgs e) { e.ThrowException = false; };
      btOK.Visible = false;
      btCancel.Text = "Close";
      btCancel.Location = new Point(421, 285);
      Controls.AddRange(new Control[] { cbTables, lbRows, grid });
      ClientSize = new Size(504, 317);
      MinimumSize = new Size(300, 200);
      FormBorderStyle = FormBorderStyle.Sizable;
      Text = "Preview Data";
      ((ISupportInitialize)grid).EndInit();
      ResumeLayout(false);
    }

    protected override object Caller
    {
      get { return caller; }
    }

    public DataSet DataSet
    {
      get { return dataSet; }
    }

    /// <summary>
    /// Fills a new DataSet from the edited adapter; with schemaOnly only the columns are read.
    /// </summary>
    public void Fill(bool schemaOnly)
    {
      // The edited component must be an IDataAdapter, or the cast throws. Each call replaces
      // dataSet with a new one, so call it before the form loads, because Init lists the tables of
      // dataSet.
      IDataAdapter adapter = (IDataAdapter)Component;
      dataSet = new DataSet();
      Cursor.Current = SqlCursors.WaitCursor;
      try {
        // SchemaType.Mapped applies the adapter's table and column mappings to the schema it
        // builds.
        if (schemaOnly)
          adapter.FillSchema(dataSet, SchemaType.Mapped);
        else
          adapter.Fill(dataSet);
      }
      finally {
        // Reset in finally so a failing adapter does not leave the wait cursor on; the exception
        // still reaches the caller.
        Cursor.Current = Cursors.Default;
      }
    }

    protected override void Init()
    {
      base.Init();
      // Init runs on every load, so the list is rebuilt from scratch.
      cbTables.Items.Clear();
      if (dataSet == null)
        return;
      foreach (DataTable table in dataSet.Tables)
        cbTables.Items.Add(table.TableName);
      // Selecting index 0 raises SelectedIndexChanged, which binds the first table to the grid.
      if (cbTables.Items.Count > 0)
        cbTables.SelectedIndex = 0;
    }

    private void cbTables_SelectedIndexChanged(object sender, EventArgs e)
    {
      DataTable table = dataSet.Tables[(string)cbTables.SelectedItem];
      // A provider's table of a previewed data set opens here, so that its rows are shown.
      DbDataTable dbTable = table as DbDataTable;
      if (dbTable != null && !dbTable.Active && dbTable.SelectCommand != null)
        dbTable.Active = true;
      grid.DataSource = table;
      // A table of 12 rows shows "12 row(s)"; a name that no longer resolves to a table shows
      // nothing.
      lbRows.Text = table == null ? string.Empty : string.Format("{0} row(s)", table.Rows.Count);
    }
  }
}
