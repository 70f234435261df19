/*
 * Base of a provider transaction. It tracks disposal (CheckDisposed throws once isDisposed is set)
 * and tells the handlers that the connection attached when an operation starts (Trace) and when
 * it has succeeded (TraceEnd); the connection traces both and learns through them which
 * transaction is active. Closed is true once the transaction no longer belongs to a connection.
 */
using System;
using System.Data.Common;
using Devart.Common.Devart.Data.InternalHelpers;

namespace Devart.Common
{
  public abstract class DbTransactionBase : DbTransaction
  {
    /// <summary>
    /// Set by the derived Dispose once the transaction has been disposed.
    /// </summary>
    protected bool isDisposed;
    private TransactionStartHandler startHandlers;
    private TransactionEndHandler endHandlers;

    internal DbTransactionBase()
    {
    }

    internal void a(TransactionStartHandler handler)
    {
      startHandlers += handler;
    }

    internal void AddEndHandler(TransactionEndHandler handler)
    {
      endHandlers += handler;
    }

    protected void CheckDisposed()
    {
      if (isDisposed)
        throw new ObjectDisposedException(GetType().Name);
    }

    /// <summary>
    /// An operation of kind change starts on connection.
    /// </summary>
    internal void Trace(ConnectionStateChange change, object connection)
    {
      IBoxedValue.TraceConnectionCall(MonitorTracePoint.BeforeEvent, connection);
      TransactionStartHandler handlers = startHandlers;
      if (handlers != null)
        handlers(this, change);
    }

    /// <summary>
    /// The operation of kind change has succeeded.
    /// </summary>
    internal void TraceEnd(ConnectionStateChange change, object connection)
    {
      IBoxedValue.TraceConnectionCall(MonitorTracePoint.AfterEvent, connection);
      TransactionEndHandler handlers = endHandlers;
      if (handlers != null)
        handlers(this, change);
    }

    /// <summary>
    /// True when the transaction is disposed or no longer has a connection.
    /// </summary>
    public bool Closed
    {
      get { return isDisposed || DbConnection == null; }
    }
  }
}
