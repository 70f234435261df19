/*
 * The connection editor form and the data adapter editor form. ConnectionEditorForm edits a
 * connection string in a property grid over the provider's string builder, tests it and writes it
 * to the connection component or DesignConnection. DataAdapterEditorForm edits the select command
 * of an adapter or data table and generates its INSERT, UPDATE and DELETE commands through the
 * provider's command builder; OK copies the commands to the edited component.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  /// <summary>
  /// Two design-time editor forms that override the Init and AcceptChanges steps of
  /// ComponentEditorForm. ConnectionEditorForm loads the edited string into a
  /// DbConnectionStringBuilder shown in a property grid. Its Test button opens a separate
  /// connection from the helper, and on accept it writes the string to the connection component,
  /// the DesignConnection, or both. DataAdapterEditorForm works only on a private local adapter.
  /// Init copies the four commands of the edited adapter or table into it; the tabs edit its select
  /// command and regenerate the other three; AcceptChanges writes all four back through property
  /// descriptors and places new commands on the design surface as hidden components.
  /// </summary>
  public class ConnectionEditorForm : ComponentEditorForm
  {
    /// <summary>
    /// Holds the edited string. It must be assigned before Init runs, because Init writes the
    /// source string into it, and the grid, Test and AcceptChanges all read it back.
    /// </summary>
    protected DbConnectionStringBuilder connectionString;
    protected ConnectionHelperService connectionHelper;
    /// <summary>
    /// Second target, used when the form edits a DesignConnection instead of, or as well as, a
    /// connection component.
    /// </summary>
    private DesignConnection designConnection;
    private IIdeProject ideProject;
    private PropertyGrid propertyGrid;
    private Label lbInfo;
    private Button btTest;

    public ConnectionEditorForm()
    {
      propertyGrid = new PropertyGrid();
      lbInfo = new Label();
      btTest = new Button();
      SuspendLayout();
      propertyGrid.Location = new Point(8, 8);
      propertyGrid.Size = new Size(276, 300);
      propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      propertyGrid.ToolbarVisible = false;
      lbInfo.Location = new Point(8, 316);
      lbInfo.Size = new Size(276, 40);
      lbInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      btTest.Text = "Test";
      btTest.Location = new Point(8, 392);
      btTest.Size = new Size(75, 23);
      btTest.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      btTest.Click += new EventHandler(btTest_Click);
      // OK and Cancel come from the base form and are only moved here, onto the same row as Test.
      btOK.Location = new Point(128, 392);
      btCancel.Location = new Point(209, 392);
      Controls.AddRange(new Control[] { propertyGrid, lbInfo, btTest });
      ClientSize = new Size(292, 424);
      FormBorderStyle = FormBorderStyle.Sizable;
      ResumeLayout(false);
    }

    public DesignConnection DesignConnection
    {
      get { return designConnection; }
      set { designConnection = value; }
    }

    public IIdeProject IdeProject
    {
      get { return ideProject; }
      set { ideProject = value; }
    }

    public void SetConnectionHelper(ConnectionHelperService helper)
    {
      connectionHelper = helper;
    }

    /// <summary>
    /// Returns the helper passed to SetConnectionHelper; while it is null the Test button does
    /// nothing.
    /// </summary>
    protected virtual ConnectionHelperService ConnectionHelperService
    {
      get { return connectionHelper; }
    }

    /// <summary>
    /// The server version is shown only for an open DbConnection; a closed connection, or an
    /// IDbConnection that is not a DbConnection, shows "(not connected)".
    /// </summary>
    protected virtual string GetConnectionInfo(IDbConnection connection)
    {
      return connection.State == ConnectionState.Open && connection is DbConnection ? ((DbConnection)connection).ServerVersion : "(not connected)";
    }

    /// <summary>
    /// The string being edited: the component's, else the DesignConnection's.
    /// </summary>
    protected override void Init()
    {
      base.Init();
      // A connection component takes precedence over designConnection; when neither is set, the
      // builder keeps whatever string it already holds.
      IDbConnection connection = Component as IDbConnection;
      if (connection != null)
        connectionString.ConnectionString = connection.ConnectionString;
      else if (designConnection != null)
        connectionString.ConnectionString = designConnection.ConnectionString;
      propertyGrid.SelectedObject = connectionString;
      // With no connection component, ShowInfo clears the label.
      ShowInfo(connection);
    }

    private void ShowInfo(IDbConnection connection)
    {
      lbInfo.Text = connection == null ? string.Empty : GetConnectionInfo(connection);
    }

    private void btTest_Click(object sender, EventArgs e)
    {
      ConnectionHelperService helper = ConnectionHelperService;
      if (helper == null)
        return;
      // Test uses a new connection from the helper, not the component, so the component's state is
      // untouched; the using block disposes the connection whether Open succeeds or throws.
      using (DbConnection connection = helper.CreateConnection()) {
        connection.ConnectionString = connectionString.ConnectionString;
        Cursor.Current = SqlCursors.WaitCursor;
        try {
          connection.Open();
          ShowInfo(connection);
          MessageBox.Show("Connection succeeded.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception ex) {
          MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally {
          Cursor.Current = Cursors.Default;
        }
      }
    }

    protected override bool AcceptChanges()
    {
      IDbConnection connection = Component as IDbConnection;
      // The component is written only when its string actually differs, and an open connection is
      // closed first, since ADO.NET connections accept a new string only while closed.
      if (connection != null && connection.ConnectionString != connectionString.ConnectionString) {
        if (connection.State != ConnectionState.Closed)
          connection.Close();
        // Setting the value through the property descriptor lets the designer see the change;
        // direct assignment is the fallback when no such property is found.
        PropertyDescriptor property = TypeDescriptor.GetProperties(connection)["ConnectionString"];
        if (property != null)
          property.SetValue(connection, connectionString.ConnectionString);
        else
          connection.ConnectionString = connectionString.ConnectionString;
      }
      // After OK the DesignConnection always becomes an inline string, dropping any
      // configuration-file or settings reference, even when the text did not change.
      if (designConnection != null) {
        designConnection.ConnectionString = connectionString.ConnectionString;
        designConnection.PropertyReference = null;
        designConnection.SourceType = SourceType.Inline;
        designConnection.StoredConnectionStringName = null;
        // The DesignConnection's own component is written only when the edited component is not a
        // connection, so the same connection is not written twice.
        if (designConnection.ConnectionComponent != null && connection == null)
          designConnection.ConnectionComponent.ConnectionString = connectionString.ConnectionString;
      }
      return base.AcceptChanges();
    }
  }

  public abstract class DataAdapterEditorForm : ComponentEditorForm
  {
    /// <summary>
    /// Working copy of the commands; the edited component is changed only in AcceptChanges. It is
    /// created by an abstract call from the constructor, so the override runs before the derived
    /// constructor's body.
    /// </summary>
    protected IDbDataAdapter localDataAdapter;
    private IIdeProject project;
    /// <summary>
    /// Read here only by btGenerate_Click, which casts it to DbCommandBuilder, so it must hold one
    /// before Generate is pressed.
    /// </summary>
    protected object commandBuilder;
    protected CommandTextFrame selectCommandTextFrame;
    protected ParametersFrame selectParametersFrame;
    private readonly bool isTableAdapter;
    /// <summary>
    /// Set only by the table constructor; it takes precedence over Component when AcceptChanges
    /// picks its target.
    /// </summary>
    private readonly DbDataTable table;
    private bool canUpdateAutoincrement = true;
    private bool webEnvironment;
    /// <summary>
    /// Set when the stored procedure's parameters are described again on entering the Parameters
    /// tab.
    /// </summary>
    private bool selectParametersWereRefreshed;
    private bool readOnly;
    private TabControl tabControl;
    private TabPage tpSelect;
    private TabPage tpParameters;
    private TabPage tpGenerator;
    private CheckBox cbInsert;
    private CheckBox cbUpdate;
    private CheckBox cbDelete;
    private Button btGenerate;
    private TextBox edGenerated;
    private Button btPreview;

    protected DataAdapterEditorForm()
      : this(false)
    {
    }

    protected DataAdapterEditorForm(bool isTableAdapter)
    {
      this.isTableAdapter = isTableAdapter;
      localDataAdapter = CreateDataAdapter();
      InitializeComponent();
    }

    /// <summary>
    /// Chains to this(false), so the adapter and the controls already exist when the table is
    /// stored.
    /// </summary>
    protected DataAdapterEditorForm(DbDataTable table)
      : this(false)
    {
      this.table = table;
    }

    private void InitializeComponent()
    {
      tabControl = new TabControl();
      tpSelect = new TabPage("Select Command");
      tpParameters = new TabPage("Parameters");
      tpGenerator = new TabPage("Generator");
      cbInsert = new CheckBox();
      cbUpdate = new CheckBox();
      cbDelete = new CheckBox();
      btGenerate = new Button();
      edGenerated = new TextBox();
      btPreview = new Button();
      SuspendLayout();
      tabControl.Location = new Point(8, 8);
      tabControl.Size = new Size(528, 300);
      tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tabControl.TabPages.AddRange(new TabPage[] { tpSelect, tpParameters, tpGenerator });
      tabControl.SelectedIndexChanged += new EventHandler(tabControl_SelectedIndexChanged);
      cbInsert.Text = "INSERT";
      cbInsert.Checked = true;
      cbInsert.Location = new Point(8, 8);
      cbUpdate.Text = "UPDATE";
      cbUpdate.Checked = true;
      cbUpdate.Location = new Point(120, 8);
      cbDelete.Text = "DELETE";
      cbDelete.Checked = true;
      cbDelete.Location = new Point(232, 8);
      btGenerate.Text = "Generate";
      btGenerate.Location = new Point(344, 6);
      btGenerate.Click += new EventHandler(btGenerate_Click);
      edGenerated.Multiline = true;
      edGenerated.ReadOnly = true;
      edGenerated.ScrollBars = ScrollBars.Both;
      edGenerated.Location = new Point(8, 40);
      edGenerated.Size = new Size(504, 220);
      edGenerated.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      tpGenerator.Controls.AddRange(new Control[] { cbInsert, cbUpdate, cbDelete, btGenerate, edGenerated });
      btPreview.Text = "Preview";
      btPreview.Location = new Point(8, 316);
      btPreview.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      btPreview.Click += new EventHandler(btPreview_Click);
      btOK.Location = new Point(380, 316);
      btCancel.Location = new Point(461, 316);
      Controls.AddRange(new Control[] { tabControl, btPreview });
      ClientSize = new Size(544, 348);
      FormBorderStyle = FormBorderStyle.Sizable;
      ResumeLayout(false);
    }

    protected abstract IDbDataAdapter CreateDataAdapter();

    /// <summary>
    /// Lets the user choose the select command's connection; true when one was set.
    /// </summary>
    protected virtual bool PickConnection()
    {
      // Passing always as true asks for a connection even when one is set. With exactly one
      // candidate the connection is set without showing a dialog.
      return DataAdapterDesigner.PickConnection(localDataAdapter.SelectCommand, true, this);
    }

    /// <summary>
    /// Removes the tab that generates the insert, update and delete commands.
    /// </summary>
    protected void HideUpdateTabs()
    {
      // Init still fills the generated-text box, which then simply stays out of view.
      tabControl.TabPages.Remove(tpGenerator);
    }

    protected abstract IDbCommand CreateCommandComponent(string commandNameSuffix);

    protected abstract CommandEditorForm CreateCommandEditorForm();

    protected abstract void DescribeStoredProc(IDbCommand command);

    /// <summary>
    /// Creates selectCommandTextFrame and selectParametersFrame.
    /// </summary>
    protected abstract void CreateFrames();

    protected abstract string QuoteIfNeeded(string name);

    protected virtual bool UseCatalogNameSupport
    {
      get { return false; }
    }

    /// <summary>
    /// The container the new command components are added to.
    /// </summary>
    protected virtual IContainer Form
    {
      // Prefers the designer host's container, then the container of the component's site; when
      // both are missing, SetCommand does not place new commands on the surface.
      get { return DesignerHost != null ? DesignerHost.Container : (Component != null && Component.Site != null ? Component.Site.Container : null); }
    }

    public bool CanUpdateAutoincrement
    {
      get { return canUpdateAutoincrement; }
      set { canUpdateAutoincrement = value; }
    }

    public bool ReadOnly
    {
      get { return readOnly; }
      set { readOnly = value; }
    }

    /// <summary>
    /// The parameters frame offers the DbType values of ASP.NET data source parameters.
    /// </summary>
    public void InitializeForWebEnvironment()
    {
      webEnvironment = true;
    }

    /// <summary>
    /// True when the select command's parameters were built again while the form was open.
    /// </summary>
    public bool SelectParametersWereResfreshed
    {
      get { return selectParametersWereRefreshed; }
    }

    public bool IsTableAdapter
    {
      get { return isTableAdapter; }
    }

    public IDbDataAdapter LocalDataAdapter
    {
      get { return localDataAdapter; }
    }

    /// <summary>
    /// The IDE project the form was opened for, when there is one.
    /// </summary>
    public IIdeProject Project
    {
      get { return project; }
      set { project = value; }
    }

    /// <summary>
    /// Gives the local adapter a select command of its own when it has none.
    /// </summary>
    protected void InitDataAdapter()
    {
      // After this call SelectCommand is never null, which later code relies on when it reads it
      // without a check.
      if (localDataAdapter.SelectCommand == null)
        localDataAdapter.SelectCommand = CreateCommandComponent("SelectCommand");
    }

    /// <summary>
    /// Copies the edited commands (adapter or table) to the local adapter and fills the frames.
    /// </summary>
    protected override void Init()
    {
      base.Init();
      // The frames are built on the first Init only; later calls reuse them.
      if (selectCommandTextFrame == null) {
        CreateFrames();
        selectCommandTextFrame.Dock = DockStyle.Fill;
        tpSelect.Controls.Add(selectCommandTextFrame);
        selectParametersFrame.Dock = DockStyle.Fill;
        tpParameters.Controls.Add(selectParametersFrame);
        // InitializeForWebEnvironment has effect only if it is called before the first Init.
        if (webEnvironment)
          selectParametersFrame.InitializeForWebEnvironment();
      }
      IDbDataAdapter source = Component as IDbDataAdapter;
      // The constructor's table is used first, otherwise Component is tried as a table; an adapter
      // component still takes precedence over both.
      DbDataTable sourceTable = table ?? Component as DbDataTable;
      if (source != null) {
        // Copies are edited so that Cancel leaves the component as it was; a null command stays
        // null. When there is neither an adapter nor a table, the local commands keep their
        // previous values.
        localDataAdapter.SelectCommand = CloneCommand(source.SelectCommand);
        localDataAdapter.InsertCommand = CloneCommand(source.InsertCommand);
        localDataAdapter.UpdateCommand = CloneCommand(source.UpdateCommand);
        localDataAdapter.DeleteCommand = CloneCommand(source.DeleteCommand);
      }
      else if (sourceTable != null) {
        localDataAdapter.SelectCommand = CloneCommand(sourceTable.SelectCommand);
        localDataAdapter.InsertCommand = CloneCommand(sourceTable.InsertCommand);
        localDataAdapter.UpdateCommand = CloneCommand(sourceTable.UpdateCommand);
        localDataAdapter.DeleteCommand = CloneCommand(sourceTable.DeleteCommand);
      }
      // Copying may have left SelectCommand null; in that case a new one is created with the
      // suffix "SelectCommand".
      InitDataAdapter();
      // A table's select command, new or copied, runs on the table's connection when it has none.
      if (sourceTable != null && source == null && localDataAdapter.SelectCommand.Connection == null)
        localDataAdapter.SelectCommand.Connection = sourceTable.Connection;
      selectCommandTextFrame.Command = localDataAdapter.SelectCommand;
      selectCommandTextFrame.FillControls();
      selectParametersFrame.Command = localDataAdapter.SelectCommand;
      selectParametersFrame.FillControls();
      selectParametersFrame.ReadOnly = readOnly;
      btGenerate.Enabled = !readOnly;
      ShowGenerated();
    }

    /// <summary>
    /// Cloneable commands are copied whole; any other command becomes a new component with only the
    /// text, type and connection, without parameters.
    /// </summary>
    private IDbCommand CloneCommand(IDbCommand command)
    {
      if (command == null)
        return null;
      ICloneable cloneable = command as ICloneable;
      if (cloneable != null)
        return (IDbCommand)cloneable.Clone();
      IDbCommand copy = CreateCommandComponent(string.Empty);
      copy.CommandText = command.CommandText;
      copy.CommandType = command.CommandType;
      copy.Connection = command.Connection;
      return copy;
    }

    private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (selectCommandTextFrame == null)
        return;
      // Every tab switch first pulls the select text out of the frame, so the local command
      // matches what was typed.
      selectCommandTextFrame.GetFromControls();
      if (tabControl.SelectedTab == tpParameters) {
        // The flag is cleared before describing, so a failing description shows its warning once
        // instead of on every switch, and the frame shows the current parameter list.
        if (localDataAdapter.SelectCommand.CommandType == CommandType.StoredProcedure && selectCommandTextFrame.NeedRegenerateParams) {
          selectCommandTextFrame.NeedRegenerateParams = false;
          try {
            DescribeStoredProc(localDataAdapter.SelectCommand);
            selectParametersWereRefreshed = true;
          }
          catch (Exception ex) {
            MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        }
        selectParametersFrame.FillControls();
      }
    }

    /// <summary>
    /// Builds the chosen commands from the select command through the provider's builder.
    /// </summary>
    private void btGenerate_Click(object sender, EventArgs e)
    {
      selectCommandTextFrame.GetFromControls();
      IDbCommand select = localDataAdapter.SelectCommand;
      // Without select text there is nothing for the builder to derive commands from.
      if (select == null || Utils.IsEmpty(select.CommandText)) {
        MessageBox.Show("SelectCommand property is not specified.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }
      DbCommandBuilder builder = (DbCommandBuilder)commandBuilder;
      Cursor.Current = SqlCursors.WaitCursor;
      try {
        // The connection is opened if needed and left open. RefreshSchema discards the builder's
        // cached commands so they are built from the current select text.
        if (select.Connection != null && select.Connection.State != ConnectionState.Open)
          select.Connection.Open();
        builder.RefreshSchema();
        // The argument true makes parameter names follow column names. An unchecked box sets the
        // command to null, which removes an existing one.
        localDataAdapter.InsertCommand = cbInsert.Checked ? CopyGenerated(builder.GetInsertCommand(true)) : null;
        localDataAdapter.UpdateCommand = cbUpdate.Checked ? CopyGenerated(builder.GetUpdateCommand(true)) : null;
        localDataAdapter.DeleteCommand = cbDelete.Checked ? CopyGenerated(builder.GetDeleteCommand(true)) : null;
        Modified = true;
        ShowGenerated();
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// A command of the local adapter with the builder's text and parameters, so it stays valid
    /// when the builder is reset.
    /// </summary>
    private IDbCommand CopyGenerated(DbCommand generated)
    {
      // The empty suffix and the select command's connection make the copy a plain local command
      // that no longer depends on the builder.
      IDbCommand command = CreateCommandComponent(string.Empty);
      command.CommandText = generated.CommandText;
      command.CommandType = generated.CommandType;
      command.Connection = localDataAdapter.SelectCommand.Connection;
      foreach (IDataParameter parameter in generated.Parameters) {
        // Parameters that cannot be cloned get name, type, direction, source column and source
        // version only.
        IDbDataParameter copy = (IDbDataParameter)(parameter is ICloneable ? ((ICloneable)parameter).Clone() : null);
        if (copy == null) {
          copy = command.CreateParameter();
          copy.ParameterName = parameter.ParameterName;
          copy.DbType = parameter.DbType;
          copy.Direction = parameter.Direction;
          copy.SourceColumn = parameter.SourceColumn;
          copy.SourceVersion = parameter.SourceVersion;
        }
        command.Parameters.Add(copy);
      }
      return command;
    }

    /// <summary>
    /// For example, with no update command the box shows "UPDATE: (none)", and the three entries
    /// are separated by a blank line.
    /// </summary>
    private void ShowGenerated()
    {
      string[] lines = new string[] {
        "INSERT: " + (localDataAdapter.InsertCommand == null ? "(none)" : localDataAdapter.InsertCommand.CommandText),
        "UPDATE: " + (localDataAdapter.UpdateCommand == null ? "(none)" : localDataAdapter.UpdateCommand.CommandText),
        "DELETE: " + (localDataAdapter.DeleteCommand == null ? "(none)" : localDataAdapter.DeleteCommand.CommandText)
      };
      edGenerated.Text = string.Join(Environment.NewLine + Environment.NewLine, lines);
    }

    private void btPreview_Click(object sender, EventArgs e)
    {
      Preview();
    }

    /// <summary>
    /// Shows the rows of the local adapter's select command.
    /// </summary>
    protected virtual void Preview()
    {
      PreviewDataAdapter(null);
    }

    /// <summary>
    /// Shows the select command's rows; with no connection set the user picks one first.
    /// </summary>
    protected void PreviewDataAdapter(IIdeProject project)
    {
      try {
        selectCommandTextFrame.GetFromControls();
        selectParametersFrame.GetFromControls();
        // PickConnection is asked only when no connection is set; its false result ends the
        // preview without a message.
        if (localDataAdapter.SelectCommand.Connection == null && !PickConnection())
          return;
        IDbConnection connection = localDataAdapter.SelectCommand.Connection;
        // Covers an override of PickConnection that returns true without setting a connection.
        if (connection == null)
          throw new InvalidOperationException("Connection property has not been initialized");
        // The connection is opened if needed and left open after the preview.
        if (connection.State != ConnectionState.Open)
          connection.Open();
        ResultPreviewForm form = new ResultPreviewForm(localDataAdapter, Text, this, true);
        form.ShowPreview();
      }
      catch (Exception ex) {
        MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Copies the local commands to the edited adapter or table, through the property
    /// descriptors so the designer records the change.
    /// </summary>
    protected override bool AcceptChanges()
    {
      // In read-only mode nothing is written back and the base decides the result.
      if (readOnly)
        return base.AcceptChanges();
      selectCommandTextFrame.GetFromControls();
      selectParametersFrame.GetFromControls();
      // Here the constructor's table takes precedence over Component, unlike the adapter-first
      // order in Init.
      object target = (object)table ?? Component;
      if (target != null) {
        SetCommand(target, "SelectCommand", localDataAdapter.SelectCommand);
        SetCommand(target, "InsertCommand", localDataAdapter.InsertCommand);
        SetCommand(target, "UpdateCommand", localDataAdapter.UpdateCommand);
        SetCommand(target, "DeleteCommand", localDataAdapter.DeleteCommand);
      }
      return base.AcceptChanges();
    }

    /// <summary>
    /// A new command goes on the design surface as a hidden component named after the edited
    /// component and the property, so the form's code creates it; the hidden one it replaces goes.
    /// </summary>
    private void SetCommand(object target, string name, IDbCommand command)
    {
      PropertyDescriptor property = TypeDescriptor.GetProperties(target)[name];
      // Missing or read-only properties are skipped without an error, and so are commands of the
      // wrong type, so the other three commands are still written.
      if (property == null || property.IsReadOnly)
        return;
      if (command != null && !property.PropertyType.IsInstanceOfType(command))
        return;
      IComponent old = property.GetValue(target) as IComponent;
      IComponent component = command as IComponent;
      // Only unsited commands are added. They are hidden and named from the owner's site name plus
      // the property, for example "dataAdapter1" + "SelectCommand", made unique by DesignUtils.
      if (component != null && component.Site == null && Form != null) {
        TypeDescriptor.GetProperties(component)["DesignTimeVisible"].SetValue(component, false);
        IComponent owner = target as IComponent;
        Form.Add(component, DesignUtils.GetUniqueSiteName(DesignerHost, (owner != null && owner.Site != null ? owner.Site.Name : string.Empty) + name, true));
      }
      property.SetValue(target, command);
      // The old command is removed only when it was replaced, is sited and is hidden, so visible
      // commands the user placed stay on the surface. Removal comes after the property already
      // points at the new command.
      if (old != null && old != component && old.Site != null && !(bool)TypeDescriptor.GetProperties(old)["DesignTimeVisible"].GetValue(old))
        old.Site.Container.Remove(old);
    }
  }
}
