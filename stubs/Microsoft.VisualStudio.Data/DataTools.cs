/*
 * Stand-in for the Visual Studio data-tools (DDEX) framework types of Microsoft.VisualStudio.Data
 * that a data provider's package derives from and that Server Explorer calls: connection
 * properties, UI control and support, the connection itself, the support documents, object
 * enumeration, identifier resolving/converting/comparing, and the data view command handler with
 * its hierarchy accessor. Visual Studio's assembly is not served; only the members the DB2 package
 * calls or overrides are here, doing what the environment does with them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Data
{
  public abstract class DataConnectionProperties
  {
    public abstract object this[string propertyName] { get; set; }

    public abstract void Parse(string s);

    public abstract string ToFullString();

    public virtual string[] GetBasicProperties()
    {
      return new string[0];
    }

    public virtual bool IsComplete
    {
      get { return true; }
    }
  }

  /// <summary>
  /// The control of the Add Connection dialog: the dialog hands it the property set, then asks it
  /// to load the properties into its fields.
  /// </summary>
  public abstract class DataConnectionUIControl : UserControl
  {
    private DataConnectionProperties connectionProperties;

    public virtual void Initialize(DataConnectionProperties connectionProperties)
    {
      this.connectionProperties = connectionProperties;
    }

    protected DataConnectionProperties ConnectionProperties
    {
      get { return connectionProperties; }
    }

    public abstract void LoadProperties();
  }

  /// <summary>
  /// The provider side of a connection; services the environment requests go to GetServiceImpl.
  /// </summary>
  public abstract class DataConnectionSupport : IServiceProvider
  {
    private DataConnection site;

    public DataConnection Site
    {
      get { return site; }
      set { site = value; }
    }

    public abstract string ConnectionString { get; set; }

    public abstract object ProviderObject { get; }

    public abstract bool Open(bool doPromptCheck);

    public abstract void Close();

    public object GetService(Type serviceType)
    {
      return GetServiceImpl(serviceType);
    }

    protected virtual object GetServiceImpl(Type serviceType)
    {
      return null;
    }
  }

  /// <summary>
  /// A connection as the environment holds it; the provider object is used under a lock.
  /// </summary>
  public class DataConnection : IServiceProvider
  {
    private readonly DataConnectionSupport connectionSupport;
    private readonly object lockObject = new object();

    public DataConnection(DataConnectionSupport connectionSupport)
    {
      this.connectionSupport = connectionSupport;
      connectionSupport.Site = this;
    }

    public DataConnectionSupport ConnectionSupport
    {
      get { return connectionSupport; }
    }

    public object GetLockedProviderObject()
    {
      Monitor.Enter(lockObject);
      return connectionSupport.ProviderObject;
    }

    public void UnlockProviderObject()
    {
      Monitor.Exit(lockObject);
    }

    public object GetService(Type serviceType)
    {
      return connectionSupport.GetService(serviceType);
    }
  }

  public abstract class DataProviderObjectFactory
  {
    public abstract object CreateObject(Type objType);
  }

  /// <summary>
  /// A support document (XML) read from a manifest resource of the provider's assembly.
  /// </summary>
  public abstract class DataSupport
  {
    private readonly string fileName;
    private readonly Assembly assembly;

    protected DataSupport(string fileName, Assembly assembly)
    {
      this.fileName = fileName;
      this.assembly = assembly;
    }

    public virtual Stream GetSupportStream(CultureInfo culture)
    {
      Stream stream = assembly.GetManifestResourceStream(fileName);
      if (stream == null)
        throw new FileNotFoundException("Support resource not found.", fileName);
      return stream;
    }
  }

  public class DataViewSupport : DataSupport
  {
    public DataViewSupport(string fileName, Assembly assembly)
      : base(fileName, assembly)
    {
    }
  }

  public class DataObjectSupport : DataSupport
  {
    public DataObjectSupport(string fileName, Assembly assembly)
      : base(fileName, assembly)
    {
    }
  }

  /// <summary>
  /// Named properties of the data source; a value not added is asked from RetrieveValue once.
  /// </summary>
  public class DataSourceInformation
  {
    private readonly DataConnection connection;
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public DataSourceInformation(DataConnection connection)
    {
      this.connection = connection;
    }

    protected DataConnection Connection
    {
      get { return connection; }
    }

    protected void AddProperty(string propertyName, object value)
    {
      values[propertyName] = value;
    }

    public object this[string propertyName]
    {
      get
      {
        object value;
        if (!values.TryGetValue(propertyName, out value))
        {
          value = RetrieveValue(propertyName);
          values[propertyName] = value;
        }
        return value;
      }
    }

    protected virtual object RetrieveValue(string propertyName)
    {
      return null;
    }
  }

  public abstract class DataObjectIdentifierResolver
  {
    public abstract object[] ExpandIdentifier(string typeName, object[] partialIdentifier);

    public virtual object[] ContractIdentifier(string typeName, object[] fullIdentifier)
    {
      return fullIdentifier;
    }
  }

  /// <summary>
  /// Joins identifier parts with dots, each formatted by FormatPart.
  /// </summary>
  public class DataObjectIdentifierConverter
  {
    public virtual string ConvertToString(string typeName, object[] identifier)
    {
      List<string> parts = new List<string>();
      foreach (object part in identifier)
        if (part != null && part != DBNull.Value)
          parts.Add(FormatPart(typeName, part, true));
      return string.Join(".", parts.ToArray());
    }

    protected virtual string FormatPart(string typeName, object identifierPart, bool withQuotes)
    {
      return Convert.ToString(identifierPart, CultureInfo.InvariantCulture);
    }
  }

  /// <summary>
  /// Orders an identifier part against a value as an ordinal string comparison.
  /// </summary>
  public class DataObjectItemComparer
  {
    public virtual int Compare(string typeName, object[] identifier, int identifierPart, object value)
    {
      return string.CompareOrdinal(Convert.ToString(identifier[identifierPart], CultureInfo.InvariantCulture),
        Convert.ToString(value, CultureInfo.InvariantCulture));
    }
  }

  public abstract class DataReader : IDisposable
  {
    public abstract bool Read();

    public abstract int ItemCount { get; }

    public abstract string GetItemName(int index);

    public abstract object GetItem(int index);

    public abstract object GetItem(string itemName);

    public virtual void Close()
    {
    }

    public void Dispose()
    {
      Close();
    }
  }

  public abstract class DataObjectEnumerator
  {
    private DataConnection site;

    public DataConnection Site
    {
      get { return site; }
      set { site = value; }
    }

    protected DataConnection Connection
    {
      get { return site; }
    }

    public abstract DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions,
      string sort, object[] parameters);
  }

  public class OleCommand
  {
    private readonly Guid groupGuid;
    private readonly int commandId;

    public OleCommand(Guid groupGuid, int commandId)
    {
      this.groupGuid = groupGuid;
      this.commandId = commandId;
    }

    public Guid GroupGuid
    {
      get { return groupGuid; }
    }

    public int CommandId
    {
      get { return commandId; }
    }
  }

  public class OleCommandStatus
  {
    public bool Supported { get; set; }
    public bool Visible { get; set; }
    public bool Enabled { get; set; }
  }

  public enum OleCommandTextType
  {
    None,
    Name,
    Status
  }

  public enum OleCommandExecutionOption
  {
    DoDefault,
    PromptUser,
    DoNotPromptUser,
    ShowHelp
  }

  /// <summary>
  /// The nodes of Server Explorer's tree for one connection: the environment adds a node per
  /// listed object with the object's properties.
  /// </summary>
  public class DataViewHierarchyAccessor
  {
    private readonly DataConnection connection;
    private readonly IServiceProvider serviceProvider;
    private readonly List<KeyValuePair<string, IDictionary<string, object>>> nodes =
      new List<KeyValuePair<string, IDictionary<string, object>>>();

    public DataViewHierarchyAccessor(DataConnection connection, IServiceProvider serviceProvider)
    {
      this.connection = connection;
      this.serviceProvider = serviceProvider;
    }

    public DataConnection Connection
    {
      get { return connection; }
    }

    public IServiceProvider ServiceProvider
    {
      get { return serviceProvider; }
    }

    public int AddNode(string name, IDictionary<string, object> properties)
    {
      nodes.Add(new KeyValuePair<string, IDictionary<string, object>>(name, properties));
      return nodes.Count;
    }

    public string GetNodeName(int itemId)
    {
      return nodes[itemId - 1].Key;
    }

    public object GetObjectProperty(int itemId, string propertyName)
    {
      object value;
      return nodes[itemId - 1].Value.TryGetValue(propertyName, out value) ? value : null;
    }
  }

  /// <summary>
  /// The environment's own handling of the data view commands: none is supported by default.
  /// </summary>
  public class DataViewCommandHandler
  {
    private DataViewHierarchyAccessor hierarchyAccessor;

    public DataViewHierarchyAccessor DataViewHierarchyAccessor
    {
      get { return hierarchyAccessor; }
      set { hierarchyAccessor = value; }
    }

    public virtual OleCommandStatus GetCommandStatus(int[] itemIds, OleCommand command,
      OleCommandTextType textType, OleCommandStatus status)
    {
      return status;
    }

    public virtual object ExecuteCommand(int itemId, OleCommand command,
      OleCommandExecutionOption executionOption, object arguments)
    {
      return null;
    }
  }
}
