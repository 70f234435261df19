/*
 * Extends the standard SqlDataSource designer with provider-specific connections and parameter
 * handling. Initialize picks a DesignConnection, either a named app-config connection bound
 * through a ConnectionStrings expression or an inline one built from the connection string. It
 * then makes sure a sited connection component exists, because captions are written to that
 * component's site name. Configure runs the base wizard and re-derives parameters for the select,
 * insert, update and delete commands through the data source's provider factory, merging them into
 * the existing collections and raising change notifications. Static helpers handle expression
 * binding, change notification, designer lookup and mapping between DbType, TypeCode and command
 * types.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Data;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;

namespace Devart.Common.Design
{
  internal abstract class DbSqlDataSourceDesignerBase : SqlDataSourceDesigner
  {
    #region private variables
    /// <summary>
    /// Set in Initialize and returned by GetDesignConnection; null until Initialize runs.
    /// </summary>
    private DesignConnection connection = null;
    #endregion

    #region abstract methods
    internal abstract DbConnection CreateConnection();
    internal abstract DbCommand CreateCommand();
    internal abstract DbParameter CreateParameter();
    internal abstract DbDataAdapter CreateDataAdapter();

    internal abstract CommandEditorForm CreateCommandEditorForm();

    internal abstract DataAdapterEditorForm CreateDataAdapterEditorForm(IContainer container, String componentName);
    #endregion

    #region abstract properties

    public abstract ConnectionHelperService ConnectionHelperService { get; }

    #endregion

    #region events
    /// <summary>
    /// When a SqlDataSource's ConnectionString changes to a non-null value, an inline design
    /// connection (no PropertyReference) takes the new string; the caption is refreshed either way,
    /// which also renames the connection component's site.
    /// </summary>
    public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
    {
      base.OnComponentChanged(sender, ce);
      if (ce.Component is SqlDataSource && ce.Member != null)
        if ((ce.Member.Name == "ConnectionString") && (ce.NewValue != null))
          if (this.GetDesignConnection() != null)
          {
            if ((this.GetDesignConnection()).PropertyReference == null)
              (this.GetDesignConnection()).ConnectionString = ((SqlDataSource)ce.Component).ConnectionString;
            SetConnectionCaption(this.GetDesignConnection());
          }
    }
    #endregion

    #region methods

    /// <summary>
    /// Used by CopyParameters: a parameter whose SourceVersion is Original and whose source column
    /// is "ID" is renamed "Original_ID".
    /// </summary>
    public override void InitializeNewComponent(IDictionary defaultValues)
    {
      ((SqlDataSource)Component).OldValuesParameterFormatString = "Original_{0}";
      base.InitializeNewComponent(defaultValues);
    }

    /// <summary>
    /// When ConnectionString is bound to a ConnectionStrings expression, the first app-config
    /// connection whose name equals the expression is used. Otherwise an inline connection is built
    /// whose name and caption are the connection string, cut to 20 characters plus "..." unless
    /// shorter than 20: a 19-character string stays whole, a 20-character one gains "...".
    /// </summary>
    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      
      IExpressionsAccessor expressionsAccessor = (IExpressionsAccessor)component;
      ExpressionBinding binding = expressionsAccessor.Expressions["ConnectionString"];
      if (binding != null)
        if (binding.ExpressionPrefix == "ConnectionStrings")
      {
        ArrayList connections = new ArrayList();
        ConnectionHelperService.AddAppConfigConnections(connections);
        foreach (DesignConnection cur in connections)
          if (cur.Name == binding.Expression)
          {
            connection = cur;
            break;
          }
      }
      
      if (connection == null)
      {
       connection = new DesignConnection(
          ((SqlDataSource)component).ConnectionString,
          null,
          null,
          SourceType.Inline,
          null,
          null);

        connection.Name = connection.Caption = connection.ConnectionString.Length < 20 ?
          connection.ConnectionString : connection.ConnectionString.Substring(0, 20) + "...";
      }
      // Must come before SetConnectionCaption, which writes to the connection component's Site.
      EnsureConnectionComponent();
      SetConnectionCaption(connection);// refresh site name of connection component
    }

    public override void Configure()
    {
      // The private static field named throwOnInvalidQuote is set to false for the duration of
      // Configure, if reflection finds it. The finally block sets it to true afterwards, not to
      // its earlier value, even when the wizard throws.
      FieldInfo field = typeof(DbCommandBuilder).GetField("throwOnInvalidQuote", BindingFlags.NonPublic | BindingFlags.Static);
      if (field != null)
        field.SetValue(null, false);

      try
      {
        base.Configure();

        SqlDataSource dataSource = (SqlDataSource)Component;
        if (!String.IsNullOrEmpty(dataSource.ProviderName))
        {
          // Created outside the inner try, so an unregistered provider name throws out of
          // Configure after the field is restored.
          DbProviderFactory factory = DbProviderFactories.GetFactory(dataSource.ProviderName);
          PropertyDescriptorCollection propertyCollection = TypeDescriptor.GetProperties(Component);

          DbConnection conn = factory.CreateConnection();
          conn.ConnectionString = dataSource.ConnectionString;
          // Any failure opening the connection or deriving parameters is swallowed. Collections
          // processed before the failure keep their updates, later ones stay as the wizard left
          // them, and the connection is closed if it was opened.
          try
          {
            conn.Open();

            this.CopyParameters("SelectParameters", dataSource.SelectParameters, dataSource.SelectCommand, dataSource.SelectCommandType,
              dataSource, factory, propertyCollection, conn);

            this.CopyParameters("InsertParameters", dataSource.InsertParameters, dataSource.InsertCommand, dataSource.InsertCommandType,
              dataSource, factory, propertyCollection, conn);

            this.CopyParameters("UpdateParameters", dataSource.UpdateParameters, dataSource.UpdateCommand, dataSource.UpdateCommandType,
              dataSource, factory, propertyCollection, conn);

            this.CopyParameters("DeleteParameters", dataSource.DeleteParameters, dataSource.DeleteCommand, dataSource.DeleteCommandType,
              dataSource, factory, propertyCollection, conn);
          }
          catch
          {
          }
          finally
          {
            if (conn.State != ConnectionState.Closed)
              conn.Close();
          }
        }
      }
      finally
      {
        if (field != null)
          field.SetValue(null, true);
      }
    }

    /// <summary>
    /// The base Query properties are hidden, and each Command property is shown instead under the
    /// matching Query display name; the four Parameters properties are made browsable.
    /// </summary>
    protected override void PreFilterProperties(IDictionary properties)
    {
      base.PreFilterProperties(properties);

      properties.Remove("SelectQuery");
      properties.Remove("InsertQuery");
      properties.Remove("UpdateQuery");
      properties.Remove("DeleteQuery");

      properties["SelectCommand"] = ModifyTypeDescriptor(properties["SelectCommand"], "SelectQuery");
      properties["InsertCommand"] = ModifyTypeDescriptor(properties["InsertCommand"], "InsertQuery");
      properties["UpdateCommand"] = ModifyTypeDescriptor(properties["UpdateCommand"], "UpdateQuery");
      properties["DeleteCommand"] = ModifyTypeDescriptor(properties["DeleteCommand"], "DeleteQuery");

      properties["SelectParameters"] = ModifyTypeDescriptor(properties["SelectParameters"], "SelectParameters");
      properties["InsertParameters"] = ModifyTypeDescriptor(properties["InsertParameters"], "InsertParameters");
      properties["UpdateParameters"] = ModifyTypeDescriptor(properties["UpdateParameters"], "UpdateParameters");
      properties["DeleteParameters"] = ModifyTypeDescriptor(properties["DeleteParameters"], "DeleteParameters");
    }

    /// <summary>
    /// Wraps an existing descriptor with Browsable set to yes and the given display name; obj must
    /// be a PropertyDescriptor.
    /// </summary>
    private static PropertyDescriptor ModifyTypeDescriptor(object obj, String displayName)
    {
      PropertyDescriptor src = ((PropertyDescriptor)obj);
      return TypeDescriptor.CreateProperty(src.ComponentType, src, new Attribute[] {
        BrowsableAttribute.Yes,
        new DisplayNameAttribute(displayName) }
      );
    }

    /// <summary>
    /// An empty command gives an empty parameter set. When the count differs from the existing
    /// collection, the whole collection is replaced. When counts match, existing entries are kept
    /// and only those typed Object take the derived type by position: existing Object and String
    /// against derived Int32 and Int32 gives Int32 and String.
    /// </summary>
    private void CopyParameters(String propertyName, ParameterCollection parameters, String commandText, SqlDataSourceCommandType commandType,
      SqlDataSource dataSource, DbProviderFactory factory, PropertyDescriptorCollection propertyCollection, DbConnection conn)
    {
      Parameter[] newParameters;
      if (!String.IsNullOrEmpty(commandText))
      {
        DbCommand cmd = factory.CreateCommand();
        cmd.CommandText = commandText;
        cmd.CommandType = commandType == SqlDataSourceCommandType.StoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
        cmd.Connection = conn;

        DeriveParameters(dataSource.ProviderName, cmd);

        newParameters = new Parameter[cmd.Parameters.Count];
        int index = 0;
        foreach (IDataParameter par in cmd.Parameters)
        {
          // Built from the parameters the command holds after DeriveParameters, in their order.
          Parameter newParameter = new Parameter(par.ParameterName, GetParameterType(par.DbType));
          if (par.SourceVersion == DataRowVersion.Original &&
            !String.IsNullOrEmpty(dataSource.OldValuesParameterFormatString))
            newParameter.Name = String.Format(CultureInfo.InvariantCulture, dataSource.OldValuesParameterFormatString, par.SourceColumn);
          newParameter.Direction = par.Direction;
          newParameters[index++] = newParameter;
        }
      }
      else
        newParameters = new Parameter[0];

      bool changed = false;
      if (parameters.Count != newParameters.Length)
      {
        parameters.Clear();
        foreach (Parameter par in newParameters)
          parameters.Add(par);
        changed = true;
      }
      else
      {
        for (int i = 0; i < newParameters.Length; i++)
          if (parameters[i].Type == TypeCode.Object)
        {
          parameters[i].Type = newParameters[i].Type;
          changed = true;
        }
      }

      if (changed)
      {
        // Raised through the change service so the host records the change; without a service the
        // designer's own handler is called directly. The old value is passed as null.
        IComponentChangeService srv = (IComponentChangeService)GetService(typeof(IComponentChangeService));
        if (srv != null)
          srv.OnComponentChanged(dataSource, propertyCollection.Find(propertyName, false), null, parameters);
        else
          OnComponentChanged(this, new ComponentChangedEventArgs(
            dataSource, propertyCollection.Find(propertyName, false), null, parameters));
      }
    }

    /// <summary>
    /// Requires non-empty command text and a design-time connection from the site's
    /// IDataEnvironment, otherwise it throws. Unlike CopyParameters, no Original_ renaming is
    /// applied, and a null entry in cmd.Parameters leaves a null slot in the result.
    /// </summary>
    protected override Parameter[] InferParameterNames(System.ComponentModel.Design.Data.DesignerDataConnection connection,
      String commandText, SqlDataSourceCommandType commandType)
    {
      if (String.IsNullOrEmpty(commandText))
        throw new ArgumentException("Empty command text.");

      DbConnection newConnection = null;
      if (Component.Site != null)
      {
        IDataEnvironment dataEnv = (IDataEnvironment)Component.Site.GetService(typeof(IDataEnvironment));
        if (dataEnv != null)
          newConnection = dataEnv.GetDesignTimeConnection(connection);
      }
      if (newConnection == null)
        throw new InvalidOperationException("Could not create connection. Please check your connection string or other related settings.");

      DbProviderFactory factory = DbProviderFactories.GetFactory(connection.ProviderName);
      if (factory != null)
      {
        DbCommand cmd = factory.CreateCommand();
        cmd.CommandText = commandText;
        cmd.Connection = newConnection;
        cmd.CommandType = commandType == SqlDataSourceCommandType.StoredProcedure ? CommandType.StoredProcedure : CommandType.Text;

        DeriveParameters(connection.ProviderName, cmd);

        Parameter[] res = new Parameter[cmd.Parameters.Count];
        for (int i = 0; i < cmd.Parameters.Count; i++)
        {
          IDataParameter par = cmd.Parameters[i];
          if (par != null)
          {
            res[i] = new Parameter(par.ParameterName, GetParameterType(par.DbType));
            res[i].Direction = par.Direction;
          }
        }
        return res;
      }
      else
        return new Parameter[0];
    }

    /// <summary>
    /// Inline connections are captioned with the connection string, cut to 20 characters plus
    /// "...", or "(none)" when it is empty; stored ones get their stored name plus " (Settings)".
    /// The caption also becomes the connection component's site name, so that component must
    /// already be sited.
    /// </summary>
    public static void SetConnectionCaption(DesignConnection dc)
    {
      if (dc.PropertyReference == null)
      {
        if (String.IsNullOrEmpty(dc.ConnectionString))
          dc.Caption = "(none)";
        else
          dc.Caption = dc.ConnectionString.Length < 20 ? dc.ConnectionString : dc.ConnectionString.Substring(0, 20) + "...";
      }
      else
        dc.Caption = dc.StoredConnectionStringName + " (Settings)";

      dc.ConnectionComponent.Site.Name = dc.Caption;
    }

    /// <summary>
    /// Creates the connection component from the design connection's string when none exists. An
    /// unsited component is added under the name "connection" to a new standalone Container only so
    /// that it gets a Site.
    /// </summary>
    public void EnsureConnectionComponent()
    {
      if (this.connection.ConnectionComponent == null)
      {
        String sc = this.connection.ConnectionString;
        connection.ConnectionComponent = CreateConnection();
        connection.ConnectionComponent.ConnectionString = sc;
      }

      if (this.connection.ConnectionComponent.Site == null)
      {
        Container cont = new Container();
        cont.Add(this.connection.ConnectionComponent, "connection");
      }
    }

    /// <summary>
    /// With a name, ProviderName and ConnectionString are reset and bound to the ConnectionStrings
    /// expressions "&lt;name&gt;.ProviderName" and "&lt;name&gt;". With a null or empty name, both
    /// bindings are removed.
    /// </summary>
    public static void BindConnectionExpressions(SqlDataSource dataSource, String connectionReferenceName)
    {
      ExpressionBindingCollection coll = ((IExpressionsAccessor)dataSource).Expressions;
      if (!String.IsNullOrEmpty(connectionReferenceName))
      {
        PropertyDescriptor descr = TypeDescriptor.GetProperties(dataSource)["ProviderName"];
        descr.ResetValue(dataSource);
        coll.Add(new ExpressionBinding(descr.Name, descr.PropertyType, "ConnectionStrings", connectionReferenceName + ".ProviderName"));
        descr = TypeDescriptor.GetProperties(dataSource)["ConnectionString"];
        descr.ResetValue(dataSource);
        coll.Add(new ExpressionBinding(descr.Name, descr.PropertyType, "ConnectionStrings", connectionReferenceName));
      }
      else
      {
        coll.Remove("ProviderName");
        coll.Remove("ConnectionString");
      }
    }

    /// <summary>
    /// When ConnectionString is bound to an expression, member and new value are passed as null
    /// instead of the descriptor and literal string; dataSource must be sited.
    /// </summary>
    public static void NotifyConnectionStringChanged(SqlDataSource dataSource)
    {
      PropertyDescriptorCollection col = TypeDescriptor.GetProperties(dataSource);
      PropertyDescriptor descr = col.Find("ConnectionString", false);

      bool isBinded = ((IExpressionsAccessor)dataSource).Expressions.Contains("ConnectionString");
      if (descr != null)
      {
        IComponentChangeService srv = (IComponentChangeService)dataSource.Site.GetService(typeof(IComponentChangeService));
        if (srv != null)
          srv.OnComponentChanged(dataSource, isBinded ? null : descr, null, isBinded ? null : (Object)dataSource.ConnectionString);
      }
    }

    /// <summary>
    /// Only StoredProcedure and Text map; TableDirect throws NotSupportedException.
    /// </summary>
    public static SqlDataSourceCommandType ToSqlDataSourceCommandType(CommandType commandType)
    {
      switch (commandType)
      {
        case CommandType.StoredProcedure:
          return SqlDataSourceCommandType.StoredProcedure;
        case CommandType.Text:
          return SqlDataSourceCommandType.Text;
        default:
          throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "Command type {0} is not supported.", commandType));
      }
    }

    /// <summary>
    /// Every value other than StoredProcedure maps to Text.
    /// </summary>
    public static CommandType ToCommandType(SqlDataSourceCommandType sqlDataCommandType)
    {
      return sqlDataCommandType == SqlDataSourceCommandType.StoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
    }

    /// <summary>
    /// The component must be a sited SqlDataSource whose host returns a designer of this type; a
    /// missing host or designer throws InvalidOperationException.
    /// </summary>
    public static DbSqlDataSourceDesignerBase GetDesigner(IComponent component)
    {
      if (!(component is SqlDataSource))
        throw new ArgumentException("Component must be DbSqlDataSource.", "component");

      IDesignerHost designerHost = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
      DbSqlDataSourceDesignerBase designer = designerHost == null ? null : (DbSqlDataSourceDesignerBase)designerHost.GetDesigner(component);
      if (designer == null)
        throw new InvalidOperationException("Component designer is not available.");

      return designer;
    }

    /// <summary>
    /// DbType values without a case here, such as Guid or Binary, become Object, which
    /// CopyParameters treats as untyped. Round trips lose detail: AnsiString returns as String, and
    /// Date or Time returns as DateTime.
    /// </summary>
    private static TypeCode GetParameterType(DbType type)
    {
      switch (type)
      {
        case DbType.AnsiString:
        case DbType.String:
        case DbType.StringFixedLength:
        case DbType.AnsiStringFixedLength:
          return TypeCode.String;
        case DbType.Byte:
          return TypeCode.Byte;
        case DbType.Boolean:
          return TypeCode.Boolean;
        case DbType.Currency:
        case DbType.Decimal:
        case DbType.VarNumeric:
          return TypeCode.Decimal;
        case DbType.Date:
        case DbType.DateTime:
        case DbType.Time:
          return TypeCode.DateTime;
        case DbType.Double:
          return TypeCode.Double;
        case DbType.Int16:
          return TypeCode.Int16;
        case DbType.Int32:
          return TypeCode.Int32;
        case DbType.Int64:
          return TypeCode.Int64;
        case DbType.SByte:
          return TypeCode.SByte;
        case DbType.Single:
          return TypeCode.Single;
        case DbType.UInt16:
          return TypeCode.UInt16;
        case DbType.UInt32:
          return TypeCode.UInt32;
        case DbType.UInt64:
          return TypeCode.UInt64;
        default:
          return TypeCode.Object;
      }
    }

    /// <summary>
    /// Reverse of the mapping above; Char becomes StringFixedLength, and Empty, DBNull and Object
    /// become DbType.Object.
    /// </summary>
    private static DbType GetParameterType(TypeCode type)
    {
      switch (type)
      {
        case TypeCode.Empty:
        case TypeCode.DBNull:
          return DbType.Object;
        case TypeCode.Boolean:
          return DbType.Boolean;
        case TypeCode.Char:
          return DbType.StringFixedLength;
        case TypeCode.SByte:
          return DbType.SByte;
        case TypeCode.Byte:
          return DbType.Byte;
        case TypeCode.Int16:
          return DbType.Int16;
        case TypeCode.UInt16:
          return DbType.UInt16;
        case TypeCode.Int32:
          return DbType.Int32;
        case TypeCode.UInt32:
          return DbType.UInt32;
        case TypeCode.Int64:
          return DbType.Int64;
        case TypeCode.UInt64:
          return DbType.UInt64;
        case TypeCode.Single:
          return DbType.Single;
        case TypeCode.Double:
          return DbType.Double;
        case TypeCode.Decimal:
          return DbType.Decimal;
        case TypeCode.DateTime:
          return DbType.DateTime;
        case TypeCode.String:
          return DbType.String;
        default:
          return DbType.Object;
      }
    }

    /// <summary>
    /// Replaces the command's parameters entirely with ones built from the designer parameters, in
    /// the same order.
    /// </summary>
    internal void CopyToDbParameters(ParameterCollection designerParams, IDataParameterCollection commandParams)
    {
      commandParams.Clear();
      foreach (Parameter p in designerParams)
      {
        DbParameter newPram = CreateDbParameter(p);
        commandParams.Add(newPram);
      }
    }

    /// <summary>
    /// Overridable; the string DefaultValue becomes the provider parameter's Value.
    /// </summary>
    protected virtual DbParameter CreateDbParameter(Parameter p)
    {
      DbParameter res = CreateParameter();
      res.ParameterName = p.Name;
      res.Direction = p.Direction;
      res.Value = p.DefaultValue;
      res.DbType = DbSqlDataSourceDesignerBase.GetParameterType(p.Type);
      res.Size = p.Size;
      return res;
    }

    /// <summary>
    /// Replaces the designer parameters entirely; a non-null Value is stored as its ToString text
    /// and a null Value stays null.
    /// </summary>
    internal void CopyFromDbParameters(IDataParameterCollection commandParams, ParameterCollection designerParams)
    {
      designerParams.Clear();
      foreach (DbParameter req in commandParams)
      {
        Parameter newPram = new Parameter();
        newPram.Name = req.ParameterName;
        newPram.Direction = req.Direction;
        newPram.Type = DbSqlDataSourceDesignerBase.GetParameterType(req.DbType);
        newPram.DefaultValue = (req.Value == null) ? null : req.Value.ToString();
        newPram.Size = req.Size;
        designerParams.Add(newPram);
      }
    }
    #endregion

    /// <summary>
    /// Builds a new collection holding one action list on every read.
    /// </summary>
    public override DesignerActionListCollection ActionLists
    {
      get
      {
        DesignerActionListCollection lists = new DesignerActionListCollection();
        lists.Add(new DbSqlDataSourceActionList(Component));
        return lists;
      }
    }

    public DesignConnection GetDesignConnection()
    {
      return connection;
    }
  }
}
