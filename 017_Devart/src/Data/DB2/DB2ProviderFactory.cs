/*
 * The provider factory registered under the invariant name Devart.Data.DB2. It creates the
 * provider's connection, command, parameter, connection string builder, command builder and data
 * adapter. DB2Provider is the name the connection classes use for the same single instance.
 * DB2Initializer runs the provider's one-time initialization.
 */
using System;
using System.Data.Common;
using System.Reflection;
using Devart.Common;

namespace Devart.Data.DB2
{
  public class DB2ProviderFactory : DbProviderFactory, IServiceProvider
  {
    public static readonly DB2ProviderFactory Instance = new DB2ProviderFactory();

    protected DB2ProviderFactory()
    {
    }

    /// <summary>
    /// Answers Entity Framework's request for its provider services with the EF provider's
    /// instance, found by name so that this assembly does not depend on it.
    /// </summary>
    object IServiceProvider.GetService(Type serviceType)
    {
      if (serviceType == null || serviceType.FullName != "System.Data.Common.DbProviderServices")
        return null;
      Type services = Type.GetType("Devart.Data.DB2.Entity.DB2EntityProviderServices, Devart.Data.DB2.Entity.EF4", false);
      if (services == null)
        return null;
      return services.GetField("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
    }

    public override DbConnection CreateConnection()
    {
      return new DB2Connection();
    }

    public override DbCommand CreateCommand()
    {
      return new DB2Command();
    }

    public override DbParameter CreateParameter()
    {
      return new DB2Parameter();
    }

    public override DbConnectionStringBuilder CreateConnectionStringBuilder()
    {
      return new DB2ConnectionStringBuilder("");
    }

    public override DbCommandBuilder CreateCommandBuilder()
    {
      return new DB2CommandBuilder();
    }

    public override DbDataAdapter CreateDataAdapter()
    {
      return new DB2DataAdapter();
    }

    public override bool CanCreateDataSourceEnumerator
    {
      get { return true; }
    }

    public override DbDataSourceEnumerator CreateDataSourceEnumerator()
    {
      return Db2DataSourceEnumerator.Instance;
    }
  }

  internal static class DB2Provider
  {
    internal static DB2ProviderFactory Instance
    {
      get { return DB2ProviderFactory.Instance; }
    }

    internal static DB2ProviderFactory Factory
    {
      get { return DB2ProviderFactory.Instance; }
    }
  }

  internal static class DB2Initializer
  {
    private static bool initialized;

    /// <summary>
    /// Creates the connection factory once, before the first connection uses it.
    /// </summary>
    internal static void Initialize()
    {
      if (initialized)
        return;
      initialized = true;
      ConnectionOptions2 factory = DB2ConnectionFactory.Instance2;
    }
  }
}
