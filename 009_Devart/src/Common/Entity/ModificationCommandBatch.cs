/*
 * Collects a list of entity modification commands into one provider command whose text joins each
 * command's SQL, then runs it with a single ExecuteNonQuery. Prepare walks the commands in order
 * and builds inserts, updates and function calls at once. Consecutive deletes with identical text
 * are held in pendingCommands until FlushPotentialBatch merges them into an IN list or a combined
 * predicate. Every statement passes through EmitCommand, which adds the subclass's prefix and
 * separator. Unless parameters are inlined, all builders feed parameterCollector, whose parameters
 * are attached to the one command at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Transactions;

using Devart.Common;

namespace Devart.Common.Entity
{
  internal abstract class ModificationCommandBatch : IExpressionVisitor
  {
    protected abstract DialectSettings CreateParameterCollector();
    protected abstract ParameterFormatter CreateParameterFormatter();

    private DbConnectionBase connection;
    /// <summary>
    /// Source commands in input order; also walked for disposal and, in subclasses, used as the
    /// expected row count.
    /// </summary>
    protected List<BatchCommand> commands;
    protected DbCommand command;
    protected StringBuilder sqlBuilder;
    /// <summary>
    /// Number of statements emitted so far; zero means the batch prefix has not been written and no
    /// suffix is needed.
    /// </summary>
    private int numCommandsInBatch = 0;
    private ParameterFormatter parameterFormatter;
    /// <summary>
    /// Shared by every statement builder when parameters are not inlined, so Prepare can attach all
    /// collected parameters to the single batch command.
    /// </summary>
    protected DialectSettings parameterCollector;
    /// <summary>
    /// Server version taken from the first appended command; used when adjusting parameter
    /// conversions in Prepare.
    /// </summary>
    protected ServerVersionBase parameterTarget;
    /// <summary>
    /// Set at the end of Prepare; makes repeated Prepare calls no-ops and lets RunCommand refuse to
    /// run before preparation.
    /// </summary>
    private bool prepared = false;
    private int recordsAffected;
    /// <summary>
    /// Queued delete commands awaiting a merge; all share the CommandText of the first entry,
    /// because a different text forces a flush before queuing.
    /// </summary>
    protected List<BatchCommand> pendingCommands = new List<BatchCommand>();

    private ModificationCommandBatch() {
    }

    /// <summary>
    /// The abstract factories are called from this base constructor, so overrides run before the
    /// subclass constructor body. The formatter exists only in inline-parameter mode, and
    /// FormatParameterValue is only called in that mode.
    /// </summary>
    public ModificationCommandBatch(DbConnectionBase connection, List<BatchCommand> commands) {
      this.connection = connection;
      this.commands = commands;
      this.parameterCollector = CreateParameterCollector();
      if (ProviderServices.Translator().UsesInlineParameters()) {
        parameterFormatter = CreateParameterFormatter();
      }
    }

    /// <summary>
    /// Returns false for commands with result bindings, batch-ineligible commands, inside an
    /// ambient System.Transactions transaction, or in design-time and partial-trust environments.
    /// Otherwise inserts, updates and deletes qualify, and a function qualifies only when the DML
    /// options allow function batching and it has no store command text.
    /// </summary>
    public static bool CanUseBatching(CommandDefinition definition) {
      if (definition.HasResultBinding() || definition is BatchIneligibleCommand) {
        return false;
      }

      if (Transaction.Current != null) {
        return false;
      }

      if (RuntimeEnvironment.GetCurrentKind() == RuntimeEnvironmentKind.DesignTime || RuntimeEnvironment.GetCurrentKind() == RuntimeEnvironmentKind.PartialTrust) {
        return false;
      }

      if (definition.GetKind() == ConflictResolution.Update || definition.GetKind() == ConflictResolution.Insert2 || definition.GetKind() == ConflictResolution.Delete) {
        return true;
      }

      return definition.GetKind() == ConflictResolution.Function
          && ProviderServices.Translator().GetDmlOptions().AllowFunctionBatching()
          && string.IsNullOrEmpty(((FunctionBatch)(object)definition).GetFunction().GetStoreCommandText());
    }

    /// <summary>
    /// The finally block disposes the commands even when preparation, execution or the row-count
    /// check throws.
    /// </summary>
    public void ExecuteBatch() {
      try {
        Prepare();
        RunCommand();
        CheckConcurrency();
      }
      finally {
        DisposeCommands();
      }
    }

    void IExpressionVisitor.Complete() {
      ExecuteBatch();
    }

    /// <summary>
    /// The builder and command must exist before AppendCommand emits text, and the final flush
    /// handles deletes still queued after the last command.
    /// </summary>
    public void Prepare() {
      if (prepared) {
        return;
      }

      sqlBuilder = new StringBuilder();
      command = CreateCommand2();

      foreach (BatchCommand batchCommand in commands) {
        AppendCommand(batchCommand);
      }

      // Without this flush, deletes at the end of the list would never be emitted.
      FlushPotentialBatch();

      // The suffix is added only when at least one statement was emitted, matching the prefix
      // written in EmitCommand.
      if (numCommandsInBatch > 0) {
        sqlBuilder.Append(GetBatchSuffix());
      }

      command.CommandText = sqlBuilder.ToString();

      // In inline mode the values are already written into the SQL text, so no parameter objects
      // are attached.
      if (!ProviderServices.Translator().UsesInlineParameters()) {
        DbParameterBase[] parameters = parameterCollector.GetParameters().ToArray();

        if (parameters.Length > 0) {
          parameterCollector.AdjustParameterConversion(parameters, parameterTarget);
          command.Parameters.AddRange(parameters);
        }
      }

      prepared = true;
    }

    public void RunCommand() {
      if (!prepared) {
        throw new InvalidOperationException("Unprepared execution.");
      }

      // The returned row count is kept for CheckConcurrency.
      recordsAffected = command.ExecuteNonQuery();
    }

    /// <summary>
    /// Runs only when the DML options request row-count checks; the base VerifyRowCount throws
    /// NotSupportedException, so a subclass without an override fails here when that option is on.
    /// </summary>
    public void CheckConcurrency() {
      if (ProviderServices.Translator().GetDmlOptions().CheckRowCount()) {
        VerifyRowCount(command, recordsAffected);
      }
    }

    /// <summary>
    /// Only commands that report ShouldDispose are disposed.
    /// </summary>
    private void DisposeCommands() {
      foreach (BatchCommand batchCommand in commands) {
        if (batchCommand.ShouldDispose()) {
          batchCommand.Dispose();
        }
      }
    }

    protected virtual DbCommandBase CreateCommand2() {
      return (DbCommandBase)((DbConnection)connection).CreateCommand();
    }

    /// <summary>
    /// Non-delete kinds flush queued deletes first so statements keep input order. Example: Delete
    /// A, Delete A, Update, Delete A emits one merged delete, then the update, then the last delete
    /// at the final flush. A delete whose text differs from the queued ones flushes the queue
    /// before being queued itself; queries and unknown kinds throw.
    /// </summary>
    public void AppendCommand(BatchCommand batchCommand) {
      if (parameterTarget == null) {
        parameterTarget = batchCommand.GetServerVersion();
      }

      switch (batchCommand.GetKind()) {
        case ConflictResolution.Update:
          FlushPotentialBatch();
          ProcessUpdateCommand(batchCommand);
          break;
        case ConflictResolution.Insert2:
          FlushPotentialBatch();
          ProcessInsertCommand(batchCommand);
          break;
        case ConflictResolution.Delete:
          if (pendingCommands.Count > 0 && pendingCommands[0].CommandText != batchCommand.CommandText) {
            FlushPotentialBatch();
          }
          pendingCommands.Add(batchCommand);
          break;
        case ConflictResolution.Function:
          FlushPotentialBatch();
          ProcessFunctionCommand(batchCommand);
          break;
        case ConflictResolution.Query:
          throw new InvalidOperationException("Unexpected query batch command.");
        default:
          throw ErrorFactory.CreateUnexpectedCommandTreeError(batchCommand.GetKind());
      }
    }

    void IExpressionVisitor.Visit(BatchCommand batchCommand) {
      AppendCommand(batchCommand);
    }

    protected virtual void VerifyRowCount(DbCommand command, int expectedRowsAffected) {
      throw new NotSupportedException("Concurrency check is not supported.");
    }

    /// <summary>
    /// The message reports recordsAffected first and expectedAffected second.
    /// </summary>
    protected Exception CreateConcurrencyException(int recordsAffected, int expectedAffected) {
      return new System.Data.OptimisticConcurrencyException(string.Format("Store update, insert, or delete statement affected an unexpected number of rows ({0} of the expected {1}). Entities may have been modified or deleted since entities were loaded. Refresh ObjectStateManager entries.", recordsAffected, expectedAffected));
    }

    /// <summary>
    /// Throws InvalidOperationException for an uninitialized command. Outside inline mode the
    /// builder is pointed at the shared collector before building; afterwards the builder is
    /// cleared and the text emitted. Update and delete follow the same steps.
    /// </summary>
    protected void ProcessInsertCommand(BatchCommand batchCommand) {
      if (batchCommand.IsInitialized() == false) {
        throw new InvalidOperationException();
      }

      if (ProviderServices.Translator().UsesInlineParameters() == false) {
        batchCommand.GetStatementBuilder().SetDialect(parameterCollector);
      }
      batchCommand.GetStatementBuilder().BuildInsert((InsertStatement)batchCommand.GetStatement(), (DbCommand)batchCommand.GetCommand());
      batchCommand.SetStatementBuilder(null);
      EmitCommand(batchCommand);
    }
    
    protected virtual void ProcessUpdateCommand(BatchCommand batchCommand) {
      if (batchCommand.IsInitialized() == false) {
        throw new InvalidOperationException();
      }

      if (ProviderServices.Translator().UsesInlineParameters() == false) {
        batchCommand.GetStatementBuilder().SetDialect(parameterCollector);
      }
      batchCommand.GetStatementBuilder().BuildUpdate((UpdateStatement)batchCommand.GetStatement(), (DbCommand)batchCommand.GetCommand());
      batchCommand.SetStatementBuilder(null);
      EmitCommand(batchCommand);
    }

    /// <summary>
    /// A single queued delete is emitted unchanged. For several, if every where clause is property
    /// = constant on the same property identity with matching primitive and database-specific
    /// types, the constants become one IN predicate, split into blocks when a positive size limit
    /// is reached. Otherwise all where clauses are joined with AndExpression into the first
    /// command.
    /// </summary>
    private void FlushPotentialBatch() {
      if (pendingCommands.Count == 0) {
        return;
      }

      if (pendingCommands.Count == 1) {
        ProcessDeleteCommand(pendingCommands[0]);
      }
      else {
        BatchCommand firstCommand = pendingCommands[0];
        DeleteStatement firstStatement = (DeleteStatement)firstCommand.GetStatement();
        DbExpression predicate = firstStatement.WhereExpression();
        LogicalExpression comparison = predicate as LogicalExpression;

        // A key equality predicate allows merging the deletes into one IN condition
        if (comparison != null
            && comparison.IsKind(ExpressionKind2.Equality)
            && comparison.Left().IsKind(ExpressionKind2.Property)
            && comparison.Right().IsKind(ExpressionKind2.Constant)) {
          PropertyExpression property = (PropertyExpression)comparison.Left();
          ConstantExpression value = (ConstantExpression)comparison.Right();

          List<ConstantExpression> values = new List<ConstantExpression>(pendingCommands.Count);
          values.Add(value);

          // Checks each queued delete, including the first; any mismatch abandons the IN merge.
          foreach (BatchCommand pendingCommand in pendingCommands) {
            comparison = ((DeleteStatement)pendingCommand.GetStatement()).WhereExpression() as LogicalExpression;

            if (comparison != null
                && comparison.IsKind(ExpressionKind2.Equality)
                && comparison.Left().IsKind(ExpressionKind2.Property)
                && comparison.Right().IsKind(ExpressionKind2.Constant)) {
              PropertyExpression otherProperty = (PropertyExpression)comparison.Left();
              ConstantExpression otherValue = (ConstantExpression)comparison.Right();

              if (property.Identity == otherProperty.Identity
                  && value.GetPrimitiveTypeKind() == otherValue.GetPrimitiveTypeKind()
                  && value.GetDatabaseSpecificType() == otherValue.GetDatabaseSpecificType()) {
                values.Add(otherValue);
                continue;
              }
            }

            // There is a delete operation which is not consistent with the others
            values.Clear();
            // Setting comparison to null selects the AND-combination path below.
            values = null;
            comparison = null;
            break;
          }

          if (values != null) {
            // A limit of zero or less means unlimited, so all values go into one IN group emitted
            // through the first command only.
            if (GetBatchSizeLimit() <= 0 || values.Count < GetBatchSizeLimit()) {
              InExpressionGroup group = new InExpressionGroup();
              group.SetOperand(property);
              group.Items().AddRange(values.Cast<DbExpression>());
              firstStatement.SetWhereExpression(group);
              ProcessDeleteCommand(firstCommand);
            }
            else {
              // Split the values into blocks limited by the batch size
              int commandIndex = 0;
              int blockElements = 0;

              // Each full block of GetBatchSizeLimit values becomes the where clause of the next
              // queued command in order, and a trailing partial block goes to the command after
              // that. Example: limit 3 and 7 values give blocks of 3, 3 and 1 on
              // pendingCommands[0], [1] and [2].
              InExpressionGroup group = new InExpressionGroup();
              group.SetOperand(property);
              for (int i = 0; i < values.Count; i++) {
                ConstantExpression constant = values[i];
                group.Items().Add(constant);
                blockElements++;
                if (blockElements >= GetBatchSizeLimit()) {
                  BatchCommand blockCommand = pendingCommands[commandIndex];
                  ((DeleteStatement)blockCommand.GetStatement()).SetWhereExpression(group);
                  ProcessDeleteCommand(blockCommand);
                  group = new InExpressionGroup();
                  group.SetOperand(property);

                  commandIndex++;
                  blockElements = 0;
                }
              }

              if (group.Items().Count > 0) {
                BatchCommand lastCommand = pendingCommands[commandIndex];
                ((DeleteStatement)lastCommand.GetStatement()).SetWhereExpression(group);
                ProcessDeleteCommand(lastCommand);
              }
            }
          }
        }
        else {
          comparison = null;
        }

        // Reached when the first predicate was not a simple equality or any queued delete
        // differed; only the first command is emitted, carrying a left-nested AND of all
        // predicates.
        if (comparison == null) {
          // Combine all predicates into the first command
          foreach (BatchCommand pendingCommand in pendingCommands) {
            DeleteStatement statement = (DeleteStatement)pendingCommand.GetStatement();
            // The first statement is skipped because its predicate is the starting value.
            if (statement != firstStatement) {
              predicate = new AndExpression(predicate, statement.WhereExpression());
            }
          }

          firstStatement.SetWhereExpression(predicate);
          ProcessDeleteCommand(firstCommand);
        }
      }
      // Clearing keeps later flushes from emitting these commands again.
      pendingCommands.Clear();
    }

    protected virtual void ProcessDeleteCommand(BatchCommand batchCommand) {
      if (batchCommand.IsInitialized() == false) {
        throw new InvalidOperationException();
      }

      if (ProviderServices.Translator().UsesInlineParameters() == false) {
        batchCommand.GetStatementBuilder().SetDialect(parameterCollector);
      }
      batchCommand.GetStatementBuilder().BuildDelete((DeleteStatement)batchCommand.GetStatement(), (DbCommand)batchCommand.GetCommand());
      batchCommand.SetStatementBuilder(null);
      EmitCommand(batchCommand);
    }

    /// <summary>
    /// Overrides return a positive maximum number of IN values per delete; -1 disables splitting.
    /// </summary>
    protected virtual int GetBatchSizeLimit() {
      return -1;
    }

    /// <summary>
    /// The command's own CommandText serves as the function name and is replaced by the full call
    /// text. Typed function parameters are gathered only in inline mode, where they supply type
    /// information for formatting values.
    /// </summary>
    protected void ProcessFunctionCommand(BatchCommand batchCommand) {
      if (batchCommand.IsInitialized() == false) {
        throw new InvalidOperationException();
      }

      FunctionCommand function = ((FunctionBatch)batchCommand.GetStatement()).GetFunction();
      List<FunctionParameter2> functionParameters = null;
      if (ProviderServices.Translator().UsesInlineParameters()) {
        functionParameters = function.Parameters().OfType<FunctionParameter2>().ToList();
      }

      List<string> actualParamNames = parameterCollector.PrepareFunctionParameters((DbCommand)batchCommand.GetCommand(), functionParameters);
      ((DbCommand)batchCommand.GetCommand()).CommandText = BuildFunctionCommand(((DbCommand)batchCommand.GetCommand()).CommandText, ((DbCommand)batchCommand.GetCommand()).Parameters, actualParamNames, functionParameters);
      batchCommand.SetStatementBuilder(null);
      EmitCommand(batchCommand);
    }

    /// <summary>
    /// Builds keyword, space and name only when GetCommandKeyword is non-empty, "()" when there are
    /// no parameters, otherwise arguments joined by the configured comma separator. Example:
    /// keyword CALL, name P and parameters a and b in non-inline mode give CALL
    /// P(&lt;prefix&gt;a&lt;separator&gt;&lt;prefix&gt;b). The parameter count must equal the
    /// number of names from PrepareFunctionParameters.
    /// </summary>
    private string BuildFunctionCommand(string functionName, DbParameterCollection permittedParameters, List<string> actualParamNames, List<FunctionParameter2> functionParameters) {
      if (permittedParameters.Count != actualParamNames.Count) {
        throw new InvalidOperationException("Unexpected parameter count.");
      }

      StringBuilder generatedSql = new StringBuilder(256);
      if (string.IsNullOrEmpty(GetCommandKeyword()) == false) {
        generatedSql.Append(GetCommandKeyword());
        generatedSql.Append(' ');
      }

      generatedSql.Append(functionName);

      if (permittedParameters.Count == 0) {
        generatedSql.Append("()");
        return generatedSql.ToString();
      }

      generatedSql.Append("(");
      string separator = ProviderServices.Configuration().GetCommaSeparator();
      for (int i = 0; i < permittedParameters.Count; ++i) {
        DbParameterBase parameter = (DbParameterBase)permittedParameters[i];
        if (i != 0) {
          generatedSql.Append(separator);
        }

        if (ProviderServices.Translator().UsesInlineParameters()) {
          // Inline mode writes each value as a literal, pairing each command parameter with the
          // function parameter at the same index.
          generatedSql.Append(FormatParameterValue(functionParameters[i], parameter));
        }
        else {
          generatedSql.Append(PrefixParameterName(actualParamNames[i], parameter.ParameterName));
        }
      }
      generatedSql.Append(")");

      return generatedSql.ToString();
    }

    protected virtual string GetAssignmentOperator() {
      return "=";
    }

    /// <summary>
    /// The base ignores columnName and returns the collector's prefix followed by the parameter's
    /// own name.
    /// </summary>
    protected virtual string PrefixParameterName(string columnName, string parameterName) {
      return parameterCollector.GetParameterPrefix() + parameterName;
    }

    /// <summary>
    /// Wraps the runtime value with the function parameter's declared primitive and
    /// database-specific types, so the formatter renders it as a literal of that type.
    /// </summary>
    private string FormatParameterValue(FunctionParameter2 functionParameter, DbParameterBase parameter) {
      ConstantExpression constant = new ConstantExpression(parameter.Value, functionParameter.PrimitiveTypeKind, functionParameter.DatabaseSpecificType);
      return parameterFormatter.FormatValue(constant);
    }

    /// <summary>
    /// The prefix is written only before the first statement; the separator follows every statement
    /// including the last, and Prepare adds the suffix. Example with the default overrides:
    /// statements A and B give "A;", a newline, "B;" and a newline.
    /// </summary>
    private void EmitCommand(BatchCommand batchCommand) {
      if (numCommandsInBatch == 0) {
        sqlBuilder.Append(GetBatchPrefix());
      }
      numCommandsInBatch++;
      sqlBuilder.Append(batchCommand.CommandText);
      if (numCommandsInBatch > 0) {
        sqlBuilder.Append(GetBatchSeparator());
      }
    }

    protected virtual string GetBatchPrefix() {
      return null;
    }

    protected virtual string GetBatchSeparator() {
      return ";" + Environment.NewLine;
    }

    protected virtual string GetBatchSuffix() {
      return null;
    }

    public virtual string GetCommandKeyword() {
      return null;
    }
  }
}
