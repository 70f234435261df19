/*
 * The other half of DB2Connection: its transaction and command state and the members that
 * commands, readers, statements and helpers use to reach the session behind the connection. An
 * explicit transaction is kept in currentTransaction until it commits, rolls back or the
 * connection closes (which rolls it back); the command being executed is kept in currentCommand.
 * An execution error is reported through Notification, and FinalizeSession closes a connection
 * whose session has broken.
 */
using System;
using System.Data;
using Devart.Common;

namespace Devart.Data.DB2
{
  public partial class DB2Connection
  {
    private DB2Transaction currentTransaction;
    private DB2Command currentCommand;

    internal ConnectionKey GetConnectionOptions()
    {
      return GetKey();
    }

    internal InternalConnection GetSession()
    {
      return GetOpenSession();
    }

    internal ConnectionSession GetInternalConnection()
    {
      return GetNativeConnection();
    }

    internal IProvider DbProvider
    {
      get { return GetOpenSession() as IProvider; }
    }

    internal bool Closing
    {
      get { return IsClosing(); }
    }

    /// <summary>
    /// Reports an execution error to the error handlers and resets a zombied transaction.
    /// </summary>
    internal void Notification(Exception e)
    {
      NotifyError(e);
    }

    /// <summary>
    /// Closes the connection after an error that left its session broken.
    /// </summary>
    internal void FinalizeSession()
    {
      InternalConnection session = GetOpenSession();
      if (session != null && session.GetState() != ConnectionState.Open && State == ConnectionState.Open)
        Close();
    }

    internal void OnExecute(DB2Command command)
    {
      SetCurrentCommand(command);
    }

    /// <summary>
    /// The explicit transaction in progress, or null.
    /// </summary>
    internal DB2Transaction ActiveTransaction
    {
      get { return currentTransaction; }
    }

    /// <summary>
    /// True while the session is enlisted in a System.Transactions transaction.
    /// </summary>
    internal bool EmbeddedTransaction
    {
      get
      {
        InternalConnection session = GetOpenSession();
        return session != null && session.GetEnlistedTransaction() != null;
      }
    }

    /// <summary>
    /// The session holding the transaction of EmbeddedTransaction.
    /// </summary>
    internal InternalConnection InnerTransaction
    {
      get { return GetOpenSession(); }
    }

    public string ServerType
    {
      get { return GetServerType(); }
    }

    protected override void CloseActiveTransaction()
    {
      DB2Transaction transaction = currentTransaction;
      if (transaction == null)
        return;
      try
      {
        transaction.Rollback();
      }
      catch
      {
      }
      currentTransaction = null;
    }

    protected override void ResetActiveTransaction()
    {
      currentTransaction = null;
    }
  }
}
