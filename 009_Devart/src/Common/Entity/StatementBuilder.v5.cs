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
  /// carries state (ColumnList, IsParameterized, Dialect) between calls.
  /// </summary>
  internal abstract class StatementBuilder
  {
    protected static readonly int DefaultBuilderCapacity = 256;

    /// <summary>
    /// The options are only stored here; nothing in this class reads them.
    /// </summary>
    public StatementBuilder(ServerVersionBase options)
    {
      this.Options = options;
    }

    List<FunctionParameter2> _columnList;
    public List<FunctionParameter2> ColumnList
    {
      get { return _columnList; }
      private set { _columnList = value; }
    }

    bool _isParameterized = false;
    DialectSettings _dialect = null;

    protected abstract bool CanUseDefaultUpdate { get; }

    internal abstract string QuoteIdentifier(string name);
    internal abstract DbParameterBase CreateParameter();

    protected abstract ParameterCollector CreateSqlWriter(StringBuilder sqlBuilder, DmlTarget target, bool needParameters);

    protected abstract DialectSettings CreateDialect();

    protected abstract string RenderName(ObjectNameKind kind);

    /// <summary>
    /// Writes an INSERT into the command. In parameterized mode the command text already holds the
    /// table name and is replaced by the finished statement, and the parameters are left untouched.
    /// </summary>
    internal void BuildInsert(InsertStatement insert, DbCommand command)
    {
      string tableName = null;
      // The table name must be read before CommandText is overwritten at the end of this method.
      if (IsParameterized)
      {
        tableName = command.CommandText;
      }

      // Records the returned columns' type info for the caller before any SQL is written.
      if (insert.HasReturning)
      {
        this.ColumnList = ToColumnList(insert.ReturningExpression);
      }

      StringBuilder sqlBuilder = new StringBuilder(DefaultBuilderCapacity);
      ParameterCollector context = this.CreateSqlWriter(sqlBuilder, insert, insert.HasReturning);
      if (Dialect != null)
      {
        context.Dialect = Dialect;
      }
      List<ColumnAssignment> columns = insert.InsertColumns;
      sqlBuilder.Append("INSERT INTO ");
      if (IsParameterized)
      {
        sqlBuilder.Append(tableName);
      }
      else
      {
        insert.Target.Expression.Visit(context);
      }
      // When a null behaviour is configured, the column list is rebuilt: nulls are dropped or
      // replaced by column defaults, and computed columns that have defaults are added.
      if (ProviderServices.Translator.InsertNullBehaviour != default(InsertNullBehaviour))
      {
        columns = ApplyNullBehaviour(insert.InsertColumns, insert.Target.Expression as DmlScanExpression);
      }
      // The filtering above can leave nothing to insert. Without DEFAULT VALUES support this
      // throws; otherwise the first original column is given the DEFAULT keyword, e.g. "INSERT
      // INTO T(A) VALUES(DEFAULT)".
      if (columns.Count == 0)
      {
        if (SupportsInsertDefaultValues)
        {
          if (UsesReturningInsert)
          {
            TryBuildReturningInsert(insert, command, context, sqlBuilder);
            return;
          }

          // Take(1) runs on the unfiltered list, so this depends on the insert having at least one
          // column to begin with.
          columns = Enumerable.Take(insert.InsertColumns, 1).ToList();
          Enumerable.First(columns).Value = new StringLiteralExpression(DefaultKeyword);
        }
        else
          throw new NotSupportedException("Empty insert statement.");
      }

      sqlBuilder.Append('(');
      string delimiter = ProviderServices.Configuration.CommaSeparator();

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

        value.Property.Visit(context);
      }

      sqlBuilder.Append(')');
      AppendOptionalSeparator(sqlBuilder);

      string valuesClause;
      if (ProviderServices.Configuration.SpaceAroundOperators())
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

        value.Value.Visit(context);

        // Each value is registered against its column so the writer can tie returned values or
        // parameters to it.
        context.AppendResultColumn(value.Property, value.Value);
      }

      sqlBuilder.Append(")");
      if (insert.HasReturning)
      {
        AppendReturning(sqlBuilder, insert, context, insert.ReturningExpression);
      }

      // In parameterized mode the caller owns the parameters, so none are added here.
      if (!IsParameterized)
      {
        this.WriteCommandParameters(command, context);
      }
      command.CommandText = sqlBuilder.ToString();
    }

    /// <summary>
    /// Adds the collected parameters to the command. If the command already has parameters, only
    /// those with a new name are added, so a name that is already present keeps its existing
    /// parameter.
    /// </summary>
    private void WriteCommandParameters(DbCommand command, ParameterCollector context)
    {
      if (command.Parameters.Count == 0)
      {
        command.Parameters.AddRange(context.Parameters.ToArray());
      }
      else
      {
        var dbParameters = command.Parameters.OfType<DbParameter>();
        foreach (DbParameterBase dbParameter in context.Parameters)
        {
          if (!dbParameters.Any(_ => _.ParameterName == dbParameter.ParameterName))
            command.Parameters.Add(dbParameter);
        }
      }
    }

    /// <summary>
    /// Rebuilds the insert column list under the configured InsertNullBehaviour. A
    /// TableScanExpression value is handled as a null. Computed columns with defaults come first in
    /// the list.
    /// </summary>
    internal List<ColumnAssignment> ApplyNullBehaviour(List<ColumnAssignment> values, DmlScanExpression scan)
    {
      List<ColumnAssignment> list = CollectDefaultColumns(values, false, scan);
      foreach (ColumnAssignment value in values)
      {
        InsertNullBehaviour behaviour = ProviderServices.Translator.InsertNullBehaviour;
        switch (behaviour)
        {
          case InsertNullBehaviour.InsertDefaultOrOmit:
          case InsertNullBehaviour.InsertDefaultOrNull:
            string defaultValue = null;
            ColumnDefinition2 column = value.Property as ColumnDefinition2;
            if (column != null)
            {
              defaultValue = column.DefaultValue;
              // A column default is applied only to a null value or to a primary key; for any
              // other value it is cleared, so the supplied value is kept.
              if (!string.IsNullOrEmpty(defaultValue) && !(value.Value is TableScanExpression) && !column.IsPrimaryKey)
              {
                defaultValue = null;
              }
            }
            if (!string.IsNullOrEmpty(defaultValue))
            {
              value.Value = new StringLiteralExpression(defaultValue);
              list.Add(value);
              continue;
            }
            // A null without a default is omitted under InsertDefaultOrOmit and kept as a null
            // under InsertDefaultOrNull.
            if ((value.Value is TableScanExpression) && (ProviderServices.Translator.InsertNullBehaviour != InsertNullBehaviour.InsertDefaultOrNull))
            {
              continue;
            }
            list.Add(value);
            break;
          case InsertNullBehaviour.Omit:
            if (value.Value is TableScanExpression)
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
    /// Puts the computed-column defaults ahead of the given assignments for UPDATE; nothing is
    /// added unless a default-based null behaviour is configured.
    /// </summary>
    internal List<ColumnAssignment> WithDefaultColumns(List<ColumnAssignment> values, DmlScanExpression scan)
    {
      List<ColumnAssignment> list = CollectDefaultColumns(values, true, scan);
      list.AddRange(values);
      return list;
    }

    /// <summary>
    /// Collects the expression columns of the target that have a default value, as literal
    /// assignments. With forceInsert set, identity columns are skipped.
    /// </summary>
    internal List<ColumnAssignment> CollectDefaultColumns(List<ColumnAssignment> values, bool forceInsert, DmlScanExpression scan)
    {
      List<ColumnAssignment> computed = new List<ColumnAssignment>();
      if ((ProviderServices.Translator.InsertNullBehaviour != InsertNullBehaviour.InsertDefaultOrOmit) && (ProviderServices.Translator.InsertNullBehaviour != InsertNullBehaviour.InsertDefaultOrNull))
      {
        return computed;
      }

      if (scan != null)
        foreach (ColumnDefinition2 column in scan.Columns)
        {
          if (column.IsExpression)
          {
            if ((!forceInsert) || !column.IsIdentity)
            {
              if (!string.IsNullOrEmpty(column.DefaultValue))
              {
                StringLiteralExpression expression = new StringLiteralExpression(column.DefaultValue);
                ColumnAssignment value = new ColumnAssignment(column, expression);
                computed.Add(value);
              }
            }
          }
        }

      return computed;
    }

    protected virtual bool SupportsInsertDefaultValues
    {
      get { return false; }
    }

    protected virtual bool UsesReturningInsert
    {
      get { return false; }
    }

    protected virtual string DefaultKeyword
    {
      get { return "DEFAULT"; }
    }

    protected virtual bool TryBuildReturningInsert(InsertStatement insert, DbCommand command, ParameterCollector context, StringBuilder sqlBuilder)
    {
      return false;
    }

    internal void BuildUpdate(UpdateStatement update, DbCommand command)
    {
      if (update.HasReturning)
      {
        this.ColumnList = ToColumnList(update.ReturningExpression);
      }

      StringBuilder sqlBuilder = new StringBuilder(DefaultBuilderCapacity);
      ParameterCollector context = this.CreateSqlWriter(sqlBuilder, update, update.HasReturning);

      if (Dialect != null)
      {
        context.Dialect = Dialect;
      }

      List<ColumnAssignment> computedProperties = this.WithDefaultColumns(update.Assignments, update.Target.Expression as DmlScanExpression);
      // With nothing to set, a SELECT that touches the row is written instead of an UPDATE, unless
      // an empty update is both allowed and supported.
      if ((computedProperties.Count == 0) && 
        (!ProviderServices.Translator.UpdateWithoutChanges || !this.CanUseDefaultUpdate))
      {
        WriteDefaultUpdate(update, sqlBuilder, context);
      }
      else
      {
        AppendUpdateSet(update, computedProperties, sqlBuilder, context);
      }

      if (!IsParameterized)
      {
        this.WriteCommandParameters(command, context);
      }

      command.CommandText = sqlBuilder.ToString();
    }

    /// <summary>
    /// Writes UPDATE ... SET ... WHERE. If there are no assignments, a no-op "col = col" SET on the
    /// result or key columns is written so the row still counts as updated.
    /// </summary>
    protected void AppendUpdateSet(UpdateStatement update, List<ColumnAssignment> computedProperties, StringBuilder sqlBuilder, ParameterCollector context)
    {
      sqlBuilder.Append("UPDATE ");
      update.Target.Expression.Visit(context);
      AppendSeparator(sqlBuilder);
      string setExpression;
      if (ProviderServices.Configuration.ExtendTopLevel())
      {
        setExpression = "   SET ";
      }
      else
      {
        setExpression = "SET ";
      }

      sqlBuilder.Append(setExpression);
      string delimiter = ProviderServices.Configuration.CommaSeparator();
      string equalOperator;
      if (ProviderServices.Configuration.SpaceAroundOperators())
      {
        equalOperator = " = ";
      }
      else
      {
        equalOperator = "=";
      }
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

          column.Property.Visit(context);
          sqlBuilder.Append(equalOperator);
          column.Value.Visit(context);
        }
      }
      else
      {
        DmlScanExpression scanExpression = update.Target.Expression as DmlScanExpression;
        if (scanExpression == null)
        {
          throw new InvalidOperationException(string.Format("DbDmlScanExpression waiting, but '{0}' found.",
            update.Target.Expression.GetType().FullName));
        }

        List<PropertyExpression> columns = this.GetResultColumns(update.ReturningExpression, scanExpression);
        var excludedColumns = this.GetExcludedColumns();
        if (excludedColumns.Count > 0)
        {
          columns = columns.Where(_ => !excludedColumns.Contains(_.PropertyName)).ToList();
        }
        if (columns.Count == 0)
        {
          // If every candidate column was excluded, key columns are used; with no keys at all, the
          // partial UPDATE text is cleared and a SELECT is written instead.
          if (scanExpression.KeyColumns.Count() > 0)
          {
            columns = scanExpression.KeyColumns.OfType<PropertyExpression>().ToList();
          }
          else
          {
            StringBuilderUtils.Clear(sqlBuilder);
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
          string columnName = QuoteIdentifier(column.PropertyName);
          sqlBuilder.Append(columnName);
          sqlBuilder.Append(equalOperator);
          sqlBuilder.Append(columnName);
        }
      }

      AppendSeparator(sqlBuilder);
      string whereExpression = null;
      if (ProviderServices.Configuration.ExtendTopLevel())
      {
        whereExpression = " WHERE ";
      }
      else
      {
        whereExpression = "WHERE ";
      }
      sqlBuilder.Append(whereExpression);
      update.WhereExpression.Visit(context);
      if (update.HasReturning)
      {
        AppendReturning(sqlBuilder, update, context, update.ReturningExpression);
      }
    }

    /// <summary>
    /// Derived builders return column names that must not appear in a no-op SET.
    /// </summary>
    protected virtual List<string> GetExcludedColumns()
    {
      return new List<string>();
    }

    /// <summary>
    /// Writes "SELECT &lt;returning or 1&gt; FROM target WHERE ..." in place of an update that
    /// changes nothing.
    /// </summary>
    void WriteDefaultUpdate(UpdateStatement update, StringBuilder stringBuilder, ParameterCollector context)
    {
      stringBuilder.Append("SELECT ");
      if (update.HasReturning)
      {
        update.ReturningExpression.Visit(context);
      }
      else
      {
        stringBuilder.Append('1');
      }

      AppendSeparator(stringBuilder);

      string targetClause;
      if (ProviderServices.Configuration.ExtendTopLevel())
      {
        targetClause = "  FROM ";
      }
      else
      {
        targetClause = "FROM ";
      }
      stringBuilder.Append(targetClause);
      update.Target.Expression.Visit(context);
      AppendSeparator(stringBuilder);

      string whereClause;
      if (ProviderServices.Configuration.ExtendTopLevel())
      {
        whereClause = " WHERE ";
      }
      else
      {
        whereClause = "WHERE ";
      }
      stringBuilder.Append(whereClause);

      update.WhereExpression.Visit(context);
    }

    internal void BuildDelete(DeleteStatement delete, DbCommand command)
    {
      string tableName = null;
      if (IsParameterized)
      {
        tableName = command.CommandText;
      }

      StringBuilder sqlBuilder = new StringBuilder(DefaultBuilderCapacity);
      ParameterCollector context = this.CreateSqlWriter(sqlBuilder, delete, false);

      if (Dialect != null)
      {
        context.Dialect = Dialect;
      }

      sqlBuilder.Append("DELETE FROM ");
      if (IsParameterized)
      {
        sqlBuilder.Append(tableName);
      }
      else
      {
        delete.Target.Expression.Visit(context);
      }

      AppendSeparator(sqlBuilder);
      sqlBuilder.Append("WHERE ");
      delete.WhereExpression.Visit(context);

      if (!IsParameterized)
      {
        this.WriteCommandParameters(command, context);
      }

      command.CommandText = sqlBuilder.ToString();
    }

    /// <summary>
    /// Derived builders that support returned values override this; the base throws whenever a
    /// returning expression is present.
    /// </summary>
    protected virtual void AppendReturning(StringBuilder sqlBuilder, DmlTarget target, ParameterCollector context, DbExpression returning)
    {
      if (returning != null)
      {
        throw new NotImplementedException("ReturningSql is not supported.");
      }
    }

    /// <summary>
    /// Returns the columns named by the returning list, or the table's key columns when nothing is
    /// returned.
    /// </summary>
    protected List<PropertyExpression> GetResultColumns(DbExpression returning, DmlScanExpression scan)
    {
      List<PropertyExpression> columns;
      if (returning != null)
      {
        SetClauseList list = returning as SetClauseList;
        if (list == null)
        {
          throw new NotImplementedException(string.Format("Unexpected result set expression '{0}'.", returning.ExpressionKind));
        }
        columns = list.Items.Select(binding => binding.Expression).OfType<PropertyExpression>().ToList();
      }
      else
      {
        columns = scan.KeyColumns.OfType<PropertyExpression>().ToList();
      }
      return columns;
    }

    /// <summary>
    /// Appends "; SELECT &lt;returning&gt; FROM target WHERE keys = ...;" to read back generated
    /// values after the change.
    /// </summary>
    protected void AppendReturningSelect(StringBuilder sqlBuilder, DmlTarget target, ParameterCollector context, DbExpression returning)
    {
      if (returning == null) { return; }
      sqlBuilder.Append(";");
      AppendOptionalSeparator(sqlBuilder);
      sqlBuilder.Append("SELECT ");

      // PlainResultSet is reset in finally so a failed visit cannot leave the writer in result-set
      // mode.
      context.PlainResultSet = true;
      try
      {
        returning.Visit(context);
      }
      finally
      {
        context.PlainResultSet = false;
      }
      AppendSeparator(sqlBuilder);

      string targetClause;
      if (ProviderServices.Configuration.ExtendTopLevel())
      {
        targetClause = "  FROM ";
      }
      else
      {
        targetClause = "FROM ";
      }
      sqlBuilder.Append(targetClause);
      target.Target.Expression.Visit(context);
      AppendSeparator(sqlBuilder);

      List<KeyValuePair<string, string>> conditionList = this.GetReturningKeyPairs(target, context);
      this.AppendKeyWhere(sqlBuilder, target, context, returning, conditionList);
    }

    /// <summary>
    /// Pairs each quoted key column with the parameter that supplied its value, or with a
    /// server-generated value expression. Only one key may be server-generated.
    /// </summary>
    protected virtual List<KeyValuePair<string, string>> GetReturningKeyPairs(DmlTarget target, ParameterCollector context)
    {
      List<KeyValuePair<string, string>> conditionList = new List<KeyValuePair<string, string>>();
      DmlScanExpression expression = target.Target.Expression as DmlScanExpression;
      if (expression == null)
      {
        throw new InvalidOperationException(string.Format("DbDmlScanExpression waiting, but '{0}' found.",
          target.Target.Expression.GetType().FullName));
      }

      bool autoIncrementParameterAdded = false;
      if (Enumerable.Count(expression.KeyColumns) > 0)
      {
        foreach (ColumnDefinition2 column in expression.KeyColumns)
        {
          string columnName = QuoteIdentifier(column.PropertyName);
          string value = null;
          DbParameter parameter;
          if (context.IdentityParameters.TryGetValue(column.PropertyName, out parameter))
          {
            if (Dialect != null)
            {
              value = Dialect.ParameterPrefix;
            }
            else
            {
              // If no dialect is set, a new one is created here only to get the parameter prefix.
              value = this.CreateDialect().ParameterPrefix;
            }
            value += parameter.ParameterName;
          }
          else
          {
            if (autoIncrementParameterAdded)
            {
              throw new NotSupportedException(string.Format(
                "Server generated keys are only supported for identity columns. More than one key column is marked as server generated in table '{0}'.",
                expression.TableName));
            }

            value = RenderName(column.PrimitiveTypeKind);
            autoIncrementParameterAdded = true;
          }

          var pair = new KeyValuePair<string, string>(columnName, value);
          conditionList.Add(pair);
        }
      }

      return conditionList;
    }

    /// <summary>
    /// Writes "WHERE k1 = v1 AND k2 = v2;" from the pairs. An empty list leaves a bare "WHERE ;".
    /// </summary>
    protected void AppendKeyWhere(StringBuilder sqlBuilder, DmlTarget target, ParameterCollector context, DbExpression returning, List<KeyValuePair<string, string>> conditionList)
    {
      string whereClause;
      if (ProviderServices.Configuration.ExtendTopLevel())
      {
        whereClause = " WHERE ";
      }
      else
      {
        whereClause = "WHERE ";
      }
      sqlBuilder.Append(whereClause);
      string equalOperator;
      if (ProviderServices.Configuration.SpaceAroundOperators())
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
    /// Maps each returning binding to its type info; a binding that is not a FunctionParameter2
    /// becomes a null entry, so list positions still match the bindings.
    /// </summary>
    protected static List<FunctionParameter2> ToColumnList(DbExpression expression)
    {
      ArgumentValidator.CheckNotNull(expression, "expr");
      SetClauseList list = expression as SetClauseList;
      if (list == null)
      {
        throw new InvalidOperationException(string.Format("Unexpected result set expression '{0}'.", expression.ExpressionKind));
      }
      return list.Items
        .Select(binding => binding.Expression as FunctionParameter2)
        .Select(parameter => parameter != null ? new ColumnTypeInfo(parameter.PrimitiveTypeKind, parameter.DatabaseSpecificType) : null)
        .Cast<FunctionParameter2>()
        .ToList();
    }

    /// <summary>
    /// Sets up a function call: explicit command text is used as is, otherwise the command becomes
    /// a stored procedure named by schema and function.
    /// </summary>
    internal void BuildFunctionBatch(FunctionBatch dmlExpression, DbCommand command)
    {
      if (IsParameterized)
      {
        throw new InvalidOperationException("Unexpected function batch command.");
      }

      if (dmlExpression.ReturningStatement != null)
      {
        this.ColumnList = ToColumnList(dmlExpression.ReturningStatement);
      }

      FunctionCommand functionCommandDefinition = dmlExpression.FunctionCommand;
      List<DbParameterBase> parameters = this.CreateFunctionParameters(functionCommandDefinition);
      command.Parameters.AddRange(parameters.ToArray());
      if (!string.IsNullOrEmpty(functionCommandDefinition.CommandText))
      {
        command.CommandText = functionCommandDefinition.CommandText;
        return;
      }
      else
      {
        command.CommandType = CommandType.StoredProcedure;
      }
      command.CommandText = this.PrepareFunctionCommandText(functionCommandDefinition);
    }

    protected virtual List<DbParameterBase> CreateFunctionParameters(FunctionCommand functionCommandDefinition)
    {
      return this.CreateDialect().CreateParameters(functionCommandDefinition);
    }

    string PrepareFunctionCommandText(FunctionCommand definition)
    {
      string functionName = FormatName(((FunctionExpression)definition).Title);

      // The schema prefix is left out when schemas are ignored, or when it equals the default
      // schema and default-schema omission is enabled.
      if (!string.IsNullOrEmpty(definition.SchemaName) && !ProviderServices.Features.IgnoreSchemaName)
      {
        if (!ProviderServices.Features.OmitDefaultSchema || definition.SchemaName != FeatureFlags.DefaultSchema)
        {
          functionName = QuoteIdentifier(definition.SchemaName) + "." + functionName;
        }
      }

      return functionName;
    }

    protected virtual string FormatName(string name)
    {
      return QuoteIdentifier(name);
    }

    protected bool IsParameterized
    {
      get { return _isParameterized; }
      private set { _isParameterized = value; }
    }

    /// <summary>
    /// Switches this builder to parameterized mode for every later call; the next Build call then
    /// reads the table name from this command's text.
    /// </summary>
    internal void BuildSelect(DmlTarget expression, DbCommand command)
    {
      IsParameterized = true;

      StringBuilder sqlBuilder = new StringBuilder(80);
      ParameterCollector context = this.CreateSqlWriter(sqlBuilder, expression, expression.HasReturning);
      expression.Target.Expression.Visit(context);
      command.CommandText = sqlBuilder.ToString();
    }

    internal void BuildFunctionCommand(FunctionBatch expression, DbCommand command)
    {
      IsParameterized = true;

      FunctionCommand functionDefinition = expression.FunctionCommand;
      command.CommandText = PrepareFunctionCommandText(functionDefinition);
      List<DbParameterBase> parameters = CreateDialect().CreateParameters(functionDefinition);
      command.Parameters.AddRange(parameters.ToArray());
    }

    public DialectSettings Dialect
    {
      get { return _dialect; }
      set { _dialect = value; }
    }

    protected bool IsPrimaryKeyColumn(ColumnDefinition2 column)
    {
      return column.IsPrimaryKey;
    }

    protected bool IsIdentityColumn(ColumnDefinition2 column)
    {
      return column.IsIdentity;
    }

    protected string GetPropertyName(PropertyExpression column)
    {
      return column.PropertyName;
    }

    /// <summary>
    /// The separator is a newline or a single space, depending on the formatting configuration.
    /// </summary>
    protected virtual void AppendSeparator(StringBuilder stringBuilder)
    {
      if (ProviderServices.Configuration.LineBreaks())
      {
        stringBuilder.AppendLine();
      }
      else
      {
        stringBuilder.Append(' ');
      }
    }

    /// <summary>
    /// Adds a separator only when line breaks are enabled; otherwise nothing is added.
    /// </summary>
    protected void AppendOptionalSeparator(StringBuilder stringBuilder)
    {
      if (ProviderServices.Configuration.LineBreaks())
      {
        this.AppendSeparator(stringBuilder);
      }
    }

    ServerVersionBase _options;

    internal ServerVersionBase Options
    {
      get { return _options; }
      private set { _options = value; }
    }
  }
}
