/* Stand-in for EF Core 2.2 update pipeline (Microsoft.EntityFrameworkCore.Update): column modifications,
   modification commands, the update SQL generator's INSERT/UPDATE/DELETE statements and the command
   batches that run them and read generated values back. Only what the DB2 provider calls and overrides;
   not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;

namespace Microsoft.EntityFrameworkCore
{
  public enum EntityState
  {
    Detached,
    Unchanged,
    Deleted,
    Modified,
    Added
  }

  public class DbUpdateException : Exception
  {
    public DbUpdateException(string message) : base(message) { }
    public DbUpdateException(string message, Exception innerException) : base(message, innerException) { }
  }

  public class DbUpdateConcurrencyException : DbUpdateException
  {
    public DbUpdateConcurrencyException(string message) : base(message) { }
  }
}

namespace Microsoft.EntityFrameworkCore.Storage
{
  /* The mapping lookups of the update SQL generator's dependencies. */
  public interface IRelationalTypeMappingSource
  {
    RelationalTypeMapping FindMapping(IProperty property);
    RelationalTypeMapping FindMapping(Type type);
  }

  public static class RelationalTypeMappingSourceExtensions
  {
    public static RelationalTypeMapping GetMappingForValue(this IRelationalTypeMappingSource source, object value) =>
      value == null || value == DBNull.Value ? source.FindMapping(typeof(string)) : source.FindMapping(value.GetType());
  }

  /* The type mapping source over the registered type mapper. */
  public class TypeMapperMappingSource : IRelationalTypeMappingSource
  {
    private readonly IRelationalTypeMapper typeMapper;
    public TypeMapperMappingSource(IRelationalTypeMapper typeMapper) { this.typeMapper = typeMapper; }
    public virtual RelationalTypeMapping FindMapping(IProperty property) => typeMapper.FindMapping(property);
    public virtual RelationalTypeMapping FindMapping(Type type) => typeMapper.FindMapping(type);
  }
}

namespace Microsoft.EntityFrameworkCore.Update
{
  public enum ResultSetMapping
  {
    NoResultSet,
    NotLastInResultSet,
    LastInResultSet,
    NoResults = NoResultSet
  }

  public class ColumnModification
  {
    private object value;

    public ColumnModification(IProperty property, string columnName, Func<string> generateParameterName, object value, object originalValue, bool isRead, bool isWrite, bool isKey, bool isCondition, bool isConcurrencyToken)
    {
      Property = property;
      ColumnName = columnName;
      this.value = value;
      OriginalValue = originalValue;
      IsRead = isRead;
      IsWrite = isWrite;
      IsKey = isKey;
      IsCondition = isCondition;
      IsConcurrencyToken = isConcurrencyToken;
      ParameterName = isWrite ? generateParameterName() : null;
      OriginalParameterName = isCondition ? generateParameterName() : null;
    }

    public virtual IProperty Property { get; }
    public virtual string ColumnName { get; }
    public virtual bool IsRead { get; }
    public virtual bool IsWrite { get; }
    public virtual bool IsKey { get; }
    public virtual bool IsCondition { get; }
    public virtual bool IsConcurrencyToken { get; }
    public virtual bool UseOriginalValueParameter => IsCondition && OriginalParameterName != null;
    public virtual bool UseCurrentValueParameter => IsWrite && ParameterName != null;
    public virtual string ParameterName { get; }
    public virtual string OriginalParameterName { get; }
    public virtual object OriginalValue { get; }
    public virtual object Value { get => value; set => this.value = value; }
  }

  public class ModificationCommand
  {
    private readonly List<ColumnModification> columnModifications = new List<ColumnModification>();

    public ModificationCommand(string name, string schema, EntityState entityState, IEnumerable<ColumnModification> columnModifications)
    {
      TableName = name;
      Schema = schema;
      EntityState = entityState;
      this.columnModifications.AddRange(columnModifications);
    }

    public virtual string TableName { get; }
    public virtual string Schema { get; }
    public virtual EntityState EntityState { get; }
    public virtual IReadOnlyList<ColumnModification> ColumnModifications => columnModifications;
    public virtual bool RequiresResultPropagation => columnModifications.Any(c => c.IsRead);

    /* Takes the values the database generated, in the order of the read columns. */
    public virtual void PropagateResults(System.Data.Common.DbDataReader reader)
    {
      var i = 0;
      foreach (var c in columnModifications.Where(c => c.IsRead))
      {
        c.Value = reader.IsDBNull(i) ? null : reader.GetValue(i);
        i++;
      }
    }
  }

