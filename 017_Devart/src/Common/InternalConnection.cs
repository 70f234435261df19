/*
 * Base of a provider session: one physical connection that a pool hands to one owning connection
 * object at a time. The owner is held weakly, so a session whose owner was collected without Close
 * is found by the pool timer (IsOwnerCollected) and reclaimed. A session can be enlisted in a System.Transactions
 * transaction through EnlistTransaction, which begins a local transaction on the session and commits
 * or rolls it back when the transaction ends; until then the session stays registered in
 * TransactionConnections instead of returning to its pool. ClosedConnection is the placeholder
 * session of an owner whose real session was handed over to a transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace Devart.Common
{
  internal abstract class InternalConnection : ISinglePhaseNotification
  {
    private WeakReference owner;
    private bool ownerAssigned;
    private ConnectionKey connectionKey;
    private PooledConnection poolEntry;
    private bool doNotPool;
    private bool reserved;
    private readonly int createdTicks;
    private int generation;
    private Transaction enlistedTransaction;
    private Transaction distributedTransaction;
    /// <summary>
    /// The enlistment handed back by Transaction.EnlistVolatile; cleared when the transaction ends.
    /// </summary>
    protected Enlistment enlistment;
    /// <summary>
    /// Id of the transaction begun by BeginTransaction(Guid, IsolationLevel).
    /// </summary>
    protected Guid transactionId;
    /// <summary>
    /// Set when a provider monitor is active; sessions trace their calls only then.
    /// </summary>
    protected ProviderMonitor monitor;
    /// <summary>
    /// The options the session was created from; the pool reads Enlist from them on release.
    /// </summary>
    protected ConnectionKey poolOwner;

    protected InternalConnection()
    {
      createdTicks = Environment.TickCount;
    }

    protected InternalConnection(ConnectionKey key)
      : this()
    {
      SetConnectionKey(key);
    }

    internal void SetConnectionKey(ConnectionKey key)
    {
      connectionKey = key;
      poolOwner = key;
    }

    public ConnectionKey GetConnectionKey()
    {
      return connectionKey;
    }

    internal void SetPool(PooledConnection entry, int generation)
    {
      poolEntry = entry;
      this.generation = generation;
    }

    internal PooledConnection GetPool()
    {
      return poolEntry;
    }

    internal int GetGeneration()
    {
      return generation;
    }

    internal int GetCreatedTicks()
    {
      return createdTicks;
    }

    internal void SetMonitor(ProviderMonitor monitor)
    {
      this.monitor = monitor;
    }

    #region Owner

    public object GetOwnerConnection()
    {
      return owner != null ? owner.Target : null;
    }

    /// <summary>
    /// Attaches or detaches (null) the owning connection; attaching ends a reservation made by SetAvailable.
    /// </summary>
    internal void SetOwner(object connection)
    {
      if (connection == null)
      {
        owner = null;
        ownerAssigned = false;
      }
      else
      {
        owner = new WeakReference(connection);
        ownerAssigned = true;
        reserved = false;
      }
    }

    /// <summary>
    /// The owning connection as the pool and the transaction registry see it.
    /// </summary>
    internal object GetOwner()
    {
      return GetOwnerConnection();
    }

    /// <summary>
    /// True when an owner was attached but has been collected without closing the session.
    /// </summary>
    internal bool IsOwnerCollected()
    {
      return ownerAssigned && owner != null && !owner.IsAlive;
    }

    /// <summary>
    /// Free for another connection inside the same transaction: no owner and no reservation.
    /// </summary>
    internal bool IsAvailable()
    {
      return !reserved && GetOwnerConnection() == null;
    }

    /// <summary>
    /// SetAvailable(false) reserves the session for the caller of TransactionConnections.GetConnection.
    /// </summary>
    internal void SetAvailable(bool available)
    {
      reserved = !available;
    }

    /// <summary>
    /// The session can go back to its pool: not marked by DoNotPool, and still open.
    /// </summary>
    internal bool CanReturnToPool()
    {
      if (doNotPool)
        return false;
      try
      {
        return GetState() == ConnectionState.Open;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Marks the session as not reusable, so closing its owner destroys it instead of pooling it.
    /// </summary>
    internal void DoNotPool()
    {
      doNotPool = true;
    }

    /// <summary>
    /// Throws when no owner is attached and no distributed transaction keeps the session.
    /// </summary>
    protected void CheckProxyConnection(object connection)
    {
      if (connection == null && distributedTransaction == null)
        throw new InvalidOperationException(ErrorMessages.GetString("InternalConnectionWithoutProxy"));
    }

    #endregion

    #region Open and close

    internal void OpenSession()
    {
      OpenConnection();
    }

    /// <summary>
    /// Providers open their physical connection here and then call the base.
    /// </summary>
    protected virtual void OpenConnection()
    {
    }

    public void Close()
    {
      CloseOrDispose(false);
    }

    protected virtual void CloseOrDispose(bool dispose)
    {
    }

    /// <summary>
    /// Destroys the session: closes it and releases the physical connection. Called by the pool
    /// and for sessions that are not pooled.
    /// </summary>
    internal void Destroy()
    {
      try
      {
        CloseOrDispose(false);
      }
      finally
      {
        ReleaseNativeConnection();
      }
    }

    protected virtual void ReleaseNativeConnection()
    {
      SetOwner(null);
    }

    protected virtual void ClearState()
    {
    }

    protected virtual bool ConnectionClosed
    {
      get { return GetState() != ConnectionState.Open; }
    }

    public abstract ConnectionState GetState();

    public abstract string GetServerVersion();

    public virtual string GetNormalizedVersion()
    {
      return GetServerVersion();
    }

    /// <summary>
    /// Server version reported by the owner's ServerVersion.
    /// </summary>
    internal string GetOwnerServerVersion()
    {
      return GetServerVersion();
    }

    /// <summary>
    /// Switches the session to another database.
    /// </summary>
    internal void ChangeDatabase(string database)
    {
      ChangeDatabase2(database);
    }

    public abstract void ChangeDatabase2(string database);

    #endregion

    #region Transactions

    public abstract DbTransaction BeginDbTransaction(System.Data.IsolationLevel level);

    /// <summary>
    /// Begins a driver transaction for an explicit transaction of the owner.
    /// </summary>
    internal IDbTransaction BeginNativeTransaction(System.Data.IsolationLevel level)
    {
      return BeginDbTransaction(level);
    }

    /// <summary>
    /// Starts the session's local transaction for a System.Transactions transaction.
    /// </summary>
    public abstract void BeginTransaction(Guid transactionId, System.Transactions.IsolationLevel isolation);

    public abstract void CommitTransaction();

    public abstract void RollbackTransaction();

    public Transaction GetEnlistedTransaction()
    {
      return enlistedTransaction;
    }

    public Transaction GetDistributedTransaction()
    {
      return distributedTransaction;
    }

    /// <summary>
    /// Drops the distributed transaction; with release set the session also leaves the
    /// transaction registry.
    /// </summary>
    protected void DisableDistributing(bool release)
    {
      distributedTransaction = null;
      if (release)
        enlistedTransaction = null;
    }

    /// <summary>
    /// Enlists the session in a System.Transactions transaction as a volatile resource and begins
    /// its local transaction. Enlisting again in the same transaction does nothing.
    /// </summary>
    public virtual void EnlistTransaction(Transaction transaction)
    {
      if (transaction == null)
        return;
      if (enlistedTransaction != null)
      {
        if (enlistedTransaction.Equals(transaction))
          return;
        throw new InvalidOperationException(ErrorMessages.GetMessage("ConnectionAlreadyEnlisted"));
      }
      BeginTransaction(Guid.Empty, transaction.IsolationLevel);
      enlistedTransaction = transaction;
      enlistment = transaction.EnlistVolatile(this, EnlistmentOptions.None);
      TransactionConnections.AddConnection(transaction, this);
    }

    /// <summary>
    /// Called when the owner lets go of the session. A session still enlisted in an active
    /// transaction stays registered; it is released when that transaction ends.
    /// </summary>
    public virtual void ReleaseTransaction()
    {
    }

    protected virtual void ResetEnlistment(object state)
    {
    }

    /// <summary>
    /// After the transaction has ended the session returns to its pool, or is destroyed, unless
    /// an owner still uses it.
    /// </summary>
    private void EndEnlistment()
    {
      Transaction transaction = enlistedTransaction;
      enlistedTransaction = null;
      CommonUtils.SetValue(ref enlistment, null);
      ResetEnlistment(transaction);
      if (GetOwnerConnection() == null && !reserved)
      {
        if (poolEntry != null)
          poolEntry.ReleaseConnection((object)this);
        else
          Destroy();
      }
    }

    void IEnlistmentNotification.Prepare(PreparingEnlistment preparingEnlistment)
    {
      preparingEnlistment.Prepared();
    }

    void IEnlistmentNotification.Commit(System.Transactions.Enlistment enlistment)
    {
      try
      {
        CommitTransaction();
      }
      finally
      {
        enlistment.Done();
        EndEnlistment();
      }
    }

    void IEnlistmentNotification.Rollback(System.Transactions.Enlistment enlistment)
    {
      try
      {
        RollbackTransaction();
      }
      catch
      {
      }
      enlistment.Done();
      EndEnlistment();
    }

    void IEnlistmentNotification.InDoubt(System.Transactions.Enlistment enlistment)
    {
      enlistment.Done();
      EndEnlistment();
    }

    void ISinglePhaseNotification.SinglePhaseCommit(SinglePhaseEnlistment singlePhaseEnlistment)
    {
      try
      {
        CommitTransaction();
        singlePhaseEnlistment.Committed();
      }
      catch (Exception e)
      {
        singlePhaseEnlistment.Aborted(e);
      }
      EndEnlistment();
    }

    #endregion
  }

  /// <summary>
  /// The session of an owner that has none: closed, with no server behind it.
  /// </summary>
  internal sealed class ClosedConnection : InternalConnection
  {
    public static readonly ClosedConnection Instance = new ClosedConnection();

    private ClosedConnection()
    {
    }

    public override ConnectionState GetState()
    {
      return ConnectionState.Closed;
    }

    public override string GetServerVersion()
    {
      return "";
    }

    public override void ChangeDatabase2(string database)
    {
      throw new InvalidOperationException(ErrorMessages.GetMessage("ConnMustOpen"));
    }

    public override DbTransaction BeginDbTransaction(System.Data.IsolationLevel level)
    {
      throw new InvalidOperationException(ErrorMessages.GetMessage("ConnMustOpen"));
    }

    public override void BeginTransaction(Guid transactionId, System.Transactions.IsolationLevel isolation)
    {
      throw new InvalidOperationException(ErrorMessages.GetMessage("ConnMustOpen"));
    }

    public override void CommitTransaction()
    {
    }

    public override void RollbackTransaction()
    {
    }
  }
}
