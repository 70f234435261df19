/*
 * Delegates, event arguments and enumerations of a connection: state changes, server info
 * messages, errors and the transaction notifications by which a transaction tells its connection
 * that an operation starts and ends. ConnectionStateChange names what a paired a/b notification on
 * the connection is about; ExceptionStage and ExceptionAction describe an error handed to the
 * connection's error manager and what should happen next.
 */
using System;
using System.Collections;
using System.Data;

namespace Devart.Common
{
  public delegate void StateChangeHandler(object sender, StateChangeEventArgs e);

  public delegate void InfoMessageHandler(object sender, InfoMessageEventArgs e);

  public delegate void ConnectionErrorHandler(object sender, ConnectionErrorEventArgs e);

  /// <summary>
  /// Raised by a transaction when one of its operations starts.
  /// </summary>
  public delegate void TransactionStartHandler(DbTransactionBase transaction, ConnectionStateChange change);

  /// <summary>
  /// Raised by a transaction when one of its operations has succeeded.
  /// </summary>
  public delegate void TransactionEndHandler(DbTransactionBase transaction, ConnectionStateChange change);

  /// <summary>
  /// Server messages that are not errors, with the name of the source that produced them.
  /// </summary>
  public class InfoMessageEventArgs : EventArgs
  {
    private readonly ICollection errors;
    private readonly string source;

    public InfoMessageEventArgs(ICollection errors, string source)
    {
      this.errors = errors;
      this.source = source;
    }

    public ICollection Errors
    {
      get { return errors; }
    }

    public string Source
    {
      get { return source; }
    }

    /// <summary>
    /// The message texts, one per line.
    /// </summary>
    public string Message
    {
      get
      {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        if (errors != null)
        {
          foreach (object error in errors)
          {
            if (text.Length > 0)
              text.Append(Environment.NewLine);
            // A provider's error entry keeps the server's text in Name; its ToString adds the type.
            System.ComponentModel.PropertyDescriptor name = System.ComponentModel.TypeDescriptor.GetProperties(error)["Name"];
            text.Append(name != null ? name.GetValue(error) : error);
          }
        }
        return text.ToString();
      }
    }

    public override string ToString()
    {
      return Message;
    }
  }

  public class ConnectionErrorEventArgs : EventArgs
  {
    private readonly Exception exception;

    public ConnectionErrorEventArgs(Exception exception)
    {
      this.exception = exception;
    }

    public Exception Exception
    {
      get { return exception; }
    }
  }

  /// <summary>
  /// What a paired before/after notification on a connection is about.
  /// </summary>
  public enum ConnectionStateChange
  {
    /// <summary>A transaction is begun.</summary>
    a,
    /// <summary>The connection's state changes.</summary>
    b,
    /// <summary>A zombied transaction is reset.</summary>
    c,
    CommitTransaction,
    RollbackTransaction,
    RollbackTransactionToSavepoint,
    TransactionSave,
    TransactionRelease
  }

  /// <summary>
  /// The operation during which an error occurred.
  /// </summary>
  public enum ExceptionStage
  {
    /// <summary>Opening.</summary>
    a,
    /// <summary>Changing the database.</summary>
    b,
    /// <summary>Closing.</summary>
    c,
    /// <summary>Beginning a transaction.</summary>
    d,
    /// <summary>Any other operation; the error is only reported.</summary>
    Error
  }

  /// <summary>
  /// What follows an error: a rethrows it, b retries the operation, Common and Trace only report
  /// it.
  /// </summary>
  public enum ExceptionAction
  {
    a,
    b,
    Common,
    Trace
  }
}
