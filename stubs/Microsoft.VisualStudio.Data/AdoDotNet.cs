/*
 * Stand-in for the ADO.NET layer of the Visual Studio data tools
 * (Microsoft.VisualStudio.Data.AdoDotNet): connection support over a provider's DbConnection found
 * by invariant name through DbProviderFactories, a data reader over a DataTable, and the provider
 * object factory base. Only the members the DB2 package calls or overrides are here.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  public class AdoDotNetConnectionSupport : DataConnectionSupport
  {
    private readonly string providerInvariantName;
    private DbConnection connection;
    private string connectionString;

    public AdoDotNetConnectionSupport(string providerInvariantName)
    {
      this.providerInvariantName = providerInvariantName;
    }

    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        connectionString = value;
        if (connection != null && connection.State == ConnectionState.Closed)
          connection.ConnectionString = value;
      }
    }

    /// <summary>
    /// The provider's connection, created from its factory on first use.
    /// </summary>
    public override object ProviderObject
    {
      get
      {
        if (connection == null)
        {
          connection = DbProviderFactories.GetFactory(providerInvariantName).CreateConnection();
          connection.ConnectionString = connectionString;
        }
        return connection;
      }
    }

    /// <summary>
    /// Opens the provider connection with the current connection string; errors propagate.
    /// </summary>
    public override bool Open(bool doPromptCheck)
    {
      DbConnection conn = (DbConnection)ProviderObject;
      if (conn.State != ConnectionState.Open)
      {
        conn.ConnectionString = connectionString;
        conn.Open();
      }
      return true;
    }

    public override void Close()
    {
      if (connection != null)
        connection.Close();
    }

    protected override object GetServiceImpl(Type serviceType)
    {
      if (serviceType == typeof(DataSourceInformation))
        return CreateDataSourceInformation();
      if (serviceType == typeof(DataObjectIdentifierConverter))
        return CreateObjectIdentifierConverter();
      return base.GetServiceImpl(serviceType);
    }

    protected virtual DataSourceInformation CreateDataSourceInformation()
    {
      return new DataSourceInformation(Site);
    }

    protected virtual DataObjectIdentifierConverter CreateObjectIdentifierConverter()
    {
      return new DataObjectIdentifierConverter();
    }
  }

  /// <summary>
  /// Reads the rows of a DataTable one by one.
  /// </summary>
  public class AdoDotNetDataTableReader : DataReader
  {
    private readonly DataTable table;
    private int position = -1;

    public AdoDotNetDataTableReader(DataTable table)
    {
      this.table = table;
    }

    public override bool Read()
    {
      if (position >= table.Rows.Count)
        return false;
      position++;
      return position < table.Rows.Count;
    }

    public override int ItemCount
    {
      get { return table.Columns.Count; }
    }

    public override string GetItemName(int index)
    {
      return table.Columns[index].ColumnName;
    }

    public override object GetItem(int index)
    {
      return table.Rows[position][index];
    }

    public override object GetItem(string itemName)
    {
      return table.Rows[position][itemName];
    }
  }

  public class AdoDotNetProviderObjectFactory : DataProviderObjectFactory
  {
    public override object CreateObject(Type objType)
    {
      return null;
    }
  }
}