  public interface IUpdateSqlGenerator
  {
    string GenerateNextSequenceValueOperation(string name, string schema);
    void AppendNextSequenceValueOperation(StringBuilder commandStringBuilder, string name, string schema);
    void AppendBatchHeader(StringBuilder commandStringBuilder);
    ResultSetMapping AppendDeleteOperation(StringBuilder commandStringBuilder, ModificationCommand command, int commandPosition);
    ResultSetMapping AppendInsertOperation(StringBuilder commandStringBuilder, ModificationCommand command, int commandPosition);
    ResultSetMapping AppendUpdateOperation(StringBuilder commandStringBuilder, ModificationCommand command, int commandPosition);
  }

  public sealed class UpdateSqlGeneratorDependencies
  {
    public UpdateSqlGeneratorDependencies(ISqlGenerationHelper sqlGenerationHelper, IRelationalTypeMapper typeMapper)
    {
      SqlGenerationHelper = sqlGenerationHelper;
      TypeMappingSource = new TypeMapperMappingSource(typeMapper);
    }

    public ISqlGenerationHelper SqlGenerationHelper { get; }
    public IRelationalTypeMappingSource TypeMappingSource { get; }
  }

  /* INSERT INTO t (c...) VALUES (@p...); UPDATE t SET c = @p WHERE k = @p; DELETE FROM t WHERE k = @p;
     generated values are read back by a SELECT of the row. */
  public abstract class UpdateSqlGenerator : IUpdateSqlGenerator
  {
    protected UpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies)
    {
      Dependencies = dependencies;
    }

    protected virtual UpdateSqlGeneratorDependencies Dependencies { get; }
    protected virtual ISqlGenerationHelper SqlGenerationHelper => Dependencies.SqlGenerationHelper;
    protected virtual bool AppendTerminatorAfterInsert => true;

    public virtual ResultSetMapping AppendInsertOperation(StringBuilder commandStringBuilder, ModificationCommand command, int commandPosition)
    {
      var operations = command.ColumnModifications;
      var writeOperations = operations.Where(o => o.IsWrite).ToList();
      var readOperations = operations.Where(o => o.IsRead).ToList();
      AppendInsertCommand(commandStringBuilder, command.TableName, command.Schema, writeOperations);
      if (readOperations.Count > 0)
      {
        var keyOperations = operations.Where(o => o.IsKey).ToList();
        return AppendSelectAffectedCommand(commandStringBuilder, command.TableName, command.Schema, readOperations, keyOperations, commandPosition);
      }
      return ResultSetMapping.NoResultSet;
    }

    public virtual ResultSetMapping AppendUpdateOperation(StringBuilder commandStringBuilder, ModificationCommand command, int commandPosition)
    {
      var operations = command.ColumnModifications;
      var writeOperations = operations.Where(o => o.IsWrite).ToList();
      var conditionOperations = operations.Where(o => o.IsCondition).ToList();
      var readOperations = operations.Where(o => o.IsRead).ToList();
      AppendUpdateCommand(commandStringBuilder, command.TableName, command.Schema, writeOperations, conditionOperations);
      if (readOperations.Count > 0)
      {
        var keyOperations = operations.Where(o => o.IsKey).ToList();
        return AppendSelectAffectedCommand(commandStringBuilder, command.TableName, command.Schema, readOperations, keyOperations, commandPosition);
      }
      return AppendSelectAffectedCountCommand(commandStringBuilder, command.TableName, command.Schema, commandPosition);
    }

    public virtual ResultSetMapping AppendDeleteOperation(StringBuilder commandStringBuilder, ModificationCommand command, int commandPosition)
    {
      var conditionOperations = command.ColumnModifications.Where(o => o.IsCondition).ToList();
      AppendDeleteCommand(commandStringBuilder, command.TableName, command.Schema, conditionOperations);
      return AppendSelectAffectedCountCommand(commandStringBuilder, command.TableName, command.Schema, commandPosition);
    }

    protected virtual void AppendInsertCommand(StringBuilder commandStringBuilder, string name, string schema, IReadOnlyList<ColumnModification> writeOperations)
    {
      AppendInsertCommandHeader(commandStringBuilder, name, schema, writeOperations);
      AppendValuesHeader(commandStringBuilder, writeOperations);
      AppendValues(commandStringBuilder, writeOperations);
      commandStringBuilder.Append(SqlGenerationHelper.StatementTerminator).AppendLine();
    }

