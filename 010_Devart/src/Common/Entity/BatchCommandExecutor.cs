/*
 * Collects entity insert, update, delete and stored-procedure commands into one SQL text that a
 * single DbCommand runs, then can check the affected row count. Prepare walks the command list
 * through AddCommand, which appends each statement to the shared sqlBuilder. Consecutive deletes
 * with the same text wait in deleteCommands until FlushDeletes merges them, so any other kind
 * flushes them first. Prepare must run before ExecuteCommand, and ExecuteBatch runs Prepare,
 * ExecuteCommand and VerifyRowCount in that order, disposing created commands even when a step
 * throws. Subclasses supply the parameter builder, literal formatter, text affixes and row-count
 * check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Linq;
using System.Text;
using System.Transactions;

namespace Devart.Common.Entity
{
  
  internal abstract class BatchCommandExecutor : ICommandBuilder
  {
    private DbConnectionBase connection;
    protected List<BatchCommand> commands;
    protected DbCommand dbCommand;
    protected StringBuilder sqlBuilder;
    /// <summary>
    /// Number of statements appended so far; the first one triggers BatchPrefix, and a non-zero
    /// count makes Prepare append BatchSuffix.
    /// </summary>
    private int batchCount;
    /// <summary>
    /// Stays null unless native mode is on; only the native-mode path in AppendFunctionParams uses
    /// it.
    /// </summary>
    private LiteralFormatter literalFormatter;
    protected CommandBuilder commandBuilder;
    /// <summary>
    /// Taken from the first command added and passed to PrepareParameterValues for the whole batch.
    /// </summary>
    protected VersionInfo commandOptions;
    /// <summary>
    /// Set at the end of Prepare so that later calls reuse the built text instead of appending the
    /// commands again.
    /// </summary>
    private bool prepared;
    private int rowsAffected;

    /// <summary>
    /// Deletes waiting to be merged; every entry has the same CommandText as the first.
    /// </summary>
    protected List<BatchCommand> deleteCommands = new List<BatchCommand>();

    public BatchCommandExecutor(DbConnectionBase dbConnection, List<BatchCommand> commands)
    {
      this.connection = dbConnection;
      this.commands = commands;
      commandBuilder = CreateBuilder();
      // In native mode parameter values are written into the SQL as literals, so only then is a
      // formatter needed.
      if (EntityProviderConfig.GetDmlOptions().IsNativeMode())
        literalFormatter = CreateParameterFormatter();
    }

    protected abstract CommandBuilder CreateBuilder();

    protected abstract LiteralFormatter CreateParameterFormatter();

    public static bool CanBatch(CommandTree commandTree)
    {
      // Trees with a body, queries, an ambient transaction and design-time tools all keep the
      // command out of a batch.
      if (commandTree.HasBody || commandTree is QueryCommandTree)
        return false;
      if (Transaction.Current != null)
        return false;
      if (ToolDetector.Tool == ProviderMode.DesignTime || ToolDetector.Tool == ProviderMode.ModelDesigner)
        return false;
      if (commandTree.Kind == DbCommandTreeKind.Insert || commandTree.Kind == DbCommandTreeKind.Update || commandTree.Kind == DbCommandTreeKind.Delete)
        return true;
      // A function call joins a batch only when batching of stored procedures is enabled and its
      // command has no table name.
      return commandTree.Kind == DbCommandTreeKind.Function &&
        EntityProviderConfig.GetDmlOptions().GetBatchUpdates().BatchStoredProcedures() &&
        string.IsNullOrEmpty(((FunctionCommandTree)commandTree).Command.TableName());
    }

    public void ExecuteBatch()
    {
      try
      {
        Prepare();
        ExecuteCommand();
        VerifyRowCount();
      }
      finally
      {
        // Runs in finally so that created store commands are released even when execution or the
        // row check throws.
        DisposeCommands();
      }
    }

    void ICommandBuilder.Build()
    {
      ExecuteBatch();
    }

    public void Prepare()
    {
      if (prepared)
        return;
      sqlBuilder = new StringBuilder();
      dbCommand = CreateCommand2();
      foreach (BatchCommand command in commands)
        AddCommand(command);
      // Deletes at the end of the list are still buffered after the loop and would never reach the
      // SQL text without this flush.
      FlushDeletes();
      // With no statements appended the suffix is skipped and CommandText ends up empty.
      if (batchCount > 0)
        sqlBuilder.Append(BatchSuffix);
      dbCommand.CommandText = sqlBuilder.ToString();
      // Outside native mode, AddParams has gathered every command's parameters into
      // commandBuilder, and they are attached to the one batch command here.
      if (!EntityProviderConfig.GetDmlOptions().IsNativeMode())
      {
        DbParameterBase[] param = commandBuilder.GetParameters().ToArray();
        if (param.Length > 0)
        {
          commandBuilder.PrepareParameterValues(param, commandOptions);
          dbCommand.Parameters.AddRange(param);
        }
      }
      prepared = true;
    }

    public void ExecuteCommand()
    {
      // ExecuteCommand needs the text and parameters that Prepare builds.
      if (!prepared)
        throw new InvalidOperationException("Unprepared execution.");
      rowsAffected = dbCommand.ExecuteNonQuery();
    }

    public void VerifyRowCount()
    {
      // Enabling ValidateRowsAffected needs a subclass override, because the base
      // VerifyAffectedRows throws NotSupportedException.
      if (EntityProviderConfig.GetDmlOptions().GetBatchUpdates().ValidateRowsAffected())
        VerifyAffectedRows(dbCommand, rowsAffected);
    }

    private void DisposeCommands()
    {
      foreach (BatchCommand command in commands)
      {
        // Only commands whose store command was actually created are disposed.
        if (command.IsCommandCreated())
          command.Dispose();
      }
    }

    protected virtual DbCommandBase CreateCommand2()
    {
      return (DbCommandBase)((DbConnection)connection).CreateCommand();
    }

    public void AddCommand(BatchCommand item)
    {
      if (commandOptions == null)
        commandOptions = item.GetVersionInfo();

      switch (item.GetCommandTreeKind())
      {
        case DbCommandTreeKind.Insert:
          // Flushing before any non-delete keeps statements in their original order; for example
          // delete A, delete A, insert, delete A gives one merged delete, the insert, then a
          // single delete.
          FlushDeletes();
          AddInsert(item);
          break;
        case DbCommandTreeKind.Update:
          FlushDeletes();
          AddUpdate(item);
          break;
        case DbCommandTreeKind.Delete:
          // A delete with a different text flushes the current group before starting a new one.
          if (deleteCommands.Count > 0 && deleteCommands[0].CommandText != item.CommandText)
            FlushDeletes();
          deleteCommands.Add(item);
          break;
        case DbCommandTreeKind.Function:
          FlushDeletes();
          AddFunction(item);
          break;
        case DbCommandTreeKind.Query:
          throw new InvalidOperationException("Unexpected query batch command.");
        default:
          throw BatchErrorFactory.NotExpectedValue(item.GetCommandTreeKind());
      }
    }

    void ICommandBuilder.Append(BatchCommand item)
    {
      AddCommand(item);
    }

    protected virtual void VerifyAffectedRows(DbCommand command, int rowsAffected)
    {
      throw new NotSupportedException("Concurrency check is not supported.");
    }

    protected Exception CreateConcurrencyException(int rowsAffected, int expectedRows)
    {
      return new OptimisticConcurrencyException(string.Format("Store update, insert, or delete statement affected an unexpected number of rows ({0} of the expected {1}). Entities may have been modified or deleted since entities were loaded. Refresh ObjectStateManager entries.", rowsAffected, expectedRows));
    }

    protected void AddInsert(BatchCommand item)
    {
      if (!item.IsPrepared())
        throw new InvalidOperationException();
      // Outside native mode the command's parameters are registered with the shared commandBuilder
      // so that Prepare can attach them.
      if (!EntityProviderConfig.GetDmlOptions().IsNativeMode())
        item.GetBatchParSession().AddParams(commandBuilder);
      item.GetBatchParSession().Reset((InsertCommand)item.GetCommandTree(), (DbCommand)item.GetDbCommand());
      item.SetResult(null);
      AppendCommandText(item);
    }

    protected virtual void AddUpdate(BatchCommand item)
    {
      if (!item.IsPrepared())
        throw new InvalidOperationException();
      if (!EntityProviderConfig.GetDmlOptions().IsNativeMode())
        item.GetBatchParSession().AddParams(commandBuilder);
      item.GetBatchParSession().Reset((UpdateCommand)item.GetCommandTree(), (DbCommand)item.GetDbCommand());
      item.SetResult(null);
      AppendCommandText(item);
    }

    private static bool IsKeyComparison(BinaryExpression comparison)
    {
      // Only the shape "property = constant" qualifies: Id = 5 does, while Id > 5 or 5 = Id does
      // not.
      return comparison != null &&
        comparison.IsKind(DbExpressionKind.Equals) &&
        comparison.GetLeft().IsKind(DbExpressionKind.Property) &&
        comparison.GetRight().IsKind(DbExpressionKind.Constant);
    }

    /// <summary>
    /// Merges the buffered deletes into as few statements as possible. When every delete compares
    /// the same key property with a constant of the same type, the key values become one IN list on
    /// the first command; otherwise the predicates are joined with OR on the first command.
    /// </summary>
    private void FlushDeletes()
    {
      if (deleteCommands.Count == 0)
        return;

      if (deleteCommands.Count == 1)
      {
        // A single delete is appended with its predicate unchanged.
        AddDelete(deleteCommands[0]);
      }
      else
      {
        BatchCommand firstCommand = deleteCommands[0];
        DbModificationCommand firstTree = (DbModificationCommand)firstCommand.GetCommandTree();
        EntityExpression predicate = firstTree.WhereExpression;
        BinaryExpression comparison = predicate as BinaryExpression;
        // The first command's predicate decides whether an IN list is tried at all.
        if (IsKeyComparison(comparison))
        {
          PropertyExpression keyProperty = (PropertyExpression)comparison.GetLeft();
          ArgumentExpression firstValue = (ArgumentExpression)comparison.GetRight();
          List<ArgumentExpression> keyValues = new List<ArgumentExpression>(deleteCommands.Count);
          keyValues.Add(firstValue);
          foreach (BatchCommand command in deleteCommands)
          {
            comparison = ((DbModificationCommand)command.GetCommandTree()).WhereExpression as BinaryExpression;
            if (IsKeyComparison(comparison))
            {
              PropertyExpression property = (PropertyExpression)comparison.GetLeft();
              ArgumentExpression value = (ArgumentExpression)comparison.GetRight();
              // The key property, the primitive kind and the database type must all match; one
              // mismatch drops the IN list and falls back to joining with OR.
              if (keyProperty.Identity == property.Identity && firstValue.GetPrimitiveKind() == value.GetPrimitiveKind() && firstValue.GetDatabaseType() == value.GetDatabaseType())
              {
                keyValues.Add(value);
                continue;
              }
            }
            // Nulling comparison sends the group to the fallback below.
            keyValues.Clear();
            keyValues = null;
            comparison = null;
            break;
          }

          if (keyValues != null)
          {
            // A MaxBatchSize of zero or less means no limit, so all key values go into one IN list
            // on the first command, which is the only command appended.
            if (MaxBatchSize <= 0 || keyValues.Count < MaxBatchSize)
            {
              TypedInExpression inExpression = new TypedInExpression();
              inExpression.SetSource(keyProperty);
              inExpression.GetValues().AddRange(keyValues);
              firstTree.WhereExpression = inExpression;
              AddDelete(firstCommand);
            }
            else
            {
              // Chunking example: with MaxBatchSize 3 and 7 key values, IN lists of 3, 3 and 1
              // values replace the predicates of deleteCommands[0], [1] and [2], each appended as
              // its own statement.
              int commandIndex = 0;
              int valueCount = 0;
              TypedInExpression inExpression = new TypedInExpression();
              inExpression.SetSource(keyProperty);
              for (int i = 0; i < keyValues.Count; i++)
              {
                inExpression.GetValues().Add(keyValues[i]);
                valueCount++;
                if (valueCount >= MaxBatchSize)
                {
                  BatchCommand command = deleteCommands[commandIndex];
                  ((DbModificationCommand)command.GetCommandTree()).WhereExpression = inExpression;
                  AddDelete(command);
                  inExpression = new TypedInExpression();
                  inExpression.SetSource(keyProperty);
                  commandIndex++;
                  valueCount = 0;
                }
              }
              // Writes the last, partly filled chunk; when the count divides evenly this list is
              // empty and nothing more is added.
              if (inExpression.GetValues().Count > 0)
              {
                BatchCommand command = deleteCommands[commandIndex];
                ((DbModificationCommand)command.GetCommandTree()).WhereExpression = inExpression;
                AddDelete(command);
              }
            }
          }
        }
        else
          comparison = null;

        // The fallback for deletes that cannot be merged into an IN list: all predicates are
        // joined with OR on the first command, so that each row matches its own predicate.
        if (comparison == null)
        {
          // Each other command's predicate is nested with the accumulated one in an AndNode, the
          // result replaces the first command's where clause, and only the first command is
          // appended.
          foreach (BatchCommand command in deleteCommands)
          {
            DbModificationCommand tree = (DbModificationCommand)command.GetCommandTree();
            if (tree != firstTree)
              predicate = new AndNode(predicate, tree.WhereExpression);
          }
          firstTree.WhereExpression = predicate;
          AddDelete(firstCommand);
        }
      }
      // Emptying the buffer lets the next delete group start fresh.
      deleteCommands.Clear();
    }

    protected virtual void AddDelete(BatchCommand item)
    {
      if (!item.IsPrepared())
        throw new InvalidOperationException();
      if (!EntityProviderConfig.GetDmlOptions().IsNativeMode())
        item.GetBatchParSession().AddParams(commandBuilder);
      item.GetBatchParSession().Reset((DbModificationCommand)item.GetCommandTree(), (DbCommand)item.GetDbCommand());
      item.SetResult(null);
      AppendCommandText(item);
    }

    protected virtual int MaxBatchSize
    {
      // The default of -1 turns off splitting of IN lists.
      get { return -1; }
    }

    protected void AddFunction(BatchCommand item)
    {
      if (!item.IsPrepared())
        throw new InvalidOperationException();
      JoinedSetExpression function = ((FunctionCommandTree)item.GetCommandTree()).Command;
      List<ColumnInfo> functionParams = null;
      if (EntityProviderConfig.GetDmlOptions().IsNativeMode())
        functionParams = function.ProjectedColumns().OfType<ColumnInfo>().ToList();
      DbCommand storeCommand = (DbCommand)item.GetDbCommand();
      List<string> funcParamsText = commandBuilder.AddParams(storeCommand, functionParams);
      // The store command's text is rewritten into call form before it is appended to the batch.
      storeCommand.CommandText = AppendFunctionParams(storeCommand.CommandText, storeCommand.Parameters, funcParamsText, functionParams);
      item.SetResult(null);
      AppendCommandText(item);
    }

    private string AppendFunctionParams(string commandText, DbParameterCollection parameters, List<string> parNames, List<ColumnInfo> functionParams)
    {
      // Each parameter needs one name from the builder; a mismatch stops the call with an
      // exception.
      if (parameters.Count != parNames.Count)
        throw new InvalidOperationException("Unexpected parameter count.");

      var builder = new StringBuilder(256);
      if (!string.IsNullOrEmpty(CommandVerb))
      {
        builder.Append(CommandVerb);
        builder.Append(' ');
      }
      builder.Append(commandText);
      // A call without parameters still gets empty parentheses, e.g. "CALL P()" when the verb is
      // CALL.
      if (parameters.Count == 0)
      {
        builder.Append("()");
        return builder.ToString();
      }
      builder.Append("(");
      string sep = EntityProviderConfig.GetSqlFormatting().ListSeparator;
      // Example outside native mode with two parameters a and b and separator ", ": "CALL P(" +
      // prefix + "a, " + prefix + "b)".
      for (int i = 0; i < parameters.Count; ++i)
      {
        DbParameterBase param = (DbParameterBase)parameters[i];
        if (i != 0)
          builder.Append(sep);
        if (EntityProviderConfig.GetDmlOptions().IsNativeMode())
          builder.Append(PrepareParamNativeNotation(functionParams[i], param));
        else
          builder.Append(FormatParameterName(parNames[i], param.ParameterName));
      }
      builder.Append(")");
      return builder.ToString();
    }

    protected virtual string EqualsToken
    {
      get { return "="; }
    }

    protected virtual string FormatParameterName(string defName, string paramName)
    {
      // defName is ignored; the result is the builder's prefix followed by the parameter's own
      // name.
      return commandBuilder.ParameterPrefix + paramName;
    }

    private string PrepareParamNativeNotation(ColumnInfo parameter, DbParameterBase dbParameter)
    {
      // The value is wrapped with the column's primitive kind and database type so that the
      // formatter renders a literal of that type.
      var expression = new ArgumentExpression(dbParameter.Value, parameter.PrimitiveTypeKind, parameter.DatabaseSpecificType);
      return literalFormatter.FormatLiteral(expression);
    }

    private void AppendCommandText(BatchCommand item)
    {
      // The prefix is written once, before the first statement only.
      if (batchCount == 0)
        sqlBuilder.Append(BatchPrefix);
      ++batchCount;
      sqlBuilder.Append(item.CommandText);
      if (batchCount > 0)
        sqlBuilder.Append(BatchTerminator);
    }

    protected virtual string BatchPrefix
    {
      get { return null; }
    }

    protected virtual string BatchTerminator
    {
      // With the defaults two statements S1 and S2 give "S1;" + NewLine + "S2;" + NewLine, with no
      // prefix or suffix.
      get { return ";" + Environment.NewLine; }
    }

    protected virtual string BatchSuffix
    {
      get { return null; }
    }

    public virtual string CommandVerb
    {
      // A null or empty verb leaves the procedure text without a leading keyword in
      // AppendFunctionParams.
      get { return null; }
    }
  }
}
