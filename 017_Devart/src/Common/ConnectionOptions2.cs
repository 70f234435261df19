/*
 * Base of a provider's connection factory. A provider parses connection strings into its
 * ConnectionKey (CreateCommand), derives pool settings from a key (CreateCommandInfo; null means
 * no pooling), creates sessions (CreateConnection) and metadata providers (CreateDataSourceInfo).
 * This class keeps one ConnectionPool per distinct key and hands sessions to connections: a
 * session already enlisted in the caller's transaction first, then a pooled one, or a new
 * unpooled one. Metadata providers are cached per server version. PoolCounters holds the
 * performance counters that pools update when their options ask for it.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Diagnostics;
using System.Transactions;

namespace Devart.Common
{
  internal abstract class ConnectionOptions2
  {
    private readonly Hashtable pools = new Hashtable();
    private readonly Hashtable schemaProviders = new Hashtable();
    private PoolCounters counters;

    protected ConnectionOptions2()
    {
    }

    protected abstract InternalConnection CreateConnection(ConnectionKey key, object owner, ConnectionOptions options);

    protected abstract ConnectionKey CreateCommand(string connectionString, ConnectionKey defaults);

    protected abstract ConnectionPoolOptions CreateCommandInfo(ConnectionKey options);

    protected abstract SchemaProviderBase CreateDataSourceInfo(InternalConnection connection);

    public abstract DbProviderFactory GetProviderFactory();

    internal abstract ProviderMonitor GetSchemaProvider();

    /// <summary>
    /// Parses a connection string; an empty one gives no key.
    /// </summary>
    internal ConnectionKey ParseConnectionString(string connectionString)
    {
      if (string.IsNullOrEmpty(connectionString))
        return null;
      return CreateCommand(connectionString, null);
    }

    /// <summary>
    /// The monitor that traces pool events.
    /// </summary>
    internal ProviderMonitor GetPoolMonitor()
    {
      return GetSchemaProvider();
    }

    internal PoolCounters GetCounters()
    {
      lock (this)
      {
        if (counters == null)
          counters = new PoolCounters();
        return counters;
      }
    }

    /// <summary>
    /// Validates an idle session before reuse.
    /// </summary>
    internal bool IsConnectionValid(InternalConnection connection)
    {
      try
      {
        return connection.GetState() == System.Data.ConnectionState.Open;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Creates a session for a pool group.
    /// </summary>
    internal object CreatePooledConnection(PooledConnection entry, ConnectionKey key, ConnectionOptions options)
    {
      InternalConnection connection = CreateConnection(key, options, options);
      InitializeConnection(connection, key);
      return connection;
    }

    private void InitializeConnection(InternalConnection connection, ConnectionKey key)
    {
      if (connection.GetConnectionKey() == null)
        connection.SetConnectionKey(key);
      ProviderMonitor monitor = GetSchemaProvider();
      if (monitor != null && monitor.IsActive)
        connection.SetMonitor(monitor);
    }

    private ConnectionPool GetPool(ConnectionKey key, bool create)
    {
      lock (pools)
      {
        ConnectionPool pool = (ConnectionPool)pools[key];
        if (pool == null && create)
        {
          ConnectionPoolOptions options = CreateCommandInfo(key);
          if (options == null)
            return null;
          // The stored key is a fresh copy, so later changes to the connection's own key (for
          // example by ChangeDatabase) cannot alter an entry of the table.
          ConnectionKey poolKey = CreateCommand(key.ConnectionString, null);
          pool = new ConnectionPool(this, options);
          pools[poolKey] = pool;
        }
        return pool;
      }
    }

    /// <summary>
    /// Finds the session for an opening connection, not yet opened. A session of the ambient
    /// transaction comes first, then a pooled one; without pooling a new session is created.
    /// </summary>
    internal InternalConnection GetConnection(ConnectionOptions owner, ConnectionKey key)
    {
      InternalConnection connection = null;
      if (key.GetEnlist() && Transaction.Current != null)
        connection = TransactionConnections.GetConnection(Transaction.Current, key);
      if (connection != null)
        return connection;
      ConnectionPool pool = GetPool(key, true);
      if (pool == null)
      {
        connection = CreateConnection(key, owner, owner);
        InitializeConnection(connection, key);
        return connection;
      }
      PooledConnection entry = pool.GetOrCreateEntry(key);
      return entry.GetConnection(owner, pool.PoolOptions.ConnectTimeout);
    }

    /// <summary>
    /// Takes a session back from its owner: to its pool group, or destroyed when it has none.
    /// </summary>
    internal void ReleaseConnection(InternalConnection connection)
    {
      PooledConnection entry = connection.GetPool();
      if (entry != null)
        entry.ReleaseConnection((object)connection);
      else
        connection.Destroy();
    }

    /// <summary>
    /// Destroys a session that failed to open, leaving room in its pool group.
    /// </summary>
    internal void DestroyConnection(InternalConnection connection)
    {
      PooledConnection entry = connection.GetPool();
      if (entry != null)
        entry.DestroyConnection((object)connection);
      else
        connection.Destroy();
    }

    /// <summary>
    /// Whether sessions for these options come from a pool.
    /// </summary>
    internal bool IsPooled(ConnectionKey key)
    {
      return CreateCommandInfo(key) != null;
    }

    /// <summary>
    /// Clears every pool: idle sessions are closed, busy ones are closed when returned.
    /// </summary>
    internal void ClearAllPools()
    {
      ArrayList list;
      lock (pools)
        list = new ArrayList(pools.Values);
      foreach (ConnectionPool pool in list)
        pool.Maintain(true);
    }

    /// <summary>
    /// Clears the pool of one connection's key.
    /// </summary>
    internal void ClearPool(ConnectionOptions connection)
    {
      ConnectionKey key = connection.GetKey();
      if (key == null)
        return;
      ConnectionPool pool = GetPool(key, false);
      if (pool != null)
        pool.Maintain(true);
    }

    /// <summary>
    /// The metadata provider for a session's server version, created once per version.
    /// </summary>
    internal SchemaProviderBase GetSchemaProvider(InternalConnection connection)
    {
      string version = connection.GetServerVersion() ?? "";
      lock (schemaProviders)
      {
        SchemaProviderBase provider = (SchemaProviderBase)schemaProviders[version];
        if (provider == null)
        {
          provider = CreateDataSourceInfo(connection);
          schemaProviders[version] = provider;
        }
        return provider;
      }
    }
  }

  /// <summary>
  /// Pool performance counters: reclaimedConnections counts sessions reclaimed from collected owners, activePoolGroups the active
  /// pool groups and inactivePoolGroups the inactive ones.
  /// </summary>
  internal class PoolCounters
  {
    private const string CategoryName = "Devart Data Provider";
    internal readonly PerformanceCounterWrapper reclaimedConnections = new PerformanceCounterWrapper(CategoryName, "NumberOfReclaimedConnections", "Connections reclaimed from owners that were collected without Close.", PerformanceCounterType.NumberOfItems32);
    internal readonly PerformanceCounterWrapper activePoolGroups = new PerformanceCounterWrapper(CategoryName, "NumberOfActiveConnectionPoolGroups", "Active connection pool groups.", PerformanceCounterType.NumberOfItems32);
    internal readonly PerformanceCounterWrapper inactivePoolGroups = new PerformanceCounterWrapper(CategoryName, "NumberOfInactiveConnectionPoolGroups", "Connection pool groups waiting to be removed.", PerformanceCounterType.NumberOfItems32);

    public PoolCounters()
    {
      reclaimedConnections.Initialize();
      activePoolGroups.Initialize();
      inactivePoolGroups.Initialize();
    }
  }
}