    protected virtual void AppendUpdateCommand(StringBuilder commandStringBuilder, string name, string schema, IReadOnlyList<ColumnModification> writeOperations, IReadOnlyList<ColumnModification> conditionOperations)
    {
      AppendUpdateCommandHeader(commandStringBuilder, name, schema, writeOperations);
      AppendWhereClause(commandStringBuilder, conditionOperations);
      commandStringBuilder.Append(SqlGenerationHelper.StatementTerminator).AppendLine();
    }

    protected virtual void AppendDeleteCommand(StringBuilder commandStringBuilder, string name, string schema, IReadOnlyList<ColumnModification> conditionOperations)
    {
      AppendDeleteCommandHeader(commandStringBuilder, name, schema);
      AppendWhereClause(commandStringBuilder, conditionOperations);
      commandStringBuilder.Append(SqlGenerationHelper.StatementTerminator).AppendLine();
    }

    /// <summary>
    /// Appends nothing and reports no result set in this stub, so updates and deletes return no row
    /// count. In EF Core this method is abstract, and each provider must write its own row-count
    /// query.
    /// </summary>
    protected virtual ResultSetMapping AppendSelectAffectedCountCommand(StringBuilder commandStringBuilder, string name, string schema, int commandPosition) => ResultSetMapping.NoResultSet;

    protected virtual ResultSetMapping AppendSelectAffectedCommand(StringBuilder commandStringBuilder, string name, string schema, IReadOnlyList<ColumnModification> readOperations, IReadOnlyList<ColumnModification> conditionOperations, int commandPosition)
    {
      commandStringBuilder.Append("SELECT ").AppendJoin(", ", readOperations.Select(o => SqlGenerationHelper.DelimitIdentifier(o.ColumnName)));
      commandStringBuilder.Append(" FROM ").Append(SqlGenerationHelper.DelimitIdentifier(name, schema));
      AppendWhereAffectedClause(commandStringBuilder, conditionOperations);
      commandStringBuilder.Append(SqlGenerationHelper.StatementTerminator).AppendLine().AppendLine();
      return ResultSetMapping.LastInResultSet;
    }

    protected virtual void AppendInsertCommandHeader(StringBuilder commandStringBuilder, string name, string schema, IReadOnlyList<ColumnModification> operations)
    {
      commandStringBuilder.Append("INSERT INTO ").Append(SqlGenerationHelper.DelimitIdentifier(name, schema));
      if (operations.Count > 0)
        commandStringBuilder.Append(" (").AppendJoin(", ", operations.Select(o => SqlGenerationHelper.DelimitIdentifier(o.ColumnName))).Append(")");
    }

    protected virtual void AppendDeleteCommandHeader(StringBuilder commandStringBuilder, string name, string schema) =>
      commandStringBuilder.Append("DELETE FROM ").Append(SqlGenerationHelper.DelimitIdentifier(name, schema));

    protected virtual void AppendUpdateCommandHeader(StringBuilder commandStringBuilder, string name, string schema, IReadOnlyList<ColumnModification> operations)
    {
      commandStringBuilder.Append("UPDATE ").Append(SqlGenerationHelper.DelimitIdentifier(name, schema)).Append(" SET ");
      for (var i = 0; i < operations.Count; i++)
      {
        if (i > 0)
          commandStringBuilder.Append(", ");
        commandStringBuilder.Append(SqlGenerationHelper.DelimitIdentifier(operations[i].ColumnName)).Append(" = ");
        WriteValue(commandStringBuilder, operations[i]);
      }
    }

    /* The value of a written column: its parameter, or DEFAULT. */
    private void WriteValue(StringBuilder commandStringBuilder, ColumnModification columnModification)
    {
      if (columnModification.UseCurrentValueParameter)
        SqlGenerationHelper.GenerateParameterNamePlaceholder(commandStringBuilder, columnModification.ParameterName);
      else
        commandStringBuilder.Append("DEFAULT");
    }

    /* A hook for providers that write values themselves; the statements above do not call it. */
    protected virtual void AppendColumnValue(StringBuilder commandStringBuilder, ColumnModification columnModification)
    {
      if (columnModification.UseCurrentValueParameter)
        SqlGenerationHelper.GenerateParameterNamePlaceholder(commandStringBuilder, columnModification.ParameterName);
      else
        commandStringBuilder.Append("DEFAULT");
    }

