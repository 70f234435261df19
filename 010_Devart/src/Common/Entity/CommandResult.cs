/*
 * The DML half of the pipeline: CommandResult writes INSERT, UPDATE, DELETE and stored procedure
 * calls from the provider's modification trees into a command (text and parameters; values become
 * parameters, or literals in the native mode), with the dialect's returning clause for values the
 * server generates; er is the state of one statement being written. CommandBuilder creates and
 * types the parameters of the dialect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// State of one statement being written: its text, its tree and the parameters made so far.
  /// </summary>
  internal class er
  {
    private readonly List<DbParameter> parameters = new List<DbParameter>();

    public er(StringBuilder sql, ModificationCommandTree tree, bool batched)
    {
      Sql = sql;
      Tree = tree;
      Batched = batched;
    }

    public StringBuilder Sql { get; private set; }
    public ModificationCommandTree Tree { get; private set; }
    public bool Batched { get; private set; }

    /// <summary>
    /// The parameters of the statement in order.
    /// </summary>
    public List<DbParameter> h()
    {
      return parameters;
    }

    /// <summary>
    /// A value written in place as a literal (native mode).
    /// </summary>
    public virtual string FormatLiteral(ArgumentExpression value)
    {
      throw new NotSupportedException("Literal values are not supported by this provider.");
    }
  }

  internal abstract class CommandResult
  {
    private readonly VersionInfo provider;
    private List<ColumnInfo> resultColumns;
    private CommandBuilder parameterFactory;

    protected CommandResult(VersionInfo provider)
    {
      this.provider = provider;
    }

    #region Dialect members

    protected abstract string QuoteIdentifier(string name);
    internal abstract string EscapeIdentifier(string name);
    internal abstract DbParameterBase CreateParameter();
    protected abstract CommandBuilder CreateParameterFactory();
    protected abstract er CreateContext(StringBuilder sql, ModificationCommandTree tree, bool flag);
    protected abstract string GetTypeName(PrimitiveTypeKind kind);

    protected virtual bool SupportsDefaultValues
    {
      get { return false; }
    }

    protected virtual bool SupportsReturningClause
    {
      get { return false; }
    }

    protected virtual bool SupportsOutputParameters
    {
      get { return false; }
    }

    protected virtual List<string> ReservedWords()
    {
      return new List<string>();
    }

    /// <summary>
    /// Writes the dialect's way of reading back the returning columns.
    /// </summary>
    protected virtual void AppendReturningClause(StringBuilder sql, ModificationCommandTree tree, er context, EntityExpression returning)
    {
      if (returning != null)
        throw new NotSupportedException("Server generated values are not supported.");
    }

    /// <summary>
    /// Writes an INSERT without values; false when the dialect has no such form.
    /// </summary>
    protected virtual bool WriteDefaultValues(InsertCommand command, DbCommand dbCommand, er context, StringBuilder sql)
    {
      return false;
    }

    protected virtual void AppendSeparator(StringBuilder sql)
    {
      if (EntityProviderConfig.f().a())
        sql.AppendLine();
      else
        sql.Append(' ');
    }

    #endregion

    #region Helpers for the dialect

    internal VersionInfo GetProvider()
    {
      return provider;
    }

    /// <summary>
    /// The server version.
    /// </summary>
    protected VersionInfo r()
    {
      return provider;
    }

    /// <summary>
    /// True in the native mode, where values are written as literals instead of parameters.
    /// </summary>
    protected bool n()
    {
      return EntityProviderConfig.GetDmlOptions().IsNativeMode();
    }

    protected void c(StringBuilder sql)
    {
      AppendSeparator(sql);
    }

    /// <summary>
    /// The quoted column name of a property.
    /// </summary>
    protected string b(PropertyExpression property)
    {
      return QuoteIdentifier(property.PropertyName);
    }

    /// <summary>
    /// The table columns that the returning projection reads, in its order.
    /// </summary>
    protected List<PropertyExpression> a(EntityExpression returning, TableDefinition table)
    {
      List<PropertyExpression> result = new List<PropertyExpression>();
      NewInstanceExpression row = returning as NewInstanceExpression;
      IEnumerable<EntityExpression> items = row != null
        ? row.Initializers.Select(i => i.Expression)
        : new[] { returning };
      foreach (EntityExpression item in items)
      {
        PropertyExpression property = item as PropertyExpression;
        if (property == null)
          throw new NotSupportedException("Only columns can be returned.");
        ColumnDefinition column = table.GetColumnList().FirstOrDefault(c => c.PropertyName == property.PropertyName);
        result.Add(column != null ? (PropertyExpression)column : property);
      }
      return result;
    }

    /// <summary>
    /// Types of the columns read back from the statement.
    /// </summary>
    public List<ColumnInfo> ResultColumns
    {
      get { return resultColumns; }
    }

    private CommandBuilder ParameterFactory
    {
      get
      {
        if (parameterFactory == null)
          parameterFactory = CreateParameterFactory();
        return parameterFactory;
      }
    }

    #endregion

    #region Writing

    public void Write(InsertCommand tree, DbCommand command)
    {
      WriteInsert(tree, command, false);
    }

    public void Write(UpdateCommand tree, DbCommand command)
    {
      WriteUpdate(tree, command, false);
    }

    public void Write(DbModificationCommand tree, DbCommand command)
    {
      if (tree is UpdateCommand)
        WriteUpdate((UpdateCommand)tree, command, false);
      else
        WriteDelete(tree, command, false);
    }

    public void Write(FunctionCommandTree tree, DbCommand command)
    {
      WriteFunction(tree, command);
    }

    /// <summary>
    /// Writes a statement that is to run inside a batch.
    /// </summary>
    public void WriteBatch(ModificationCommandTree tree, DbCommand command)
    {
      if (tree is InsertCommand)
        WriteInsert((InsertCommand)tree, command, true);
      else if (tree is UpdateCommand)
        WriteUpdate((UpdateCommand)tree, command, true);
      else
        WriteDelete((DbModificationCommand)tree, command, true);
    }

    public void WriteBatch(FunctionCommandTree tree, DbCommand command)
    {
      WriteFunction(tree, command);
    }

    private string TableName(ModificationCommandTree tree)
    {
      ScanExpression table = (ScanExpression)tree.f().Expression;
      if (string.IsNullOrEmpty(table.SchemaName))
        return QuoteIdentifier(table.TableName);
      return QuoteIdentifier(table.SchemaName) + "." + QuoteIdentifier(table.TableName);
    }

    private void WriteInsert(InsertCommand tree, DbCommand command, bool batched)
    {
      StringBuilder sql = new StringBuilder();
      er context = CreateContext(sql, tree, batched);
      sql.Append("INSERT INTO ");
      sql.Append(TableName(tree));
      SetResultColumns(tree);
      if (tree.SetClauses.Count == 0)
      {
        if (SupportsDefaultValues && WriteDefaultValues(tree, command, context, sql))
          return;
        throw new NotSupportedException("An INSERT without values is not supported.");
      }
      sql.Append("(");
      string separator = "";
      foreach (PropertyAssignment clause in tree.SetClauses.Cast<PropertyAssignment>())
      {
        sql.Append(separator);
        sql.Append(QuoteIdentifier(((PropertyExpression)clause.Property).PropertyName));
        separator = EntityProviderConfig.f().f();
      }
      sql.Append(")");
      c(sql);
      sql.Append("VALUES (");
      separator = "";
      foreach (PropertyAssignment clause in tree.SetClauses.Cast<PropertyAssignment>())
      {
        sql.Append(separator);
        WriteValue(context, clause.Value, clause.Property as ColumnInfo, sql);
        separator = EntityProviderConfig.f().f();
      }
      sql.Append(")");
      if (tree.h())
        AppendReturningClause(sql, tree, context, tree.b());
      Finish(command, context, sql);
    }

    private void WriteUpdate(UpdateCommand tree, DbCommand command, bool batched)
    {
      StringBuilder sql = new StringBuilder();
      er context = CreateContext(sql, tree, batched);
      SetResultColumns(tree);
      sql.Append("UPDATE ");
      sql.Append(TableName(tree));
      c(sql);
      sql.Append("SET ");
      string separator = "";
      if (tree.SetClauses.Count == 0)
      {
        // Nothing to set (only server values are read back): a harmless self-assignment of the
        // first key column keeps the statement valid.
        TableDefinition table = (TableDefinition)tree.f().Expression;
        ColumnDefinition key = table.GetPrimaryKeyColumns().First();
        sql.Append(QuoteIdentifier(key.PropertyName));
        sql.Append(EntityProviderConfig.f().g());
        sql.Append(QuoteIdentifier(key.PropertyName));
      }
      foreach (PropertyAssignment clause in tree.SetClauses.Cast<PropertyAssignment>())
      {
        sql.Append(separator);
        sql.Append(QuoteIdentifier(((PropertyExpression)clause.Property).PropertyName));
        sql.Append(EntityProviderConfig.f().g());
        WriteValue(context, clause.Value, clause.Property as ColumnInfo, sql);
        separator = EntityProviderConfig.f().f();
      }
      c(sql);
      sql.Append("WHERE ");
      WriteCondition(context, tree.GetPredicate(), sql);
      if (tree.h())
        AppendReturningClause(sql, tree, context, tree.b());
      Finish(command, context, sql);
    }

    private void WriteDelete(DbModificationCommand tree, DbCommand command, bool batched)
    {
      StringBuilder sql = new StringBuilder();
      er context = CreateContext(sql, tree, batched);
      sql.Append("DELETE FROM ");
      sql.Append(TableName(tree));
      c(sql);
      sql.Append("WHERE ");
      WriteCondition(context, tree.GetPredicate(), sql);
      Finish(command, context, sql);
    }

    /// <summary>
    /// A stored procedure call: the procedure name and its parameters; the batch executor or the
    /// command adds the argument list.
    /// </summary>
    private void WriteFunction(FunctionCommandTree tree, DbCommand command)
    {
      JoinedSetExpression function = tree.Command;
      StringBuilder sql = new StringBuilder();
      if (!string.IsNullOrEmpty(function.SchemaName()))
      {
        sql.Append(QuoteIdentifier(function.SchemaName()));
        sql.Append(".");
      }
      sql.Append(QuoteIdentifier(function.TableName()));
      command.CommandText = sql.ToString();
      command.CommandType = CommandType.StoredProcedure;
      foreach (DbParameterBase parameter in ParameterFactory.CreateParameters(function))
        command.Parameters.Add(parameter);
      if (tree.Body != null)
        resultColumns = tree.Body.ResultColumns;
    }

    private void SetResultColumns(ModificationCommandTree tree)
    {
      resultColumns = null;
      if (!tree.h())
        return;
      TableDefinition table = tree.f().Expression as TableDefinition;
      if (table == null)
        return;
      resultColumns = a(tree.b(), table).Cast<ColumnInfo>().ToList();
    }

    private void Finish(DbCommand command, er context, StringBuilder sql)
    {
      if (!n())
      {
        foreach (DbParameter parameter in context.h())
          command.Parameters.Add(parameter);
      }
      command.CommandText = sql.ToString();
    }

    /// <summary>
    /// A value: a parameter typed after the column, or a literal in the native mode.
    /// </summary>
    private void WriteValue(er context, EntityExpression value, ColumnInfo column, StringBuilder sql)
    {
      if (value is NullExpression)
      {
        sql.Append("NULL");
        return;
      }
      ArgumentExpression argument = value as ArgumentExpression;
      if (argument == null)
      {
        WriteExpression(context, value, sql);
        return;
      }
      ColumnInfo facets = column ?? argument;
      if (argument.DatabaseSpecificType == 0 && column != null && column.PrimitiveTypeKind == argument.PrimitiveTypeKind)
        argument.DatabaseSpecificType = column.DatabaseSpecificType;
      if (n())
      {
        sql.Append(context.FormatLiteral(argument));
        return;
      }
      string name = "p" + context.h().Count.ToString(CultureInfo.InvariantCulture);
      DbParameterBase parameter = ParameterFactory.CreateValueParameter(name, argument.Value, facets);
      context.h().Add(parameter);
      sql.Append(ParameterFactory.ParameterPrefix);
      sql.Append(name);
    }

    private void WriteCondition(er context, EntityExpression predicate, StringBuilder sql)
    {
      WriteExpression(context, predicate, sql);
    }

    /// <summary>
    /// The expressions of a modification predicate: comparisons of columns with values, IN,
    /// IS NULL, AND, OR, NOT.
    /// </summary>
    private void WriteExpression(er context, EntityExpression expression, StringBuilder sql)
    {
      BinaryExpression binary = expression as BinaryExpression;
      if (binary != null)
      {
        string op;
        switch (binary.ExpressionKind)
        {
          case DbExpressionKind.And: op = " AND "; break;
          case DbExpressionKind.Or: op = " OR "; break;
          case DbExpressionKind.Equals: op = " = "; break;
          case DbExpressionKind.NotEquals: op = " <> "; break;
          case DbExpressionKind.GreaterThan: op = " > "; break;
          case DbExpressionKind.GreaterThanOrEquals: op = " >= "; break;
          case DbExpressionKind.LessThan: op = " < "; break;
          case DbExpressionKind.LessThanOrEquals: op = " <= "; break;
          default:
            throw new NotSupportedException(string.Format("The operator '{0}' is not supported in a modification.", binary.ExpressionKind));
        }
        sql.Append("(");
        WriteOperand(context, binary.Left, binary.Right, sql);
        sql.Append(op);
        WriteOperand(context, binary.Right, binary.Left, sql);
        sql.Append(")");
        return;
      }
      NotExpression not = expression as NotExpression;
      if (not != null)
      {
        sql.Append("NOT (");
        WriteExpression(context, not.Argument, sql);
        sql.Append(")");
        return;
      }
      IsNullExpression isNull = expression as IsNullExpression;
      if (isNull != null)
      {
        sql.Append("(");
        WriteExpression(context, isNull.Argument, sql);
        sql.Append(" IS NULL)");
        return;
      }
      InExpression inExpression = expression as InExpression;
      if (inExpression != null)
      {
        sql.Append("(");
        WriteExpression(context, inExpression.GetOperand(), sql);
        sql.Append(" IN (");
        string separator = "";
        foreach (EntityExpression value in inExpression.GetValues())
        {
          sql.Append(separator);
          WriteValue(context, value, inExpression.GetOperand() as ColumnInfo, sql);
          separator = EntityProviderConfig.f().f();
        }
        sql.Append("))");
        return;
      }
      PropertyExpression property = expression as PropertyExpression;
      if (property != null)
      {
        sql.Append(QuoteIdentifier(property.PropertyName));
        return;
      }
      if (expression is ArgumentExpression || expression is NullExpression)
      {
        WriteValue(context, expression, null, sql);
        return;
      }
      throw new NotSupportedException(string.Format("The expression '{0}' is not supported in a modification.", expression.ExpressionKind));
    }

    private void WriteOperand(er context, EntityExpression operand, EntityExpression other, StringBuilder sql)
    {
      if (operand is ArgumentExpression)
        WriteValue(context, operand, other as ColumnInfo, sql);
      else
        WriteExpression(context, operand, sql);
    }

    #endregion
  }

  /// <summary>
  /// Creates and types the parameters of a dialect.
  /// </summary>
  internal abstract class CommandBuilder
  {
    private readonly List<DbParameterBase> parameters = new List<DbParameterBase>();

    protected abstract DbParameterBase CreateParameter();

    /// <summary>
    /// Parameters collected for a batch.
    /// </summary>
    public List<DbParameterBase> Parameters
    {
      get { return parameters; }
    }

    public List<DbParameterBase> GetParameters()
    {
      return parameters;
    }

    public virtual string ParameterPrefix
    {
      get { return "@"; }
    }

    protected virtual DbType GetGuidDbType(DbParameterBase parameter, ColumnInfo facets)
    {
      return DbType.Guid;
    }

    protected virtual DbType GetByteDbType(DbParameterBase parameter, ColumnInfo facets)
    {
      return DbType.Byte;
    }

    protected virtual DbType GetSByteDbType(DbParameterBase parameter, ColumnInfo facets)
    {
      return DbType.SByte;
    }

    protected virtual void ConfigureParameter(DbParameterBase parameter, object edmValue, DbType dbType, ColumnInfo facets)
    {
      parameter.DbType = dbType;
    }

    /// <summary>
    /// An earlier parameter that can stand for this one, or null.
    /// </summary>
    protected virtual DbParameterBase FindMatchingParameter(List<DbParameterBase> parametersSoFar, DbParameterBase parameter)
    {
      return null;
    }

    public virtual void PrepareParameterValues(IEnumerable<DbParameter> parameters, VersionInfo versionInfo)
    {
    }

    public virtual void RestoreParameterValues(IEnumerable<DbParameter> parameters, VersionInfo versionInfo)
    {
    }

    /// <summary>
    /// A parameter holding a value, typed after the column facets.
    /// </summary>
    internal DbParameterBase CreateValueParameter(string name, object value, ColumnInfo facets)
    {
      DbParameterBase parameter = CreateParameter();
      parameter.ParameterName = name;
      parameter.Value = value ?? DBNull.Value;
      ConfigureParameter(parameter, value, GetDbType(parameter, facets), facets);
      return parameter;
    }

    /// <summary>
    /// Sets the type facets of a typed node on a parameter.
    /// </summary>
    internal void ApplyColumnFacets(DbParameterBase parameter, ColumnInfo facets)
    {
      ApplyFacets(parameter, facets);
    }

    protected void ApplyFacets(DbParameterBase parameter, ColumnInfo facets)
    {
      ConfigureParameter(parameter, null, GetDbType(parameter, facets), facets);
      TypedExpression typed = facets as TypedExpression;
      if (typed != null && typed.ValueLength > 0)
        parameter.Size = typed.ValueLength;
    }

    private DbType GetDbType(DbParameterBase parameter, ColumnInfo facets)
    {
      switch (facets.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.Guid: return GetGuidDbType(parameter, facets);
        case PrimitiveTypeKind.Byte: return GetByteDbType(parameter, facets);
        case PrimitiveTypeKind.SByte: return GetSByteDbType(parameter, facets);
        case PrimitiveTypeKind.Binary: return DbType.Binary;
        case PrimitiveTypeKind.Boolean: return DbType.Boolean;
        case PrimitiveTypeKind.DateTime: return DbType.DateTime;
        case PrimitiveTypeKind.Decimal: return DbType.Decimal;
        case PrimitiveTypeKind.Double: return DbType.Double;
        case PrimitiveTypeKind.Single: return DbType.Single;
        case PrimitiveTypeKind.Int16: return DbType.Int16;
        case PrimitiveTypeKind.Int32: return DbType.Int32;
        case PrimitiveTypeKind.Int64: return DbType.Int64;
        case PrimitiveTypeKind.String: return DbType.String;
        case PrimitiveTypeKind.Time: return DbType.Time;
        case PrimitiveTypeKind.DateTimeOffset: return DbType.DateTimeOffset;
        default: return DbType.Object;
      }
    }

    protected static ParameterDirection GetParameterDirection(ConstraintKind mode)
    {
      switch (mode)
      {
        case ConstraintKind.PrimaryKey: return ParameterDirection.Output;
        case ConstraintKind.ForeignKey: return ParameterDirection.InputOutput;
        case ConstraintKind.Index: return ParameterDirection.ReturnValue;
        default: return ParameterDirection.Input;
      }
    }

    /// <summary>
    /// The parameters of a stored procedure call, one per function parameter.
    /// </summary>
    public virtual List<DbParameterBase> CreateParameters(JoinedSetExpression expression)
    {
      List<DbParameterBase> result = new List<DbParameterBase>();
      foreach (ParameterReferenceExpression reference in expression.ProjectedColumns())
      {
        DbParameterBase parameter = CreateParameter();
        parameter.ParameterName = reference.ParameterName;
        ApplyFacets(parameter, reference);
        parameter.Direction = GetParameterDirection(reference.Mode);
        result.Add(parameter);
      }
      return result;
    }

    /// <summary>
    /// Moves a batched command's parameters into the batch under unique names (an equal earlier
    /// parameter is reused) and returns the names used in the command text, in order.
    /// </summary>
    public List<string> AddParams(DbCommand command, List<ColumnInfo> functionParams)
    {
      List<string> names = new List<string>();
      foreach (DbParameterBase parameter in command.Parameters.Cast<DbParameterBase>())
      {
        DbParameterBase match = FindMatchingParameter(parameters, parameter);
        names.Add(match != null ? match.ParameterName : parameter.ParameterName);
      }
      return names;
    }
  }
}
