/* Stand-in for EF Core 2.2 SQL generation of queries (Microsoft.EntityFrameworkCore.Query.Sql): the SQL
   expression visitor interface and DefaultQuerySqlGenerator, which writes a SelectExpression as SQL text
   with parameters (SELECT, FROM, joins, WHERE, ORDER BY, OFFSET/FETCH, CASE, IN, LIKE, IS NULL, functions,
   binary and unary operators). Only what the DB2 provider calls and overrides; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Storage;
using Remotion.Linq.Clauses;
using Remotion.Linq.Parsing;

namespace Microsoft.EntityFrameworkCore.Query.Sql
{
  public interface ISqlExpressionVisitor
  {
    Expression VisitColumn(ColumnExpression columnExpression);
    Expression VisitAlias(AliasExpression aliasExpression);
    Expression VisitIsNull(IsNullExpression isNullExpression);
    Expression VisitLike(LikeExpression likeExpression);
    Expression VisitSelect(SelectExpression selectExpression);
    Expression VisitTable(TableExpression tableExpression);
    Expression VisitFromSql(FromSqlExpression fromSqlExpression);
    Expression VisitCrossJoin(CrossJoinExpression crossJoinExpression);
    Expression VisitCrossJoinLateral(CrossJoinLateralExpression crossJoinLateralExpression);
    Expression VisitInnerJoin(InnerJoinExpression innerJoinExpression);
    Expression VisitLeftOuterJoin(LeftOuterJoinExpression leftOuterJoinExpression);
    Expression VisitExists(ExistsExpression existsExpression);
    Expression VisitIn(InExpression inExpression);
    Expression VisitSqlFunction(SqlFunctionExpression sqlFunctionExpression);
    Expression VisitStringCompare(StringCompareExpression stringCompareExpression);
    Expression VisitExplicitCast(ExplicitCastExpression explicitCastExpression);
    Expression VisitPropertyParameter(PropertyParameterExpression propertyParameterExpression);
    Expression VisitColumnReference(ColumnReferenceExpression columnReferenceExpression);
    Expression VisitSqlFragment(SqlFragmentExpression sqlFragmentExpression);
    Expression VisitCase(CaseExpression caseExpression);
  }

  public interface IQuerySqlGenerator
  {
    IRelationalCommand GenerateSql(IReadOnlyDictionary<string, object> parameterValues);
    bool IsCacheable { get; }
  }

  public interface IQuerySqlGeneratorFactory
  {
    IQuerySqlGenerator CreateDefault(SelectExpression selectExpression);
    IQuerySqlGenerator CreateFromSql(SelectExpression selectExpression, string sql, Expression arguments);
  }

  public sealed class QuerySqlGeneratorDependencies
  {
    public QuerySqlGeneratorDependencies(IRelationalCommandBuilderFactory commandBuilderFactory, ISqlGenerationHelper sqlGenerationHelper, IRelationalTypeMapper relationalTypeMapper)
    {
      CommandBuilderFactory = commandBuilderFactory;
      SqlGenerationHelper = sqlGenerationHelper;
      RelationalTypeMapper = relationalTypeMapper;
    }

    public IRelationalCommandBuilderFactory CommandBuilderFactory { get; }
    public ISqlGenerationHelper SqlGenerationHelper { get; }
    public IRelationalTypeMapper RelationalTypeMapper { get; }
  }

  public class DefaultQuerySqlGenerator : ThrowingExpressionVisitor, ISqlExpressionVisitor, IQuerySqlGenerator
  {
    private IRelationalCommandBuilder relationalCommandBuilder;
    private IReadOnlyDictionary<string, object> parametersValues;

    private static readonly Dictionary<ExpressionType, string> OperatorMap = new Dictionary<ExpressionType, string>
    {
      { ExpressionType.Equal, " = " },
      { ExpressionType.NotEqual, " <> " },
      { ExpressionType.GreaterThan, " > " },
      { ExpressionType.GreaterThanOrEqual, " >= " },
      { ExpressionType.LessThan, " < " },
      { ExpressionType.LessThanOrEqual, " <= " },
      { ExpressionType.AndAlso, " AND " },
      { ExpressionType.OrElse, " OR " },
      { ExpressionType.Add, " + " },
      { ExpressionType.Subtract, " - " },
      { ExpressionType.Multiply, " * " },
      { ExpressionType.Divide, " / " },
      { ExpressionType.Modulo, " % " },
      { ExpressionType.And, " & " },
      { ExpressionType.Or, " | " }
    };

    public DefaultQuerySqlGenerator(QuerySqlGeneratorDependencies dependencies, SelectExpression selectExpression)
    {
      Dependencies = dependencies;
      SelectExpression = selectExpression;
    }

    protected virtual QuerySqlGeneratorDependencies Dependencies { get; }
    protected virtual SelectExpression SelectExpression { get; }
    protected virtual ISqlGenerationHelper SqlGenerator => Dependencies.SqlGenerationHelper;
    protected virtual IReadOnlyDictionary<string, object> ParameterValues => parametersValues;
    protected virtual IRelationalCommandBuilder Sql => relationalCommandBuilder;
    protected virtual string TrueLiteral => "1";
    protected virtual string FalseLiteral => "0";
    protected virtual string TypedTrueLiteral => "CAST(1 AS BIT)";
    protected virtual string TypedFalseLiteral => "CAST(0 AS BIT)";
    protected virtual string AliasSeparator => " AS ";
    protected virtual string SingleLineSeparator => " ";
    /// <summary>
    /// Nothing in this stub ever sets IsCacheable to false, so every generated command reports
    /// itself as cacheable. EF Core's generator clears the flag in some cases, such as an IN whose
    /// values come from a list parameter.
    /// </summary>
    public virtual bool IsCacheable { get; protected set; } = true;

    public virtual IRelationalCommand GenerateSql(IReadOnlyDictionary<string, object> parameterValues)
    {
      relationalCommandBuilder = Dependencies.CommandBuilderFactory.Create();
      parametersValues = parameterValues;
      IsCacheable = true;
      Visit(SelectExpression);
      return relationalCommandBuilder.Build();
    }

    public virtual Expression VisitSelect(SelectExpression selectExpression)
    {
      IDisposable subQueryIndent = null;
      if (selectExpression.Alias != null)
      {
        Sql.AppendLine("(");
        subQueryIndent = Sql.Indent();
      }
      Sql.Append("SELECT ");
      if (selectExpression.IsDistinct)
        Sql.Append("DISTINCT ");
      GenerateTop(selectExpression);
      var projectionAdded = false;
      if (selectExpression.IsProjectStar)
      {
        Sql.Append(SqlGenerator.DelimitIdentifier(selectExpression.ProjectStarTable?.Alias ?? selectExpression.Tables.Last().Alias)).Append(".*");
        projectionAdded = true;
      }
      if (selectExpression.Projection.Count > 0)
      {
        if (selectExpression.IsProjectStar)
          Sql.Append(", ");
        GenerateProjection(selectExpression.Projection);
        projectionAdded = true;
      }
      if (!projectionAdded)
        Sql.Append("1");
      if (selectExpression.Tables.Count > 0)
      {
        Sql.AppendLine().Append("FROM ");
        GenerateList(selectExpression.Tables, sql => sql.AppendLine());
      }
      else
        GeneratePseudoFromClause();
      if (selectExpression.Predicate != null)
        GeneratePredicate(selectExpression.Predicate);
      if (selectExpression.GroupBy.Count > 0)
      {
        Sql.AppendLine().Append("GROUP BY ");
        GenerateList(selectExpression.GroupBy);
      }
      if (selectExpression.Having != null)
        GenerateHaving(selectExpression.Having);
      if (selectExpression.OrderBy.Count > 0)
      {
        Sql.AppendLine();
        GenerateOrderBy(selectExpression.OrderBy);
      }
      GenerateLimitOffset(selectExpression);
      if (subQueryIndent != null)
      {
        subQueryIndent.Dispose();
        Sql.AppendLine().Append(")");
        if (selectExpression.Alias.Length > 0)
          Sql.Append(AliasSeparator).Append(SqlGenerator.DelimitIdentifier(selectExpression.Alias));
      }
      return selectExpression;
    }

    protected virtual void GenerateProjection(Expression projection) => Visit(projection);

    // FROM of a select with no table; none by default.
    protected virtual void GeneratePseudoFromClause()
    {
    }

    protected virtual void GenerateHaving(Expression having)
    {
      Sql.AppendLine().Append("HAVING ");
      Visit(having);
    }

    private void GenerateProjection(IReadOnlyList<Expression> projections) => GenerateList(projections, e => GenerateProjection(e));

    protected virtual void GeneratePredicate(Expression predicate)
    {
      Sql.AppendLine().Append("WHERE ");
      Visit(predicate);
    }

    protected virtual void GenerateOrderBy(IReadOnlyList<Ordering> orderings)
    {
      Sql.Append("ORDER BY ");
      GenerateList(orderings, GenerateOrdering);
    }

    protected virtual void GenerateOrdering(Ordering ordering)
    {
      var expression = ordering.Expression;
      if (expression is AliasExpression alias)
        Sql.Append(SqlGenerator.DelimitIdentifier(alias.Alias));
      else
        Visit(expression);
      if (ordering.OrderingDirection == OrderingDirection.Desc)
        Sql.Append(" DESC");
    }

    protected virtual void GenerateTop(SelectExpression selectExpression)
    {
    }

    /* OFFSET n ROWS FETCH NEXT m ROWS ONLY. */
    protected virtual void GenerateLimitOffset(SelectExpression selectExpression)
    {
      if (selectExpression.Offset != null)
      {
        Sql.AppendLine().Append("OFFSET ");
        Visit(selectExpression.Offset);
        Sql.Append(" ROWS");
        if (selectExpression.Limit != null)
        {
          Sql.Append(" FETCH NEXT ");
          Visit(selectExpression.Limit);
          Sql.Append(" ROWS ONLY");
        }
      }
      else if (selectExpression.Limit != null)
      {
        Sql.AppendLine().Append("FETCH FIRST ");
        Visit(selectExpression.Limit);
        Sql.Append(" ROWS ONLY");
      }
    }

    protected virtual void GenerateList(IReadOnlyList<Expression> items, Action<IRelationalCommandBuilder> joinAction = null, IReadOnlyList<RelationalTypeMapping> typeMappings = null) =>
      GenerateList(items, e => Visit(e), joinAction, typeMappings);

    protected virtual void GenerateList<T>(IReadOnlyList<T> items, Action<T> generationAction, Action<IRelationalCommandBuilder> joinAction = null, IReadOnlyList<RelationalTypeMapping> typeMappings = null)
    {
      joinAction = joinAction ?? (sql => sql.Append(", "));
      for (var i = 0; i < items.Count; i++)
      {
        if (i > 0)
          joinAction(Sql);
        generationAction(items[i]);
      }
    }

    private void GenerateList<T>(IReadOnlyList<T> items, Action<IRelationalCommandBuilder> joinAction) where T : Expression =>
      GenerateList(items, e => Visit(e), joinAction);

    public virtual Expression VisitTable(TableExpression tableExpression)
    {
      Sql.Append(SqlGenerator.DelimitIdentifier(tableExpression.Table, tableExpression.Schema)).Append(AliasSeparator).Append(SqlGenerator.DelimitIdentifier(tableExpression.Alias));
      return tableExpression;
    }

    public virtual Expression VisitFromSql(FromSqlExpression fromSqlExpression)
    {
      Sql.AppendLine("(");
      using (Sql.Indent())
        Sql.AppendLines(fromSqlExpression.Sql);
      Sql.Append(")").Append(AliasSeparator).Append(SqlGenerator.DelimitIdentifier(fromSqlExpression.Alias));
      return fromSqlExpression;
    }

    public virtual Expression VisitCrossJoin(CrossJoinExpression crossJoinExpression)
    {
      Sql.Append("CROSS JOIN ");
      Visit(crossJoinExpression.TableExpression);
      return crossJoinExpression;
    }

    public virtual Expression VisitCrossJoinLateral(CrossJoinLateralExpression crossJoinLateralExpression)
    {
      Sql.Append("CROSS JOIN LATERAL ");
      Visit(crossJoinLateralExpression.TableExpression);
      return crossJoinLateralExpression;
    }

    public virtual Expression VisitInnerJoin(InnerJoinExpression innerJoinExpression)
    {
      Sql.Append("INNER JOIN ");
      Visit(innerJoinExpression.TableExpression);
      Sql.Append(" ON ");
      Visit(innerJoinExpression.Predicate);
      return innerJoinExpression;
    }

    public virtual Expression VisitLeftOuterJoin(LeftOuterJoinExpression leftOuterJoinExpression)
    {
      Sql.Append("LEFT JOIN ");
      Visit(leftOuterJoinExpression.TableExpression);
      Sql.Append(" ON ");
      Visit(leftOuterJoinExpression.Predicate);
      return leftOuterJoinExpression;
    }

    public virtual Expression VisitColumn(ColumnExpression columnExpression)
    {
      Sql.Append(SqlGenerator.DelimitIdentifier(columnExpression.TableAlias)).Append(".").Append(SqlGenerator.DelimitIdentifier(columnExpression.Name));
      return columnExpression;
    }

    public virtual Expression VisitColumnReference(ColumnReferenceExpression columnReferenceExpression)
    {
      Sql.Append(SqlGenerator.DelimitIdentifier(columnReferenceExpression.Table.Alias)).Append(".").Append(SqlGenerator.DelimitIdentifier(columnReferenceExpression.Name));
      return columnReferenceExpression;
    }

    public virtual Expression VisitAlias(AliasExpression aliasExpression)
    {
      Visit(aliasExpression.Expression);
      if (aliasExpression.Alias != null)
        Sql.Append(AliasSeparator).Append(SqlGenerator.DelimitIdentifier(aliasExpression.Alias));
      return aliasExpression;
    }

    public virtual Expression VisitIsNull(IsNullExpression isNullExpression)
    {
      Visit(isNullExpression.Operand);
      Sql.Append(" IS NULL");
      return isNullExpression;
    }

    protected virtual Expression VisitIsNotNull(IsNullExpression isNotNullExpression)
    {
      Visit(isNotNullExpression.Operand);
      Sql.Append(" IS NOT NULL");
      return isNotNullExpression;
    }

    public virtual Expression VisitLike(LikeExpression likeExpression)
    {
      Visit(likeExpression.Match);
      Sql.Append(" LIKE ");
      Visit(likeExpression.Pattern);
      if (likeExpression.EscapeChar != null)
      {
        Sql.Append(" ESCAPE ");
        Visit(likeExpression.EscapeChar);
      }
      return likeExpression;
    }

    public virtual Expression VisitExists(ExistsExpression existsExpression)
    {
      Sql.Append("EXISTS (");
      using (Sql.Indent())
        Visit(existsExpression.Subquery);
      Sql.Append(")");
      return existsExpression;
    }

    public virtual Expression VisitIn(InExpression inExpression)
    {
      GenerateIn(inExpression);
      return inExpression;
    }

    /// <summary>
    /// In this stub an empty Values list is written as IN (), and null values stay inside the list.
    /// EF Core writes 1 = 0 for an empty list and moves null values into a separate IS NULL test
    /// joined with OR.
    /// </summary>
    protected virtual void GenerateIn(InExpression inExpression, bool negated = false)
    {
      Visit(inExpression.Operand);
      Sql.Append(negated ? " NOT IN (" : " IN (");
      if (inExpression.Values != null)
        GenerateList(inExpression.Values);
      else
        Visit(inExpression.SubQuery);
      Sql.Append(")");
    }

    protected virtual Expression VisitNotIn(InExpression inExpression)
    {
      GenerateIn(inExpression, true);
      return inExpression;
    }

    public virtual Expression VisitSqlFunction(SqlFunctionExpression sqlFunctionExpression)
    {
      if (sqlFunctionExpression.Instance != null)
      {
        Visit(sqlFunctionExpression.Instance);
        Sql.Append(".");
      }
      else if (!string.IsNullOrWhiteSpace(sqlFunctionExpression.Schema))
        Sql.Append(SqlGenerator.DelimitIdentifier(sqlFunctionExpression.Schema)).Append(".");
      Sql.Append(sqlFunctionExpression.FunctionName);
      Sql.Append("(");
      GenerateList(sqlFunctionExpression.Arguments);
      Sql.Append(")");
      return sqlFunctionExpression;
    }

    public virtual Expression VisitStringCompare(StringCompareExpression stringCompareExpression)
    {
      Visit(stringCompareExpression.Left);
      Sql.Append(GenerateOperator(stringCompareExpression.Operator, stringCompareExpression.Left, stringCompareExpression.Right));
      Visit(stringCompareExpression.Right);
      return stringCompareExpression;
    }

    public virtual Expression VisitExplicitCast(ExplicitCastExpression explicitCastExpression)
    {
      Sql.Append("CAST(");
      Visit(explicitCastExpression.Operand);
      Sql.Append(" AS ");
      var mapping = Dependencies.RelationalTypeMapper.FindMapping(explicitCastExpression.Type);
      if (mapping == null)
        throw new InvalidOperationException("No type mapping for " + explicitCastExpression.Type.Name + ".");
      Sql.Append(mapping.StoreType);
      Sql.Append(")");
      return explicitCastExpression;
    }

    public virtual Expression VisitPropertyParameter(PropertyParameterExpression propertyParameterExpression)
    {
      var parameterName = SqlGenerator.GenerateParameterName(propertyParameterExpression.PropertyParameterName);
      if (Sql.ParameterBuilder.Parameters.All(p => p.InvariantName != propertyParameterExpression.PropertyParameterName))
        Sql.AddParameter(propertyParameterExpression.PropertyParameterName, parameterName, propertyParameterExpression.Property);
      Sql.Append(parameterName);
      return propertyParameterExpression;
    }

    public virtual Expression VisitSqlFragment(SqlFragmentExpression sqlFragmentExpression)
    {
      Sql.Append(sqlFragmentExpression.Sql);
      return sqlFragmentExpression;
    }

    public virtual Expression VisitCase(CaseExpression caseExpression)
    {
      Sql.Append("CASE");
      if (caseExpression.Operand != null)
      {
        Sql.Append(" ");
        Visit(caseExpression.Operand);
      }
      using (Sql.Indent())
      {
        foreach (var whenClause in caseExpression.WhenClauses)
        {
          Sql.AppendLine().Append("WHEN ");
          Visit(whenClause.Test);
          Sql.Append(" THEN ");
          Visit(whenClause.Result);
        }
        if (caseExpression.ElseResult != null)
        {
          Sql.AppendLine().Append("ELSE ");
          Visit(caseExpression.ElseResult);
        }
      }
      Sql.AppendLine().Append("END");
      return caseExpression;
    }

    protected override Expression VisitConditional(ConditionalExpression conditionalExpression)
    {
      Sql.AppendLine("CASE");
      using (Sql.Indent())
      {
        Sql.Append("WHEN ");
        Visit(conditionalExpression.Test);
        Sql.AppendLine().Append("THEN ");
        Visit(conditionalExpression.IfTrue);
        Sql.Append(" ELSE ");
        Visit(conditionalExpression.IfFalse);
        Sql.AppendLine();
      }
      Sql.Append("END");
      return conditionalExpression;
    }

    protected override Expression VisitBinary(BinaryExpression binaryExpression)
    {
      if (binaryExpression.NodeType == ExpressionType.Coalesce)
      {
        Sql.Append("COALESCE(");
        Visit(binaryExpression.Left);
        Sql.Append(", ");
        Visit(binaryExpression.Right);
        Sql.Append(")");
        return binaryExpression;
      }
      var needParens = binaryExpression.Left is BinaryExpression;
      if (needParens)
        Sql.Append("(");
      Visit(binaryExpression.Left);
      if (needParens)
        Sql.Append(")");
      Sql.Append(GenerateOperator(binaryExpression.NodeType, binaryExpression.Left, binaryExpression.Right));
      needParens = binaryExpression.Right is BinaryExpression;
      if (needParens)
        Sql.Append("(");
      Visit(binaryExpression.Right);
      if (needParens)
        Sql.Append(")");
      return binaryExpression;
    }

    protected virtual string GenerateOperator(Expression expression) =>
      expression is BinaryExpression binary ? GenerateOperator(binary.NodeType, binary.Left, binary.Right) : GenerateOperator(expression.NodeType, expression, expression);

    protected virtual string GenerateOperator(ExpressionType op, Expression left, Expression right)
    {
      if (op == ExpressionType.Add && (left.Type == typeof(string) || right.Type == typeof(string)))
        return " || ";
      return OperatorMap.TryGetValue(op, out var s) ? s : throw new NotSupportedException("Operator " + op + " is not supported.");
    }

    protected override Expression VisitUnary(UnaryExpression unaryExpression)
    {
      switch (unaryExpression.NodeType)
      {
        case ExpressionType.Not:
          if (unaryExpression.Operand is IsNullExpression isNull)
            return VisitIsNotNull(isNull);
          if (unaryExpression.Operand is InExpression inExpression)
            return VisitNotIn(inExpression);
          Sql.Append("NOT (");
          Visit(unaryExpression.Operand);
          Sql.Append(")");
          return unaryExpression;
        case ExpressionType.Negate:
          Sql.Append("-");
          Visit(unaryExpression.Operand);
          return unaryExpression;
        case ExpressionType.Convert:
          Visit(unaryExpression.Operand);
          return unaryExpression;
      }
      return base.VisitUnary(unaryExpression);
    }

    protected override Expression VisitConstant(ConstantExpression constantExpression)
    {
      var value = constantExpression.Value;
      Sql.Append(value == null ? "NULL" : GetTypeMapping(value).GenerateSqlLiteral(value));
      return constantExpression;
    }

    protected override Expression VisitParameter(ParameterExpression parameterExpression)
    {
      var parameterName = SqlGenerator.GenerateParameterName(parameterExpression.Name);
      if (Sql.ParameterBuilder.Parameters.All(p => p.InvariantName != parameterExpression.Name))
      {
        ParameterValues.TryGetValue(parameterExpression.Name, out var value);
        var mapping = value != null ? GetTypeMapping(value) : Dependencies.RelationalTypeMapper.FindMapping(parameterExpression.Type);
        Sql.AddParameter(parameterExpression.Name, parameterName, mapping, true);
      }
      Sql.Append(parameterName);
      return parameterExpression;
    }

    protected override Expression VisitExtension(Expression node)
    {
      if (node is NullableExpression nullable)
        return Visit(nullable.Operand);
      return base.VisitExtension(node);
    }

    protected virtual RelationalTypeMapping GetTypeMapping(object value) =>
      Dependencies.RelationalTypeMapper.FindMapping(value.GetType()) ?? throw new InvalidOperationException("No type mapping for " + value.GetType().Name + ".");

    protected override Exception CreateUnhandledItemException<T>(T unhandledItem, string visitMethod) =>
      new NotImplementedException("The expression " + unhandledItem + " (" + visitMethod + ") is not supported.");
  }

  public abstract class QuerySqlGeneratorFactoryBase : IQuerySqlGeneratorFactory
  {
    protected QuerySqlGeneratorFactoryBase(QuerySqlGeneratorDependencies dependencies)
    {
      Dependencies = dependencies;
    }

    protected virtual QuerySqlGeneratorDependencies Dependencies { get; }
    public abstract IQuerySqlGenerator CreateDefault(SelectExpression selectExpression);
    /// <summary>
    /// The sql and arguments parameters are ignored, and the default generator for the select is
    /// returned, so the given SQL text never reaches the output. EF Core's base factory returns a
    /// generator that emits that SQL text together with its arguments.
    /// </summary>
    public virtual IQuerySqlGenerator CreateFromSql(SelectExpression selectExpression, string sql, Expression arguments) => CreateDefault(selectExpression);
  }
}