    protected virtual void AppendValuesHeader(StringBuilder commandStringBuilder, IReadOnlyList<ColumnModification> operations)
    {
      commandStringBuilder.AppendLine();
      commandStringBuilder.Append(operations.Count > 0 ? "VALUES " : "DEFAULT VALUES");
    }

    protected virtual void AppendValues(StringBuilder commandStringBuilder, IReadOnlyList<ColumnModification> operations)
    {
      if (operations.Count == 0)
        return;
      commandStringBuilder.Append("(");
      for (var i = 0; i < operations.Count; i++)
      {
        if (i > 0)
          commandStringBuilder.Append(", ");
        WriteValue(commandStringBuilder, operations[i]);
      }
      commandStringBuilder.Append(")");
    }

    protected virtual void AppendWhereClause(StringBuilder commandStringBuilder, IReadOnlyList<ColumnModification> operations)
    {
      if (operations.Count == 0)
        return;
      commandStringBuilder.AppendLine().Append("WHERE ");
      for (var i = 0; i < operations.Count; i++)
      {
        if (i > 0)
          commandStringBuilder.Append(" AND ");
        AppendWhereCondition(commandStringBuilder, operations[i], operations[i].UseOriginalValueParameter);
      }
    }

    protected virtual void AppendWhereAffectedClause(StringBuilder commandStringBuilder, IReadOnlyList<ColumnModification> operations)
    {
      commandStringBuilder.AppendLine().Append("WHERE ");
      AppendRowsAffectedWhereCondition(commandStringBuilder, 1);
      foreach (var o in operations.Where(o => o.IsKey && !o.IsRead))
      {
        commandStringBuilder.Append(" AND ");
        AppendWhereCondition(commandStringBuilder, o, false);
      }
      foreach (var o in operations.Where(o => o.IsKey && o.IsRead))
      {
        commandStringBuilder.Append(" AND ");
        AppendIdentityWhereCondition(commandStringBuilder, o);
      }
    }

    /// <summary>
    /// Writes a condition that is always true and ignores the expected row count in this stub. In
    /// EF Core this method is abstract, and each provider writes its own check.
    /// </summary>
    protected virtual void AppendRowsAffectedWhereCondition(StringBuilder commandStringBuilder, int expectedRowsAffected) =>
      commandStringBuilder.Append("1 = 1");

    /// <summary>
    /// Always throws in this stub, so any insert or update with a read-back key column fails unless
    /// a subclass overrides this method. In EF Core this method is abstract.
    /// </summary>
    protected virtual void AppendIdentityWhereCondition(StringBuilder commandStringBuilder, ColumnModification columnModification) =>
      throw new NotSupportedException("Reading back identity values is provider-specific.");

    protected virtual void AppendWhereCondition(StringBuilder commandStringBuilder, ColumnModification columnModification, bool useOriginalValue)
    {
      commandStringBuilder.Append(SqlGenerationHelper.DelimitIdentifier(columnModification.ColumnName));
      var parameterValue = useOriginalValue ? columnModification.OriginalValue : columnModification.Value;
      if (parameterValue == null)
      {
        commandStringBuilder.Append(" IS NULL");
        return;
      }
      commandStringBuilder.Append(" = ");
      SqlGenerationHelper.GenerateParameterNamePlaceholder(commandStringBuilder, useOriginalValue ? columnModification.OriginalParameterName : columnModification.ParameterName);
    }

    public virtual void AppendBatchHeader(StringBuilder commandStringBuilder)
    {
    }

    protected virtual void AppendBatchSeparator(StringBuilder commandStringBuilder, int commandPosition)
    {
    }

    public virtual string GenerateNextSequenceValueOperation(string name, string schema)
    {
      var sb = new StringBuilder();
      AppendNextSequenceValueOperation(sb, name, schema);
      return sb.ToString();
    }

