/*
 * Holds one native DB2 driver connection for a pooled session and relays its events to whichever
 * wrapper connection currently owns the session. Driver info messages become provider messages:
 * they are raised on the owner at once, or queued until FlushPendingMessages when no owner is
 * attached. A native transition to Closed also closes the owner. A local transaction begun through
 * BeginTransaction is kept in activeTransaction until commit or rollback. Driver exceptions are
 * converted to the provider's exception type throughout.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using IBM.Data.DB2;

using Devart.Common;
using Devart.Common.Devart.Data.InternalHelpers;
using Devart.Data.DB2.Devart.Data.Keywords;

namespace Devart.Data.DB2
{
  internal partial class ConnectionSession : InternalConnection
  {
    /// <summary>
    /// The driver connection owned by this session. It is closed or disposed on close, and disposed
    /// on release when enlistment is on.
    /// </summary>
    private IBM.Data.DB2.DB2Connection nativeConnection;
    /// <summary>
    /// Local transaction begun by the Guid overload of BeginTransaction. It is cleared after commit
    /// or rollback and disposed on close.
    /// </summary>
    private IBM.Data.DB2.DB2Transaction activeTransaction;
    private String serverVersion;
    /// <summary>
    /// Close treats every entry as a DB2Statement to unprepare.
    /// </summary>
    private ArrayList trackedObjects;
    private StateChangeEventHandler stateChangeHandler;
    /// <summary>
    /// Info messages that arrived while no owner was attached, kept in arrival order.
    /// </summary>
    private ArrayList pendingMessages;

    private ConnectionSession()
    {
      serverVersion = "";
      trackedObjects = new ArrayList();
      pendingMessages = new ArrayList();

      nativeConnection = new IBM.Data.DB2.DB2Connection();
      nativeConnection.InfoMessage += new DB2InfoMessageEventHandler(InfoMessageHandler);

      activeTransaction = null;

      // This only stores the handler. The subscription to the native StateChange event is made in
      // AssignConnectionHandlers.
      stateChangeHandler += new StateChangeEventHandler(OnStateChangeHandler);
      this.AssignConnectionHandlers();
    }

    /// <summary>
    /// Three outcomes. With no owner, nothing happens. With a distributed transaction, distribution
    /// is disabled on both the session and the owner and the enlistment is cleared, skipping the
    /// base release. Otherwise, a transaction still current on the owner is rolled back when the
    /// session is enlisted, and then the base release runs.
    /// </summary>
    public override void ReleaseTransaction()
    {
      ConnectionOptions owner = (ConnectionOptions)GetOwnerConnection();
      if (owner == null)
      {
        return;
      }

      if (GetDistributedTransaction() != (System.Transactions.Transaction)null)
      {
        DisableDistributing(true);
        owner.DisableDistributed((InternalConnection)ClosedConnection.Instance, true);
        CommonUtils.SetValue(ref enlistment, null);
        return;
      }

      DB2Connection connection = (DB2Connection)(object)owner;
      if (connection.GetCurrentTransaction() != null && this.GetEnlistedTransaction() != null)
      {
        connection.GetCurrentTransaction().Rollback();
      }

      base.ReleaseTransaction();
    }

    protected override void CloseOrDispose(bool dispose)
    {
      // Tracing happens only when a monitor is set, both before and after.
      if (this.monitor != null)
        IBoxedValue.TraceNativeCall(MonitorTracePoint.BeforeEvent, this);

      try
      {
        // Any unprepare failure stops the loop and is swallowed, so the native connection is still
        // closed.
        try
        {
          foreach (object statement in GetTrackedObjects())
            ((DB2Statement)statement).Unprepare();
        }
        catch
        {
        }

        // Handlers are removed before closing, so the native Closed transition does not close the
        // owner through OnStateChangeHandler.
        UnassignConnectionHandlers();

        if (dispose)
          nativeConnection.Dispose();
        else
          nativeConnection.Close();

        // The local transaction is disposed after the native connection has been closed or
        // disposed. A driver exception from any of these steps is converted and skips
        // ReleaseTransaction below.
        if (activeTransaction != null)
          activeTransaction.Dispose();
        activeTransaction = null;
      }
      catch (DB2Exception E)
      {
        throw DB2BulkException.CreateException(E);
      }

      // Runs outside the try, so its exceptions reach the caller unconverted.
      ReleaseTransaction();

      if (monitor != null)
        IBoxedValue.TraceNativeCall(MonitorTracePoint.AfterEvent, this);
    }

    public override void ChangeDatabase2(String database)
    {
      try
      {
        nativeConnection.ChangeDatabase(database);

        // The driver's current database is compared with the requested name, ignoring case. A
        // mismatch is reported as a failed switch even when ChangeDatabase itself did not throw.
        if (String.Compare(nativeConnection.Database, database, true) != 0)
          throw new DB2BulkException("Switching database failed.");
      }
      catch (DB2Exception E)
      {
        throw DB2BulkException.CreateException(E);
      }
    }

    public override DbTransaction BeginDbTransaction(IsolationLevel level)
    {
      try
      {
        // Returns the driver transaction itself and leaves activeTransaction untouched.
        return nativeConnection.BeginTransaction(level);
      }
      catch (DB2Exception E)
      {
        throw DB2BulkException.CreateException(E); 
      }
    }

    public void EnlistDistributed(System.EnterpriseServices.ITransaction transaction)
    {
      try
      {
        nativeConnection.EnlistDistributedTransaction(transaction);
      }
      catch (DB2Exception E)
      {
        throw DB2BulkException.CreateException(E);
      }
    }

    public void EnlistSystemTransaction(System.Transactions.Transaction transaction)
    {
      // When the owner's local transaction-scope option is set, enlistment is left to the base
      // class. Otherwise the driver enlists the native connection.
      if (!GetTypedOwner().GetTransactionScopeLocal())
      {
        try
        {
          nativeConnection.EnlistTransaction(transaction);
        }
        catch (DB2Exception E)
        {
          throw DB2BulkException.CreateException(E);
        }
      }
      else
        base.EnlistTransaction(transaction);
    }

    public override void BeginTransaction(Guid transactionId, System.Transactions.IsolationLevel isolation)
    {
      CheckProxyConnection(GetOwnerConnection());
      try
      {
        // Maps the System.Transactions level to the ADO.NET level, and Unspecified passes through.
        // Snapshot, Chaos or any other level throws ArgumentException, which the DB2Exception
        // handler below does not convert.
        var il = System.Data.IsolationLevel.Unspecified;
        if (isolation != System.Transactions.IsolationLevel.Unspecified)
        {
          switch (isolation)
          {
            case System.Transactions.IsolationLevel.ReadCommitted:
              il = System.Data.IsolationLevel.ReadCommitted;
              break;
            case System.Transactions.IsolationLevel.Serializable:
              il = System.Data.IsolationLevel.Serializable;
              break;
            case System.Transactions.IsolationLevel.RepeatableRead:
              il = System.Data.IsolationLevel.RepeatableRead;
              break;
            case System.Transactions.IsolationLevel.ReadUncommitted:
              il = System.Data.IsolationLevel.ReadUncommitted;
              break;
            default:
              throw new ArgumentException(String.Format("Transaction isolation level {0} not supported.", isolation.ToString()));
          }
        }

        activeTransaction = nativeConnection.BeginTransaction(il);
        // The stored id is set to empty whatever transactionId was passed in.
        this.transactionId = Guid.Empty;
      }
      catch (DB2Exception E)
      {
        throw DB2BulkException.CreateException(E);
      }
    }

    public override void CommitTransaction()
    {
      try
      {
        // With a local transaction, commit it and drop the reference. A session with no owner
        // instead sends a COMMIT statement. An owned session without a local transaction does
        // nothing.
        if (activeTransaction != null)
        {
          activeTransaction.Commit();
          activeTransaction = null;
        }
        else if (GetOwnerConnection() == null)
          SendSQLText("COMMIT TRANSACTION;");
      }
      catch (DB2Exception E)
      {
        throw DB2BulkException.CreateException(E);
      }
    }
    
    public override void RollbackTransaction()
    {
      try
      {
        if (activeTransaction != null)
        {
          activeTransaction.Rollback();
          activeTransaction = null;
        }
        else if (GetOwnerConnection() == null)
          SendSQLText("ROLLBACK TRANSACTION;");
      }
      catch (DB2Exception E)
      {
        throw DB2BulkException.CreateException(E);
      }
    }
 
    private void SendSQLText(String sqltext)
    {
      SendSQLText(sqltext, CommandType.Text);
    }

    private void SendSQLText(String sqltext, CommandType cmdtype)
    {
      try
      {
        // Trace events use a wrapper command bound to the owner, or to no connection when there is
        // none. The statement itself runs through a driver command on the native connection.
        IBoxedValue.TraceNativeCall(MonitorTracePoint.BeforeEvent, new DB2Command(sqltext, (GetOwnerConnection() != null) ? GetProxyConnection() : null), sqltext, -1);
        using (IBM.Data.DB2.DB2Command cmd = new IBM.Data.DB2.DB2Command(sqltext, nativeConnection))
        {

          cmd.CommandType = cmdtype;
          cmd.ExecuteNonQuery();
        }
        IBoxedValue.TraceNativeCall(MonitorTracePoint.AfterEvent, new DB2Command(sqltext, (GetOwnerConnection() != null) ? GetProxyConnection() : null), sqltext, -1);
      }
      catch (Exception E)
      {
        Exception backendException = DB2BulkException.CreateException(E);

        IBoxedValue.TraceException(backendException, this);
        if (!ReferenceEquals(backendException, E))
          throw backendException;

        throw;
      }
    }

    protected override void ReleaseNativeConnection()
    {
      base.ReleaseNativeConnection();
      // With the pool's enlist option on, the native connection is disposed after the base
      // release. Failures from that disposal are swallowed.
      if (poolOwner.GetEnlist())
      {
        try
        {
          nativeConnection.Dispose();
        }
        catch
        {
        }
      }
    }

    protected override void ClearState()
    { 
    }

    protected override void ResetEnlistment(Object state)
    {
    }

    protected override void OpenConnection()
    {
      DB2Connection connection = null;
      // The owner is looked up first so that a failure in the Broken branch can be raised on it.
      // With no owner, the error is only traced.
      if (GetOwnerConnection() != null)
      {
        connection = GetProxyConnection();
      }
      
      // A broken driver connection is closed first, and a closed one is then opened.
      if (GetState() == ConnectionState.Broken)
      {
        try
        {
          Close();
        }
        catch (Exception E)
        {
          // Errors from Close are reported, the owner's transaction state is reset, and the error
          // is traced but not rethrown, so the base open and configuration still run.
          if (connection != null)
          {
            connection.RaiseError(E);
            connection.ResetTransactionState();
          }

          IBoxedValue.TraceException(E, this);
        }
      }
      if (nativeConnection.State == ConnectionState.Closed)
      {
        try
        {
          nativeConnection.Open();
        }
        catch (DB2Exception E)
        {
          throw DB2BulkException.CreateException(E);
        }
        serverVersion = nativeConnection.ServerVersion;
      }

      base.OpenConnection();

      // Runs after every open, so the schema settings are applied again each time a pooled
      // connection is reopened.
      ConfigureConnection();
    }

    void ConfigureConnection()
    {
      // When the owner's options carry a current schema, both CURRENT SCHEMA and CURRENT PATH are
      // set to that same value in one statement.
      if (!String.IsNullOrEmpty(GetTypedOwner().GetCurrentSchema()))
        SendSQLText(String.Format("SET CURRENT SCHEMA = {0}; SET CURRENT PATH = {0}", GetTypedOwner().GetCurrentSchema()));
    }

    /// <summary>
    /// Raises queued messages on the owner in arrival order, then empties the queue.
    /// GetProxyConnection throws when there is no owner and no distributed transaction.
    /// </summary>
    internal void FlushPendingMessages()
    {
      var connection = GetProxyConnection();
      foreach (InfoMessageEventArgs message in pendingMessages)
      {
        connection.RaiseInfoMessage(connection, message);
      }
      pendingMessages.Clear();
    }

    void InfoMessageHandler(Object sender, DB2InfoMessageEventArgs e)
    {
      // Each driver error is copied into a provider message with its text, SQL state, row number
      // and native code.
      DB2Errors errors = new DB2Errors();

      foreach (DB2Error error in e.Errors)
      {
        ProviderInfo err = new ProviderInfo(error.Message, error.SQLState, error.RowNumber, error.NativeError);
        errors.Add(err);
      }
      InfoMessageEventArgs msg = new InfoMessageEventArgs(errors, "Devart dotConnect for DB2");

      // Messages go straight to an attached owner. Otherwise they wait in pendingMessages.
      object owner = GetOwnerConnection();
      if (owner != null)
      {
        DB2Connection proxyConnection = (DB2Connection)owner;
        proxyConnection.RaiseInfoMessage(proxyConnection, msg);
        return;
      }
      pendingMessages.Add(msg);
    }

    private void OnStateChangeHandler(Object sender, System.Data.StateChangeEventArgs e)
    {
      try
      {
        // Only a transition to Closed, while an owner is attached, closes the owner.
        if (e.CurrentState == ConnectionState.Closed && GetOwnerConnection() != null)
          GetProxyConnection().Close();
      }
      catch (Exception E)
      {
        // A failure while closing the owner is converted, traced and raised on the owner. The
        // owner's transaction state is then reset and the error is rethrown.
        Exception backendException = DB2BulkException.CreateException(E);

        IBoxedValue.TraceException(backendException, this);
        GetProxyConnection().RaiseError(backendException);
        GetProxyConnection().ResetTransactionState();
        if (!ReferenceEquals(backendException, E))
          throw backendException;

        throw;
      }      
    }

    void AssignConnectionHandlers()
    {
      // Each call adds one more subscription to the native event, so calls must alternate with
      // UnassignConnectionHandlers.
      if (stateChangeHandler == null)
        stateChangeHandler = new StateChangeEventHandler(OnStateChangeHandler);
      nativeConnection.StateChange += stateChangeHandler;
    }

    void UnassignConnectionHandlers()
    {
      if (stateChangeHandler != null)
        nativeConnection.StateChange -= stateChangeHandler;
    }

    DB2Connection GetProxyConnection()
    {
      // The owner may be null only while a distributed transaction exists. With neither, this
      // throws InvalidOperationException.
      DB2Connection connection = (DB2Connection)GetOwnerConnection();
      {
        if (connection == null && GetDistributedTransaction() == (System.Transactions.Transaction)null)
          throw new InvalidOperationException(ErrorMessages.GetString("InternalConnectionWithoutProxy"));
      }
      return connection;
    }

    protected override Boolean ConnectionClosed
    {
      get { return false; }
    }

    public override String GetServerVersion()
    {
      return serverVersion;
    }

    public override String GetNormalizedVersion()
    {
      return DataTypeHelper.FormatVersion(serverVersion);
    }

    public override System.Data.ConnectionState GetState()
    {
      return nativeConnection.State;
    }

    public String GetDatabaseName()
    {
      return nativeConnection.Database;
    }

    internal IBM.Data.DB2.DB2Connection GetNativeConnection()
    {
      return nativeConnection;
    }

    internal ArrayList GetTrackedObjects()
    {
      return trackedObjects;
    }

    protected DB2ConnectionStringBuilder GetTypedOwner()
    {
      // The connection key is the option builder produced by the factory's parse step, which this
      // cast depends on.
      return (DB2ConnectionStringBuilder)(object)GetConnectionKey();
    }
  }
}
