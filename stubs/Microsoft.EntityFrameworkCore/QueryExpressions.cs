/* Stand-in for EF Core 2.2 relational query expressions (Microsoft.EntityFrameworkCore.Query.Expressions):
   the select expression with its tables, projection, predicate, ordering and paging, and the SQL nodes it
   holds. Each node hands itself to an ISqlExpressionVisitor. Only what the DB2 provider calls; not EF Core
   itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Storage;
using Remotion.Linq.Clauses;
using Remotion.Linq.Parsing;

namespace Microsoft.EntityFrameworkCore.Query.Expressions
{
  /* Base of the SQL nodes: visited through ISqlExpressionVisitor when the visitor is one, else as an
     extension node. */
  public abstract class SqlNodeExpression : Expression
  {
    public override ExpressionType NodeType => ExpressionType.Extension;

    protected override Expression Accept(ExpressionVisitor visitor) =>
      visitor is ISqlExpressionVisitor sql ? AcceptSql(sql) ?? base.Accept(visitor) : base.Accept(visitor);

    // A node that dispatches in its own Accept (a provider's node) has no SQL visit here: null
    // sends it to the plain extension visit.
    protected virtual Expression AcceptSql(ISqlExpressionVisitor visitor) => null;

    /// <summary>
    /// Nodes that do not override this keep their children unvisited, so a plain ExpressionVisitor
    /// cannot rewrite the operands of, for example, LikeExpression, InExpression or CaseExpression
    /// here. EF Core's nodes visit and rebuild their children.
    /// </summary>
    protected override Expression VisitChildren(ExpressionVisitor visitor) => this;
  }

  public abstract class TableExpressionBase : SqlNodeExpression
  {
    protected TableExpressionBase(IQuerySource querySource, string alias)
    {
      QuerySource = querySource;
      Alias = alias;
    }

    public override Type Type => typeof(object);
    public virtual IQuerySource QuerySource { get; set; }
    public virtual string Alias { get; set; }
  }

  public class TableExpression : TableExpressionBase
  {
    public TableExpression(string table, string schema, string alias, IQuerySource querySource)
      : base(querySource, alias)
    {
      Table = table;
      Schema = schema;
    }

    public virtual string Table { get; }
    public virtual string Schema { get; }
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitTable(this);
    public override string ToString() => (Schema != null ? Schema + "." : string.Empty) + Table + " " + Alias;
  }

  public class FromSqlExpression : TableExpressionBase
  {
    public FromSqlExpression(string sql, Expression arguments, string alias, IQuerySource querySource)
      : base(querySource, alias)
    {
      Sql = sql;
      Arguments = arguments;
    }

    public virtual string Sql { get; }
    public virtual Expression Arguments { get; }
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitFromSql(this);
  }

  public abstract class JoinExpressionBase : TableExpressionBase
  {
    protected JoinExpressionBase(TableExpressionBase tableExpression)
      : base(tableExpression.QuerySource, tableExpression.Alias)
    {
      TableExpression = tableExpression;
    }

    public virtual TableExpressionBase TableExpression { get; }
  }

  public abstract class PredicateJoinExpressionBase : JoinExpressionBase
  {
    protected PredicateJoinExpressionBase(TableExpressionBase tableExpression)
      : base(tableExpression)
    {
    }

    public virtual Expression Predicate { get; set; }
  }

  public class CrossJoinExpression : JoinExpressionBase
  {
    public CrossJoinExpression(TableExpressionBase tableExpression) : base(tableExpression) { }
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitCrossJoin(this);
  }

  public class CrossJoinLateralExpression : JoinExpressionBase
  {
    public CrossJoinLateralExpression(TableExpressionBase tableExpression) : base(tableExpression) { }
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitCrossJoinLateral(this);
  }

  public class InnerJoinExpression : PredicateJoinExpressionBase
  {
    public InnerJoinExpression(TableExpressionBase tableExpression) : base(tableExpression) { }
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitInnerJoin(this);
  }

  public class LeftOuterJoinExpression : PredicateJoinExpressionBase
  {
    public LeftOuterJoinExpression(TableExpressionBase tableExpression) : base(tableExpression) { }
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitLeftOuterJoin(this);
  }

  public class ColumnExpression : SqlNodeExpression
  {
    private readonly Type type;

    public ColumnExpression(string name, IProperty property, TableExpressionBase tableExpression)
      : this(name, property?.ClrType ?? typeof(object), tableExpression)
    {
      Property = property;
    }

    public ColumnExpression(string name, Type type, TableExpressionBase tableExpression)
    {
      Name = name;
      this.type = type;
      Table = tableExpression;
    }

    public virtual string Name { get; }
    public virtual IProperty Property { get; }
    public virtual TableExpressionBase Table { get; }
    public virtual string TableAlias => Table?.Alias;
    public virtual bool IsNullable => Property?.IsNullable ?? true;
    public override Type Type => type;
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitColumn(this);
    public override string ToString() => TableAlias + "." + Name;
  }

  public class ColumnReferenceExpression : SqlNodeExpression
  {
    public ColumnReferenceExpression(Expression expression, TableExpressionBase tableExpression)
      : this(expression is AliasExpression a ? a.Alias : expression is ColumnExpression c ? c.Name : ((ColumnReferenceExpression)expression).Name, expression, tableExpression)
    {
    }

    private ColumnReferenceExpression(string name, Expression expression, TableExpressionBase tableExpression)
    {
      Name = name;
      Expression = expression;
      Table = tableExpression;
    }

    public virtual string Name { get; }
    public virtual Expression Expression { get; }
    public virtual TableExpressionBase Table { get; }
    public override Type Type => Expression.Type;
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitColumnReference(this);
  }

  public class AliasExpression : SqlNodeExpression
  {
    public AliasExpression(string alias, Expression expression)
    {
      Alias = alias;
      Expression = expression;
    }

    public virtual string Alias { get; }
    public virtual Expression Expression { get; }
    public override Type Type => Expression.Type;
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitAlias(this);

    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      var e = visitor.Visit(Expression);
      return e != Expression ? new AliasExpression(Alias, e) : this;
    }
  }

  public class IsNullExpression : SqlNodeExpression
  {
    public IsNullExpression(Expression operand)
    {
      Operand = operand;
    }

    public virtual Expression Operand { get; }
    public override Type Type => typeof(bool);
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitIsNull(this);

    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      var e = visitor.Visit(Operand);
      return e != Operand ? new IsNullExpression(e) : this;
    }
  }

  public class LikeExpression : SqlNodeExpression
  {
    public LikeExpression(Expression match, Expression pattern)
      : this(match, pattern, null)
    {
    }

    public LikeExpression(Expression match, Expression pattern, Expression escapeChar)
    {
      Match = match;
      Pattern = pattern;
      EscapeChar = escapeChar;
    }

    public virtual Expression Match { get; }
    public virtual Expression Pattern { get; }
    public virtual Expression EscapeChar { get; }
    public override Type Type => typeof(bool);
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitLike(this);
  }

  public class InExpression : SqlNodeExpression
  {
    public InExpression(Expression operand, IReadOnlyList<Expression> values)
    {
      Operand = operand;
      Values = values;
    }

    public InExpression(Expression operand, SelectExpression subQuery)
    {
      Operand = operand;
      SubQuery = subQuery;
    }

    public virtual Expression Operand { get; }
    public virtual IReadOnlyList<Expression> Values { get; }
    public virtual SelectExpression SubQuery { get; }
    public override Type Type => typeof(bool);
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitIn(this);
  }

  public class ExistsExpression : SqlNodeExpression
  {
    public ExistsExpression(SelectExpression subquery)
    {
      Subquery = subquery;
    }

    public virtual SelectExpression Subquery { get; }
    public override Type Type => typeof(bool);
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitExists(this);
  }

  public class ExplicitCastExpression : SqlNodeExpression
  {
    private readonly Type type;

    public ExplicitCastExpression(Expression operand, Type type)
    {
      Operand = operand;
      this.type = type;
    }

    public virtual Expression Operand { get; }
    public override Type Type => type;
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitExplicitCast(this);
  }

  public class SqlFunctionExpression : SqlNodeExpression
  {
    private readonly Type type;

    public SqlFunctionExpression(string functionName, Type returnType)
      : this(functionName, returnType, Enumerable.Empty<Expression>())
    {
    }

    public SqlFunctionExpression(string functionName, Type returnType, IEnumerable<Expression> arguments)
      : this(null, functionName, null, returnType, arguments)
    {
    }

    public SqlFunctionExpression(string functionName, Type returnType, string schema, IEnumerable<Expression> arguments)
      : this(null, functionName, schema, returnType, arguments)
    {
    }

    public SqlFunctionExpression(Expression instance, string functionName, Type returnType, IEnumerable<Expression> arguments)
      : this(instance, functionName, null, returnType, arguments)
    {
    }

    private SqlFunctionExpression(Expression instance, string functionName, string schema, Type returnType, IEnumerable<Expression> arguments)
    {
      Instance = instance;
      FunctionName = functionName;
      Schema = schema;
      type = returnType;
      Arguments = arguments.ToList();
    }

    public virtual string FunctionName { get; }
    public virtual string Schema { get; }
    public virtual Expression Instance { get; }
    public virtual IReadOnlyList<Expression> Arguments { get; }
    public override Type Type => type;
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitSqlFunction(this);

    protected override Expression VisitChildren(ExpressionVisitor visitor)
    {
      var args = Arguments.Select(visitor.Visit).ToList();
      var instance = Instance != null ? visitor.Visit(Instance) : null;
      return args.SequenceEqual(Arguments) && instance == Instance ? this : new SqlFunctionExpression(instance, FunctionName, Schema, type, args);
    }
  }

  public class SqlFragmentExpression : SqlNodeExpression
  {
    public SqlFragmentExpression(string sql)
    {
      Sql = sql;
    }

    public virtual string Sql { get; }
    public override Type Type => typeof(object);
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitSqlFragment(this);
  }

  public class StringCompareExpression : SqlNodeExpression
  {
    public StringCompareExpression(ExpressionType op, Expression left, Expression right)
    {
      Operator = op;
      Left = left;
      Right = right;
    }

    public virtual ExpressionType Operator { get; }
    public virtual Expression Left { get; }
    public virtual Expression Right { get; }
    public override Type Type => typeof(bool);
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitStringCompare(this);
  }

  public class PropertyParameterExpression : SqlNodeExpression
  {
    public PropertyParameterExpression(string name, IProperty property)
    {
      Name = name;
      Property = property;
    }

    public virtual string Name { get; }
    public virtual IProperty Property { get; }
    public virtual string PropertyParameterName => Name + "_" + Property.Name;
    public override Type Type => Property.ClrType;
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitPropertyParameter(this);
  }

  public class CaseWhenClause
  {
    public CaseWhenClause(Expression test, Expression result)
    {
      Test = test;
      Result = result;
    }

    public virtual Expression Test { get; }
    public virtual Expression Result { get; }
  }

  public class CaseExpression : SqlNodeExpression
  {
    public CaseExpression(IReadOnlyList<CaseWhenClause> whenClauses)
      : this(null, whenClauses, null)
    {
    }

    public CaseExpression(IReadOnlyList<CaseWhenClause> whenClauses, Expression elseResult)
      : this(null, whenClauses, elseResult)
    {
    }

    public CaseExpression(Expression operand, IReadOnlyList<CaseWhenClause> whenClauses, Expression elseResult)
    {
      Operand = operand;
      WhenClauses = whenClauses;
      ElseResult = elseResult;
    }

    public virtual Expression Operand { get; }
    public virtual IReadOnlyList<CaseWhenClause> WhenClauses { get; }
    public virtual Expression ElseResult { get; }
    public override Type Type => WhenClauses.Count > 0 ? WhenClauses[0].Result.Type : ElseResult?.Type ?? typeof(object);
    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitCase(this);
  }

  public class NullableExpression : Expression
  {
    public NullableExpression(Expression operand)
    {
      Operand = operand;
    }

    public virtual Expression Operand { get; }
    public override ExpressionType NodeType => ExpressionType.Extension;
    public override Type Type => Operand.Type.IsValueType && Nullable.GetUnderlyingType(Operand.Type) == null ? typeof(Nullable<>).MakeGenericType(Operand.Type) : Operand.Type;
    public override bool CanReduce => true;
    public override Expression Reduce() => Operand;
    protected override Expression VisitChildren(ExpressionVisitor visitor) => this;
  }

  public sealed class SelectExpressionDependencies
  {
    public SelectExpressionDependencies(IQuerySqlGeneratorFactory querySqlGeneratorFactory)
    {
      QuerySqlGeneratorFactory = querySqlGeneratorFactory;
    }

    public IQuerySqlGeneratorFactory QuerySqlGeneratorFactory { get; }
  }

  /* SELECT [DISTINCT] projection FROM tables WHERE predicate GROUP BY ... HAVING ... ORDER BY ... with
     offset and limit; also a table source (subquery) of an outer select when aliased. */
  public class SelectExpression : TableExpressionBase
  {
    private readonly List<Expression> projection = new List<Expression>();
    private readonly List<TableExpressionBase> tables = new List<TableExpressionBase>();
    private readonly List<Ordering> orderBy = new List<Ordering>();
    private readonly List<Expression> groupBy = new List<Expression>();
    private readonly Dictionary<System.Reflection.MemberInfo, Expression> memberInfoProjection = new Dictionary<System.Reflection.MemberInfo, Expression>();

    public SelectExpression(SelectExpressionDependencies dependencies, RelationalQueryCompilationContext queryCompilationContext)
      : base(null, null)
    {
      Dependencies = dependencies;
      QueryCompilationContext = queryCompilationContext;
    }

    public SelectExpression(SelectExpressionDependencies dependencies, RelationalQueryCompilationContext queryCompilationContext, string alias)
      : base(null, alias)
    {
      Dependencies = dependencies;
      QueryCompilationContext = queryCompilationContext;
    }

    protected virtual SelectExpressionDependencies Dependencies { get; }
    protected virtual RelationalQueryCompilationContext QueryCompilationContext { get; }
    public override Type Type => projection.Count == 1 ? projection[0].Type : typeof(object);
    public virtual IReadOnlyList<Expression> Projection => projection;
    public virtual IReadOnlyList<TableExpressionBase> Tables => tables;
    public virtual IReadOnlyList<Ordering> OrderBy => orderBy;
    public virtual IReadOnlyList<Expression> GroupBy => groupBy;
    public virtual Expression Predicate { get; set; }
    public virtual Expression Having { get; set; }
    public virtual Expression Limit { get; set; }
    public virtual Expression Offset { get; set; }
    public virtual bool IsDistinct { get; set; }
    public virtual bool IsProjectStar { get; set; }
    public virtual TableExpressionBase ProjectStarTable { get; set; }

    public virtual void AddTable(TableExpressionBase tableExpression) => tables.Add(tableExpression);
    public virtual void ClearTables() => tables.Clear();
    public virtual int AddToProjection(Expression expression, bool resetProjectStar = true)
    {
      if (resetProjectStar)
        IsProjectStar = false;
      // An equal expression that is already projected is added again under a new index. EF Core
      // instead returns the index of the matching projected expression.
      projection.Add(expression);
      return projection.Count - 1;
    }

    // The property's column of the table that the query source reads (the first table when none
    // is bound to it).
    public virtual int AddToProjection(IProperty property, IQuerySource querySource)
    {
      TableExpressionBase table = tables.FirstOrDefault(t => t.QuerySource == querySource) ?? tables.FirstOrDefault();
      return AddToProjection(new ColumnExpression(property.Relational().ColumnName, property, table));
    }

    public virtual void SetProjectionExpression(Expression expression)
    {
      projection.Clear();
      AddToProjection(expression);
    }

    public virtual void SetProjectionForMemberInfo(System.Reflection.MemberInfo memberInfo, Expression projection)
    {
      memberInfoProjection[memberInfo] = projection;
    }

    public virtual Expression GetProjectionForMemberInfo(System.Reflection.MemberInfo memberInfo) =>
      memberInfoProjection.TryGetValue(memberInfo, out var expression) ? expression : null;

    // SELECT * of a subquery becomes its own projection list.
    public virtual void ExplodeStarProjection()
    {
      if (IsProjectStar && ProjectStarTable is SelectExpression subquery)
      {
        // Adds the subquery's own expressions, not references to them through the subquery's
        // alias, as EF Core adds.
        foreach (var expression in subquery.Projection)
          projection.Add(expression);
      }
      IsProjectStar = false;
    }

    public virtual void RemoveRangeFromProjection(int index)
    {
      if (index < projection.Count)
        projection.RemoveRange(index, projection.Count - index);
    }

    // Moves this select into a subquery "t" and makes the subquery the only table of this one.
    public virtual SelectExpression PushDownSubquery()
    {
      // The subquery is always aliased t here. EF Core picks an alias not yet used in the query,
      // such as t0 when t is taken.
      var subquery = new SelectExpression(Dependencies, QueryCompilationContext, "t");
      foreach (var table in tables)
        subquery.AddTable(table);
      foreach (var expression in projection)
        subquery.AddToProjection(expression);
      foreach (var ordering in orderBy)
        subquery.AddToOrderBy(ordering);
      foreach (var expression in groupBy)
        subquery.AddToGroupBy(new[] { expression });
      subquery.Predicate = Predicate;
      subquery.Having = Having;
      subquery.Limit = Limit;
      subquery.Offset = Offset;
      subquery.IsDistinct = IsDistinct;
      subquery.IsProjectStar = IsProjectStar || projection.Count == 0;
      subquery.ProjectStarTable = ProjectStarTable;
      tables.Clear();
      projection.Clear();
      orderBy.Clear();
      groupBy.Clear();
      Predicate = null;
      Having = null;
      Limit = null;
      Offset = null;
      IsDistinct = false;
      tables.Add(subquery);
      IsProjectStar = true;
      ProjectStarTable = subquery;
      return subquery;
    }

    public virtual void ReplaceProjection(IEnumerable<Expression> expressions)
    {
      projection.Clear();
      projection.AddRange(expressions);
    }

    public virtual void ClearProjection() => projection.Clear();
    public virtual Ordering AddToOrderBy(Ordering ordering)
    {
      orderBy.Add(ordering);
      return ordering;
    }

    public virtual void PrependToOrderBy(IEnumerable<Ordering> orderings) => orderBy.InsertRange(0, orderings.ToList());

    [Obsolete]
    public virtual void ReplaceOrderBy(IEnumerable<Ordering> orderings)
    {
      var list = orderings.ToList();
      orderBy.Clear();
      orderBy.AddRange(list);
    }

    // The orderings of a single subquery table move to this select.
    public virtual void LiftOrderBy()
    {
      if (tables.Count == 1 && tables[0] is SelectExpression subquery && subquery.OrderBy.Count > 0)
      {
        orderBy.AddRange(subquery.OrderBy);
        subquery.ClearOrderBy();
      }
    }

    public virtual void ClearOrderBy() => orderBy.Clear();
    public virtual void AddToGroupBy(Expression[] groupingExpressions) => groupBy.AddRange(groupingExpressions);

    public virtual void AddToPredicate(Expression predicate) =>
      Predicate = Predicate == null ? predicate : Expression.AndAlso(Predicate, predicate);

    public virtual InnerJoinExpression AddInnerJoin(TableExpressionBase tableExpression)
    {
      var join = new InnerJoinExpression(tableExpression);
      tables.Add(join);
      return join;
    }

    public virtual LeftOuterJoinExpression AddLeftOuterJoin(TableExpressionBase tableExpression)
    {
      var join = new LeftOuterJoinExpression(tableExpression);
      tables.Add(join);
      return join;
    }

    public virtual CrossJoinExpression AddCrossJoin(TableExpressionBase tableExpression)
    {
      var join = new CrossJoinExpression(tableExpression);
      tables.Add(join);
      return join;
    }

    // A copy of this select under another alias, sharing its parts' expressions.
    public virtual SelectExpression Clone(string alias)
    {
      var clone = new SelectExpression(Dependencies, QueryCompilationContext, alias);
      foreach (var table in tables)
        clone.AddTable(table);
      foreach (var expression in projection)
        clone.AddToProjection(expression, false);
      foreach (var ordering in orderBy)
        clone.AddToOrderBy(ordering);
      clone.AddToGroupBy(groupBy.ToArray());
      clone.Predicate = Predicate;
      clone.Having = Having;
      clone.Limit = Limit;
      clone.Offset = Offset;
      clone.IsDistinct = IsDistinct;
      clone.IsProjectStar = IsProjectStar;
      clone.ProjectStarTable = ProjectStarTable;
      return clone;
    }

    public virtual IQuerySqlGenerator CreateDefaultQuerySqlGenerator() => Dependencies.QuerySqlGeneratorFactory.CreateDefault(this);

    protected override Expression AcceptSql(ISqlExpressionVisitor visitor) => visitor.VisitSelect(this);
    public override string ToString() => CreateDefaultQuerySqlGenerator().GenerateSql(new Dictionary<string, object>()).CommandText;
  }

  public interface ISelectExpressionFactory
  {
    SelectExpression Create(RelationalQueryCompilationContext queryCompilationContext);
    SelectExpression Create(RelationalQueryCompilationContext queryCompilationContext, string alias);
  }

  public class SelectExpressionFactory : ISelectExpressionFactory
  {
    public SelectExpressionFactory(SelectExpressionDependencies dependencies)
    {
      Dependencies = dependencies;
    }

    protected virtual SelectExpressionDependencies Dependencies { get; }
    public virtual SelectExpression Create(RelationalQueryCompilationContext queryCompilationContext) => new SelectExpression(Dependencies, queryCompilationContext);
    public virtual SelectExpression Create(RelationalQueryCompilationContext queryCompilationContext, string alias) => new SelectExpression(Dependencies, queryCompilationContext, alias);
  }
}
