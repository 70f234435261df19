/*
 * Pieces of the DML writer (CommandResult, joined from 009's statement builder) that neither folder
 * holds: DmlStatementContext is the state of one statement being written, the partial CommandResult writes its
 * table, columns, values (parameters, or literals in the native mode) and predicates, and
 * CommandBuilder creates and types the parameters of the dialect.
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
  internal class DmlStatementContext
  {
    private readonly List<DbParameter> parameters = new List<DbParameter>();

    public DmlStatementContext(StringBuilder sql, ModificationCommandTree tree, bool batched)
    {
      Sql = sql;
      Tree = tree;
      Batched = batched;
    }

    public StringBuilder Sql { get; private set; }
    public ModificationCommandTree Tree { get; private set; }
    public bool Batched { get; private set; }

    /// <summary>
    /// The batch's parameter collector, which takes the statement's parameters; null outside a batch.
    /// </summary>
    public CommandBuilder Dialect { get; set; }

    /// <summary>
    /// Set while the returned columns are written as a plain select list.
    /// </summary>
    public bool PlainResultSet { get; set; }

    /// <summary>
    /// Parameters that hold the values of key columns, by column name.
    /// </summary>
    public Dictionary<string, DbParameter> IdentityParameters { get; } = new Dictionary<string, DbParameter>();

    /// <summary>
    /// The parameters of the statement in order.
    /// </summary>
    public List<DbParameter> GetParameters()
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

  /// <summary>
  /// The part of the DML writer that 009's statement builder hands to its SQL writer (a visitor
  /// that neither folder holds): the target table, columns, values and predicates written into
  /// the statement, and the names the batch executor calls.
  /// </summary>
  internal abstract partial class CommandResult
  {
    private CommandBuilder parameterFactory;

    private CommandBuilder ParameterFactory
    {
      get
      {
        if (parameterFactory == null)
          parameterFactory = CreateParameterFactory();
        return parameterFactory;
      }
    }

    /// <summary>
    /// Gives the statement the batch's parameter collector, which takes its parameters.
    /// </summary>
    internal void AddParams(CommandBuilder builder)
    {
      Dialect = builder;
    }

    /// <summary>
    /// Writes a batched statement into its command, whose text holds the target table.
    /// </summary>
    internal void Reset(ModificationCommandTree tree, DbCommand command)
    {
      if (tree is InsertCommand)
        Write((InsertCommand)tree, command);
      else if (tree is UpdateCommand)
        Write((UpdateCommand)tree, command);
      else
        Write((DbModificationCommand)tree, command);
    }

    private void Visit(DmlStatementContext context, EntityExpression expression)
    {
      Visit(context, expression, null);
    }

    /// <summary>
    /// Writes an expression; a value assigned to a column is typed after it.
    /// </summary>
    private void Visit(DmlStatementContext context, EntityExpression expression, EntityExpression column)
    {
      StringBuilder sql = context.Sql;
      ScanExpression table = expression as ScanExpression;
      if (table != null)
      {
        if (!string.IsNullOrEmpty(table.SchemaName))
          sql.Append(QuoteIdentifier(table.SchemaName)).Append(".");
        sql.Append(QuoteIdentifier(table.TableName));
        return;
      }
      NewInstanceExpression row = expression as NewInstanceExpression;
      if (row != null)
      {
        string separator = "";
        foreach (ColumnInitializer item in row.Initializers)
        {
          sql.Append(separator);
          Visit(context, item.Expression);
          separator = EntityProviderConfig.GetSqlFormatting().GetListSeparator();
        }
        return;
      }
      SqlExpression text = expression as SqlExpression;
      if (text != null)
      {
        sql.Append(text.SqlText);
        return;
      }
      if (column != null)
        WriteValue(context, expression, column as ColumnInfo, sql);
      else
        WriteExpression(context, expression, sql);
    }

    /// <summary>
    /// A value: a parameter typed after the column, or a literal in the native mode.
    /// </summary>
    private void WriteValue(DmlStatementContext context, EntityExpression value, ColumnInfo column, StringBuilder sql)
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
      if (EntityProviderConfig.GetDmlOptions().IsNativeMode())
      {
        sql.Append(context.FormatLiteral(argument));
        return;
      }
      // In a batch the parameters go to the batch's collector, under names unique in the batch.
      int count = context.Dialect != null ? context.Dialect.Parameters.Count : context.GetParameters().Count;
      string name = "p" + count.ToString(CultureInfo.InvariantCulture);
      DbParameterBase parameter = ParameterFactory.CreateValueParameter(name, argument.Value, facets);
      if (context.Dialect != null)
        context.Dialect.Parameters.Add(parameter);
      else
        context.GetParameters().Add(parameter);
      sql.Append(ParameterFactory.ParameterPrefix);
      sql.Append(name);
    }

    private void WriteCondition(DmlStatementContext context, EntityExpression predicate, StringBuilder sql)
    {
      WriteExpression(context, predicate, sql);
    }

    /// <summary>
    /// The expressions of a modification predicate: comparisons of columns with values, IN,
    /// IS NULL, AND, OR, NOT.
    /// </summary>
    private void WriteExpression(DmlStatementContext context, EntityExpression expression, StringBuilder sql)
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
          separator = EntityProviderConfig.GetSqlFormatting().GetListSeparator();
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

    private void WriteOperand(DmlStatementContext context, EntityExpression operand, EntityExpression other, StringBuilder sql)
    {
      if (operand is ArgumentExpression)
        WriteValue(context, operand, other as ColumnInfo, sql);
      else
        WriteExpression(context, operand, sql);
    }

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
        // The call names its parameters as the batch does; in the native mode values are literals.
        if (functionParams == null)
        {
          DbParameterBase match = FindMatchingParameter(parameters, parameter);
          if (match != null)
            parameter.ParameterName = match.ParameterName;
          else
          {
            parameter.ParameterName = "p" + parameters.Count.ToString(CultureInfo.InvariantCulture);
            parameters.Add((DbParameterBase)((ICloneable)parameter).Clone());
          }
        }
        names.Add(parameter.ParameterName);
      }
      return names;
    }
  }
}
