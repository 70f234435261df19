/*
 * Wraps a native DB2 transaction so that commit, full rollback, rollback to a savepoint, savepoint
 * creation and savepoint release each run under the owning connection's monitor lock. Each of
 * these emits trace events and converts driver failures to the provider's exception type, which is
 * traced and raised on the connection before it is thrown. The wrapper stays attached while it
 * holds a connection reference. A successful commit or full rollback calls the connection's
 * ReleaseTransaction and clears that reference, after which IsDetached is true and every further
 * operation throws InvalidOperationException. Dispose rolls back a still-active transaction whose
 * native connection exists, then detaches it.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.Versioning;
using IBM.Data.DB2;

using Devart.Common;
using Devart.Common.Devart.Data.InternalHelpers;

namespace Devart.Data.DB2
{
  /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction"]' />
  public class DB2Transaction : DbTransactionBase
  {
    /// <summary>
    /// Owning wrapper connection. Null means detached, which is what IsDetached tests and what
    /// DoneTransaction sets.
    /// </summary>
    private DB2Connection connection;
    private IDbTransaction nativeTransaction;
    /// <summary>
    /// True from construction until Commit or Rollback completes without throwing. Dispose uses it
    /// to decide whether a rollback is still owed. Rolling back to a savepoint leaves it true.
    /// </summary>
    private bool isActive;

    internal DB2Transaction(DB2Connection connection, IDbTransaction nativeTransaction)
    {
      // Only the native transaction is checked. A null connection argument produces a transaction
      // that reports IsDetached from the start.
      CommonUtils.NotNull(nativeTransaction, @"nativeTransaction");

      this.connection = connection;
      this.nativeTransaction = nativeTransaction;
      isActive = true;
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_Dispose(bool)"]/*' />
    protected override void Dispose(bool disposing)
    {
      // Work happens only for explicit disposal and only once. A call with disposing false, or a
      // second call, returns immediately.
      if (!disposing || isDisposed)
        return;

      try
      {
        // A detached transaction skips the rollback. An attached one rolls back only while it is
        // still active and its native connection is present.
        if (!IsDetached)
        {
          if (isActive && nativeTransaction.Connection != null)
            Rollback();
        }

        // DoneTransaction tolerates a connection that Rollback has already cleared, so calling it
        // here after a rollback does nothing more.
        DoneTransaction();

        // Set only after every step succeeds, so a failed rollback leaves the object undisposed
        // and a later Dispose tries again.
        isDisposed = true;
      }
      catch (DB2Exception e)
      {
        // Driver exceptions are rethrown as the provider's exception type. All other exceptions
        // are rethrown unchanged.
        if (disposing)
          throw DB2BulkException.CreateException(e);
      }
      catch
      {
        if (disposing)
          throw;
      }
    }

    /// <summary>
    /// Detaches the transaction: the connection drops its reference to this transaction, then this
    /// object drops its connection, so later calls see IsDetached.
    /// </summary>
    void DoneTransaction()
    {
      if (connection != null)
        connection.ReleaseTransaction(this);
      connection = null;
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_Commit"]/*' />
    public override void Commit()
    {
      CheckDisposed();
      CheckAndProxy();

      // The using block releases the monitor lock even when the native commit throws.
      using (connection.GetMonitor().Lock())
      {
        Trace(ConnectionStateChange.CommitTransaction, connection);
        IBoxedValue.TraceConnectionCall(MonitorTracePoint.BeforeEvent, connection);
        try
        {
          nativeTransaction.Commit();
          TraceEnd(ConnectionStateChange.CommitTransaction, connection);
        }
        catch (Exception E)
        {
          // CreateException may return the same instance or a new one. The reference test throws
          // the new object, or rethrows the original with its stack intact.
          Exception backendException = DB2BulkException.CreateException(E);

          IBoxedValue.TraceException(backendException, connection.GetNativeConnection());
          connection.GetMonitor().TraceEvent(connection, ExceptionStage.Error, ExceptionAction.Common, backendException);
          connection.RaiseError(backendException);
          if (!ReferenceEquals(backendException, E))
            throw backendException;
          throw;
        }
        IBoxedValue.TraceConnectionCall(MonitorTracePoint.AfterEvent, connection);
      }
      // Reached only after a successful commit. On failure the transaction stays active and
      // attached, so the caller can still roll it back.
      isActive = false;

      DoneTransaction();
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_Rollback"]/*' />
    public override void Rollback()
    {
      // A null name means a full rollback, which also detaches inside RollbackInternal. isActive
      // is cleared only if that call returned normally.
      RollbackInternal(null);

      isActive = false;
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_Rollback_String"]/*' />
    public void RollbackToSavepoint(String savePointName)
    {
      // Null must be rejected here because RollbackInternal treats a null name as a full rollback.
      CommonUtils.NotNull(savePointName, @"savePointName");

      RollbackInternal(savePointName);
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_Save_String"]/*' />
    public void Save(String savePointName)
    {
      CheckDisposed();
      CheckAndProxy();

      using (connection.GetMonitor().Lock())
      {
        Trace(ConnectionStateChange.TransactionSave, connection);
        try
        {
          // Savepoints need the concrete driver transaction, so the stored interface is cast. A
          // failed cast is handled by the catch below like any other failure.
          GetNativeTransaction().SetSavepoint(savePointName);
          TraceEnd(ConnectionStateChange.TransactionSave, connection);
          return;
        }
        catch (Exception E)
        {
          Exception backendException = DB2BulkException.CreateException(E);

          IBoxedValue.TraceException(backendException, connection.GetNativeConnection());
          connection.GetMonitor().TraceEvent(connection, ExceptionStage.Error, ExceptionAction.Common, backendException);
          connection.RaiseError(backendException);
          if (!ReferenceEquals(backendException, E))
            throw backendException;
          throw;
        }
      }
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_ReleaseSavepoint_String"]/*' />
    public void Release(String savePointName)
    {
      CheckDisposed();
      CheckAndProxy();

      using (connection.GetMonitor().Lock())
      {
        Trace(ConnectionStateChange.TransactionRelease, connection);
        try
        {
          // Releasing a savepoint keeps the transaction attached and active.
          GetNativeTransaction().ReleaseSavepoint(savePointName);
          TraceEnd(ConnectionStateChange.TransactionRelease, connection);
          return;
        }
        catch (Exception E)
        {
          Exception backendException = DB2BulkException.CreateException(E);

          IBoxedValue.TraceException(backendException, connection.GetNativeConnection());
          connection.GetMonitor().TraceEvent(connection, ExceptionStage.Error, ExceptionAction.Common, backendException);
          connection.RaiseError(backendException);
          if (!ReferenceEquals(backendException, E))
            throw backendException;
          throw;
        }
      }
    }

    /// <summary>
    /// Shared by Rollback and RollbackToSavepoint. A null name rolls back the whole transaction and
    /// detaches it. A non-null name rolls back to that savepoint and keeps the transaction
    /// attached. The two paths record different end states in the trace.
    /// </summary>
    internal void RollbackInternal(String savePointName)
    {
      CheckDisposed();
      CheckAndProxy();

      using (connection.GetMonitor().Lock())
      {
        Trace(ConnectionStateChange.RollbackTransaction, connection);
        IBoxedValue.TraceNativeCall(MonitorTracePoint.BeforeEvent, connection);
        try
        {
          if (savePointName == null)
          {
            nativeTransaction.Rollback();
            TraceEnd(ConnectionStateChange.RollbackTransaction, connection);
            IBoxedValue.TraceNativeCall(MonitorTracePoint.AfterEvent, connection);

            // Detaching happens only after the native rollback and its trace events have
            // succeeded.
            DoneTransaction();
          }
          else
          {
            GetNativeTransaction().Rollback(savePointName);
            TraceEnd(ConnectionStateChange.RollbackTransactionToSavepoint, connection);
            IBoxedValue.TraceNativeCall(MonitorTracePoint.AfterEvent, connection);
          }
          return;
        }
        catch (Exception E)
        {
          Exception backendException = DB2BulkException.CreateException(E);

          IBoxedValue.TraceException(backendException, connection.GetNativeConnection());
          connection.GetMonitor().TraceEvent(connection, ExceptionStage.Error, ExceptionAction.Common, backendException);
          connection.RaiseError(backendException);
          if (!ReferenceEquals(backendException, E))
            throw backendException;
          throw;
        }
      }
    }

    /// <summary>
    /// Guards every operation. It throws InvalidOperationException once a commit, full rollback or
    /// Dispose has detached the transaction.
    /// </summary>
    private void CheckAndProxy()
    {
      if (IsDetached)
        throw new InvalidOperationException(ErrorMessages.GetString("DB2Transaction_AlreadyUsed"));
      CommonUtils.NotNull(connection);
    }

    internal Boolean IsDetached
    { get { return connection == null; } }

    internal Boolean IsConnectionZombied
    {
      get
      {
        if (nativeTransaction != null)
        {
          // Reads a non-public instance property of the driver transaction through reflection. It
          // reports true when there is no native transaction or the property is not found.
          var propertyInfo = nativeTransaction.GetType().GetProperty("IsZombied", BindingFlags.NonPublic | BindingFlags.Instance);
          if (propertyInfo != null)
            return (Boolean)propertyInfo.GetValue(nativeTransaction, null);
        }

        return true;
      }
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_Connection"]/*' />
    protected override DbConnection DbConnection
    {
      get { return connection; }
    }

    /// <include file='doc/DB2Transaction.xml' path='docs/item[@name="DB2Transaction_IsolationLevel"]/*' />
    public override IsolationLevel IsolationLevel
    {
      // Read directly from the native transaction, which is never cleared, so this stays readable
      // after detachment.
      get { return nativeTransaction.IsolationLevel; }
    }

    /// <summary>
    /// Specifies the <see cref="DB2Connection"/> object associated with the transaction.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is the same <see cref="DB2Connection"/> object used to create the <see cref="DB2Transaction"/>. 
    /// </para>
    /// </remarks>
    public DB2Connection GetProxyConnection()
    {
      // Returns null once the transaction is detached.
      return connection;
    }

    internal IBM.Data.DB2.DB2Transaction GetNativeTransaction()
    {
      // Throws InvalidCastException when the stored transaction is not the driver's concrete
      // transaction type.
      return (IBM.Data.DB2.DB2Transaction)nativeTransaction;
    }

    /// <summary>
    /// The driver transaction that statements run in.
    /// </summary>
    internal IBM.Data.DB2.DB2Transaction MonoTransaction
    {
      get { return nativeTransaction as IBM.Data.DB2.DB2Transaction; }
    }
  }
}
