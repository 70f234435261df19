/*
 * Designers of the connection, command, adapter, loader and monitor components. ConnectionDesigner
 * keeps the DesignConnection of a connection component; DbConnectionDesigner adds the Connect verb
 * (the provider's connect form) and the licence information verb. CommandDesigner maps the
 * provider's hooks onto DbCommandDesigner. DataAdapterDesigner fills a DataSet from an adapter and
 * runs the DataSet wizard. DbLoaderDesigner creates the loader's columns; DbMonitorDesigner turns
 * a monitor on while it is designed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  public abstract class ConnectionDesigner : CRComponentDesigner
  {
    private DesignConnection designConnection;

    /// <summary>
    /// The component as the connection editor form edits it; built on first read.
    /// </summary>
    public DesignConnection DesignConnection
    {
      get
      {
        DbConnection connection = (DbConnection)Component;
        if (designConnection == null)
          designConnection = new DesignConnection(connection.ConnectionString,
            Component.Site != null ? Component.Site.Name : null, null, SourceType.Inline, null, connection);
        else
          designConnection.ConnectionString = connection.ConnectionString;
        return designConnection;
      }
    }

    protected abstract ConnectionHelperService ConnectionHelperService { get; }
  }

  public abstract class DbConnectionDesigner : ConnectionDesigner
  {
    private const string ConnectVerbName = "Connect...";
    private const string LicenseVerbName = "License Information...";

    protected abstract Form CreateConnectForm();

    protected virtual void OnLicenseInformation(object sender, EventArgs e)
    {
    }

    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      verbs.Add(new DesignerVerb(ConnectVerbName, new EventHandler(OnConnect)));
      verbs.Add(new DesignerVerb(LicenseVerbName, new EventHandler(OnLicenseInformation)));
    }

    /// <summary>
    /// Shows the connect form; OK means the form has written new settings to the component.
    /// </summary>
    protected void OnConnect(object sender, EventArgs e)
    {
      using (Form form = CreateConnectForm()) {
        if (form.ShowDialog() == DialogResult.OK)
          ComponentChanged();
      }
    }

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        if (base.ActionLists.Count == 0)
          base.ActionLists.Add(new ConnectionActionList(this));
        return base.ActionLists;
      }
    }

    private class ConnectionActionList : DbDesignerActionList
    {
      public ConnectionActionList(DbConnectionDesigner designer)
        : base(designer)
      {
      }

      public override DesignerActionItemCollection GetSortedActionItems()
      {
        DesignerActionItemCollection items = new DesignerActionItemCollection();
        items.Add(new DesignerActionMethodItem(this, "OnConnect", ConnectVerbName, "", "Connect to the server", false));
        return items;
      }

      public void OnConnect()
      {
        try {
          ((DbConnectionDesigner)designer).OnConnect(this, EventArgs.Empty);
        }
        catch (Exception ex) {
          MessageBox.Show(ex.Message, Component == null ? string.Empty : Component.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }
  }

  /// <summary>
  /// The provider's command designer names its hooks GetDesignerForm, GetDataAdapter and
  /// DeriveParameters; they serve DbCommandDesigner's editor form, preview adapter and stored
  /// procedure description.
  /// </summary>
  internal abstract class CommandDesigner : DbCommandDesigner
  {
    protected ComponentEventMonitor eventMonitor;

    protected abstract Form GetDesignerForm();

    protected abstract IDbDataAdapter GetDataAdapter();

    public virtual void DeriveParameters(IDbCommand command)
    {
    }

    protected override Form CreateCommandEditorForm()
    {
      return GetDesignerForm();
    }

    protected override IDbDataAdapter CreateAdapter()
    {
      return GetDataAdapter();
    }

    public override void DescribeStoredProc(IDbCommand command)
    {
      DeriveParameters(command);
    }
  }

  /// <summary>
  /// Adapter designer: its verbs fill a DataSet chosen on the design surface and run the DataSet
  /// wizard through the provider's wizard service.
  /// </summary>
  public abstract class DataAdapterDesigner : CRComponentDesigner
  {
    protected abstract Form CreateDataAdapterEditorForm();

    protected abstract object CreateCommandBuilder(object dataAdapter);

    protected abstract IDbCommand CreateCommand();

    /// <summary>
    /// Assembly-qualified name of the provider's DataSet wizard service.
    /// </summary>
    protected abstract string DswHelperServiceFullName { get; }

    /// <summary>
    /// Fills the table's schema from the adapter's select command. Returns null when it worked,
    /// otherwise the error.
    /// </summary>
    protected Exception RefreshSchema(Component adapter)
    {
      IDbDataAdapter dataAdapter = adapter as IDbDataAdapter;
      if (dataAdapter == null || dataAdapter.SelectCommand == null)
        return new InvalidOperationException("SelectCommand property is not specified.");
      try {
        DataSet schema = new DataSet();
        ((IDataAdapter)dataAdapter).FillSchema(schema, SchemaType.Mapped);
        return null;
      }
      catch (Exception ex) {
        return ex;
      }
    }

    /// <summary>
    /// Fills the first DataSet of the design surface (or a new one, shown in the preview form)
    /// from the adapter.
    /// </summary>
    protected void OnFillDataSet(object sender, EventArgs e)
    {
      IDataAdapter adapter = (IDataAdapter)Component;
      IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
      DataSet target = null;
      if (host != null)
        foreach (IComponent component in host.Container.Components)
          if (component is DataSet) {
            target = (DataSet)component;
            break;
          }
      Cursor.Current = SqlCursors.WaitCursor;
      try {
        if (target == null) {
          target = new DataSet();
          adapter.Fill(target);
          using (DataPreviewForm form = new DataPreviewForm(target))
            form.ShowDialog();
        }
        else {
          int rows = adapter.Fill(target);
          if (ccs != null)
            ccs.OnComponentChanged(target, null, null, null);
          MessageBox.Show(string.Format("{0} row(s) were filled into {1}.", rows, target.Site != null ? target.Site.Name : target.DataSetName),
            Component.Site.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
      }
      finally {
        Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Sets the command's connection to one the user picks from the owner's wizard connections
    /// (when the owner is an IDswConnectionsProvider) or from the design surface; with always
    /// false a command that has a connection keeps it.
    /// </summary>
    public static bool PickConnection(IDbCommand command, bool always, Form owner)
    {
      if (command == null)
        return false;
      if (!always && command.Connection != null)
        return true;
      ArrayList choices = new ArrayList();
      DataSetWizard.IDswConnectionsProvider provider = owner as DataSetWizard.IDswConnectionsProvider;
      if (provider != null)
        foreach (DesignConnection c in provider.GetConnections())
          if (c.ConnectionComponent != null)
            choices.Add(c.ConnectionComponent);
      ComponentEditorForm editor = owner as ComponentEditorForm;
      if (choices.Count == 0 && editor != null && editor.DesignerHost != null)
        foreach (IComponent component in editor.DesignerHost.Container.Components)
          if (component is IDbConnection)
            choices.Add(component);
      if (choices.Count == 0)
        return false;
      using (Form form = new Form()) {
        form.Text = "Select Connection";
        form.ClientSize = new Size(300, 200);
        form.StartPosition = FormStartPosition.CenterParent;
        ListBox list = new ListBox();
        list.Dock = DockStyle.Fill;
        foreach (IComponent c in choices)
          list.Items.Add(c.Site != null ? c.Site.Name : c.ToString());
        list.SelectedIndex = 0;
        list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
        Button ok = new Button();
        ok.Text = "OK";
        ok.Dock = DockStyle.Bottom;
        ok.DialogResult = DialogResult.OK;
        form.Controls.Add(list);
        form.Controls.Add(ok);
        form.AcceptButton = ok;
        if (choices.Count > 1 && form.ShowDialog(owner) != DialogResult.OK)
          return false;
        command.Connection = (IDbConnection)choices[list.SelectedIndex];
      }
      return true;
    }

    protected void OnGenerateDataSet(object sender, EventArgs e)
    {
      OnDataSetWizard(sender, e);
    }

    /// <summary>
    /// Runs the provider's DataSet wizard service; its type is found by DswHelperServiceFullName.
    /// </summary>
    protected void OnDataSetWizard(object sender, EventArgs e)
    {
      Type serviceType = Type.GetType(DswHelperServiceFullName, false);
      // When the name does not resolve, the designer's own assembly is asked for the type.
      if (serviceType == null)
        serviceType = GetType().Assembly.GetType(DswHelperServiceFullName.Split(',')[0].Trim(), false);
      if (serviceType == null)
        throw new TypeLoadException("DataSet Wizard is not available.");
      object service = Activator.CreateInstance(serviceType, true);
      MethodInfo run = serviceType.GetMethod("RunWizard", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (run == null)
        throw new MissingMethodException(serviceType.FullName, "RunWizard");
      run.Invoke(service, new object[] { this, Component });
    }
  }

  /// <summary>
  /// Designer of the loader components: the "Create columns" verb reads the target table's columns.
  /// </summary>
  public abstract class DbLoaderDesigner : CRComponentDesigner
  {
    protected abstract void OnCreateColumns(object sender, EventArgs e);

    /// <summary>
    /// Table names for the TableName drop-down.
    /// </summary>
    public abstract ArrayList GetTables(bool allSchemas);

    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      verbs.Add(new DesignerVerb("Create columns", new EventHandler(OnCreateColumns)));
    }
  }

  /// <summary>
  /// Designer of the monitor components: a monitor placed on a designer is active, so the
  /// application it is built into traces without further code.
  /// </summary>
  public abstract class DbMonitorDesigner : CRComponentDesigner
  {
    public override void InitializeNewComponent(IDictionary defaultValues)
    {
      base.InitializeNewComponent(defaultValues);
      PropertyDescriptor active = TypeDescriptor.GetProperties(Component)["IsActive"];
      if (active != null && !active.IsReadOnly)
        active.SetValue(Component, true);
    }
  }
}
