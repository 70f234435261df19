/*
 * Supplies the provider's connection factory, exposed through the single shared Instance2. It
 * parses connection strings into the DB2 option builder and derives pool settings from those
 * options. It also creates sessions that wrap a native driver connection and builds metadata
 * providers from a session's version strings. The native provider factory and the shared monitor
 * are returned from here as well.
 */
using System;
using System.Data.Common;

using Devart.Common;
using Devart.Common.Devart.Data.InternalHelpers;

namespace Devart.Data.DB2 
{
  /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory"]/*' />
  internal class DB2ConnectionFactory : ConnectionOptions2 {
    public DB2ConnectionFactory() {}
    static DB2ConnectionFactory() {}
    /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory_Provider"]/*' />
    public static readonly ConnectionOptions2 Instance2 = new DB2ConnectionFactory();

    /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory_CreateCommand"]/*' />
    protected override InternalConnection CreateConnection(ConnectionKey key, Object owner, ConnectionOptions options) {
      return new ConnectionSession(key);
    }

    /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory_CreateConnectionOptions"]/*' />
    protected override ConnectionKey CreateCommand(string connectionString, ConnectionKey defaults) {
      // The returned builder is what the pool-options method and the sessions cast the key back
      // to, so every key must come from this method.
      return new DB2ConnectionStringBuilder(connectionString);
    }

    /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory_CreateConnectionPoolWatcher"]/*' />
    protected override ConnectionPoolOptions CreateCommandInfo(ConnectionKey options) {
      DB2ConnectionStringBuilder opts = (DB2ConnectionStringBuilder)options;
      // A null result means no pool is used for these options. With pooling on, the minimum and
      // maximum pool size, connect timeout and lifetime come from the parsed options, while the
      // boolean flags are fixed.
      if (opts.GetPooling()) {
        return new ConnectionPoolOptions(false, opts.GetMinPoolSize(), opts.GetMaxPoolSize(), opts.GetConnectTimeout(), opts.GetConnectionLifetime(), false, true);
      }
      return null;
    }

    /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory_GetServerInfo"]/*' />
    protected override SchemaProviderBase CreateDataSourceInfo(InternalConnection connection) {
      // The raw version and its normalized form both come from the session and are passed
      // unchanged to the metadata provider.
      String serverVer = connection.GetServerVersion();
      String serverVerNorm = connection.GetNormalizedVersion();
      return new DB2MetaDataProvider(serverVer, serverVerNorm);
    }

    /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory_NativeProviderFactory"]/*' />
    public override DbProviderFactory GetProviderFactory() {
      return DB2Provider.Instance;
    }
    /// <include file='doc/DB2ProviderFactory.xml' path='docs/item[@name="DB2ProviderFactory_GetProviderMonitor"]/*' />
    internal override ProviderMonitor GetSchemaProvider() {
      return IBoxedValue.GetMonitor();
    }
  }

}
