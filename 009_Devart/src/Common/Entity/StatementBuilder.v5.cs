/*
 * Turns insert, update, delete and function command trees into SQL text and parameters on a
 * DbCommand. Each Write fills a StringBuilder through a provider context from CreateContext,
 * copies the context's parameters onto the command unless the instance is in parameterized mode,
 * and sets CommandText last. WriteBatch switches the instance into parameterized mode, which
 * nothing here switches back, and leaves only the target text in CommandText; later insert and
 * delete Writes read that text back as the table name. Layout choices come from
 * EntityProviderConfig on every call, and subclasses supply escaping, parameters, type names and
 * optional DEFAULT VALUES or returning support.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Builds DML and stored-procedure command text for one command at a time; a single instance
  /// carries state (ResultColumns, IsParameterized(), Dialect) between calls.
  /// </summary>
  internal abstract partial class CommandResult
  {
    /// <summary>
    /// Starting capacity for statement builders; WriteBatch uses 80 instead.
    /// </summary>
    protected static readonly int DefaultBuilderCapacity = 256;

    public CommandResult(VersionInfo options)
    {
      _options = options;
    }

    /// <summary>
    /// Assigned only when a command has a returning or function body, so otherwise it keeps the
    /// value from an earlier Write.
    /// </summary>
    List<ColumnInfo> _columnList;
    public List<ColumnInfo> ResultColumns
    {
      get { return _columnList; }
      private set { _columnList = value; }
    }

    /// <summary>
    /// Set to true by either WriteBatch overload.
    /// </summary>
    bool _isParameterized = false;
    /// <summary>
    /// When set, it replaces the context's dialect and supplies the parameter prefix in
    /// GetReturningKeyPairs.
    /// </summary>
    CommandBuilder _dialect = null;

    protected abstract bool SupportsOutputParameters { get; }

    internal abstract string EscapeIdentifier(string name);
    internal abstract DbParameterBase CreateParameter();

    protected abstract DmlStatementContext CreateContext(StringBuilder sqlBuilder, ModificationCommandTree target, bool needParameters);

    protected abstract CommandBuilder CreateParameterFactory();

    protected abstract string GetTypeName(PrimitiveTypeKind kind);

    public void Write(InsertCommand insert, DbCommand command)
    {
      // In parameterized mode CommandText still holds the target text from WriteBatch, so it is
      // read here before being overwritten at the end.
      string tableName = null;
      if (IsParameterized())
      {
        tableName = command.CommandText;
      }

      if (insert.HasBody)
      {
        this.ResultColumns = ToColumnList(insert.ReturningExpression);
      }

      StringBuilder sqlBuilder = new StringBuilder(DefaultBuilderCapacity);
      // The context is asked for parameters only when a returning expression exists.
      DmlStatementContext context = this.CreateContext(sqlBuilder, insert, insert.HasBody);
      if (Dialect != null)
      {
        context.Dialect = Dialect;
      }
      List<PropertyAssignment> columns = insert.InsertColumns;
      sqlBuilder.Append("INSERT INTO ");
      if (IsParameterized())
      {
        sqlBuilder.Append(tableName);
      }
      else
      {
        Visit(context, insert.Target.Expression);
      }
      // The rebuilt list is derived from the original InsertColumns, and ApplyNullBehaviour may
      // rewrite Value on those same assignment objects.
      if (EntityProviderConfig.GetDmlOptions().NullBehaviour != default(InsertNullBehaviour))
      {
        columns = ApplyNullBehaviour(insert.InsertColumns, insert.Target.Expression as TableDefinition);
      }
      // The list can be empty, for example when every value was null and the Omit behaviour
      // dropped them all.
      if (columns.Count == 0)
      {
        if (SupportsDefaultValues)
        {
          if (SupportsReturningClause)
          {
            // Returning here means this method sets neither parameters nor CommandText; both are
            // left to the override.
            WriteDefaultValues(insert, command, context, sqlBuilder);
            return;
          }

          // Take(1) runs on the unfiltered list; when that list is empty, the first column of the
          // target table is used instead.
          columns = Enumerable.Take(insert.InsertColumns, 1).ToList();
          TableDefinition emptyInsertScan = insert.Target.Expression as TableDefinition;
          if (columns.Count == 0 && emptyInsertScan != null)
          {
            columns = emptyInsertScan.GetColumnList().Take(1)
              .Select(column => new PropertyAssignment(column, new SqlExpression(DefaultKeyword))).ToList();
          }
          // The single column gets the DEFAULT keyword, giving INSERT INTO t(a) VALUES(DEFAULT);
          // if no column could be found, First throws InvalidOperationException.
          Enumerable.First(columns).Value = new SqlExpression(DefaultKeyword);
        }
        else
          throw new NotSupportedException("Empty insert statement.");
      }

      sqlBuilder.Append('(');
      // The same separator is used in both loops, and both walk columns in one order so names and
      // values line up.
      string delimiter = EntityProviderConfig.GetSqlFormatting().GetListSeparator();

      bool first = true;
      foreach (var value in columns)
      {
        if (first)
        {
          first = false;
        }
        else
        {
          sqlBuilder.Append(delimiter);
        }

        Visit(context, value.Property);
      }

      sqlBuilder.Append(')');
      // In single-line mode nothing is added here, so two columns a and b give INSERT INTO
      // t(a<sep>b)VALUES(<va><sep><vb>), where <sep> is the configured list separator.
      AppendSeparatorIfMultiline(sqlBuilder);

      string valuesClause;
      if (EntityProviderConfig.GetSqlFormatting().GetExtraSpaces())
      {
        valuesClause = "VALUES (";
      }
      else
      {
        valuesClause = "VALUES(";
      }

      sqlBuilder.Append(valuesClause);
      first = true;
      foreach (var value in columns)
      {
        if (first)
        {
          first = false;
        }
        else
        {
          sqlBuilder.Append(delimiter);
        }

        // Each value is written against its column, which types its parameter.
        Visit(context, value.Value, value.Property);
      }

      sqlBuilder.Append(")");
      if (insert.HasBody)
      {
        AppendReturningClause(sqlBuilder, insert, context, insert.ReturningExpression);
      }

      // In parameterized mode the caller is expected to bind parameters itself, so none are
      // copied.
      if (!IsParameterized())
      {
        this.WriteCommandParameters(command, context);
      }
      command.CommandText = sqlBuilder.ToString();
    }

    /// <summary>
    /// When the command already has parameters, only context parameters with a name not yet present
    /// are added, compared with case-sensitive string equality.
    /// </summary>
    private void WriteCommandParameters(DbCommand command, DmlStatementContext context)
    {
      if (command.Parameters.Count == 0)
      {
        command.Parameters.AddRange(context.GetParameters().ToArray());
      }
      else
      {
        // This query is lazy and re-evaluated for each candidate, so a parameter added earlier in
        // the loop also blocks a later one with the same name.
        var dbParameters = command.Parameters.OfType<DbParameter>();
        foreach (DbParameterBase dbParameter in context.GetParameters())
        {
          if (!dbParameters.Any(_ => _.ParameterName == dbParameter.ParameterName))
            command.Parameters.Add(dbParameter);
        }
      }
    }

    /// <summary>
    /// Rebuilds the insert column list under the configured InsertNullBehaviour. A
    /// NullExpression value is handled as a null. Computed columns with defaults come first in
    /// the list.
    /// </summary>
    internal List<PropertyAssignment> ApplyNullBehaviour(List<PropertyAssignment> values, TableDefinition scan)
    {
      // The computed columns come from CollectDefaultColumns with forceInsert false, so computed
      // identity columns are included.
      List<PropertyAssignment> list = CollectDefaultColumns(values, false, scan);
      foreach (PropertyAssignment value in values)
      {
        InsertNullBehaviour behaviour = EntityProviderConfig.GetDmlOptions().NullBehaviour;
        switch (behaviour)
        {
          case InsertNullBehaviour.InsertDefaultOrOmit:
          case InsertNullBehaviour.InsertDefaultOrNull:
            string defaultValue = null;
            ColumnDefinition column = value.Property as ColumnDefinition;
            if (column != null)
            {
              defaultValue = column.DefaultValue;
              // The column default is kept only when the value is a NullExpression or the column
              // is a primary key; for a non-key column with default 0 given the value 5, the
              // default is dropped and 5 is inserted.
              if (!string.IsNullOrEmpty(defaultValue) && !(value.Value is NullExpression) && !column.IsPrimaryKey)
              {
                defaultValue = null;
              }
            }
            // The assignment is changed in place, so the caller's assignment object now holds the
            // default's SQL text.
            if (!string.IsNullOrEmpty(defaultValue))
            {
              value.Value = new SqlExpression(defaultValue);
              list.Add(value);
              continue;
            }
            // A null with no usable default is dropped under InsertDefaultOrOmit and kept, so NULL
            // is written, under InsertDefaultOrNull.
            if ((value.Value is NullExpression) && (EntityProviderConfig.GetDmlOptions().NullBehaviour != InsertNullBehaviour.InsertDefaultOrNull))
            {
              continue;
            }
            list.Add(value);
            break;
          // Under Omit no computed defaults were collected, so the result is just the non-null
          // values.
          case InsertNullBehaviour.Omit:
            if (value.Value is NullExpression)
            {
              continue;
            }
            list.Add(value);
            break;
          default:
            throw new InvalidOperationException(string.Format("Unexpected InsertNullBehaviour value '{0}'.", behaviour));
        }
      }
      return list;
    }

    /// <summary>
    /// Computed-column defaults come first, followed by every given value; with forceInsert true,
    /// computed identity columns are left out.
    /// </summary>
    internal List<PropertyAssignment> WithDefaultColumns(List<PropertyAssignment> values, TableDefinition scan)
    {
      List<PropertyAssignment> list = CollectDefaultColumns(values, true, scan);
      list.AddRange(values);
      return list;
    }

    internal List<PropertyAssignment> CollectDefaultColumns(List<PropertyAssignment> values, bool forceInsert, TableDefinition scan)
    {
      List<PropertyAssignment> computed = new List<PropertyAssignment>();
      // Only the two default-inserting behaviours collect anything; every other behaviour returns
      // an empty list.
      if ((EntityProviderConfig.GetDmlOptions().NullBehaviour != InsertNullBehaviour.InsertDefaultOrOmit) && (EntityProviderConfig.GetDmlOptions().NullBehaviour != InsertNullBehaviour.InsertDefaultOrNull))
      {
        return computed;
      }

      if (scan != null)
        foreach (ColumnDefinition column in scan.GetColumnList())
        {
          // Only computed columns with a non-empty DefaultValue produce an assignment, and that
          // assignment's value is the default's SQL text.
          if (column.IsExpression)
          {
            if ((!forceInsert) || !column.IsIdentity)
            {
              if (!string.IsNullOrEmpty(column.DefaultValue))
              {
                SqlExpression expression = new SqlExpression(column.DefaultValue);
                PropertyAssignment value = new PropertyAssignment(column, expression);
                computed.Add(value);
              }
            }
          }
        }

      return computed;
    }

    protected virtual bool SupportsDefaultValues
    {
      get { return false; }
    }

    protected virtual bool SupportsReturningClause
    {
      get { return false; }
    }

    protected virtual string DefaultKeyword
    {
      get { return "DEFAULT"; }
    }

    /// <summary>
    /// The base writes nothing; Write ignores the result and returns right after the call.
    /// </summary>
    protected virtual bool WriteDefaultValues(InsertCommand insert, DbCommand command, DmlStatementContext context, StringBuilder sqlBuilder)
    {
      return false;
    }

    /// <summary>
    /// Unlike the insert and delete overloads, this one always visits the target expression, even
    /// in parameterized mode.
    /// </summary>
    public void Write(UpdateCommand update, DbCommand command)
    {
      if (update.HasBody)
      {
        this.ResultColumns = ToColumnList(update.ReturningExpression);
      }

      StringBuilder sqlBuilder = new StringBuilder(DefaultBuilderCapacity);
      DmlStatementContext context = this.CreateContext(sqlBuilder, update, update.HasBody);

      if (Dialect != null)
      {
        context.Dialect = Dialect;
      }

      List<PropertyAssignment> computedProperties = this.WithDefaultColumns(update.Assignments, update.Target.Expression as TableDefinition);
      // The SELECT-only form is used when there is nothing to set and either batching is off or
      // output parameters are unsupported; with batching on and output parameters supported, an
      // empty update still goes through AppendUpdateSet.
      if ((computedProperties.Count == 0) && 
        (!EntityProviderConfig.GetDmlOptions().UseBatching || !this.SupportsOutputParameters))
      {
        // Writes SELECT of the returning expression, or 1, FROM the target WHERE the filter,
        // changing no data.
        WriteDefaultUpdate(update, sqlBuilder, context);
      }
      else
      {
        AppendUpdateSet(update, computedProperties, sqlBuilder, context);
      }

      if (!IsParameterized())
      {
        this.WriteCommandParameters(command, context);
      }

      command.CommandText = sqlBuilder.ToString();
    }

    protected void AppendUpdateSet(UpdateCommand update, List<PropertyAssignment> computedProperties, StringBuilder sqlBuilder, DmlStatementContext context)
    {
      sqlBuilder.Append("UPDATE ");
      Visit(context, update.Target.Expression);
      AppendSeparator(sqlBuilder);
      string setExpression;
      // Each indented keyword is padded to seven characters, matching "UPDATE ", so SET, FROM and
      // WHERE line up under it.
      if (EntityProviderConfig.GetSqlFormatting().GetIndenting())
      {
        setExpression = "   SET ";
      }
      else
      {
        setExpression = "SET ";
      }

      sqlBuilder.Append(setExpression);
      string delimiter = EntityProviderConfig.GetSqlFormatting().GetListSeparator();
      string equalOperator;
      if (EntityProviderConfig.GetSqlFormatting().GetExtraSpaces())
      {
        equalOperator = " = ";
      }
      else
      {
        equalOperator = "=";
      }
      // Each assignment is written as column, operator, value, with the value visited against its
      // column.
      if (computedProperties.Count > 0)
      {
        bool first = true;
        foreach (var column in computedProperties)
        {
          if (first)
          {
            first = false;
          }
          else
          {
            sqlBuilder.Append(delimiter);
          }

          Visit(context, column.Property);
          sqlBuilder.Append(equalOperator);
          Visit(context, column.Value, column.Property);
        }
      }
      else
      {
        // With nothing to assign, each chosen column is set to itself so the statement still
        // updates the filtered rows; this branch needs a TableDefinition target and throws
        // otherwise.
        TableDefinition scanExpression = update.Target.Expression as TableDefinition;
        if (scanExpression == null)
        {
          throw new InvalidOperationException(string.Format("DbDmlScanExpression waiting, but '{0}' found.",
            update.Target.Expression.GetType().FullName));
        }

        List<PropertyExpression> columns = this.GetReturningOrKeyColumns(update.ReturningExpression, scanExpression);
        // Excluded names are compared with the unescaped property name.
        var excludedColumns = this.ReservedWords();
        if (excludedColumns.Count > 0)
        {
          columns = columns.Where(_ => !excludedColumns.Contains(_.PropertyName)).ToList();
        }
        // If the returning columns were all excluded, the primary key columns are used without the
        // exclusion filter.
        if (columns.Count == 0)
        {
          if (scanExpression.GetPrimaryKeyColumns().Count() > 0)
          {
            columns = scanExpression.GetPrimaryKeyColumns().OfType<PropertyExpression>().ToList();
          }
          else
          {
            // With no key either, the partly written UPDATE is discarded and the SELECT form
            // written instead; returning here skips the WHERE below, since the SELECT form writes
            // its own.
            sqlBuilder.Length = 0;
            WriteDefaultUpdate(update, sqlBuilder, context);
            return;
          }
        }

        bool first = true;
        foreach (var column in columns)
        {
          if (first)
          {
            first = false;
          }
          else
          {
            sqlBuilder.Append(delimiter);
          }
          // For a column Id, single-line and without extra spaces, this writes the escaped name
          // twice as Id=Id.
          string columnName = EscapeIdentifier(column.PropertyName);
          sqlBuilder.Append(columnName);
          sqlBuilder.Append(equalOperator);
          sqlBuilder.Append(columnName);
        }
      }

      AppendSeparator(sqlBuilder);
      string whereExpression = null;
      if (EntityProviderConfig.GetSqlFormatting().GetIndenting())
      {
        whereExpression = " WHERE ";
      }
      else
      {
        whereExpression = "WHERE ";
      }
      sqlBuilder.Append(whereExpression);
      Visit(context, update.WhereExpression);
      // This reaches the base AppendReturningClause, which throws unless a subclass overrides it.
      if (update.HasBody)
      {
        AppendReturningClause(sqlBuilder, update, context, update.ReturningExpression);
      }
    }

    /// <summary>
    /// The base excludes nothing, so every returning or key column is kept.
    /// </summary>
    protected virtual List<string> ReservedWords()
    {
      return new List<string>();
    }

    void WriteDefaultUpdate(UpdateCommand update, StringBuilder stringBuilder, DmlStatementContext context)
    {
      stringBuilder.Append("SELECT ");
      if (update.HasBody)
      {
        Visit(context, update.ReturningExpression);
      }
      else
      {
        stringBuilder.Append('1');
      }

      AppendSeparator(stringBuilder);

      string targetClause;
      if (EntityProviderConfig.GetSqlFormatting().GetIndenting())
      {
        targetClause = "  FROM ";
      }
      else
      {
        targetClause = "FROM ";
      }
      stringBuilder.Append(targetClause);
      Visit(context, update.Target.Expression);
      AppendSeparator(stringBuilder);

      string whereClause;
      if (EntityProviderConfig.GetSqlFormatting().GetIndenting())
      {
        whereClause = " WHERE ";
      }
      else
      {
        whereClause = "WHERE ";
      }
      stringBuilder.Append(whereClause);

      Visit(context, update.WhereExpression);
    }

    /// <summary>
    /// Same flow as the insert overload, with the context created without parameters for a body and
    /// no returning clause.
    /// </summary>
    public void Write(DbModificationCommand delete, DbCommand command)
    {
      string tableName = null;
      if (IsParameterized())
      {
        tableName = command.CommandText;
      }

      StringBuilder sqlBuilder = new StringBuilder(DefaultBuilderCapacity);
      DmlStatementContext context = this.CreateContext(sqlBuilder, delete, false);

      if (Dialect != null)
      {
        context.Dialect = Dialect;
      }

      sqlBuilder.Append("DELETE FROM ");
      if (IsParameterized())
      {
        sqlBuilder.Append(tableName);
      }
      else
      {
        Visit(context, delete.Target.Expression);
      }

      AppendSeparator(sqlBuilder);
      sqlBuilder.Append("WHERE ");
      Visit(context, delete.WhereExpression);

      if (!IsParameterized())
      {
        this.WriteCommandParameters(command, context);
      }

      command.CommandText = sqlBuilder.ToString();
    }

    /// <summary>
    /// Write calls this only when HasBody, which means returning is non-null, so the base version
    /// always throws when reached from Write.
    /// </summary>
    protected virtual void AppendReturningClause(StringBuilder sqlBuilder, ModificationCommandTree target, DmlStatementContext context, EntityExpression returning)
    {
      if (returning != null)
      {
        throw new NotImplementedException("ReturningSql is not supported.");
      }
    }

    /// <summary>
    /// Returning bindings that are not PropertyExpressions are skipped; with no returning
    /// expression, the primary key columns are used.
    /// </summary>
    protected List<PropertyExpression> GetReturningOrKeyColumns(EntityExpression returning, TableDefinition scan)
    {
      List<PropertyExpression> columns;
      if (returning != null)
      {
        NewInstanceExpression list = returning as NewInstanceExpression;
        if (list == null)
        {
          throw new NotImplementedException(string.Format("Unexpected result set expression '{0}'.", returning.ExpressionKind));
        }
        columns = list.Initializers.Select(binding => binding.Expression).OfType<PropertyExpression>().ToList();
      }
      else
      {
        columns = scan.GetPrimaryKeyColumns().OfType<PropertyExpression>().ToList();
      }
      return columns;
    }

    /// <summary>
    /// Helper for subclasses: appends ';' and then a separate SELECT of the returning columns from
    /// the target, restricted by key conditions.
    /// </summary>
    protected void AppendReturningSelect(StringBuilder sqlBuilder, ModificationCommandTree target, DmlStatementContext context, EntityExpression returning)
    {
      if (returning == null) { return; }
      sqlBuilder.Append(";");
      AppendSeparatorIfMultiline(sqlBuilder);
      sqlBuilder.Append("SELECT ");

      // PlainResultSet is on only while the returning expression is visited, and the finally block
      // turns it off even if visiting throws.
      context.PlainResultSet = true;
      try
      {
        Visit(context, returning);
      }
      finally
      {
        context.PlainResultSet = false;
      }
      AppendSeparator(sqlBuilder);

      string targetClause;
      if (EntityProviderConfig.GetSqlFormatting().GetIndenting())
      {
        targetClause = "  FROM ";
      }
      else
      {
        targetClause = "FROM ";
      }
      sqlBuilder.Append(targetClause);
      Visit(context, target.Target.Expression);
      AppendSeparator(sqlBuilder);

      List<KeyValuePair<string, string>> conditionList = this.GetReturningKeyPairs(target, context);
      this.AppendKeyWhere(sqlBuilder, target, context, returning, conditionList);
    }

    /// <summary>
    /// Builds one pair per primary key column: the escaped column name and the text it must equal.
    /// </summary>
    protected virtual List<KeyValuePair<string, string>> GetReturningKeyPairs(ModificationCommandTree target, DmlStatementContext context)
    {
      List<KeyValuePair<string, string>> conditionList = new List<KeyValuePair<string, string>>();
      TableDefinition expression = target.Target.Expression as TableDefinition;
      if (expression == null)
      {
        throw new InvalidOperationException(string.Format("DbDmlScanExpression waiting, but '{0}' found.",
          target.Target.Expression.GetType().FullName));
      }

      bool autoIncrementParameterAdded = false;
      if (Enumerable.Count(expression.GetPrimaryKeyColumns()) > 0)
      {
        foreach (ColumnDefinition column in expression.GetPrimaryKeyColumns())
        {
          string columnName = EscapeIdentifier(column.PropertyName);
          string value = null;
          DbParameter parameter;
          // A key with an identity parameter is matched against the parameter prefix plus the
          // parameter's name, with the Dialect's prefix preferred over a new factory's.
          if (context.IdentityParameters.TryGetValue(column.PropertyName, out parameter))
          {
            if (Dialect != null)
            {
              value = Dialect.ParameterPrefix;
            }
            else
            {
              value = this.CreateParameterFactory().ParameterPrefix;
            }
            value += parameter.ParameterName;
          }
          else
          {
            // Only one key column may lack a parameter; in a key of three columns where two have
            // none, the second of those throws.
            if (autoIncrementParameterAdded)
            {
              throw new NotSupportedException(string.Format(
                "Server generated keys are only supported for identity columns. More than one key column is marked as server generated in table '{0}'.",
                expression.TableName));
            }

            // The key without a parameter is compared with the provider's text for its primitive
            // type kind.
            value = GetTypeName(column.PrimitiveTypeKind);
            autoIncrementParameterAdded = true;
          }

          var pair = new KeyValuePair<string, string>(columnName, value);
          conditionList.Add(pair);
        }
      }

      return conditionList;
    }

    /// <summary>
    /// Writes WHERE, then the pairs joined by AND, then ';' and a separator, for example WHERE Id =
    /// X AND Code = Y; with extra spaces on.
    /// </summary>
    protected void AppendKeyWhere(StringBuilder sqlBuilder, ModificationCommandTree target, DmlStatementContext context, EntityExpression returning, List<KeyValuePair<string, string>> conditionList)
    {
      string whereClause;
      if (EntityProviderConfig.GetSqlFormatting().GetIndenting())
      {
        whereClause = " WHERE ";
      }
      else
      {
        whereClause = "WHERE ";
      }
      sqlBuilder.Append(whereClause);
      string equalOperator;
      if (EntityProviderConfig.GetSqlFormatting().GetExtraSpaces())
      {
        equalOperator = " = ";
      }
      else
      {
        equalOperator = "=";
      }
      bool first = true;
      foreach (KeyValuePair<string, string> pair in conditionList)
      {
        if (first)
        {
          first = false;
        }
        else
        {
          sqlBuilder.Append(" AND ");
        }
        sqlBuilder.Append(pair.Key)
          .Append(equalOperator)
          .Append(pair.Value);
      }
      sqlBuilder.Append(";");
      AppendSeparator(sqlBuilder);
    }

    /// <summary>
    /// Maps each returning binding to its type info; a binding that is not a ColumnInfo
    /// becomes a null entry, so list positions still match the bindings.
    /// </summary>
    protected static List<ColumnInfo> ToColumnList(EntityExpression expression)
    {
      CommonUtils.CheckNotNull(expression, "expr");
      NewInstanceExpression list = expression as NewInstanceExpression;
      if (list == null)
      {
        throw new InvalidOperationException(string.Format("Unexpected result set expression '{0}'.", expression.ExpressionKind));
      }
      // Each ColumnInfo binding becomes a TypeMapping of its primitive kind and database type, and
      // Cast<ColumnInfo> expects TypeMapping to be a ColumnInfo.
      return list.Initializers
        .Select(binding => binding.Expression as ColumnInfo)
        .Select(parameter => parameter != null ? new TypeMapping(parameter.PrimitiveTypeKind, parameter.DatabaseSpecificType) : null)
        .Cast<ColumnInfo>()
        .ToList();
    }

    public void Write(FunctionCommandTree dmlExpression, DbCommand command)
    {
      // Function trees cannot follow a WriteBatch call on the same instance.
      if (IsParameterized())
      {
        throw new InvalidOperationException("Unexpected function batch command.");
      }

      if (dmlExpression.Body != null)
      {
        this.ResultColumns = dmlExpression.Body.ResultColumns;
      }

      JoinedSetExpression functionCommandDefinition = dmlExpression.Command;
      List<DbParameterBase> parameters = this.CreateFunctionParameters(functionCommandDefinition);
      command.Parameters.AddRange(parameters.ToArray());
      // Parameters are added in both cases; a non-empty TableName is used as the command text with
      // the CommandType left unchanged, and otherwise the procedure name is used with
      // CommandType.StoredProcedure.
      if (!string.IsNullOrEmpty(functionCommandDefinition.TableName()))
      {
        command.CommandText = functionCommandDefinition.TableName();
        return;
      }
      else
      {
        command.CommandType = CommandType.StoredProcedure;
      }
      command.CommandText = this.PrepareFunctionCommandText(functionCommandDefinition);
    }

    protected virtual List<DbParameterBase> CreateFunctionParameters(JoinedSetExpression functionCommandDefinition)
    {
      return this.CreateParameterFactory().CreateParameters(functionCommandDefinition);
    }

    string PrepareFunctionCommandText(JoinedSetExpression definition)
    {
      // The function name goes through QuoteIdentifier, while the schema uses EscapeIdentifier.
      string functionName = QuoteIdentifier(definition.Label());

      if (!string.IsNullOrEmpty(definition.SchemaName()) && !EntityProviderConfig.GetWorkarounds().GetIgnoreSchemaName())
      {
        // The schema is skipped when the IgnoreSchemaName workaround is on, or when
        // IgnoreDboSchemaName is on and the schema is exactly "dbo"; otherwise schema dbo and
        // function f give the escaped dbo, a dot and the quoted f.
        if (!EntityProviderConfig.GetWorkarounds().GetIgnoreDboSchemaName() || definition.SchemaName() != "dbo")
        {
          functionName = EscapeIdentifier(definition.SchemaName()) + "." + functionName;
        }
      }

      return functionName;
    }

    /// <summary>
    /// Override point for function names; by default it is the same as EscapeIdentifier.
    /// </summary>
    protected virtual string QuoteIdentifier(string name)
    {
      return EscapeIdentifier(name);
    }

    protected bool IsParameterized()
    {
      return _isParameterized;
    }

    /// <summary>
    /// Only the target expression is written, and this text is what later insert and delete Writes
    /// read back as the table name.
    /// </summary>
    public void WriteBatch(ModificationCommandTree expression, DbCommand command)
    {
      _isParameterized = true;

      StringBuilder sqlBuilder = new StringBuilder(80);
      DmlStatementContext context = this.CreateContext(sqlBuilder, expression, expression.HasBody);
      Visit(context, expression.Target.Expression);
      command.CommandText = sqlBuilder.ToString();
    }

    /// <summary>
    /// Sets CommandText to the function name and adds its parameters, leaving the CommandType
    /// unchanged.
    /// </summary>
    public void WriteBatch(FunctionCommandTree expression, DbCommand command)
    {
      _isParameterized = true;

      JoinedSetExpression functionDefinition = expression.Command;
      command.CommandText = PrepareFunctionCommandText(functionDefinition);
      List<DbParameterBase> parameters = CreateParameterFactory().CreateParameters(functionDefinition);
      command.Parameters.AddRange(parameters.ToArray());
    }

    public CommandBuilder Dialect
    {
      get { return _dialect; }
      set { _dialect = value; }
    }

    protected bool IsPrimaryKeyColumn(ColumnDefinition column)
    {
      return column.IsPrimaryKey;
    }

    protected bool IsIdentityColumn(ColumnDefinition column)
    {
      return column.IsIdentity;
    }

    protected string GetPropertyName(PropertyExpression column)
    {
      return column.PropertyName;
    }

    /// <summary>
    /// Multiline formatting puts a line break between clauses; otherwise a single space is used.
    /// </summary>
    protected virtual void AppendSeparator(StringBuilder stringBuilder)
    {
      if (EntityProviderConfig.GetSqlFormatting().GetMultilineStatements())
      {
        stringBuilder.AppendLine();
      }
      else
      {
        stringBuilder.Append(' ');
      }
    }

    /// <summary>
    /// In single-line mode this adds nothing at all, not even a space.
    /// </summary>
    protected void AppendSeparatorIfMultiline(StringBuilder stringBuilder)
    {
      if (EntityProviderConfig.GetSqlFormatting().GetMultilineStatements())
      {
        this.AppendSeparator(stringBuilder);
      }
    }

    /// <summary>
    /// Stored from the constructor and exposed only through GetOptions.
    /// </summary>
    VersionInfo _options;

    internal VersionInfo GetOptions()
    {
      return _options;
    }
  }
}
