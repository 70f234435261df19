/*
 * The provider factory registered under the invariant name Devart.Data.DB2. It creates the
 * provider's connection, command, parameter, connection string builder, command builder and data
 * adapter. DB2Provider is the name the connection classes use for the same single instance.
 * DB2Initializer runs the provider's one-time initialization.
 */
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.DB2
{
  public sealed class DB2ProviderFactory : DbProviderFactory
  {
    public static readonly DB2ProviderFactory Instance = new DB2ProviderFactory();

    private DB2ProviderFactory()
    {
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
  }

  internal static class DB2Provider
  {
    internal static DB2ProviderFactory Instance
    {
      get { return DB2ProviderFactory.Instance; }
    }

    internal static DB2ProviderFactory sc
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
    internal static void a()
    {
      if (initialized)
        return;
      initialized = true;
      ConnectionOptions2 factory = DB2ConnectionFactory.Instance2;
    }
  }
}