    public virtual void AppendNextSequenceValueOperation(StringBuilder commandStringBuilder, string name, string schema) =>
      commandStringBuilder.Append("SELECT NEXT VALUE FOR ").Append(SqlGenerationHelper.DelimitIdentifier(name, schema));
  }

  internal static class StringBuilderJoin
  {
    public static StringBuilder AppendJoin(this StringBuilder sb, string separator, IEnumerable<string> values) => sb.Append(string.Join(separator, values));
  }

  public abstract class ModificationCommandBatch
  {
    public abstract IReadOnlyList<ModificationCommand> ModificationCommands { get; }
    public abstract bool AddCommand(ModificationCommand modificationCommand);
    public abstract void Execute(IRelationalConnection connection);
    public abstract Task ExecuteAsync(IRelationalConnection connection, CancellationToken cancellationToken = default(CancellationToken));
  }

  public interface IModificationCommandBatchFactory
  {
    ModificationCommandBatch Create();
  }

  /* Collects commands into one SQL text with parameters, runs it and consumes the results. */
  public abstract class ReaderModificationCommandBatch : ModificationCommandBatch
  {
    private readonly List<ModificationCommand> modificationCommands = new List<ModificationCommand>();

    protected ReaderModificationCommandBatch(IRelationalCommandBuilderFactory commandBuilderFactory, ISqlGenerationHelper sqlGenerationHelper, IUpdateSqlGenerator updateSqlGenerator, IRelationalValueBufferFactoryFactory valueBufferFactoryFactory)
    {
      CommandBuilderFactory = commandBuilderFactory;
      SqlGenerationHelper = sqlGenerationHelper;
      UpdateSqlGenerator = updateSqlGenerator;
      CachedCommandText = new StringBuilder();
    }

    protected virtual IRelationalCommandBuilderFactory CommandBuilderFactory { get; }
    protected virtual ISqlGenerationHelper SqlGenerationHelper { get; }
    protected virtual IUpdateSqlGenerator UpdateSqlGenerator { get; }
    protected virtual StringBuilder CachedCommandText { get; set; }
    protected virtual int LastCachedCommandIndex { get; set; } = -1;
    protected virtual IList<ResultSetMapping> CommandResultSet { get; } = new List<ResultSetMapping>();
    public override IReadOnlyList<ModificationCommand> ModificationCommands => modificationCommands;

    /// <summary>
    /// This stub never calls ResetCommandText, either before the first command or after a rejected
    /// one. As a result, the AppendBatchHeader text is not written unless a subclass resets the
    /// text itself, whereas EF Core resets it in both cases.
    /// </summary>
    public override bool AddCommand(ModificationCommand modificationCommand)
    {
      if (!CanAddCommand(modificationCommand))
        return false;
      modificationCommands.Add(modificationCommand);
      CommandResultSet.Add(ResultSetMapping.LastInResultSet);
      if (!IsCommandTextValid())
      {
        modificationCommands.RemoveAt(modificationCommands.Count - 1);
        CommandResultSet.RemoveAt(CommandResultSet.Count - 1);
        return false;
      }
      return true;
    }

    protected abstract bool CanAddCommand(ModificationCommand modificationCommand);
    protected abstract bool IsCommandTextValid();

    protected virtual void ResetCommandText()
    {
      CachedCommandText = new StringBuilder();
      UpdateSqlGenerator.AppendBatchHeader(CachedCommandText);
      LastCachedCommandIndex = -1;
    }

    protected virtual string GetCommandText()
    {
      for (var i = LastCachedCommandIndex + 1; i < ModificationCommands.Count; i++)
        UpdateCachedCommandText(i);
      return CachedCommandText.ToString();
    }

    protected virtual void UpdateCachedCommandText(int commandPosition)
    {
      var command = ModificationCommands[commandPosition];
      switch (command.EntityState)
      {
        case EntityState.Added:
          CommandResultSet[commandPosition] = UpdateSqlGenerator.AppendInsertOperation(CachedCommandText, command, commandPosition);
          break;
        case EntityState.Modified:
          CommandResultSet[commandPosition] = UpdateSqlGenerator.AppendUpdateOperation(CachedCommandText, command, commandPosition);
          break;
        case EntityState.Deleted:
          CommandResultSet[commandPosition] = UpdateSqlGenerator.AppendDeleteOperation(CachedCommandText, command, commandPosition);
          break;
      }
      LastCachedCommandIndex = commandPosition;
    }

    protected virtual int GetParameterCount() => ModificationCommands.Sum(c => c.ColumnModifications.Count(o => o.UseCurrentValueParameter) + c.ColumnModifications.Count(o => o.UseOriginalValueParameter));

    /* The command with one parameter per written value and per condition value. */
    protected virtual RawSqlCommand CreateStoreCommand()
    {
      var commandBuilder = CommandBuilderFactory.Create();
      commandBuilder.Append(GetCommandText());
      var parameterValues = new Dictionary<string, object>();
      foreach (var command in ModificationCommands)
        foreach (var columnModification in command.ColumnModifications)
        {
          if (columnModification.UseCurrentValueParameter)
          {
            commandBuilder.AddParameter(columnModification.ParameterName, SqlGenerationHelper.GenerateParameterName(columnModification.ParameterName), columnModification.Property);
            parameterValues[columnModification.ParameterName] = columnModification.Value;
          }
          if (columnModification.UseOriginalValueParameter)
          {
            commandBuilder.AddParameter(columnModification.OriginalParameterName, SqlGenerationHelper.GenerateParameterName(columnModification.OriginalParameterName), columnModification.Property);
            parameterValues[columnModification.OriginalParameterName] = columnModification.OriginalValue;
          }
        }
      return new RawSqlCommand(commandBuilder.Build(), parameterValues);
    }

    /// <summary>
    /// Exceptions from running or reading the command pass through unchanged in this stub. EF Core
    /// wraps any failure other than a DbUpdateException in a DbUpdateException.
    /// </summary>
    public override void Execute(IRelationalConnection connection)
    {
      var storeCommand = CreateStoreCommand();
      using (var dataReader = storeCommand.RelationalCommand.ExecuteReader(connection, storeCommand.ParameterValues))
        Consume(dataReader);
    }

    /// <summary>
    /// Runs synchronously through Execute and ignores the cancellation token in this stub. EF Core
    /// opens the reader asynchronously, consumes it asynchronously and honours the token.
    /// </summary>
    public override Task ExecuteAsync(IRelationalConnection connection, CancellationToken cancellationToken = default(CancellationToken))
    {
      Execute(connection);
      return Task.CompletedTask;
    }

    /* Reads the generated values of each command that returns a result set. */
    protected virtual void Consume(RelationalDataReader reader)
    {
      // Skips a result set that has no row, and stops early when NextResult returns false, without
      // raising an error. EF Core throws a DbUpdateConcurrencyException when a command's expected
      // row is missing.
      var commandIndex = 0;
      var first = true;
      while (commandIndex < CommandResultSet.Count)
      {
        if (CommandResultSet[commandIndex] == ResultSetMapping.NoResultSet)
        {
          commandIndex++;
          continue;
        }
        if (!first && !reader.DbDataReader.NextResult())
          break;
        first = false;
        if (reader.Read())
          ModificationCommands[commandIndex].PropagateResults(reader.DbDataReader);
        commandIndex++;
      }
    }

    /// <summary>
    /// Consumes synchronously and ignores the token in this stub, unlike EF Core, which reads the
    /// results asynchronously.
    /// </summary>
    protected virtual Task ConsumeAsync(RelationalDataReader reader, CancellationToken cancellationToken = default(CancellationToken))
    {
      Consume(reader);
      return Task.CompletedTask;
    }

    protected virtual void ThrowAggregateUpdateConcurrencyException(int commandIndex, int expectedRowsAffected, int rowsAffected) =>
      throw new DbUpdateConcurrencyException("Expected " + expectedRowsAffected + " rows affected, but " + rowsAffected + " were affected.");
  }

  /// <summary>
  /// Adds nothing to its base in this stub. EF Core's class overrides Consume to read each
  /// command's affected-row count and throws a concurrency exception when the count differs from
  /// the expected one.
  /// </summary>
  public abstract class AffectedCountModificationCommandBatch : ReaderModificationCommandBatch
  {
    protected AffectedCountModificationCommandBatch(IRelationalCommandBuilderFactory commandBuilderFactory, ISqlGenerationHelper sqlGenerationHelper, IUpdateSqlGenerator updateSqlGenerator, IRelationalValueBufferFactoryFactory valueBufferFactoryFactory)
      : base(commandBuilderFactory, sqlGenerationHelper, updateSqlGenerator, valueBufferFactoryFactory)
    {
    }
  }

  public class SingularModificationCommandBatch : AffectedCountModificationCommandBatch
  {
    public SingularModificationCommandBatch(IRelationalCommandBuilderFactory commandBuilderFactory, ISqlGenerationHelper sqlGenerationHelper, IUpdateSqlGenerator updateSqlGenerator, IRelationalValueBufferFactoryFactory valueBufferFactoryFactory)
      : base(commandBuilderFactory, sqlGenerationHelper, updateSqlGenerator, valueBufferFactoryFactory)
    {
    }

    protected override bool CanAddCommand(ModificationCommand modificationCommand) => ModificationCommands.Count == 0;
    protected override bool IsCommandTextValid() => true;
  }
}
