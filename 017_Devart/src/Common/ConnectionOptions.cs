/*
 * The DbConnection base of a provider connection. It keeps the connection string and the key the
 * provider's factory parsed from it, and the session (InternalConnection) of an open connection.
 * Open runs through the virtual OpenConnection, where a provider makes its own checks first and
 * then calls back into Open; that nested call gets a session from the factory (an enlisted, pooled
 * or new one), opens it, raises the state change and enlists in the ambient transaction when the
 * key asks for it. Close hands the session back: to its pool, or to the transaction it is
 * enlisted in until that ends. State changes go to StateChange and to the handlers added through
 * AddStateHandler. The paired BeforeOperation/AfterOperation notifications trace an operation before and after it; AfterOperation with
 * ConnectionStateChange.c resets a zombied transaction. DbConnectionBase keeps the commands
 * attached to a connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Devart.Common.Devart.Data.InternalHelpers;

namespace Devart.Common
{
  public abstract class DbConnectionBase : DbConnection
  {
    private readonly WeakListenerList commands = new WeakListenerList();

    internal DbConnectionBase()
    {
    }

    /// <summary>
    /// Attaches a command, held weakly, to this connection.
    /// </summary>
    internal void AddCommand(object command)
    {
      lock (commands)
      {
        foreach (object item in commands)
        {
          if (item == command)
            return;
        }
        commands.Add(command);
      }
    }

    internal void RemoveCommand(object command)
    {
      lock (commands)
        commands.Remove(command);
    }

    /// <summary>
    /// A command gives up its reader; the connection keeps no reference to it.
    /// </summary>
    internal void FlushCachedReader(DbDataReader reader)
    {
      lock (commands)
        commands.Remove(reader);
    }

    internal DbConnectionBase GetCommandPool()
    {
      return this;
    }

    internal WeakListenerList GetCommands()
    {
      return commands;
    }
  }

  public abstract class ConnectionOptions : DbConnectionBase
  {
    private readonly ConnectionOptions2 factory;
    private string connectionString = "";
    private ConnectionKey key;
    private InternalConnection session;
    private ConnectionState state = ConnectionState.Closed;
    private StateChangeHandler stateHandlers;
    private ConnectionMonitor monitor;
    private int openDepth;
    private bool closing;
    private object userState;
    private string hostName;

    internal ConnectionOptions(ConnectionOptions2 factory)
    {
      this.factory = factory;
    }

    /// <summary>
    /// A copy with the same factory and connection string, closed.
    /// </summary>
    internal ConnectionOptions(ConnectionOptions connection)
      : this(connection.factory)
    {
      ConnectionString = connection.ConnectionString;
    }

    #region Connection string and options

    public override string ConnectionString
    {
      get { return connectionString; }
      set
      {
        if (state != ConnectionState.Closed)
          throw new InvalidOperationException(ErrorMessages.GetMessage("ConnectionStringChangeOpen"));
        // Parsed at once, so a bad string fails here rather than at Open.
        ConnectionKey newKey = factory.ParseConnectionString(value);
        key = newKey;
        connectionString = value ?? "";
      }
    }

    public virtual string GetConnectionString()
    {
      return ConnectionString;
    }

    public virtual void SetConnectionString(string value)
    {
      ConnectionString = value;
    }

    /// <summary>
    /// The parsed options of the current connection string; null before one is set.
    /// </summary>
    internal ConnectionKey GetKey()
    {
      return key;
    }

    public override string Database
    {
      get { return GetDatabaseName(); }
    }

    protected virtual string GetDatabaseName()
    {
      return "";
    }

    protected virtual void SetDatabaseName(string value)
    {
    }

    public override int ConnectionTimeout
    {
      get { return GetConnectTimeoutSetting(); }
    }

    protected virtual int GetConnectTimeoutSetting()
    {
      return 15;
    }

    public virtual int GetConnectionTimeout()
    {
      return ConnectionTimeout;
    }

    /// <summary>
    /// Whether the current options use a pool.
    /// </summary>
    internal bool IsPooled()
    {
      return key != null && factory.IsPooled(key);
    }

    /// <summary>
    /// Turns pooling on or off by rewriting the connection string; the connection must be closed.
    /// </summary>
    internal void ChangePooling(bool pooling)
    {
      if (key == null)
        return;
      ConnectionKey newKey = factory.ParseConnectionString(ConnectionString);
      newKey["Pooling"] = pooling ? "true" : "false";
      ConnectionString = newKey.ConnectionString;
    }

    /// <summary>
    /// Keeps an object for the application.
    /// </summary>
    internal void StoreUserState(object value)
    {
      userState = value;
    }

    internal object GetUserState()
    {
      return userState;
    }

    /// <summary>
    /// The client host name the application reports.
    /// </summary>
    internal void StoreHostName(string value)
    {
      hostName = value;
    }

    /// <summary>
    /// A one-line description: data source, database, server version when open, and host.
    /// </summary>
    internal string DescribeConnection()
    {
      string text = DataSource + "/" + Database;
      if (state == ConnectionState.Open)
        text += " (" + ServerVersion + ")";
      if (!string.IsNullOrEmpty(hostName))
        text += " from " + hostName;
      return text;
    }

    /// <summary>
    /// The parsed options as an object.
    /// </summary>
    internal object GetOptionsObject()
    {
      return key;
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get { return GetProviderFactory(); }
    }

    protected virtual DbProviderFactory GetProviderFactory()
    {
      return factory.GetProviderFactory();
    }

    #endregion

    #region State

    public override ConnectionState State
    {
      get { return state; }
    }

    /// <summary>
    /// The open session, or null when the connection has none.
    /// </summary>
    internal InternalConnection GetOpenSession()
    {
      if (session == null || session is ClosedConnection)
        return null;
      return session;
    }

    internal ConnectionMonitor EnsureMonitor()
    {
      if (monitor == null)
        monitor = new ConnectionMonitor(this);
      return monitor;
    }

    internal ConnectionMonitor GetMonitor()
    {
      return EnsureMonitor();
    }

    internal bool IsClosing()
    {
      return closing;
    }

    /// <summary>
    /// Sets the state and tells StateChange and the added handlers.
    /// </summary>
    internal void ChangeState(ConnectionState newState)
    {
      ConnectionState oldState = state;
      state = newState;
      if (oldState == newState)
        return;
      StateChangeEventArgs args = new StateChangeEventArgs(oldState, newState);
      OnStateChange(args);
      StateChangeHandler handlers = stateHandlers;
      if (handlers != null)
        handlers(this, args);
    }

    internal void AddStateHandler(StateChangeHandler handler)
    {
      stateHandlers += handler;
    }

    internal void RemoveStateHandler(StateChangeHandler handler)
    {
      stateHandlers -= handler;
    }

    /// <summary>
    /// Before an operation of kind change.
    /// </summary>
    internal void BeforeOperation(ConnectionStateChange change)
    {
      IBoxedValue.TraceConnectionCall(MonitorTracePoint.BeforeEvent, this);
    }

    /// <summary>
    /// After an operation of kind change; for c the active transaction is dropped.
    /// </summary>
    internal void AfterOperation(ConnectionStateChange change)
    {
      if (change == ConnectionStateChange.c)
        ResetActiveTransaction();
      IBoxedValue.TraceConnectionCall(MonitorTracePoint.AfterEvent, this);
    }

    /// <summary>
    /// Start handler attached to each transaction.
    /// </summary>
    internal void OnTransactionStart(DbTransactionBase transaction, ConnectionStateChange change)
    {
      BeforeOperation(change);
    }

    /// <summary>
    /// End handler attached to each transaction.
    /// </summary>
    internal void OnTransactionEnd(DbTransactionBase transaction, ConnectionStateChange change)
    {
      AfterOperation(change);
    }

    /// <summary>
    /// Rolls back the transaction still active when the connection closes.
    /// </summary>
    protected virtual void CloseActiveTransaction()
    {
    }

    /// <summary>
    /// Forgets an active transaction whose server side is gone.
    /// </summary>
    protected virtual void ResetActiveTransaction()
    {
    }

    protected internal virtual bool HasActiveTransaction()
    {
      return false;
    }

    /// <summary>
    /// The session was handed over to a distributed transaction: the connection keeps the given
    /// placeholder and, with close set, reports itself closed.
    /// </summary>
    internal void DisableDistributed(InternalConnection replacement, bool close)
    {
      session = replacement;
      if (close && !closing)
        ChangeState(ConnectionState.Closed);
    }

    #endregion

    #region Open and close

    /// <summary>
    /// The public open runs through OpenConnection; the call that OpenConnection makes back into
    /// Open, once its checks have passed, opens the connection.
    /// </summary>
    public override void Open()
    {
      if (openDepth == 0)
      {
        openDepth++;
        try
        {
          OpenConnection();
        }
        finally
        {
          openDepth--;
        }
        return;
      }
      OpenInternal();
    }

    public virtual void OpenConnection()
    {
      Open();
    }

    /// <summary>
    /// Opens the connection itself, without the checks that OpenConnection adds.
    /// </summary>
    internal void OpenInternal()
    {
      if (state == ConnectionState.Open)
        throw new InvalidOperationException(ErrorMessages.GetMessage("ConnectionAlreadyOpen"));
      if (key == null)
        throw new InvalidOperationException(ErrorMessages.GetMessage("ConnectionStringNotInit"));
      InternalConnection connection = factory.GetConnection(this, key);
      connection.SetOwner(this);
      session = connection;
      try
      {
        connection.OpenSession();
      }
      catch
      {
        session = null;
        connection.SetOwner(null);
        factory.DestroyConnection(connection);
        throw;
      }
      ChangeState(ConnectionState.Open);
      if (key.GetEnlist() && connection.GetEnlistedTransaction() == null)
      {
        Transaction transaction = Transaction.Current;
        if (transaction != null)
          EnlistTransaction(transaction);
      }
    }

    public override void Close()
    {
      InternalConnection connection = session;
      if (connection == null)
      {
        ChangeState(ConnectionState.Closed);
        return;
      }
      closing = true;
      try
      {
        try
        {
          connection.ReleaseTransaction();
        }
        finally
        {
          CloseActiveTransaction();
          session = null;
          connection.SetOwner(null);
          // A session still enlisted in a transaction stays with it and returns to its pool
          // when the transaction ends.
          if (!(connection is ClosedConnection) && connection.GetEnlistedTransaction() == null)
            factory.ReleaseConnection(connection);
        }
      }
      finally
      {
        closing = false;
        ChangeState(ConnectionState.Closed);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Close();
      base.Dispose(disposing);
    }

    protected virtual void ReopenConnection()
    {
      Close();
      Open();
    }

    protected virtual void OnError(Exception e)
    {
    }

    protected virtual bool IsRecoverableError(Exception e)
    {
      return false;
    }

    internal bool IsRecoverable(Exception e)
    {
      return IsRecoverableError(e);
    }

    internal void Reopen()
    {
      ReopenConnection();
    }

    internal void NotifyError(Exception e)
    {
      OnError(e);
    }

    #endregion

    #region Commands and schema

    protected override DbCommand CreateDbCommand()
    {
      DbCommand command = GetProviderFactory().CreateCommand();
      command.Connection = this;
      return command;
    }

    public override DataTable GetSchema()
    {
      return GetSchema("MetaDataCollections", null);
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    /// <summary>
    /// Hands the request to the metadata provider for the open session's server version.
    /// </summary>
    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      InternalConnection connection = GetOpenSession();
      if (state != ConnectionState.Open || connection == null)
        throw new InvalidOperationException(ErrorMessages.GetMessage("ConnMustOpen"));
      return factory.GetSchemaProvider(connection).GetSchema2(this, connection, collectionName, restrictionValues);
    }

    #endregion
  }
}
