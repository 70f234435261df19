/*
 * The per-connection lock and error manager, reached through EnsureMonitor() and GetMonitor(). Lock and
 * Enter take the connection's monitor lock for the length of a using block. An operation that may
 * be retried runs inside BeginScope(true); an error inside it is passed to HandleException(connection, stage, action, e),
 * which traces it and answers what to do: b (retry) only for the outermost retryable scope, once,
 * for an error the connection calls recoverable, without an active transaction, and after the
 * connection has been reopened; a (rethrow) otherwise. Trace and TraceEvent only report an error.
 */
using System;
using System.Threading;
using Devart.Common.Devart.Data.InternalHelpers;

namespace Devart.Common
{
  internal class ConnectionMonitor
  {
    private readonly ConnectionOptions connection;
    private readonly object syncRoot = new object();
    private int depth;
    private bool retryAllowed;
    private int retries;

    public ConnectionMonitor(ConnectionOptions connection)
    {
      this.connection = connection;
    }

    /// <summary>
    /// A scope in which errors are only reported.
    /// </summary>
    internal IDisposable BeginScope()
    {
      return BeginScope(false);
    }

    /// <summary>
    /// A scope in which, when it is the outermost one and allowRetry is set, a recoverable error
    /// may be retried once.
    /// </summary>
    internal IDisposable BeginScope(bool allowRetry)
    {
      Monitor.Enter(syncRoot);
      depth++;
      if (depth == 1)
      {
        retryAllowed = allowRetry;
        retries = 0;
      }
      return new Scope(this, true);
    }

    internal ExceptionAction HandleException(ConnectionOptions source, ExceptionStage stage, ExceptionAction action, Exception e)
    {
      IBoxedValue.TraceException(e, source);
      if (action != ExceptionAction.b || depth != 1 || !retryAllowed || retries > 0)
        return ExceptionAction.a;
      if (source == null || !source.IsRecoverable(e) || source.HasActiveTransaction())
        return ExceptionAction.a;
      retries++;
      try
      {
        source.Reopen();
      }
      catch
      {
        return ExceptionAction.a;
      }
      return ExceptionAction.b;
    }

    /// <summary>
    /// Takes the connection's lock until the result is disposed.
    /// </summary>
    public IDisposable Lock()
    {
      Monitor.Enter(syncRoot);
      return new Scope(this, false);
    }

    public IDisposable Enter()
    {
      return Lock();
    }

    public void Trace(ConnectionOptions source, ExceptionStage stage, ExceptionAction action, Exception e)
    {
      HandleException(source, stage, action, e);
    }

    public void TraceEvent(ConnectionOptions source, ExceptionStage stage, ExceptionAction action, Exception e)
    {
      HandleException(source, stage, action, e);
    }

    private sealed class Scope : IDisposable
    {
      private ConnectionMonitor owner;
      private readonly bool counted;

      public Scope(ConnectionMonitor owner, bool counted)
      {
        this.owner = owner;
        this.counted = counted;
      }

      public void Dispose()
      {
        if (owner == null)
          return;
        if (counted)
          owner.depth--;
        Monitor.Exit(owner.syncRoot);
        owner = null;
      }
    }
  }
}
