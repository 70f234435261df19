/*
 * Wraps a native DB2 provider command built from a DB2Command. The constructor copies the text,
 * command type, timeout and transaction across, and the Execute methods run the native command,
 * turning provider DB2Exceptions into DB2BulkException. Prepare and Unprepare must alternate, and
 * each throws if called out of turn. While prepared, the statement sits in the session's
 * ActiveCommands when IsRegistered is true. After reading, Close2 copies output parameters back to
 * the source command and can close its connection.
 */
using System;
using System.Data;
using SR = Devart.Common.Devart.Data.DB2188717.StatementMessages;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Wraps a native DB2 command built from a DB2Command and tracks whether it is prepared,
  /// registering it with the session while prepared if IsRegistered is true.
  /// </summary>
  internal class DB2Statement : IDisposable
  {
    public DB2Statement(DB2Command cmd)
    {
      SetCommand(cmd);
    }

    /// <summary>
    /// A prepared statement is first unprepared, which removes it from ActiveCommands when
    /// registered, and then the native command is disposed.
    /// </summary>
    public virtual void Dispose2(bool disposing)
    {
      if (isprepared)
        Unprepare();
      ((IDisposable)byteStmt).Dispose();
      GC.SuppressFinalize(this);
    }
    void IDisposable.Dispose()
    {
      Dispose2(false);
    }
    /// <summary>
    /// Exceptions raised during finalization are swallowed so they cannot escape the finalizer.
    /// </summary>
    ~DB2Statement()
    {
      try {
        Dispose2(true);
      }
      catch { }
    }
    public void Prepare(ConnectionSession connection)
    {
      if (!isprepared)
      {
        // The session is kept so that Unprepare can later remove the statement from the same
        // ActiveCommands list.
        this.connection = connection;
        byteStmt.Connection = connection.MonoConnection;
        if (IsRegistered)
        {
          connection.ActiveCommands.Add(this);
        }
        // OnPrepare runs before the flag is set, so if an override throws, IsPrepared stays false.
        OnPrepare();
        isprepared = true;
      }
      else
        throw new DB2BulkException(SR.GetString("StmtAlreadyPrepared"));
    }

    /// <summary>
    /// This is a hook for subclasses; the base statement does no preparation work.
    /// </summary>
    protected virtual void OnPrepare()
    {
    }

    /// <summary>
    /// Marks the statement as unprepared and unregisters it from the session.
    /// </summary>
    /// <seealso cref="DB2Statement"/>
    /// <seealso cref="Prepare"/>
    public void Unprepare()
    {
      // The flag is cleared only on a prepared statement: on an unprepared statement the call
      // throws and IsPrepared stays false.
      if (isprepared)
      {
        isprepared = false;
        if (IsRegistered && (connection != null))
        {
          connection.ActiveCommands.Remove(this);
        }
      }
      else
        throw new DB2BulkException(SR.GetString("StmtAlreadyUnprepared"));
    }

    public DB2DataReader ExecuteReader()
    {
      return ExecuteReader(CommandBehavior.Default);
    }

    public DB2DataReader ExecuteReader(CommandBehavior behavior)
    {
      try
      {
        // CloseConnection is stripped from the behavior sent to the native command and is passed
        // to the reader as a flag instead. For example, CloseConnection | SingleRow sends
        // SingleRow and passes true.
        CommandBehavior mb = behavior;
        bool mExecuteOnly = false;
        if ((mb & CommandBehavior.CloseConnection) > 0)
        {
          mb = mb & ~CommandBehavior.CloseConnection;
          mExecuteOnly = true;
        }
        return new DB2DataReader(byteStmt.ExecuteReader(mb), this, srccmd, mExecuteOnly);
      }
      catch (IBM.Data.DB2.DB2Exception ex)
      {
        throw DB2BulkException.CreateException(ex);
      }
    }

    public DB2DataReader ExecutePageReader(int from, int count)
    {
      try
      {
        // The native call receives from + 1, so a from of 0 is sent as 1, with the same count.
        return new DB2DataReader(byteStmt.ExecutePageReader(from + 1, count), this, srccmd, false);
      }
      catch (IBM.Data.DB2.DB2Exception ex)
      {
        throw DB2BulkException.CreateException(ex);
      }
    }

    public System.Xml.XmlReader ExecuteXmlReader()
    {
      try
      {
        return byteStmt.ExecuteXmlReader();
      }
      catch (IBM.Data.DB2.DB2Exception ex)
      {
        throw DB2BulkException.CreateException(ex);
      }
    }

    public int ExecuteNonQuery2()
    {
      try
      {
        return byteStmt.ExecuteNonQuery();
      }
      catch (IBM.Data.DB2.DB2Exception ex)
      {
        throw DB2BulkException.CreateException(ex);
      }
    }

    /// <summary>
    /// Only the native command's parameters are cleared; the source DB2Command is not touched here.
    /// </summary>
    public virtual void ClearParameters()
    {
      byteStmt.Parameters.Clear();
    }

    public void Cancel2()
    {
      byteStmt.Cancel();
    }

    public override string ToString()
    {
      return CommandText;
    }
    #region Helper methods

    private void SetCommand(DB2Command cmd)
    {
      srccmd = cmd;
      byteStmt = CreateCommand(true);
      byteStmt.CommandText = cmd.GetExecutedText();
      // TableDirect is sent to the native command as Text. The text itself comes from the source
      // command's GetExecutedText.
      byteStmt.CommandType = cmd.CommandType == CommandType.TableDirect ? CommandType.Text : cmd.CommandType;
      byteStmt.CommandTimeout = cmd.CommandTimeout;
      // The source command's own transaction, attached by CreateCommand, takes precedence. Only
      // when there is none is the connection's embedded transaction used, and only if that session
      // holds a native transaction.
      if (byteStmt.Transaction == null)
        if (cmd.GetConnection().EmbeddedTransaction && ((ConnectionSession)cmd.GetConnection().InnerTransaction).MonoTransaction != null)
          byteStmt.Transaction = ((ConnectionSession)cmd.GetConnection().InnerTransaction).MonoTransaction;
    }

    /// <summary>
    /// When transaction is false, the command is created without a transaction even if the source
    /// command has one.
    /// </summary>
    internal IBM.Data.DB2.DB2Command CreateCommand(bool transaction)
    {
      IBM.Data.DB2.DB2Command command = new IBM.Data.DB2.DB2Command();
      if (transaction && srccmd.GetTransaction() != null)
        command.Transaction = srccmd.GetTransaction().MonoTransaction;

      return command;
    }

    private bool CheckDisposeStmt()
    {
      // There are output values to copy back only when a stored procedure has at least one
      // parameter whose direction is not Input. Any other command type returns false without
      // looking at its parameters.
      bool autoCommit = byteStmt.CommandType == CommandType.StoredProcedure;
      if (autoCommit)
      {
        autoCommit = false;
        foreach (IBM.Data.DB2.DB2Parameter par in byteStmt.Parameters)
          autoCommit = autoCommit ||
            (par.Direction != ParameterDirection.Input);
        return autoCommit;
      }
      return false;
    }

    /// <summary>
    /// Output values are copied to the source command first. The connection is then closed only
    /// when reader is true and a connection is set.
    /// </summary>
    internal void Close2(bool reader)
    {
      if (CheckDisposeStmt())
        srccmd.UpdateOutputParameters(this);
      if ((srccmd.GetConnection() != null) && reader)
        srccmd.GetConnection().Close();
    }

    public bool IsPrepared
    {
      get
      {
        return isprepared;
      }
    }

    public virtual string CommandText
    {
      get
      {
        return byteStmt.CommandText;
      }
    }

    public IBM.Data.DB2.DB2ParameterCollection Parameters
    {
      get
      {
        return byteStmt.Parameters;
      }
    }

    /// <summary>
    /// The base statement never registers; subclasses override this so they are tracked in
    /// ActiveCommands between Prepare and Unprepare.
    /// </summary>
    public virtual bool IsRegistered
    {
      get
      {
        return false;
      }
    }

    internal IBM.Data.DB2.DB2Command NativeCommand
    {
      get 
      {
        return byteStmt; 
      }
    }

    protected internal DB2Command Owner
    {
      get { return srccmd; }
    }
#endregion
 
   #region private fields
    private IBM.Data.DB2.DB2Command byteStmt;
    private bool isprepared = false;
    private ConnectionSession connection;
    private DB2Command srccmd;
    #endregion
  }
}
