/*
 * The command the provider hands to EF (BatchCommand): it wraps the native provider command that
 * holds the generated SQL and parameters, reads results through the dialect's typed reader, and
 * keeps the translated tree and the writer so that the batch executor can write the statement
 * again into a batch; BatchController keeps the command batch that gathers a transaction's
 * batched statements. NullCommand is the native command of a statement that only runs inside a
 * batch; PrimitiveTypeProvider maps the model's primitive kinds to parameter types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Devart.Common.Entity
{
  internal abstract class BatchCommand : DbCommand
  {
    private readonly DbCommandBase nativeCommand;
    private readonly CommandTree commandTree;
    private readonly List<ColumnInfo> columns;
    private CommandResult commandResult;
    private CommandResult attachedWriter;
    private PrimitiveTypeProvider dialect;
    private object result;
    protected VersionInfo options;

    protected BatchCommand(DbCommandBase sourceCommand, CommandTree context, List<ColumnInfo> columns)
    {
      if (sourceCommand == null)
        throw new ArgumentNullException("sourceCommand");
      nativeCommand = sourceCommand;
      commandTree = context;
      this.columns = columns;
    }

    protected abstract TypedDataReaderBase CreateReader(CommandBehavior behavior);
    protected abstract PrimitiveTypeProvider CreateDialect();
    public abstract object Clone();

    #region State

    internal DbCommandBase GetNativeCommand()
    {
      return nativeCommand;
    }

    internal object GetDbCommand()
    {
      return nativeCommand;
    }

    internal CommandTree GetCommandTree()
    {
      return commandTree;
    }

    internal List<ColumnInfo> GetColumns()
    {
      return columns;
    }

    internal CommandResult GetCommandResult()
    {
      return commandResult;
    }

    internal void SetCommandResult(CommandResult value)
    {
      commandResult = value;
      if (value != null)
        options = value.GetOptions();
      // A copy of a batched statement keeps the writer that writes it into the batch.
      if (value != null && nativeCommand is NullCommand)
        AttachWriter(value);
    }

    public virtual VersionInfo GetOptions()
    {
      return options;
    }

    internal VersionInfo GetVersionInfo()
    {
      return GetOptions();
    }

    internal PrimitiveTypeProvider GetDialect()
    {
      if (dialect == null)
        dialect = CreateDialect();
      return dialect;
    }

    internal DbCommandTreeKind GetCommandTreeKind()
    {
      return commandTree == null ? DbCommandTreeKind.Query : commandTree.Kind;
    }

    /// <summary>
    /// Keeps the writer of a statement written for a batch; the batch writes it again through it.
    /// </summary>
    internal void AttachWriter(CommandResult writer)
    {
      attachedWriter = writer;
    }

    internal bool IsPrepared()
    {
      return attachedWriter != null;
    }

    internal bool IsCommandCreated()
    {
      return nativeCommand != null;
    }

    /// <summary>
    /// The writer writes the statement again into the batch.
    /// </summary>
    internal CommandResult GetBatchParSession()
    {
      return attachedWriter;
    }

    internal void SetResult(object value)
    {
      result = value;
    }

    internal object GetResult()
    {
      return result;
    }

    #endregion

    #region DbCommand

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      BatchController.Flush(nativeCommand.Transaction);
      return CreateReader(behavior);
    }

    /// <summary>
    /// A statement written for a batch joins the command batch of its transaction and counts as
    /// one row (the batch checks the rows when it runs); outside a transaction it runs at once as a
    /// batch of its own. Any other runs on its native command, after the gathered statements.
    /// </summary>
    public override int ExecuteNonQuery()
    {
      if (nativeCommand is NullCommand)
      {
        ICommandBuilder batch = BatchController.GetBatch(nativeCommand.Transaction as DbTransactionBase, (DbConnectionBase)nativeCommand.Connection, CreateCommandBatch);
        batch.Append(this);
        if (nativeCommand.Transaction == null)
          batch.Build();
        return 1;
      }
      BatchController.Flush(nativeCommand.Transaction);
      return nativeCommand.ExecuteNonQuery();
    }

    /// <summary>
    /// The dialect's command batch.
    /// </summary>
    protected abstract CommandBatch CreateCommandBatch(BatchController controller);

    public override object ExecuteScalar()
    {
      BatchController.Flush(nativeCommand.Transaction);
      return nativeCommand.ExecuteScalar();
    }

    public override string CommandText
    {
      get { return nativeCommand.CommandText; }
      set { nativeCommand.CommandText = value; }
    }

    public override int CommandTimeout
    {
      get { return nativeCommand.CommandTimeout; }
      set { nativeCommand.CommandTimeout = value; }
    }

    public override CommandType CommandType
    {
      get { return nativeCommand.CommandType; }
      set { nativeCommand.CommandType = value; }
    }

    protected override DbConnection DbConnection
    {
      get { return nativeCommand.Connection; }
      set { nativeCommand.Connection = value; }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return nativeCommand.Parameters; }
    }

    protected override DbTransaction DbTransaction
    {
      get { return nativeCommand.Transaction; }
      set { nativeCommand.Transaction = value; }
    }

    public override bool DesignTimeVisible
    {
      get { return nativeCommand.DesignTimeVisible; }
      set { nativeCommand.DesignTimeVisible = value; }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get { return nativeCommand.UpdatedRowSource; }
      set { nativeCommand.UpdatedRowSource = value; }
    }

    public override void Cancel()
    {
      nativeCommand.Cancel();
    }

    public override void Prepare()
    {
      nativeCommand.Prepare();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        nativeCommand.Dispose();
      base.Dispose(disposing);
    }

    #endregion
  }

  /// <summary>
  /// Keeps the command batch of each transaction: it runs when full, before a statement that is
  /// not batched runs in the transaction and before the transaction commits; a rollback drops it.
  /// </summary>
  internal class BatchController
  {
    private static readonly ConditionalWeakTable<DbTransactionBase, CommandBatch> batches = new ConditionalWeakTable<DbTransactionBase, CommandBatch>();
    private readonly Func<BatchController, CommandBatch> factory;

    private BatchController(DbConnectionBase connection, Func<BatchController, CommandBatch> factory)
    {
      Connection = connection;
      this.factory = factory;
    }

    public DbConnectionBase Connection { get; private set; }

    public IConnectionCommandBuilder CreateCommandBatch(DbConnectionBase connection)
    {
      return factory(new BatchController(connection, factory));
    }

    /// <summary>
    /// The transaction's batch, made on first use; with no transaction a new one.
    /// </summary>
    public static ICommandBuilder GetBatch(DbTransactionBase transaction, DbConnectionBase connection, Func<BatchController, CommandBatch> factory)
    {
      CommandBatch batch;
      if (transaction != null && batches.TryGetValue(transaction, out batch))
        return batch;
      batch = factory(new BatchController(connection, factory));
      if (transaction == null)
        return batch;
      batches.Add(transaction, batch);
      transaction.a(new TransactionStartHandler(delegate(DbTransactionBase sender, ConnectionStateChange change)
      {
        if (change == ConnectionStateChange.CommitTransaction)
          Flush(sender);
        else if (change == ConnectionStateChange.RollbackTransaction)
          batches.Remove(sender);
      }));
      return batch;
    }

    /// <summary>
    /// Runs the statements the transaction's batch holds.
    /// </summary>
    public static void Flush(DbTransaction transaction)
    {
      CommandBatch batch;
      DbTransactionBase owner = transaction as DbTransactionBase;
      if (owner != null && batches.TryGetValue(owner, out batch))
        batch.FlushPending();
    }
  }

  /// <summary>
  /// The native command of a statement written for a batch: it holds text and parameters and is
  /// never run on its own.
  /// </summary>
  internal class NullCommand : DbCommandBase, ICloneable
  {
    private readonly NullParameterCollection parameters = new NullParameterCollection();
    private DbConnection connection;
    private DbTransaction transaction;

    /// <summary>
    /// The parameters of the batched statement.
    /// </summary>
    private class NullParameterCollection : DbParameterBaseCollection
    {
      protected override Type ItemType
      {
        get { return typeof(DbParameter); }
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return parameters; }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set { connection = value; }
    }

    protected override DbTransaction DbTransaction
    {
      get { return transaction; }
      set { transaction = value; }
    }

    protected override DbParameter CreateDbParameter()
    {
      throw NotExecutable();
    }

    /// <summary>
    /// A copy with the text, connection and parameters (those of a procedure call, which the caller
    /// sets); a statement's values are written again when the batch runs.
    /// </summary>
    object ICloneable.Clone()
    {
      NullCommand clone = new NullCommand();
      clone.CommandText = CommandText;
      clone.connection = connection;
      foreach (DbParameter parameter in parameters)
        clone.parameters.Add(((ICloneable)parameter).Clone());
      return clone;
    }

    public override void Cancel()
    {
    }

    public override int ExecuteNonQuery()
    {
      throw NotExecutable();
    }

    private static InvalidOperationException NotExecutable()
    {
      return new InvalidOperationException("A batched statement is executed only as part of its batch.");
    }

    protected override DbDataReader ExecuteRangeReader(CommandBehavior behavior, int startRecord, int maxRecords)
    {
      throw NotExecutable();
    }

    protected override IDisposable BeginExecution(bool forExecuteScalar, int rowset, int bindSize)
    {
      throw NotExecutable();
    }

    protected override DbDataReader RunReader(CommandBehavior behavior, IDisposable executer, int startRecord, int maxRecords)
    {
      throw NotExecutable();
    }

    protected override void ParseParameters(string value)
    {
    }

    protected override void ClearParameterList()
    {
    }

    protected override void DeriveStoredProcParameters(string rawCommandText)
    {
      throw NotExecutable();
    }

    protected override IProvider GetSessionHandle()
    {
      throw NotExecutable();
    }
  }

  /// <summary>
  /// The parameter type a dialect uses for a primitive kind of the model.
  /// </summary>
  internal abstract class PrimitiveTypeProvider
  {
    public abstract DbType GetDbType(PrimitiveTypeKind kind);
  }
}
