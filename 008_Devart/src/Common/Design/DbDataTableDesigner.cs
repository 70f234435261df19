/*
 * Provides the design-time behavior of a DbDataTable: smart-tag and verb commands to configure the
 * table, preview its data in a clone and generate columns, plus grouping and cleanup of the
 * table's sited columns and hidden commands. When the table's connection or select command is only
 * recorded as a ComponentReferences link, SubscribeForConnectionAdded hooks the static
 * GlobalComponentsCache.ComponentAdded event. OnComponentAdded then assigns the arriving component
 * whose key matches a link and reopens the table once both connection and select command are
 * resolved. Column generation clears the schema if needed, invokes a nonpublic CreateColumns
 * through reflection, sites the new columns in the host container and prunes stale column
 * mappings. Initialize must run before SubscribeForConnectionAdded, because it builds the handler
 * that the subscription uses.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Devart.Common;

namespace Devart.Common.Design
{
  internal abstract partial class DbDataTableDesigner : CRComponentDesigner
  {
    /// <summary>
    /// Only builds the delegate; nothing is subscribed here, so a table with resolved references
    /// never listens to the global cache.
    /// </summary>
    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      componentAddedHandler = new ComponentAddedEventHandler(OnComponentAdded);
    }
    protected override void Dispose(bool disposing)
    {
      // IMPORTANT: Call the base class's Dispose method.
      base.Dispose(disposing);
      // Detaches this designer from the static event so the cache does not keep calling a disposed
      // designer.
      GlobalComponentsCache.ComponentAdded -= componentAddedHandler;
    }
    /// <summary>
    /// OnConfigureDataTable shows the returned form modally and disposes it afterwards.
    /// </summary>
    protected abstract Form CreateDbDataTableEditorForm(DbDataTable dbDataTable, IDesignerHost designerHost);
    protected abstract IDbCommand CreateCommand();
    
    private const string menuConfigureDataTable = "Configure Data Table...";
    private const string menuPreviewDesignData = "Preview Data...";
    /// <summary>
    /// Returns the table's sited columns and hidden commands so the host treats them as parts of
    /// the table; falls back to the base set when none qualify.
    /// </summary>
    public override ICollection AssociatedComponents
    {
      get
      {
        DbDataTable dataTable = Component as DbDataTable;
        if (dataTable != null) {
          ArrayList result = new ArrayList();
          AddAssociatedComponents(result, dataTable);
          if (result.Count > 0)
            return result;
        }
        return base.AssociatedComponents;
      }
    }
    /// <summary>
    /// Columns qualify only when sited in the table's container; each of the four commands
    /// qualifies only if it is a DbCommandBase, hidden at design time and sited in the same
    /// container. The table must belong to a container, since its Components collection is read for
    /// every candidate.
    /// </summary>
    public static void AddAssociatedComponents(ArrayList list, DataTable dataTable)
    {
      IContainer container = dataTable.Container;
      foreach (DataColumn column in dataTable.Columns) {
        if (DesignUtils.ContainsSite(container.Components, column))
          list.Add(column);
      }
      DbDataTable dbDataTable = dataTable as DbDataTable;
      if (dbDataTable != null) {
        DbCommandBase dbCommand = dbDataTable.SelectCommand as DbCommandBase;
        if (dbCommand != null && !dbCommand.DesignTimeVisible && DesignUtils.ContainsSite(container.Components, dbCommand))
          list.Add(dbCommand);
        dbCommand = dbDataTable.InsertCommand as DbCommandBase;
        if (dbCommand != null && !dbCommand.DesignTimeVisible && DesignUtils.ContainsSite(container.Components, dbCommand))
          list.Add(dbCommand);
        dbCommand = dbDataTable.UpdateCommand as DbCommandBase;
        if (dbCommand != null && !dbCommand.DesignTimeVisible && DesignUtils.ContainsSite(container.Components, dbCommand))
          list.Add(dbCommand);
        dbCommand = dbDataTable.DeleteCommand as DbCommandBase;
        if (dbCommand != null && !dbCommand.DesignTimeVisible && DesignUtils.ContainsSite(container.Components, dbCommand))
          list.Add(dbCommand);
      }
    }

    /// <summary>
    /// ShouldSerializeValue is true when the property holds a value that would be persisted, so a
    /// null property can still count as set. The named property must exist on the component, or the
    /// lookup yields null.
    /// </summary>
    private bool IsComponentPropertySet(IComponent component, string propertyName)
    {
      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
      PropertyDescriptor property = properties[propertyName];
      return property.ShouldSerializeValue(component);
    }
    
    /// <summary>
    /// Rates the connection source and the select command as 1 (assigned), 0 (null but
    /// serializable) or -1 (absent). The connection is looked for on the table, then on its select
    /// command, then on an owning DbDataSet. Example: table Connection null, SelectCommand with a
    /// connection gives 1 and 1, so the result is 1.
    /// </summary>
    public int GetConnectionPriority(DbDataTable dataTable)
    {
      const int strongConnection = 1;
      const int weakConnection = 0;
      const int noConnection = -1;
      // Both start at noConnection, so the two following blocks always run.
      int oXConn = -1;
      int oSelCon = -1;
      if (oXConn == noConnection)
      {
        if (dataTable.Connection != null)
          oXConn = strongConnection;
        else if (IsComponentPropertySet(dataTable, "Connection"))
          oXConn = weakConnection;
      }
      if (oSelCon == noConnection)
      {
        if (dataTable.SelectCommand != null)
          oSelCon = strongConnection;
        else if (IsComponentPropertySet(dataTable, "SelectCommand"))
          oSelCon = weakConnection;
      }
      // The select command's connection is consulted only when the table has no connection of
      // either kind.
      if (oXConn == noConnection && dataTable.SelectCommand != null)
      {
        if (((DbDataTable)dataTable).SelectCommand.Connection != null)
          oXConn = strongConnection;
        else if (IsComponentPropertySet(dataTable.SelectCommand, "Connection"))
          oXConn = weakConnection;
      }
      // The DataSet is consulted last, and only when it is a DbDataSet.
      if (oXConn == noConnection && ((DataTable)dataTable).DataSet is DbDataSet)
      {
        if (((DbDataSet)((DataTable)dataTable).DataSet).Connection != null)
          oXConn = strongConnection;
        else if (IsComponentPropertySet(((DataTable)dataTable).DataSet, "Connection"))
          oXConn = weakConnection;
      }
      // Takes the lower rating, so the result is 1 only when both are assigned; OnComponentAdded
      // reopens the table only in that case.
      return oXConn < oSelCon ? oXConn : oSelCon;
    }
    /// <summary>
    /// Each flag stays true when its property is already assigned; when the property is null, the
    /// flag becomes whether a ComponentReferences link exists for it. The handler is added if
    /// either flag is true, which includes the case where everything is already assigned. Links for
    /// the select command and the DataSet are looked up with the table type's Connection
    /// PropertyInfo, matching the lookups in OnComponentAdded.
    /// </summary>
    public void SubscribeForConnectionAdded(DbDataTable dataTable)
    {
      bool oxConn = true;
      bool oselCon = true;
      if (oxConn && dataTable.Connection == null)
      {
        // DeclaredOnly means Connection must be declared on the concrete table type; otherwise
        // GetProperty returns null and that null is the lookup key.
        oxConn = ComponentReferences.SingletonInstance.GetLink(dataTable, 
          dataTable.GetType().GetProperty("Connection",
          BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null;
      }
      if (oselCon && dataTable.SelectCommand == null)
      {
        oselCon = ComponentReferences.SingletonInstance.GetLink(dataTable, 
          dataTable.GetType().GetProperty("SelectCommand",
          BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null;
      }
      if (oxConn && dataTable.SelectCommand != null && dataTable.SelectCommand.Connection == null)
      {
        oxConn = ComponentReferences.SingletonInstance.GetLink(dataTable.SelectCommand, 
          dataTable.GetType().GetProperty("Connection",
          BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null;
      }
      if (oxConn && ((DataTable)dataTable).DataSet is DbDataSet && ((DbDataSet)((DataTable)dataTable).DataSet).Connection == null)
      {
        oxConn = ComponentReferences.SingletonInstance.GetLink(((DataTable)dataTable).DataSet, 
          dataTable.GetType().GetProperty("Connection",
          BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) != null;
      }
      if (oxConn || oselCon)
        GlobalComponentsCache.ComponentAdded += componentAddedHandler;
    }
    /// <summary>
    /// Compares the arriving component's key with each link's ParentKey in a fixed order: table
    /// Connection, table SelectCommand, SelectCommand.Connection, then DbDataSet Connection. The
    /// first match is assigned and the rest are skipped. The assignment uses an as-cast, so a
    /// component of the wrong type assigns null.
    /// </summary>
    private void OnComponentAdded(IComponent component)
    {
      DbDataTable dataTable = (DbDataTable)Component;
      string key = GlobalComponentsCache.GetKeyString(component);
      bool subscribeComplete = false;
      Link link = ComponentReferences.SingletonInstance.GetLink(dataTable, 
        dataTable.GetType().GetProperty("Connection",
        BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
      if (link != null)
      {
        if (link.ParentKey == key)
        {
          dataTable.Connection = component as DbConnection;
          subscribeComplete = true;
        }
      }
      if (!subscribeComplete)
      {
        link = ComponentReferences.SingletonInstance.GetLink(dataTable, 
          dataTable.GetType().GetProperty("SelectCommand",
          BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
        if (link != null)
        {
          if (link.ParentKey == key)
          {
            dataTable.SelectCommand = component as DbCommand;
            subscribeComplete = true;
          }
        }
      }
      if (!subscribeComplete)
      {
        if (dataTable.SelectCommand != null)
        {
          link = ComponentReferences.SingletonInstance.GetLink(dataTable.SelectCommand, 
            dataTable.GetType().GetProperty("Connection",
            BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
          if (link != null)
          {
            if (link.ParentKey == key)
            {
              dataTable.SelectCommand.Connection = component as DbConnection;
              subscribeComplete = true;
            }
          }
        }
      }
      if (!subscribeComplete)
      {
        if (((DataTable)dataTable).DataSet is DbDataSet)
        {
          link = ComponentReferences.SingletonInstance.GetLink(((DataTable)dataTable).DataSet, 
            dataTable.GetType().GetProperty("Connection",
            BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
          if (link != null)
          {
            if (link.ParentKey == key)
            {
              ((DbDataSet)((DataTable)dataTable).DataSet).Connection = component as DbConnection;
              subscribeComplete = true;
            }
          }
        }
      }
      // Reopens only after a match and when GetConnectionPriority reports both references
      // assigned; otherwise the handler stays subscribed for later additions.
      if (subscribeComplete && GetConnectionPriority(dataTable) == 1)
      {
        // Active is cleared before BeginInit and set again inside it, so the table goes through a
        // full close and EndInit cycle.
        dataTable.Active = false;
        ((DataTable)dataTable).BeginInit();
        dataTable.Active = true;
        // The handler is removed only when EndInit succeeds; after a failure the subscription
        // remains, so a later added component retries.
        try {
          ((DataTable)dataTable).EndInit();
          GlobalComponentsCache.ComponentAdded -= componentAddedHandler;
        }
        catch (Exception e)
        {
          // Produces a message like "System.InvalidOperationException occurred in component 'key':
          // " followed by a new line and the exception text.
          MessageBox.Show(
            String.Format("{0} occurred in component '{1}': {2}.", 
            e.GetType().ToString(),
            GlobalComponentsCache.GetKeyString(dataTable), 
            "\n" + e.Message), "Warning",
            MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
    }

    /// <summary>
    /// Hidden tables get no verbs; the three verbs mirror the method items offered by
    /// TableActionList.
    /// </summary>
    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      if (((DbDataTable)Component).DesignTimeVisible) {
        verbs.Add(new DesignerVerb(menuConfigureDataTable, new EventHandler(OnConfigureDataTable)));
        verbs.Add(new DesignerVerb(menuPreviewDesignData, new EventHandler(OnPreviewDesignData)));
        verbs.Add(new DesignerVerb("Create columns", new EventHandler(OnCreateColumns)));
      }
    }

    private void OnConfigureDataTable(object sender, EventArgs e)
    {
      // The change notification is raised only when the dialog returns OK.
      using (Form form = CreateDbDataTableEditorForm((DbDataTable)Component, (IDesignerHost)GetService(typeof(IDesignerHost))))
      if (form.ShowDialog() == DialogResult.OK)
      {
        ComponentChanged();
      }
    }

    /// <summary>
    /// An open table that is still fetching has its fetch cancelled first. The editor then works on
    /// a clone, so previewed rows are not loaded into the designed table. Confirming the dialog
    /// still raises a change for the designed component.
    /// </summary>
    private void OnPreviewDesignData(object sender, EventArgs e)
    {
      DbDataTable ds = Component as DbDataTable;
      if (ds != null) {
        // stop live data operation for the original table
        if (ds.Active && !ds.FetchAll)
          ds.CancelFetch();
        using (DbDataTable clonedDataTable = (DbDataTable)((DataTable)ds).Clone())
        using (DataTableEditorForm form = new DataTableEditorForm(clonedDataTable, this))
        if (form.ShowDialog() == DialogResult.OK)
          ComponentChanged();
      }
    }
    
    /// <summary>
    /// Reacts only when this designer's own component is removed. Each command reference is cleared
    /// before the command is passed to DestroyInvisibleComponent, so the table never points at a
    /// destroyed command.
    /// </summary>
    protected override void ComponentRemoved(object sender, ComponentEventArgs ce)
    {
      if (ce.Component == Component)
      {
        // destroy child components only the component to which the designer belongs is removed
        DbDataTable dataTable = Component as DbDataTable;
        if (dataTable != null)
        {
          Component child = dataTable.SelectCommand;
          dataTable.SelectCommand = null;
          DestroyInvisibleComponent(child);

          child = dataTable.InsertCommand;
          dataTable.InsertCommand = null;
          DestroyInvisibleComponent(child);

          child = dataTable.UpdateCommand;
          dataTable.UpdateCommand = null;
          DestroyInvisibleComponent(child);

          child = dataTable.DeleteCommand;
          dataTable.DeleteCommand = null;
          DestroyInvisibleComponent(child);
        }
      }
    }
    
    
    /// <summary>
    /// Appends an increasing counter until the name is free. Example: "Orders_ID" and "Orders_ID1"
    /// taken, so the result is "Orders_ID2". The name indexer returns null for a free name.
    /// </summary>
    private static string GetComponentName(ComponentCollection components, string defaultName)
    {
      int iIndex = 0;
      string name = defaultName;
      while (components[name] != null)
        name = defaultName + (++iIndex).ToString();
      return name;
    }

    /// <summary>
    /// Sites every unsited column as TableName_ColumnName, made unique; an unsited table is left
    /// untouched.
    /// </summary>
    private void CreateColumnsInDesignTime()
    {
      DbDataTable Table = Component as DbDataTable;
      if (Table.Site != null)
      {
        IContainer container = Table.Site.Container;
        foreach (DataColumn column in Table.Columns)
        {
          if (column.Site == null)
          {
            string columnName = Table.TableName + "_" + column.ColumnName;
            container.Add(column, GetComponentName(container.Components, columnName));
          }
        }
      }
    }

    /// <summary>
    /// The condition groups as (Columns member of this table changed) or (a column changed whose
    /// table has the same TableName). Matching is by name, so a column of another table with an
    /// equal TableName also triggers it. EndInit runs before columns are sited.
    /// </summary>
    protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
    {
      DbDataTable dataTable = Component as DbDataTable;
      if (ce.Component == Component && ce.Member != null && ce.Member.Name == "Columns"
        || ce.Component is DataColumn && ((DataColumn)ce.Component).Table != null
        && ((DataColumn)ce.Component).Table.TableName == dataTable.TableName)
      {
        ((DataTable)dataTable).EndInit();
        CreateColumnsInDesignTime();
      }
    }
    
    /// <summary>
    /// The Count check keeps repeated reads from adding a second TableActionList; hidden tables get
    /// no smart-tag list.
    /// </summary>
    public override DesignerActionListCollection ActionLists
    {
      get
      {
        if (((DbDataTable)Component).DesignTimeVisible && base.ActionLists.Count == 0)
          base.ActionLists.Add(new TableActionList(this));
        return base.ActionLists;
      }
    }
    
    /// <summary>
    /// Smart-tag panel for the table; its property setters go through property descriptors, so
    /// edits behave like property-grid edits, and errors appear as message boxes instead of
    /// exceptions.
    /// </summary>
    internal class TableActionList : DbDesignerActionList, IServiceProvider
    {
      internal TableActionList(DbDataTableDesigner owner) : base(owner)
      {
      }
      
      /// <summary>
      /// Method items bind to OnConfigure, OnPreviewData and OnCreateColumns by name, and property
      /// items bind to Connection and Active, so renaming those members breaks the panel.
      /// </summary>
      public override DesignerActionItemCollection GetSortedActionItems()
      {
        DesignerActionItemCollection items = new DesignerActionItemCollection();
        items.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the table"));
        items.Add(new DesignerActionPropertyItem("Active", "Active", "Live Data", "Design time live data"));
        items.Add(new DesignerActionMethodItem(this, "OnConfigure", "Configure Data Table...", "", "Configure DataTable", false));
        items.Add(new DesignerActionMethodItem(this, "OnPreviewData", "Preview Data...", "", "Preview data", false));
        items.Add(new DesignerActionMethodItem(this, "OnCreateColumns", "Create columns", "", "Configure DataTable", false));
        IIde ide = IdeFactory.CreateIde(this);
        return items;
      }
      
      /// <summary>
      /// The editor type is named by assembly-qualified string, so it is resolved only when the
      /// panel needs it.
      /// </summary>
      [System.ComponentModel.Editor("Devart.Common.Design.DbConnectionActionListEditor, Devart.Data.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
      public IDbConnection Connection
      {
        get { return ((DbDataTable)Component).Connection; }
        // A rejected value leaves the previous connection in place and shows the error.
        set 
        {
          try {
            TypeDescriptor.GetProperties(Component)["Connection"].SetValue(Component, value);
          }
          catch (Exception e) {
            MessageBox.Show(e.Message, (Component == null ? string.Empty : Component.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.Stop);
          }
        }
      }

      public bool Active
      {
        get { return ((DbDataTable)Component).Active; }
        // On failure the setter tries to restore the opposite value before reporting, so the
        // checkbox does not show a state the table refused.
        set 
        {
          try
          {
            TypeDescriptor.GetProperties(Component)["Active"].SetValue(Component, value);
          }
          catch (Exception e)
          {
            TypeDescriptor.GetProperties(Component)["Active"].SetValue(Component, !value);
            MessageBox.Show(e.Message, (Component == null ? string.Empty : Component.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.Stop);
          }
        }
      }
      
      /// <summary>
      /// Refresh redraws the panel so it shows values changed in the dialog; any failure, including
      /// a missing service, ends in the message box.
      /// </summary>
      public void OnConfigure() {
        try {
          ((DbDataTableDesigner)designer).OnConfigureDataTable(null, null);
          DesignerActionUIService actionUIService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
          actionUIService.Refresh(Component);
        }
        catch (Exception e) {
          MessageBox.Show(e.Message, (Component == null ? string.Empty : Component.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }
      }

      public void OnPreviewData() {
        try {
          ((DbDataTableDesigner)designer).OnPreviewDesignData(null, null);
        }
        catch (Exception e) {
          MessageBox.Show(e.Message, (Component == null ? string.Empty : Component.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }
      }

      public void OnCreateColumns() {
        try {
          ((DbDataTableDesigner)designer).OnCreateColumns(null, null);
        }
        catch (Exception e) {
          MessageBox.Show(e.Message, (Component == null ? string.Empty : Component.GetType().Name), MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }
      }

      /// <summary>
      /// Exposes the base lookup as IServiceProvider, so the list itself can be handed to
      /// IdeFactory.CreateIde.
      /// </summary>
      object System.IServiceProvider.GetService(Type serviceType)
      {
        return base.GetService(serviceType);
      }
    }
    
    #region Filtering of properties and attributes for certain scenarios

    /// <summary>
    /// Enusres view only correct properties at design time.
    /// </summary>
    protected override void PreFilterProperties(System.Collections.IDictionary properties)
    {
      // In an inheritance scenario, removes Modifiers and GenerateMember and hides the design-time
      // Name property. The loop breaks right after replacing the entry, because changing the
      // dictionary invalidates the running enumerator.
      base.PreFilterProperties(properties);
      if (DesignUtils.InheritancePropertyFilterNeeded(this.Component))
      {
        properties.Remove("Modifiers");
        properties.Remove("GenerateMember");
        foreach (DictionaryEntry entry in properties)
        {
          PropertyDescriptor p = (PropertyDescriptor)entry.Value;
          if (p.Name.Equals("Name") && p.DesignTimeOnly)
          {
            // hide table name
            properties[entry.Key] = TypeDescriptor.CreateProperty(p.ComponentType, p,
              new Attribute[]{BrowsableAttribute.No, DesignerSerializationVisibilityAttribute.Hidden});
            break;
          }
        }
      }
    }

    protected override void PreFilterAttributes(System.Collections.IDictionary attributes)
    {
      // convert DesignTimeVisible attribute value (which is the property of the designed component)
      // to corresponding attribute because it is used by VS IDE
      base.PreFilterAttributes(attributes);
      // Keyed by TypeId, so the per-instance value replaces any DesignTimeVisibleAttribute
      // declared on the type.
      PropertyDescriptor dtvProperty = (TypeDescriptor.GetProperties(Component.GetType())).Find("DesignTimeVisible", false);
      if (dtvProperty != null)
      {
        DesignTimeVisibleAttribute dtvAtrribute = new DesignTimeVisibleAttribute((bool)dtvProperty.GetValue(Component));
        attributes[dtvAtrribute.TypeId] = dtvAtrribute;
      }
    }
    #endregion

    /// <summary>
    /// Asks for confirmation only when columns already exist, unsites the existing columns, then
    /// regenerates them. On success it raises a Columns change with a null old value; a false
    /// result means there is no connection or select command. Errors are unwrapped from
    /// TargetInvocationException because generation runs through reflection.
    /// </summary>
    internal static void CreateColumns(IDesignerHost host, DbDataTable adapter)
    {
      if (adapter == null)
        return;
      try
      {
        if (adapter.Columns.Count > 0)
          if (MessageBox.Show("Press Yes to delete existing columns and create new ones.", adapter.GetType().Name + " Editor",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            return;
        // Columns are removed from the designer container only; the table itself clears them later
        // in CreateColumnsInternal. Columns that opening the table made are not in it.
        foreach (DataColumn obj in adapter.Columns)
          if (obj.Site != null)
            host.Container.Remove(obj);
        if (CreateColumnsInternal(host, adapter))
        {
          IComponentChangeService changeService = adapter.Site == null
            ? null : adapter.Site.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
          if (changeService != null)
          {
            PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(adapter).Find("Columns", false);
            changeService.OnComponentChanged(adapter, propertyDescriptor, null, adapter.Columns);
          }
        }
        else
          MessageBox.Show("Cannot create columns: table is not configured.", adapter.GetType().Name + " Editor",
            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      }
      catch (Exception e)
      {
        TargetInvocationException tie = e as TargetInvocationException;
        if (tie != null)
          e = tie.InnerException;
        MessageBox.Show(e.Message, adapter.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void OnCreateColumns(object sender, EventArgs e)
    {
      DbDataTableDesigner.CreateColumns((IDesignerHost)GetService(typeof(IDesignerHost)), Component as DbDataTable);
    }

    /// <summary>
    /// Points the mapping at TableName, then drops column mappings whose DataSetColumn is no longer
    /// a table column. It walks backwards so RemoveAt never shifts an unvisited entry. Example:
    /// mappings A, B, C with columns A, C gives index 2 kept, 1 removed, 0 kept. It always returns
    /// true.
    /// </summary>
    private static bool PrepareDbTableMappings(DbDataTable adapter)
    {
      if (adapter.TableMapping.SourceTable != adapter.TableName)
        adapter.TableMapping.SourceTable = adapter.TableMapping.DataSetTable = adapter.TableName;
      DataColumnMappingCollection columnMappings = adapter.TableMapping.ColumnMappings;
      int length = columnMappings.Count;
      for (int index = length - 1; index >= 0; --index)
      {
        DataColumnMapping dataColumnMapping = columnMappings[index];
        if (adapter.Columns.IndexOf(dataColumnMapping.DataSetColumn) < 0)
          columnMappings.RemoveAt(index);
      }
      return true;
    }
    
    /// <summary>
    /// Returns false without changes when the table, a connection (its own or its select command's)
    /// or the select command is missing. Otherwise the table is closed, columns are regenerated and
    /// sited, and Active is restored only if it was set before.
    /// </summary>
    public static bool CreateColumnsInternal(IDesignerHost host, DbDataTable table)
    {
      if (table == null)
        return false;
      DbConnection connection = GetConnection(table);
      if (connection == null || table.SelectCommand == null)
        return false;
      bool active = table.Active;
      table.Active = false;

      // The schema is cleared for a table outside any DataSet, or when its runtime type derives
      // from DbDataTable through exactly one intermediate class; other tables keep existing
      // columns and constraints. PrimaryKey is reset before the columns are cleared.
      bool resetSchema = table.DataSet == null || table.GetType().BaseType.BaseType == typeof(DbDataTable);
      if (resetSchema)
      {
        table.PrimaryKey = null;
        table.Constraints.Clear();
        table.Columns.Clear();
      }

      object[] ccParams = new object[] { };
      // The method is looked up on the runtime type as a nonpublic instance member; if none is
      // found, no columns are generated but true is still returned.
      MethodInfo m = ((DataTable)table).GetType().GetMethod("CreateColumns", BindingFlags.Instance | BindingFlags.NonPublic);
      if (m != null)
        m.Invoke(table, ccParams);
      // Synchronize IDE's view of table columns
      if (host != null)
      {
        // Every column is added under the table's site name plus the column name, sanitized and
        // made unique; this requires the table to be sited.
        foreach (DataColumn col in table.Columns)
          host.Container.Add(col, DesignUtils.GetUniqueSiteName(host,
           DesignUtils.SanitizeSiteName(((DataTable)table).Site.Name + "_" + col.ColumnName), true));
      }
      PrepareDbTableMappings(table);
      if (active)
        table.Active = true;
      return true;
    }

    /// <summary>
    /// Unlike GetConnectionPriority, this lookup ignores the DataSet's connection.
    /// </summary>
    private static DbConnection GetConnection(DbDataTable table) 
    {
      DbConnection cnn = table.Connection;
      if (cnn == null && table.SelectCommand != null)
        cnn = table.SelectCommand.Connection;
      return cnn;
    }

    /// <summary>
    /// Created in Initialize; added and removed against the static
    /// GlobalComponentsCache.ComponentAdded event.
    /// </summary>
    private ComponentAddedEventHandler componentAddedHandler;
  }
}
