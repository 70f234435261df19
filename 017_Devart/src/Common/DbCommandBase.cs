/*
 * Shared base of the provider's commands. BaseCommand adds the ranged reader entry point that the
 * data adapter pages with. DbCommandBase keeps the command text, type, timeout and row source,
 * runs the execution sequence (PrepareExecution -> BeginExecution -> RunReader) that the provider
 * fills in, turns markers in the text into parameters when ParameterCheck is on, derives the
 * parameters on request (a stored procedure's from the server, another command's from its text),
 * and implements ExecuteScalar and Prepare on top of the reader.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using Devart.Common.Devart.Data.Localization;

namespace Devart.Common
{
  /// <summary>
  /// A command that can return a reader over a range of records.
  /// </summary>
  public abstract class BaseCommand : DbCommand
  {
    /// <summary>
    /// Returns a reader over maxRecords records starting at startRecord (zero-based); 0 and 0 mean
    /// the whole result.
    /// </summary>
    public DbDataReader ExecuteReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      return ExecuteRangeReader(behavior, startRecord, maxRecords);
    }

    protected abstract DbDataReader ExecuteRangeReader(CommandBehavior behavior, int startRecord, int maxRecords);
  }

  /// <summary>
  /// Base class of the provider's commands.
  /// </summary>
  public abstract class DbCommandBase : BaseCommand
  {
    private string commandText = string.Empty;
    private CommandType commandType = CommandType.Text;
    private int commandTimeout = 30;
    private UpdateRowSource updatedRowSource = UpdateRowSource.Both;
    private bool designTimeVisible = true;
    private bool parameterCheck;
    private bool addToStatement;
    private bool explicitPrepare;
    private DbConnection registeredConnection;

    /// <summary>
    /// The executer made by Prepare; the provider reuses it for later executions until the text,
    /// type or connection changes.
    /// </summary>
    protected IDisposable currentExecuter;

    protected DbCommandBase()
    {
    }

    #region Properties

    /// <summary>
    /// Gets or sets the SQL statement, table name or stored procedure name.
    /// </summary>
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public override string CommandText
    {
      get { return commandText; }
      set
      {
        if (value == null)
          value = string.Empty;
        // Setting the same text again keeps the parameters and the prepared executer.
        if (value == commandText)
          return;
        commandText = value;
        ReleaseExecuter();
        // With ParameterCheck on, the markers of a text command become the parameter list;
        // stored procedure parameters are derived only on request.
        if (parameterCheck && commandType != CommandType.StoredProcedure)
          ParseParameters(commandText);
      }
    }

    /// <summary>
    /// The text sent to the server: a TableDirect command selects the whole table.
    /// </summary>
    protected internal string CommandTextInternal
    {
      get
      {
        if (commandType == CommandType.TableDirect)
          return "SELECT * FROM " + commandText;
        return commandText;
      }
    }

    [DefaultValue(CommandType.Text)]
    [RefreshProperties(RefreshProperties.All)]
    public override CommandType CommandType
    {
      get { return commandType; }
      set
      {
        if (value != CommandType.Text && value != CommandType.StoredProcedure && value != CommandType.TableDirect)
          throw new ArgumentOutOfRangeException("value");
        if (value == commandType)
          return;
        commandType = value;
        ReleaseExecuter();
      }
    }

    [DefaultValue(30)]
    public override int CommandTimeout
    {
      get { return commandTimeout; }
      set
      {
        if (value < 0)
          throw new ArgumentException("CommandTimeout");
        commandTimeout = value;
      }
    }

    [DefaultValue(UpdateRowSource.Both)]
    public override UpdateRowSource UpdatedRowSource
    {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }

    [Browsable(false)]
    [DefaultValue(true)]
    [DesignOnly(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override bool DesignTimeVisible
    {
      get { return designTimeVisible; }
      set
      {
        designTimeVisible = value;
        TypeDescriptor.Refresh(this);
      }
    }

    /// <summary>
    /// When true, parameters are created from the markers in the command text, and stored
    /// procedure parameters are derived again before each execution.
    /// </summary>
    [DefaultValue(false)]
    public bool ParameterCheck
    {
      get { return parameterCheck; }
      set
      {
        if (parameterCheck == value)
          return;
        parameterCheck = value;
        if (parameterCheck && commandType != CommandType.StoredProcedure)
          ParseParameters(commandText);
      }
    }

    /// <summary>
    /// When true, derived parameters are merged with the existing ones instead of replacing them.
    /// </summary>
    [DefaultValue(false)]
    public bool AddToStatement
    {
      get { return addToStatement; }
      set { addToStatement = value; }
    }

    /// <summary>
    /// True after Prepare has been called for the current text.
    /// </summary>
    [Browsable(false)]
    public bool ExplicitPrepare
    {
      get { return explicitPrepare; }
    }

    /// <summary>
    /// Tells whether the parameters are refreshed from the server before each execution.
    /// </summary>
    internal bool GetParameterCheck()
    {
      return parameterCheck;
    }

    #endregion

    #region Execution

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteDbDataReader(behavior, 0, 0);
    }

    protected override DbDataReader ExecuteRangeReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      return ExecuteDbDataReader(behavior, startRecord, maxRecords);
    }

    /// <summary>
    /// Runs the command and returns its reader; the reader reports its closing back to this command.
    /// </summary>
    protected DbDataReader ExecuteDbDataReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      IDisposable executer = PrepareExecution(false, startRecord, maxRecords);
      DbDataReader reader = RunReader(behavior, executer, startRecord, maxRecords);
      BaseDataReader baseReader = reader as BaseDataReader;
      if (baseReader != null)
        baseReader.ownerCommand = this;
      return reader;
    }

    /// <summary>
    /// Returns the first column of the first row, or null when the result has no rows.
    /// </summary>
    public override object ExecuteScalar()
    {
      IDisposable executer = PrepareExecution(true, 0, 0);
      DbDataReader reader = RunReader(CommandBehavior.Default, executer, 0, 0);
      try
      {
        if (reader.Read() && reader.FieldCount > 0)
          return reader.GetValue(0);
        return null;
      }
      finally
      {
        reader.Close();
      }
    }

    /// <summary>
    /// Creates the executer once; later executions reuse it until the text, type or connection
    /// changes.
    /// </summary>
    public override void Prepare()
    {
      if (commandType == CommandType.StoredProcedure && parameterCheck)
        DeriveParameters();
      ReleaseExecuter();
      currentExecuter = PrepareExecution(false, 0, 0);
      explicitPrepare = true;
    }

    /// <summary>
    /// Checks the command and lets the provider create (or reuse) its executer.
    /// </summary>
    protected IDisposable PrepareExecution(bool forExecuteScalar, int rowset, int bindSize)
    {
      if (Connection == null)
        throw new InvalidOperationException(Errors.GetError("ConnectionNotInit"));
      if (string.IsNullOrEmpty(commandText))
        throw new InvalidOperationException(Errors.GetError("CommandTextNotInit"));
      if (Connection.State != ConnectionState.Open)
        throw new InvalidOperationException(Errors.GetError("ConnNotOpen"));

      // A connection change is reported once, before the first execution on the new connection.
      if (!object.ReferenceEquals(registeredConnection, Connection))
      {
        if (registeredConnection != null)
          ReleaseExecuter();
        registeredConnection = Connection;
        OnConnectionChanged();
      }

      return BeginExecution(forExecuteScalar, rowset, bindSize);
    }

    /// <summary>
    /// Waits for an asynchronous non-query started on this command and returns its row count.
    /// </summary>
    protected int InternalEndExecuteNonQuery(IAsyncResult asyncResult)
    {
      Task<int> task = asyncResult as Task<int>;
      if (task == null)
        throw new ArgumentException(Errors.GetError("AsyncResultInvalid"), "asyncResult");
      return task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Waits for an asynchronous reader started on this command and returns it.
    /// </summary>
    protected DbDataReader InternalEndExecuteReader(IAsyncResult asyncResult)
    {
      Task<DbDataReader> task = asyncResult as Task<DbDataReader>;
      if (task == null)
        throw new ArgumentException(Errors.GetError("AsyncResultInvalid"), "asyncResult");
      return task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Drops the prepared executer; the next execution creates a new one.
    /// </summary>
    private void ReleaseExecuter()
    {
      explicitPrepare = false;
      IDisposable executer = currentExecuter;
      currentExecuter = null;
      if (executer != null)
      {
        try
        {
          executer.Dispose();
        }
        catch
        {
        }
      }
    }

    #endregion

    #region Parameters

    /// <summary>
    /// Builds the parameter list again from the command: derived from the server for a stored
    /// procedure (when the connection is open), parsed from the markers for a text command.
    /// </summary>
    protected void InvalidateCommand()
    {
      if (commandType == CommandType.StoredProcedure)
      {
        if (Connection != null && Connection.State == ConnectionState.Open && !string.IsNullOrEmpty(commandText))
          DeriveStoredProcParameters(NormalizeText(commandText));
      }
      else
        ParseParameters(commandText);
    }

    /// <summary>
    /// Fills the parameters of a stored procedure command from the server, and those of any other
    /// command from the markers of its text (parameters that the text still holds keep their
    /// values).
    /// </summary>
    internal void DeriveParameters()
    {
      if (commandType != CommandType.StoredProcedure)
      {
        ParseParameters(commandText);
        return;
      }
      if (Connection == null)
        throw new InvalidOperationException(Errors.GetError("ConnectionNotInit"));
      if (Connection.State != ConnectionState.Open)
        throw new InvalidOperationException(Errors.GetError("ConnNotOpen"));
      DeriveStoredProcParameters(NormalizeText(commandText));
    }

    /// <summary>
    /// Drops the transaction reference once its transaction is gone.
    /// </summary>
    protected void NotifyTransactionDisposed()
    {
      Transaction = null;
    }

    /// <summary>
    /// Called by a reader of this command when it closes.
    /// </summary>
    internal void OnReaderClosed(DbDataReader reader)
    {
      ReleaseReader(reader);
    }

    /// <summary>
    /// Called by the connection when it is disposed.
    /// </summary>
    internal void NotifyConnectionDisposed()
    {
      ReleaseExecuter();
      OnConnectionDisposed();
      registeredConnection = null;
    }

    #endregion

    #region Provider part

    protected abstract IDisposable BeginExecution(bool forExecuteScalar, int rowset, int bindSize);

    protected abstract DbDataReader RunReader(CommandBehavior behavior, IDisposable executer, int startRecord, int maxRecords);

    protected abstract void ParseParameters(string value);

    protected abstract void ClearParameterList();

    protected abstract void DeriveStoredProcParameters(string rawCommandText);

    protected abstract IProvider GetSessionHandle();

    /// <summary>
    /// Normalizes an object name before it is sent to the server.
    /// </summary>
    protected virtual string NormalizeText(string identifier)
    {
      return identifier;
    }

    protected virtual void OnConnectionChanged()
    {
    }

    protected virtual void OnConnectionDisposed()
    {
    }

    protected virtual void ReleaseReader(DbDataReader reader)
    {
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        currentExecuter = null;
      base.Dispose(disposing);
    }
  }
}
