/*
 * The DataSet wizard. DbDswHelperService is the provider's side of it: it creates the provider's
 * objects, reads schema collections and generates update commands; RunWizard (the adapter
 * designer's "DataSet Wizard..." verb calls it by reflection) opens DataSetWizard. The wizard asks
 * for a connection (from the design surface or a new one), lets the user check tables and views of
 * one or all schemas, and on Finish builds a provider DataSet with one provider table per checked
 * object (select command, schema and insert/update/delete commands) and adds it to the design
 * surface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Design.DataSetWizard
{
  /// <summary>
  /// Gives a form opened by the wizard the wizard's connections and lets it add one.
  /// </summary>
  public interface IDswConnectionsProvider
  {
    ArrayList GetConnections();
    void AddConnection(string titlePattern, DesignConnection designConnection);
  }

  /// <summary>
  /// The provider's services for the DataSet wizard.
  /// </summary>
  public abstract class DbDswHelperService
  {
    public abstract string GeneratorName { get; }
    public abstract DataSet CreateDataSet();
    public abstract DataTable CreateDataTable();
    public abstract string ProviderPrefix { get; }
    public abstract void ConvertSelectCommand(IDbCommand command);
    public abstract void DeriveParameters(IDbCommand command);
    /// <summary>
    /// The schemas under a connection node, in a table with a "Name" column.
    /// </summary>
    public abstract DataTable ExpandConnectionNode(IDbConnection connection, bool expandAll);
    public abstract string QuoteName(string val);
    public abstract bool ShowViews(IDbConnection connection);
    public abstract bool ShowProcedures(IDbConnection connection);
    public abstract bool ShowFunctions(IDbConnection connection);
    public abstract Component CreateConnection();
    public abstract IDbCommand CreateCommand(string commandText, IDbConnection connection);
    public abstract IComponent CreateDataAdapter(IDbCommand selectCommand);
    public abstract string GetDatabaseName(IDbConnection connection);
    public abstract bool IsDbCurrent(IDbConnection connection, string database);
    public abstract void ParseName(string fullName, string defaultSchema, out string schema, out string dbObject);
    public abstract void ParseUnquotedName(string fullName, string defaultSchema, out string schema, out string dbObject);
    public abstract void PrepareAdapters(IDbDataAdapter[] adapters);
    public abstract void PrepareDataSet(DataSet dataSet);
    public abstract DbCommandBuilder CreateCommandBuilder(IDbDataAdapter adapter);
    public abstract DataAdapterEditorForm CreateDataAdapterEditorForm(DataSetWizard wizard, string tableName, bool hideUpdate);
    public abstract ConnectionEditorForm CreateConnectionEditorForm();
    /// <summary>
    /// A schema collection ("Tables", "Views", "Columns"...) with the object name in "Name".
    /// </summary>
    public abstract DataTable GetSchema(IDbConnection connection, string collectionName, string[] restrictionValues);
    public abstract bool UseSchemaInsteadOfDatabase { get; }
    public abstract Type DataSetType { get; }
    public abstract string ProviderName { get; }
    public abstract string AssemblyName { get; }
    public abstract string HelpPrefix { get; }
    public abstract Type ConnectionType { get; }
    public abstract Type DataAdapterType { get; }
    public abstract Type CommandBuilderType { get; }
    public abstract string CommandName { get; }
    public abstract string DataAdapterName { get; }
    public abstract string CommandBuilderName { get; }
    public abstract string RemovePassword(string connectionString);
    public abstract bool IsFatalException(Exception ex);
    public abstract string ConnectionName { get; }
    public abstract ConnectionHelperService CreateConnectionHelper(IServiceProvider serviceProvider, IIdeProject project);
    public abstract bool CompareConnectionStrings(string connString1, string connString2);
    public abstract string InvariantProviderName { get; }
    public abstract void GenerateUpdateCommands(IDbDataAdapter adapter, RefreshRowMode refreshRowMode, ConflictOption conflictOption);
    public abstract Type ProviderFactoryType { get; }
    public abstract string DbToolsProviderGuid { get; }
    public abstract string ProviderGuid { get; }

    /// <summary>
    /// Opens the wizard for a component of a design surface and returns the DataSet it built, or
    /// null when it was cancelled.
    /// </summary>
    public DataSet RunWizard(object designer, IComponent component)
    {
      ISite site = component == null ? null : component.Site;
      IDesignerHost host = site == null ? null : (IDesignerHost)site.GetService(typeof(IDesignerHost));
      DataSetWizard wizard = new DataSetWizard(this, component);
      if (wizard.ShowWizard(host, IdeFactory.CreateProject(site), null) != DialogResult.OK)
        return null;
      return wizard.Result;
    }

    public static ArrayList GetWizardConnections(DataSetWizard wizard)
    {
      return wizard.Connections;
    }

    public static void AddWizardConnection(DataSetWizard wizard, string titlePattern, DesignConnection designConnection)
    {
      wizard.AddConnection(titlePattern, designConnection);
    }
  }

  /// <summary>
  /// The wizard: connection page, objects page, DataSet page.
  /// </summary>
  public class DataSetWizard : DesignWizard
  {
    private readonly DbDswHelperService provider;
    private readonly IComponent component;
    private readonly Container container = new Container();
    private readonly ArrayList connections = new ArrayList();
    private readonly List<string[]> selectedObjects = new List<string[]>();
    private DbConnection connection;
    private string dataSetName;
    private DataSet result;

    public DataSetWizard(DbDswHelperService provider, IComponent component)
    {
      this.provider = provider;
      this.component = component;
    }

    public DbDswHelperService Provider
    {
      get { return provider; }
    }

    /// <summary>
    /// Holds the components the wizard's forms create.
    /// </summary>
    public IContainer Container
    {
      get { return container; }
    }

    /// <summary>
    /// The connections to choose from (DesignConnection items).
    /// </summary>
    public ArrayList Connections
    {
      get { return connections; }
    }

    public DbConnection Connection
    {
      get { return connection; }
      set { connection = value; }
    }

    /// <summary>
    /// The checked objects as { schema, name } pairs.
    /// </summary>
    public List<string[]> SelectedObjects
    {
      get { return selectedObjects; }
    }

    public string DataSetName
    {
      get { return dataSetName; }
      set { dataSetName = value; }
    }

    public DataSet Result
    {
      get { return result; }
    }

    /// <summary>
    /// Adds a connection with a caption made from titlePattern and a free number.
    /// </summary>
    public void AddConnection(string titlePattern, DesignConnection designConnection)
    {
      string name = designConnection.Name;
      if (Utils.IsEmpty(name)) {
        int i = 1;
        while (FindConnection(string.Format(titlePattern, i)) != null)
          i++;
        name = string.Format(titlePattern, i);
      }
      connections.Add(new DesignConnection(designConnection.ConnectionString, name, designConnection.PropertyReference,
        designConnection.SourceType, designConnection.StoredConnectionStringName, designConnection.ConnectionComponent));
    }

    private DesignConnection FindConnection(string name)
    {
      foreach (DesignConnection c in connections)
        if (c.Name == name)
          return c;
      return null;
    }

    /// <summary>
    /// The connections of the design surface, the one of the edited component first.
    /// </summary>
    private void CollectConnections()
    {
      connections.Clear();
      IDbDataAdapter adapter = component as IDbDataAdapter;
      DbConnection own = adapter != null && adapter.SelectCommand != null ? adapter.SelectCommand.Connection as DbConnection : null;
      if (own != null)
        AddComponentConnection(own);
      if (DesignerHost != null)
        foreach (IComponent c in DesignerHost.Container.Components)
          if (provider.ConnectionType.IsInstanceOfType(c) && c != own)
            AddComponentConnection((DbConnection)c);
    }

    private void AddComponentConnection(DbConnection c)
    {
      string name = c.Site != null ? c.Site.Name : provider.ConnectionName;
      connections.Add(new DesignConnection(c.ConnectionString, name, null, SourceType.Inline, null, c));
    }

    protected override WizardPageBase AddPages(ArrayList pages)
    {
      base.AddPages(pages);
      Parent.Text = "DataSet Wizard - " + provider.ProviderName;
      ((Form)Parent).FormBorderStyle = FormBorderStyle.FixedDialog;
      CollectConnections();
      pages.Add(new DswConnectionPage(this));
      pages.Add(new DswObjectsPage(this));
      pages.Add(new DswDataSetPage(this));
      return (WizardPageBase)pages[0];
    }

    /// <summary>
    /// Builds the DataSet from the checked objects and adds it to the design surface.
    /// </summary>
    public override void Finish()
    {
      Cursor.Current = Cursors.WaitCursor;
      try {
        result = BuildDataSet();
        if (DesignerHost != null)
          DesignerHost.Container.Add(result, FreeName(DesignerHost.Container, result.DataSetName));
      }
      catch (Exception ex) {
        ShowErrorMessage(ex.Message);
        return;
      }
      finally {
        Cursor.Current = Cursors.Default;
      }
      base.Finish();
    }

    public DataSet BuildDataSet()
    {
      DataSet dataSet = provider.CreateDataSet();
      if (!Utils.IsEmpty(dataSetName))
        dataSet.DataSetName = dataSetName;
      List<IDbDataAdapter> adapters = new List<IDbDataAdapter>();
      foreach (string[] item in selectedObjects) {
        string text = "SELECT * FROM " + (Utils.IsEmpty(item[0]) ? "" : provider.QuoteName(item[0]) + ".") + provider.QuoteName(item[1]);
        IDbCommand command = provider.CreateCommand(text, connection);
        provider.ConvertSelectCommand(command);
        IDbDataAdapter adapter = (IDbDataAdapter)provider.CreateDataAdapter(command);
        DataTable table = provider.CreateDataTable();
        table.TableName = UniqueTableName(dataSet, item[1]);
        ((DbDataAdapter)adapter).FillSchema(table, SchemaType.Source);
        provider.GenerateUpdateCommands(adapter, default(RefreshRowMode), ConflictOption.OverwriteChanges);
        DbDataTable dbTable = table as DbDataTable;
        if (dbTable != null) {
          dbTable.Connection = connection;
          dbTable.SelectCommand = (DbCommand)adapter.SelectCommand;
          dbTable.InsertCommand = (DbCommand)adapter.InsertCommand;
          dbTable.UpdateCommand = (DbCommand)adapter.UpdateCommand;
          dbTable.DeleteCommand = (DbCommand)adapter.DeleteCommand;
        }
        dataSet.Tables.Add(table);
        adapters.Add(adapter);
      }
      provider.PrepareAdapters(adapters.ToArray());
      provider.PrepareDataSet(dataSet);
      return dataSet;
    }

    private static string UniqueTableName(DataSet dataSet, string name)
    {
      string result = name;
      for (int i = 1; dataSet.Tables.Contains(result); i++)
        result = name + i.ToString();
      return result;
    }

    private static string FreeName(IContainer container, string baseName)
    {
      if (container.Components[baseName] == null)
        return baseName;
      int i = 1;
      while (container.Components[baseName + i.ToString()] != null)
        i++;
      return baseName + i.ToString();
    }
  }

  /// <summary>
  /// Step 1: the connection the objects are read through.
  /// </summary>
  class DswConnectionPage : InteriorPage
  {
    private ComboBox cbConnection;
    private Button btNew;
    private Label lbInfo;

    public DswConnectionPage(DataSetWizard wizard)
      : base(wizard)
    {
      lbHeaderTitle.Text = "Choose a data connection";
      lbHeaderSubtitle.Text = "Select the connection the wizard reads the database objects through.";
      Label label = new Label();
      label.Text = "Connection:";
      label.Location = new Point(22, 20);
      label.AutoSize = true;
      cbConnection = new ComboBox();
      cbConnection.Name = "cbConnection";
      cbConnection.DropDownStyle = ComboBoxStyle.DropDownList;
      cbConnection.Location = new Point(22, 40);
      cbConnection.Size = new Size(360, 21);
      cbConnection.SelectedIndexChanged += delegate { ShowInfo(); };
      btNew = new Button();
      btNew.Text = "New...";
      btNew.Location = new Point(392, 39);
      btNew.Size = new Size(75, 23);
      btNew.Click += new EventHandler(btNew_Click);
      lbInfo = new Label();
      lbInfo.Location = new Point(22, 76);
      lbInfo.Size = new Size(445, 80);
      pnPage.Controls.AddRange(new Control[] { label, cbConnection, btNew, lbInfo });
    }

    DataSetWizard GetWizard()
    {
      return (DataSetWizard)Wizard;
    }

    private void FillConnections()
    {
      object selected = cbConnection.SelectedItem;
      cbConnection.Items.Clear();
      foreach (DesignConnection c in GetWizard().Connections)
        cbConnection.Items.Add(c);
      if (selected != null && cbConnection.Items.Contains(selected))
        cbConnection.SelectedItem = selected;
      else if (cbConnection.Items.Count > 0)
        cbConnection.SelectedIndex = 0;
    }

    private void ShowInfo()
    {
      DesignConnection c = cbConnection.SelectedItem as DesignConnection;
      lbInfo.Text = c == null ? "" : GetWizard().Provider.RemovePassword(c.ConnectionString);
    }

    private void btNew_Click(object sender, EventArgs e)
    {
      DataSetWizard wizard = GetWizard();
      DbConnection newConnection = (DbConnection)wizard.Provider.CreateConnection();
      ConnectionEditorForm form = wizard.Provider.CreateConnectionEditorForm();
      form.Component = newConnection;
      form.DesignerHost = wizard.DesignerHost;
      if (form.ShowDialog() != DialogResult.OK)
        return;
      wizard.AddConnection(wizard.Provider.ConnectionName + "{0}", new DesignConnection(newConnection.ConnectionString, null, null, SourceType.Inline, null, newConnection));
      FillConnections();
      cbConnection.SelectedIndex = cbConnection.Items.Count - 1;
    }

    protected override bool OnActivate(bool forward)
    {
      FillConnections();
      return base.OnActivate(forward);
    }

    /// <summary>
    /// Opens the chosen connection (when it is not open yet) before the objects page reads it.
    /// </summary>
    protected override bool OnDeactivate(bool forward)
    {
      if (!forward)
        return base.OnDeactivate(forward);
      DesignConnection c = cbConnection.SelectedItem as DesignConnection;
      if (c == null) {
        Wizard.ShowErrorMessage("Choose a connection.");
        return false;
      }
      try {
        DbConnection conn = c.ConnectionComponent;
        if (conn == null) {
          conn = (DbConnection)GetWizard().Provider.CreateConnection();
          conn.ConnectionString = c.ConnectionString;
        }
        if (conn.State != ConnectionState.Open)
          conn.Open();
        GetWizard().Connection = conn;
      }
      catch (Exception ex) {
        Wizard.ShowErrorMessage(ex.Message);
        return false;
      }
      return base.OnDeactivate(forward);
    }
  }

  /// <summary>
  /// Step 2: the tables and views to put into the DataSet, by schema.
  /// </summary>
  class DswObjectsPage : InteriorPage
  {
    private TreeView tvObjects;
    private CheckBox cbAllSchemas;
    private IDbConnection filledFor;

    public DswObjectsPage(DataSetWizard wizard)
      : base(wizard)
    {
      lbHeaderTitle.Text = "Choose database objects";
      lbHeaderSubtitle.Text = "Check the tables and views the DataSet gets a table for.";
      tvObjects = new TreeView();
      tvObjects.Name = "tvObjects";
      tvObjects.CheckBoxes = true;
      tvObjects.Location = new Point(22, 12);
      tvObjects.Size = new Size(456, 200);
      tvObjects.AfterCheck += new TreeViewEventHandler(tvObjects_AfterCheck);
      cbAllSchemas = new CheckBox();
      cbAllSchemas.Name = "cbAllSchemas";
      cbAllSchemas.Text = "Show all schemas";
      cbAllSchemas.Location = new Point(22, 218);
      cbAllSchemas.Size = new Size(200, 20);
      cbAllSchemas.CheckedChanged += delegate { FillTree(); };
      pnPage.Controls.AddRange(new Control[] { tvObjects, cbAllSchemas });
    }

    DataSetWizard GetWizard()
    {
      return (DataSetWizard)Wizard;
    }

    public TreeView Objects
    {
      get { return tvObjects; }
    }

    private void FillTree()
    {
      DataSetWizard wizard = GetWizard();
      DbDswHelperService provider = wizard.Provider;
      IDbConnection conn = wizard.Connection;
      tvObjects.BeginUpdate();
      try {
        tvObjects.Nodes.Clear();
        foreach (DataRow schemaRow in provider.ExpandConnectionNode(conn, cbAllSchemas.Checked).Rows) {
          string schema = schemaRow["Name"] as string;
          TreeNode schemaNode = tvObjects.Nodes.Add(schema);
          AddObjects(schemaNode.Nodes.Add("Tables"), schema, "Tables");
          if (provider.ShowViews(conn))
            AddObjects(schemaNode.Nodes.Add("Views"), schema, "Views");
          schemaNode.Expand();
        }
      }
      finally {
        tvObjects.EndUpdate();
      }
      filledFor = conn;
    }

    private void AddObjects(TreeNode parent, string schema, string collection)
    {
      DataTable objects = GetWizard().Provider.GetSchema(GetWizard().Connection, collection, new string[] { schema });
      foreach (DataRow row in objects.Rows) {
        TreeNode node = parent.Nodes.Add(row["Name"] as string);
        node.Tag = new string[] { schema, row["Name"] as string };
      }
    }

    private void tvObjects_AfterCheck(object sender, TreeViewEventArgs e)
    {
      if (e.Action == TreeViewAction.Unknown)
        return;
      foreach (TreeNode child in e.Node.Nodes) {
        child.Checked = e.Node.Checked;
        foreach (TreeNode leaf in child.Nodes)
          leaf.Checked = e.Node.Checked;
      }
    }

    protected override bool OnActivate(bool forward)
    {
      try {
        if (filledFor != GetWizard().Connection)
          FillTree();
      }
      catch (Exception ex) {
        Wizard.ShowErrorMessage(ex.Message);
        return false;
      }
      return base.OnActivate(forward);
    }

    protected override bool OnDeactivate(bool forward)
    {
      List<string[]> selected = GetWizard().SelectedObjects;
      selected.Clear();
      foreach (TreeNode schemaNode in tvObjects.Nodes)
        foreach (TreeNode kindNode in schemaNode.Nodes)
          foreach (TreeNode node in kindNode.Nodes)
            if (node.Checked)
              selected.Add((string[])node.Tag);
      if (forward && selected.Count == 0) {
        Wizard.ShowErrorMessage("Check at least one table or view.");
        return false;
      }
      return base.OnDeactivate(forward);
    }
  }

  /// <summary>
  /// Step 3: the name of the DataSet and the list of its tables.
  /// </summary>
  class DswDataSetPage : InteriorPage
  {
    private TextBox edName;
    private ListBox lbTables;

    public DswDataSetPage(DataSetWizard wizard)
      : base(wizard)
    {
      lbHeaderTitle.Text = "DataSet";
      lbHeaderSubtitle.Text = "Name the DataSet; Finish creates it with a table for each object.";
      Label label = new Label();
      label.Text = "DataSet name:";
      label.Location = new Point(22, 16);
      label.AutoSize = true;
      edName = new TextBox();
      edName.Name = "edName";
      edName.Location = new Point(22, 36);
      edName.Size = new Size(300, 20);
      lbTables = new ListBox();
      lbTables.Name = "lbTables";
      lbTables.Location = new Point(22, 68);
      lbTables.Size = new Size(456, 160);
      pnPage.Controls.AddRange(new Control[] { label, edName, lbTables });
    }

    DataSetWizard GetWizard()
    {
      return (DataSetWizard)Wizard;
    }

    protected override bool OnActivate(bool forward)
    {
      DataSetWizard wizard = GetWizard();
      if (Utils.IsEmpty(edName.Text))
        edName.Text = Utils.IsEmpty(wizard.DataSetName) ? wizard.Provider.ProviderPrefix.ToLowerInvariant() + "DataSet" : wizard.DataSetName;
      lbTables.Items.Clear();
      foreach (string[] item in wizard.SelectedObjects)
        lbTables.Items.Add(Utils.IsEmpty(item[0]) ? item[1] : item[0] + "." + item[1]);
      return base.OnActivate(forward);
    }

    protected override bool OnDeactivate(bool forward)
    {
      GetWizard().DataSetName = edName.Text.Trim();
      return base.OnDeactivate(forward);
    }
  }
}
