using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.Common;
using Devart.Common.Devart.Data.Localization;
using Devart.Common.Devart.Data.InternalHelpers;
using Devart.Data.DB2.Devart.Data.Keywords;

namespace Devart.Data.DB2
{
  /// <summary>
  ///  Represents a SQL statement or stored procedure to execute against a DB2 database.
  /// </summary>
  [ToolboxItem(true)]
  [Designer("Devart.Data.DB2.Design.DB2CommandDesigner, Devart.Data.DB2.Design")]
  [LocalizedDescription("DbCommand_Description")]
  [DesignerSerializer("Devart.Data.DB2.Design.DB2CommandSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  public class DB2Command : DbCommandBase, ICloneable
  {
    private DB2ParameterBinding parameters;
    private DB2Connection connection;
    private DB2Transaction transaction;
    private DB2Statement currentStatement;
    private bool registerPending;
    private bool commandTimeoutSpecified;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the DB2Command class.
    /// </summary>
    public DB2Command() : base()
    {
      registerPending = true;
      CommandType = CommandType.Text;
    }

    /// <summary>
    /// Initialized a new instance of the DB2Command class with the text of the query.
    /// </summary>
    /// <param name="cmdText">The text of the query.</param>
    public DB2Command(string cmdText) : this(cmdText, null, null)
    {
    }

    /// <summary>
    /// Initialized a new instance of the DB2Command class with the text of the query and connection.
    /// </summary>
    /// <param name="cmdText">The text of the query.</param>
    /// <param name="connection">A DB2Connection that represents the connection to a data source.</param>
    public DB2Command(string cmdText, DB2Connection connection) : this(cmdText, connection, null)
    {
    }

    /// <summary>
    /// Initialized a new instance of the DB2Command class with the text of the query, a DB2Connection, and transaction.
    /// </summary>
    /// <param name="cmdText">The text of the query.</param>
    /// <param name="connection">A DB2Connection that represents the connection to a data source.</param>
    /// <param name="transaction">The DB2Transaction in which the DB2Command executes. </param>
    public DB2Command(string cmdText, DB2Connection connection, DB2Transaction transaction)
      : this()
    {
      SetCommandText(cmdText);
      SetConnection(connection);
      SetTransaction(transaction);
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Overridden. 
    /// </summary>
    /// <param name="disposing">Indicates whether dispose managed resources.</param>
    protected override void Dispose(bool disposing)
    {
      // Errors while disposing the statement are swallowed so that base disposal always runs.
      try
      {
        if (currentStatement != null)
          currentStatement.Dispose2(true);
      }
      catch
      {
      }

      base.Dispose(disposing);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns a new reader that can be used to read the results of the 
    /// execution of the command.
    /// </summary>
    public DB2DataReader ExecuteDb2Reader()
    {
      return (DB2DataReader)ExecuteReader();
    }

    /// <summary>
    /// Returns a new reader that can be used to read the results of the 
    /// execution of the command.
    /// </summary>
    public DB2DataReader ExecuteReaderWithBehavior(CommandBehavior behavior)
    {
      return (DB2DataReader)ExecuteReader(behavior);
    }

    /// <summary>
    /// Executes a SQL statement against the Connection object of a .Net Framework 
    /// data provider, and returns the number of rows affected.
    /// </summary>
    public override int ExecuteNonQuery()
    {
      IDisposable executer = PrepareExecution(true, 0, 0);
      return RunNonQuery(CommandBehavior.Default, executer, 0, 0);
    }

    /// <summary>
    /// Returns a new <see cref="DB2DataReader"/> object that can be used to read the results of the 
    /// execution of the command.
    /// </summary>
    /// <param name="behavior">The CommandBehavior value which specifies the result set that should be returned from the execution of the command.</param>
    /// <param name="startRecord">The index of the first record to retrieve. Records are indexed from 0.</param>
    /// <param name="maxRecords">The maximum number of records to retrieve.</param>
    public DB2DataReader ExecuteReaderRange(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      return (DB2DataReader)base.ExecuteReader(behavior, startRecord, maxRecords);
    }

    /// <summary>
    /// Lets a derived command read a range of records; the same as ExecuteReaderRange.
    /// </summary>
    protected DB2DataReader ExecutePageReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      return ExecuteReaderRange(behavior, startRecord, maxRecords);
    }

    /// <summary>
    /// Returns a reader over the specified range of records.
    /// </summary>
    protected override DbDataReader ExecuteRangeReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      // A negative start record is rejected before any execution work begins.
      if (startRecord < 0)
        throw new ArgumentException(Errors.GetError("DB2Command_StartRecordPositive"));
      return (DB2DataReader)base.ExecuteDbDataReader(behavior, startRecord, maxRecords);
    }

    /// <summary>
    /// Returns a new XmlReader that can be used to read the results of the execution of the command.
    /// </summary>
    public System.Xml.XmlReader ExecuteXmlReader()
    {
      IDisposable executer = PrepareExecution(true, 0, 0);
      return RunXmlReader(executer);
    }

    /// <summary>
    /// Completes an asynchronous call.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result.</param>
    public int EndExecuteNonQuery(IAsyncResult asyncResult)
    {
      // Ending an asynchronous call needs the statement created when it began; without one the
      // call is invalid.
      if (currentStatement == null)
        throw new InvalidOperationException();
      return InternalEndExecuteNonQuery(asyncResult);
    }

    /// <summary>
    /// Completes an asynchronous call.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result.</param>
    public DB2DataReader EndExecuteReader(IAsyncResult asyncResult)
    {
      if (currentStatement == null)
        throw new InvalidOperationException();
      return (DB2DataReader)InternalEndExecuteReader(asyncResult);
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    public override void Cancel()
    {
      // Cancel does nothing when no statement has been created yet.
      if (currentStatement != null)
        currentStatement.Cancel2();
    }

    ///<summary>
    ///Creates a new instance of a DB2Parameter object.
    ///</summary>
    ///<returns>A DB2Parameter object.</returns>
    public DB2Parameter NewParameter()
    {
      return new DB2Parameter();
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override void OnConnectionChanged()
    {
      if (GetConnection() != null)
        ((DbConnectionBase)GetConnection()).AddCommand(this);
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override void OnConnectionDisposed()
    {
      if (GetConnection() != null)
        GetConnection().RemoveCommand(this);
    }

    internal void ReleaseCommand()
    {
      base.NotifyTransactionDisposed();
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override void ReleaseReader(DbDataReader reader)
    {
      if (GetConnection() != null)
        ((DbConnectionBase)GetConnection()).FlushCachedReader(reader);
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override void ParseParameters(string value)
    {
      // Text recognised as a catalog call keeps its current parameters untouched; no placeholders
      // are searched for.
      if (IsCatalogCommand(value))
        return;

      // Scans the text once, tracking comment, string, quoted identifier and bracket states so
      // that markers inside them are not taken as parameters.
      StringBuilder sbSQLUpdated = new StringBuilder(value);
      bool isComment1 = false;
      bool isComment2 = false;
      bool isString = false;
      bool isIdentifier = false;
      bool isLabel = false;

      int i = 0;
      int last = 0;
      int count = value != null ? value.Length : 0;
      DB2ParameterBinding newParams = null;
      string parameterName = "";

      for (; i < count; i++)
      {
        char symbol = sbSQLUpdated[i];

        switch (symbol)
        {
          case '\r':
          case '\n':
            isComment1 = false;
            continue;
          // Brackets outside a string open and close a label region, in which markers are ignored.
          case '[':
            if (isString)
              continue;
            isLabel = true;
            continue;
          case ']':
            if (isString)
              continue;
            isLabel = false;
            continue;
          case '-':
            if (isComment2 || isString || isIdentifier || isLabel || 
              (i + 1 >= count || sbSQLUpdated[i + 1] != '-'))
              continue;
            isComment1 = true;
            continue;
          case '/':
            if (isComment1 || isString || isIdentifier || isLabel ||
              (i + 1 >= count || sbSQLUpdated[i + 1] != '*'))
              continue;
            isComment2 = true;
            continue;
          case '\'':
            if (isComment1 || isComment2 || isIdentifier || isLabel)
              continue;
            isString = !isString;
            continue;
          case '"':
            if (isComment1 || isComment2 || isString || isLabel)
              continue;
            isIdentifier = !isIdentifier;
            continue;
          case '*':
            if (isComment1 || isString || isIdentifier || isLabel ||
              !isComment2 || i + 1 >= count || sbSQLUpdated[i + 1] != '/')
              continue;
            isComment2 = false;
            continue;
          case ':':
          case '?':
          case '@':
            break;
          default:
            continue;
        }

        // The option is read again for each marker found, so it reflects the connection set at
        // parse time.
        bool hostVarParameters = false;
        if (connection != null)
        {
          DB2ConnectionStringBuilder options = connection.GetConnectionOptions() as DB2ConnectionStringBuilder;
          if (options != null)
            hostVarParameters = options.GetHostVarParameters();
        }
        // A colon counts as a marker only when the connection options turn on host variable
        // parameters; otherwise ":name" stays plain text.
        if (symbol == ':' && !hostVarParameters)
          continue;

        if (!(isComment1 || isComment2 || isString || isIdentifier || isLabel))
        {
          // last points just past the marker, and i then runs over ASCII letters, digits and
          // underscores to find the end of the name.
          last = ++i;

          while (i < count)
          {
            char ch = sbSQLUpdated[i];
            if (('0' <= ch && ch <= '9') || ('A' <= ch && ch <= 'Z') ||
              ('a' <= ch && ch <= 'z') || ch == '_') 
            {
              i++;
              continue;
            }

            break;
          }

          // "?" is a marker on its own; "@" or ":" needs at least one name character after it, so
          // a lone "@" is skipped.
          if (i > last || (symbol == '?'))
          {
            switch (symbol)
            {
              case '?':
                parameterName = "?";
                break;
              case ':':
              case '@':
                // The stored name keeps its prefix. For "@id" with "@" at offset 10: last = 11, i
                // = 13, so ToString(10, 3) gives "@id".
                parameterName = sbSQLUpdated.ToString(last - 1, i - last + 1);
                break;
              default:
                throw new InvalidOperationException(Errors.GetError("ParamHolderNotSupported", symbol));
            }
            if (newParams == null)
              newParams = new DB2ParameterBinding(null);

            // Every "?" becomes its own parameter, while a repeated named marker reuses the
            // parameter created at its first use.
            int paramInd = -1;
            if (symbol == '?')
              paramInd = -1;
            else
              paramInd = newParams.IndexOf(parameterName);

            DB2Parameter param = null;
            if (paramInd == -1)
            {
              param = NewParameter();
              param.ParameterName = parameterName;
              // pendingItems gets the marker's offset in the text, once for each occurrence of the
              // name.
              param.pendingItems.Add(last - 1);
              newParams.AddParameter(param);
            }
            else
            {
              param = newParams.GetParameter(paramInd);
              param.pendingItems.Add(last - 1);
            }
          }
        }
      }

      // With no markers found, newParams stays null and SetParameters clears the existing list.
      this.SetParameters(newParams);
    }

    private bool IsCatalogCommand(string value)
    {
      int APIIndex;
      return CheckAPIType(value, new int[] { 3002, 3003, 3005, 3006 }, out APIIndex);
    }

    private bool IsTransactionCommand(string value)
    {
      return CheckAPIType(value, new int[] { 2029, 2031, 2030, 2026, 2025, 2027 });
    }

    private static bool CheckAPIType(string value, int[] apis) {
      int APIIndex;
      return CheckAPIType(value, apis, out APIIndex);
    }

    /// <summary>
    /// Tokenizes the text and returns on the first ODBC call token whose code is in apis; other
    /// token kinds are ignored.
    /// </summary>
    private static bool CheckAPIType(string value, int[] apis, out int APIIndex) {
      Lexer scanner = new Lexer(value, KeywordTable.QuoteCharTable, KeywordTable.Keywords, 
        LexerOptions.UseBraces | LexerOptions.UseOdbcSequences | LexerOptions.StoreComments);

      APIIndex = -1;
      Token cur;

      while ((cur = scanner.NextToken()).Kind != TokenKind.Eof)
      {
        if (cur.Kind == TokenKind.OdbcCall)
          for (int i = 0; i < apis.Length; i++)
            if (cur.Code == apis[i])
            {
              APIIndex = apis[i];
              return true;
            }
      }

      return false;
    }

    /// <summary>
    /// Merges a freshly parsed list with the current one so that values set before the text changed
    /// can carry over.
    /// </summary>
    private void SetParameters(DB2ParameterBinding newParams)
    {
      if (newParams != null)
      {
        for (int i = 0; i < GetParameters().Count; i++)
        {
          DB2Parameter param = GetParameters().GetParameter(i);
          // A named parameter that the new text still holds takes the place of the freshly parsed
          // one, so its type and value survive reparsing.
          if (param.ParameterName != "?" && newParams.Contains(param.ParameterName))
            newParams.SetParameter(newParams.IndexOf(param.ParameterName), param);
        }

        // A positional "?" at index i takes the existing parameter at the same index, so values
        // bound by position survive reparsing.
        for (int i = 0; i < newParams.Count; i++)
          if (newParams.GetParameter(i).ParameterName == "?" && i < GetParameters().Count)
            newParams.SetParameter(i, GetParameters().GetParameter(i));

        this.parameters = newParams;
      }
      else
        ClearParameterList();
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override DbParameter CreateDbParameter()
    {
      return NewParameter();
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override void ClearParameterList()
    {
      if (this.parameters != null)
        this.parameters.Clear();
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override string NormalizeText(string identifier)
    {
      return identifier;
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override IDisposable BeginExecution(bool forExecuteScalar, int rowset, int bindSize)
    {
      try
      {
        IBoxedValue.Execute(MonitorTracePoint.BeforeEvent, this, GetCommandText());

        ConnectionSession session = GetDBConnection();
        DB2Statement executer = CreateExecuteHandler(forExecuteScalar, rowset, bindSize);
        // Preparation is skipped for a statement that is already prepared, so a reused runner is
        // not prepared twice.
        if (!executer.IsPrepared)
          executer.Prepare(session);

        IBoxedValue.Execute(MonitorTracePoint.AfterEvent, this, GetCommandText());

        return executer;
      }
      catch (Exception ex)
      {
        // Provider exceptions are converted before reporting. When the conversion returns the same
        // object, a bare throw keeps the original stack trace.
        Exception e = DB2BulkException.Convert(ex);

        if (GetConnection() != null)
          GetConnection().GetSession();

        IBoxedValue.Execute(e, this);

        if (GetConnection() != null)
        {
          // The connection is notified of the error unless it is closing, and its session is
          // finalized in every case.
          if (!GetConnection().Closing)
            GetConnection().Notification(e);
          GetConnection().FinalizeSession();
        }

        if ((object)e != (object)ex)
          throw e;
        throw;
      }
    }

    private ConnectionSession GetDBConnection()
    {
      if (GetConnection() == null)
        throw new InvalidOperationException(Errors.GetError("ConnectionNotInit"));

      ConnectionSession session = GetConnection().GetSession() as ConnectionSession;
      if (session == null)
        throw new InvalidOperationException(Errors.GetError("ConnNotOpen"));
      return session;
    }

    private DB2Statement CreateExecuteHandler(bool forExecuteScalar, int rowset, int bindSize)
    {
      // A runner already held by the base class is reused instead of creating a new statement.
      if (GetRunner() != null)
      {
        currentStatement = GetRunner();
        return currentStatement;
      }

      // Stored procedures get an AutoCloseParser, and all other command types get a plain
      // DB2Statement.
      currentStatement = (CommandType == CommandType.StoredProcedure) ?
        new AutoCloseParser(this) : new DB2Statement(this);

      return currentStatement;
    }

    /// <summary>
    /// Overridden
    /// </summary>
    protected override DbDataReader RunReader(CommandBehavior behavior, IDisposable executer, int startRecord, int maxRecords)
    {
      try
      {
        DB2Statement handler = (DB2Statement)executer;
        PrepareCommand(handler);

        IBoxedValue.Execute(MonitorTracePoint.BeforeEvent, this, GetExecutedText(), -1);

        GetConnection().OnExecute(this);
        DB2DataReader retValue;
        try
        {
          // Zero start and zero max means the whole result is read; any other pair goes through
          // the paged reader.
          if (startRecord == 0 && maxRecords == 0)
            retValue = handler.ExecuteReader(behavior);
          else
          {
            if (startRecord < 0)
              throw new ArgumentException(Errors.GetError("DB2Command_StartRecordPositive"));
            retValue = handler.ExecutePageReader(startRecord, maxRecords);
          }
        }
        finally
        {
          // Cleared in finally so the connection never keeps this command marked as executing
          // after a failure.
          GetConnection().OnExecute(null);
        }

        // Output values are copied back right after execution, before the after-event trace.
        UpdateOutputParameters(handler);

        IBoxedValue.Execute(MonitorTracePoint.AfterEvent, this, GetExecutedText(), -1);

        return retValue;
      }
      catch (Exception ex)
      {
        Exception e = DB2BulkException.Convert(ex);

        IBoxedValue.Execute(e, this);

        if (!GetConnection().Closing)
          GetConnection().Notification(e);
        GetConnection().FinalizeSession();

        if ((object)e != (object)ex)
          throw e;
        throw;
      }
    }

    /// <summary>
    /// Executes the prepared statement and returns the number of rows affected.
    /// </summary>
    protected int RunNonQuery(CommandBehavior behavior, IDisposable executer, int startRecord, int maxRecords)
    {
      try
      {
        DB2Statement handler = (DB2Statement)executer;
        PrepareCommand(handler);

        IBoxedValue.Execute(MonitorTracePoint.BeforeEvent, this, GetExecutedText(), -1);

        GetConnection().OnExecute(this);
        int retValue;
        try
        {
          retValue = handler.ExecuteNonQuery2();
        }
        finally
        {
          GetConnection().OnExecute(null);
        }

        UpdateOutputParameters(handler);

        // Only the non-query trace reports the affected row count; the reader and XML traces pass
        // -1.
        IBoxedValue.Execute(MonitorTracePoint.AfterEvent, this, GetExecutedText(), retValue);

        return retValue;
      }
      catch (Exception ex)
      {
        Exception e = DB2BulkException.Convert(ex);

        IBoxedValue.Execute(e, this);
        
        if (!GetConnection().Closing)
          GetConnection().Notification(e);
        GetConnection().FinalizeSession();

        if ((object)e != (object)ex)
          throw e;
        throw;
      }
    }

    /// <summary>
    /// Executes the prepared statement and returns an XmlReader over the result.
    /// </summary>
    protected System.Xml.XmlReader RunXmlReader(IDisposable executer)
    {
      try
      {
        DB2Statement handler = (DB2Statement)executer;
        PrepareCommand(handler);

        IBoxedValue.Execute(MonitorTracePoint.BeforeEvent, this, GetExecutedText(), -1);

        GetConnection().OnExecute(this);
        System.Xml.XmlReader retValue;
        try
        {
          retValue = handler.ExecuteXmlReader();
        }
        finally
        {
          GetConnection().OnExecute(null);
        }

        IBoxedValue.Execute(MonitorTracePoint.AfterEvent, this, GetExecutedText(), -1);

        return retValue;
      }
      catch (Exception ex)
      {
        Exception e = DB2BulkException.Convert(ex);

        IBoxedValue.Execute(e, this);

        if (!GetConnection().Closing)
          GetConnection().Notification(e);
        GetConnection().FinalizeSession();

        if ((object)e != (object)ex)
          throw e;
        throw;
      }
    }

    /// <summary>
    /// Rebuilds the native parameter list on every execution, in collection order, from the current
    /// parameter values.
    /// </summary>
    private void PrepareCommand(DB2Statement handler)
    {
      handler.ClearParameters();
      foreach (DB2Parameter parameter in GetParameters())
        handler.Parameters.Add(parameter.ToNativeParameter());
    }

    /// <summary>
    /// Index i in the native list matches index i here only because PrepareCommand added them in
    /// this same order.
    /// </summary>
    internal void UpdateOutputParameters(DB2Statement handler)
    {
      for (int i = 0; i < GetParameters().Count; i++)
      {
        DB2Parameter param = GetParameters().GetParameter(i);
        if (param.Direction == ParameterDirection.Output ||
          param.Direction == ParameterDirection.InputOutput ||
          param.Direction == ParameterDirection.ReturnValue)
        {
          // Only output, input/output and return-value parameters are copied back; input
          // parameters are left as they are.
          IBM.Data.DB2.DB2Parameter src = handler.Parameters[i];
          param.SetNativeParameter(src);
        }
      }
    }

    private bool ShouldSerializeParameters()
    {
      return (parameters != null && parameters.Count > 0);
    }

    private void ResetParameters()
    {
      if (parameters != null)
        parameters.Clear();
    }

    /// <summary>
    /// Returns the index of the DB2Parameter object with the specified name. If the object does not exist, -1 is returned
    /// </summary>
    /// <returns>The index of the DB2Parameter object with the specified name</returns>
    private int IndexOfParameter(DB2ParameterBinding paramCollection, string name)
    {
      if (paramCollection == null)
        return -1;
      
      for (int i = 0; i < paramCollection.Count; i++)
      {
        if (paramCollection.GetParameter(i).ParameterName == name)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Creates a copy of the command.
    /// </summary>
    public DB2Command CloneCommand()
    {
      // The copy shares the connection and duplicates each parameter. The transaction is not
      // copied, so the clone uses the connection's active transaction.
      DB2Command cmd = new DB2Command();
      cmd.SetCommandText(GetCommandText());
      cmd.CommandType = CommandType;
      foreach (DB2Parameter param in GetParameters())
        cmd.GetParameters().AddParameter(param.Duplicate());
      cmd.SetConnection(GetConnection());
      cmd.UpdatedRowSource = UpdatedRowSource;
      cmd.AddToStatement = AddToStatement;
      return cmd;
    }

    #region ICloneable

    object ICloneable.Clone()
    {
      return CloneCommand();
    }

    #endregion

    internal void RefreshCommand()
    {
      this.InvalidateCommand();
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override void DeriveStoredProcParameters(string rawCommandText)
    {
      // The text is stored first, and the parameters are then read from the server through the IBM
      // provider's DeriveParameters.
      SetCommandText(rawCommandText);
      List<DB2Parameter> paramList = new List<DB2Parameter>();
      try
      {
        // Without a connection the derived list is empty, so the parameters end up empty too.
        if (connection != null)
        {
          IBM.Data.DB2.DB2Command cmd = new IBM.Data.DB2.DB2Command(rawCommandText, connection.GetInternalConnection().GetRealConnection());
          cmd.CommandType = CommandType.StoredProcedure;
          IBM.Data.DB2.DB2CommandBuilder.DeriveParameters(cmd);
          foreach (IBM.Data.DB2.DB2Parameter parameter in cmd.Parameters)
          {
            // The return value is left out, so only the procedure's declared arguments become
            // parameters.
            if (parameter.Direction != ParameterDirection.ReturnValue)
              paramList.Add(new DB2Parameter(parameter));
          }
        }
      }
      catch (IBM.Data.DB2.DB2Exception ex)
      {
        throw DB2BulkException.Convert(ex);
      }
      // With AddToStatement set, derived parameters are merged through SetParameters; otherwise
      // the current list is replaced outright.
      if (AddToStatement)
      {
        DB2ParameterBinding newParams = new DB2ParameterBinding(null);
        foreach (DB2Parameter parameter in paramList)
          newParams.AddParameter(parameter);
        SetParameters(newParams);
      }
      else
      {
        GetParameters().Clear();
        foreach (DB2Parameter parameter in paramList)
          GetParameters().AddParameter(parameter);
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// The parameters collection.
    /// </summary>
    public DB2ParameterBinding GetParameters()
    {
      // Created lazily with this command as owner, unlike the parsed lists, which start with a
      // null owner.
      if (parameters == null)
        parameters = new DB2ParameterBinding(this);
      return parameters;
    }

    /// <summary>
    /// The parameters collection, typed, as the designer and its serializer see it.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public new DB2ParameterBinding Parameters
    {
      get { return GetParameters(); }
    }

    /// <summary>
    /// The parameters collection.
    /// </summary>
    protected override DbParameterCollection DbParameterCollection 
    { 
      get
      {
        return GetParameters();
      }
    }

    /// <summary>
    /// The wait time before terminating the attempt to execute a command and generating an error.
    /// </summary>
    public override int CommandTimeout
    {
      get
      {
        return base.CommandTimeout;
      }
      set
      {
        base.CommandTimeout = value;
        commandTimeoutSpecified = true;
      }
    }

    /// <summary>
    /// Gets the DB2Connection that this DB2Command uses.
    /// </summary>
    public DB2Connection GetConnection()
    {
      return (DB2Connection)Connection;
    }

    /// <summary>
    /// The connection as the provider's type, which the designers look up by name.
    /// </summary>
    [Editor("Devart.Data.DB2.Design.DB2ConnectionEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new DB2Connection Connection
    {
      get { return (DB2Connection)base.Connection; }
      set { base.Connection = value; }
    }

    /// <summary>
    /// Sets the DB2Connection that this DB2Command uses.
    /// </summary>
    public void SetConnection(DB2Connection value)
    {
      // The default timeout from the connection options applies only while no timeout has been set
      // on the command itself.
      Connection = value;
      if (!commandTimeoutSpecified && connection != null)
      {
        DB2ConnectionStringBuilder options = connection.GetConnectionOptions() as DB2ConnectionStringBuilder;
        if (options != null)
        {
          // The CommandTimeout setter marks the timeout as specified, so the flag is reset
          // afterwards to keep a connection default from counting as user-set. A later connection
          // change can then apply its own default.
          CommandTimeout = options.GetDefaultCommandTimeout();
          commandTimeoutSpecified = false;
        }
      }
    }

    /// <summary>
    /// Gets the SQL statement or stored procedure to execute at the data source.
    /// </summary>
    public string GetCommandText()
    {
      return base.CommandText;
    }

    /// <summary>
    /// Sets the SQL statement or stored procedure to execute at the data source.
    /// </summary>
    public void SetCommandText(string value)
    {
      base.CommandText = value;
    }

    /// <summary>
    /// Gets or sets the connection used by this command.
    /// </summary>
    protected override DbConnection DbConnection
    {
      get
      {
        return connection;
      }
      set
      {
        // Registration happens once per command: after the first non-null connection,
        // registerPending is false and later connections do not register it again.
        if (value != connection)
          connection = (DB2Connection)value;
        if (connection != null && registerPending)
        {
          CommandRegistry.Register(connection.GetCommandPool().GetCommands(), this);
          registerPending = false;
        }
      }
    }

    /// <summary>
    /// Gets or sets the DB2Transaction in which the DB2Command executes.
    /// </summary>
    protected override DbTransaction DbTransaction
    {
      get
      {
        // A closed explicit transaction is ignored in favour of the connection's active
        // transaction, if any.
        if (transaction != null && !transaction.Closed)
          return transaction;

        if (connection == null)
          return null;

        return connection.ActiveTransaction;
      }
      set
      {
        DB2Transaction dbTrans = value as DB2Transaction;
        // Null clears the transaction; any non-null object that is not a DB2Transaction is
        // rejected.
        if (dbTrans == null && value != null)
          throw new ArgumentException("value");

        this.transaction = dbTrans;
      }
    }

    /// <summary>
    /// Gets the DB2Transaction in which the DB2Command executes.
    /// </summary>
    public DB2Transaction GetTransaction()
    {
      return (DB2Transaction)Transaction;
    }

    /// <summary>
    /// Sets the DB2Transaction in which the DB2Command executes.
    /// </summary>
    public void SetTransaction(DB2Transaction value)
    {
      Transaction = value;
    }

    internal DB2Statement GetRunner()
    {
      return (DB2Statement)this.currentExecuter;
    }

    internal string GetExecutedText()
    {
      return this.CommandTextInternal;
    }

    /// <summary>
    /// Overridden.
    /// </summary>
    protected override IProvider GetSessionHandle()
    {
      return connection.DbProvider;
    }

    #endregion
  }
}
