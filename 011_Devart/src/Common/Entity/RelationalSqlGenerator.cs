/*
 * Translates an EF Core relational query expression tree into SQL text, extending the default
 * query SQL generator and also visiting provider-specific nodes (casts, typed values, functions,
 * LIKE, NULL, parameters, tables). GenerateSql stores the parameter values and builds the
 * null-comparison and IN visitors, then lets the base class walk the tree. During that walk
 * PrepareExpression runs those visitors over predicates, conditional tests and list items, and
 * disables caching once IN parameters were expanded. VisitSelect writes the SELECT statement
 * clause by clause, and VisitBinary rewrites boolean comparisons, logical operators and
 * nullable-column parameter equality before writing an operator or COALESCE.
 */
using Microsoft.EntityFrameworkCore.Query.Expressions;

namespace Devart.Common.Entity
{
  using System;
  using System.Collections.Generic;
  using Microsoft.EntityFrameworkCore.Query.Sql;
  using Microsoft.EntityFrameworkCore.Query.Expressions;
  using Microsoft.EntityFrameworkCore.Storage;
  using System.Linq;
  using System.Linq.Expressions;
  using Remotion.Linq.Clauses;
  using System.Data.Common.CommandTrees;

  internal abstract class RelationalSqlGenerator : Microsoft.EntityFrameworkCore.Query.Sql.DefaultQuerySqlGenerator, IEntityExpressionVisitor
  {
    /// <summary>
    /// Assigned only in GenerateSql and null before that, so the parameter lookups in VisitBinary
    /// and the parameter visitor depend on GenerateSql having run first.
    /// </summary>
    protected IReadOnlyDictionary<string, object> ParameterValues;
    private IRelationalTypeMapper _relationalTypeMapper;
    /// <summary>
    /// Null means the base class decides cacheability; PrepareExpression sets it to false when the
    /// IN visitor expanded parameters, and nothing here sets it back.
    /// </summary>
    private bool? _isCacheable = null;
    /// <summary>
    /// Created once by CreateCollector during construction; writes every FunctionExpression node.
    /// </summary>
    protected EdmFunctionGenerator Collector;
    /// <summary>
    /// Both visitors are rebuilt on each GenerateSql call so that they see that call's parameter
    /// values.
    /// </summary>
    private NullComparisonVisitor _nullComparisonVisitor;
    private InExpressionVisitor _inExpressionVisitor;

    /// <summary>
    /// Used for cast nodes, receiving the cast's primitive kind and the node itself.
    /// </summary>
    protected abstract void AppendNode(IRelationalCommandBuilder commandBuilder, object kind, IKindedValue expression);

    protected abstract ValueLiteralFormatter CreateColumnMapper();

    protected abstract NameTransformer CreateMemberMapper();

    protected abstract EdmFunctionGenerator CreateCollector();

    public override bool IsCacheable
    {
      get
      {
        // A false recorded by PrepareExpression overrides the base answer; otherwise the base
        // class decides.
        if (_isCacheable.HasValue)
          return _isCacheable.Value;
        else
          return base.IsCacheable;
      }
    }

    public override IRelationalCommand GenerateSql (IReadOnlyDictionary<string, object> parameterValues)
    {
      // Must be assigned before the visitors are created, because CreateNullabilityVisitor reads
      // ParameterValues.
      this.ParameterValues = parameterValues;
      _nullComparisonVisitor = new NullComparisonVisitor(parameterValues);
      _inExpressionVisitor = CreateNullabilityVisitor();
      // The base walk calls back into the overrides below, which append to Sql.
      return base.GenerateSql(parameterValues);
    }

    public override Expression Visit(Expression expression)
    {
      return base.Visit(expression);
    }

    protected override void GenerateProjection(Expression projection)
    {
      // GenerateList has already prepared the item and added parentheses for unaliased subqueries,
      // so the item is only visited here.
      Visit(projection);
    }

    public override Expression VisitSelect(SelectExpression selectExpression)
    {
      // This query flag makes the whole override fall back to the base SELECT generation.
      if (ProviderRegistry.GetQueryOptions().IsSet(QueryFlag.DefaultSelectGeneration))
        return base.VisitSelect(selectExpression);

      ArgumentValidator.ThrowIfNull(selectExpression, "selectExpression");

      IDisposable subQueryIndent = null;
      // A non-null alias marks a subquery, which is wrapped in parentheses and indented; an empty
      // alias still gets the parentheses but no alias name afterwards.
      if (selectExpression.Alias != null)
      {
        Sql.AppendLine("(");
        subQueryIndent = Sql.Indent();
      }

      Sql.Append("SELECT ");
      if (selectExpression.IsDistinct)
        Sql.Append("DISTINCT ");

      GenerateTop(selectExpression);

      // Tracks whether anything follows SELECT; with no star and no projection items the statement
      // becomes "SELECT 1", which keeps it valid.
      bool projectionAdded = false;
      if (selectExpression.IsProjectStar)
      {
        string tableAlias = selectExpression.ProjectStarTable.Alias;
        Sql.Append(SqlGenerator.DelimitIdentifier(tableAlias)).Append(".*");
        projectionAdded = true;
      }

      // With a star table aliased t and items a and b, the output is t.*, a, b, with identifiers
      // delimited by the SQL generator.
      if (selectExpression.Projection.Count > 0)
      {
        if (selectExpression.IsProjectStar)
          Sql.Append(", ");
        GenerateList<Expression>(selectExpression.Projection, GenerateProjection, null, null);
        projectionAdded = true;
      }

      if (!projectionAdded)
        Sql.Append("1");

      if (selectExpression.Tables.Count > 0)
      {
        Sql.AppendLine().Append("FROM ");
        // Tables are separated by a line break instead of the delimiter that GenerateList uses by
        // default.
        GenerateList((IReadOnlyList<Expression>) selectExpression.Tables, (IRelationalCommandBuilder sql) => sql.AppendLine());
      }
      else
        GeneratePseudoFromClause();

      if (selectExpression.Predicate != null)
        GeneratePredicate(selectExpression.Predicate);

      if (selectExpression.GroupBy.Count > 0)
      {
        Sql.AppendLine().Append("GROUP BY ");
        // Passing a null join action makes GenerateList separate the groupings with the provider's
        // parameter delimiter.
        GenerateList(selectExpression.GroupBy, (Action<IRelationalCommandBuilder>) null, (IReadOnlyList<RelationalTypeMapping>) null);
      }

      if (selectExpression.Having != null)
        GenerateHaving(selectExpression.Having);

      if (selectExpression.OrderBy.Count > 0)
      {
        Sql.AppendLine();
        GenerateOrderBy(selectExpression.OrderBy);
      }

      // GenerateTop writes nothing in this class, so any row limit comes from GenerateLimitOffset.
      GenerateLimitOffset(selectExpression);

      if (subQueryIndent != null)
      {
        // The indent is closed before the closing parenthesis, so the parenthesis lines up with
        // the outer query.
        subQueryIndent.Dispose();
        Sql.AppendLine().Append(")");
        if (selectExpression.Alias.Length > 0)
          Sql.Append(AliasSeparator).Append(SqlGenerator.DelimitIdentifier(selectExpression.Alias));
      }

      return selectExpression;
    }

    public override Expression VisitTable(Microsoft.EntityFrameworkCore.Query.Expressions.TableExpression tableExpression)
    {
      ArgumentValidator.ThrowIfNull(tableExpression, "tableExpression");
      // A null result leaves the table name unqualified.
      string schema = EntitySqlGenerationHelper.WrittenSchema(tableExpression.Schema);
      if (schema != null)
        Sql.Append(SqlGenerator.DelimitIdentifier(schema)).Append(".");
      string tableName = tableExpression.Table;
      Sql.Append(SqlGenerator.DelimitIdentifier(tableName)).Append(" ").Append(SqlGenerator.DelimitIdentifier(tableExpression.Alias));
      return tableExpression;
    }

    protected override void GenerateTop(SelectExpression selectExpression)
    {
    }

    public override Expression VisitColumn(ColumnExpression columnExpression)
    {
      return base.VisitColumn(columnExpression);
    }

    public override Expression VisitColumnReference(ColumnReferenceExpression columnReferenceExpression)
    {
      return base.VisitColumnReference(columnReferenceExpression);
    }

    protected override Expression VisitBinary(BinaryExpression expression)
    {
      Expression normalized = expression;
      // When a boolean constant comparison can be rewritten, the rewritten expression is visited
      // instead and none of the steps below run.
      if (SqlExpressionRewriter.TryRewriteBoolConstantComparison(expression, ref normalized))
        return Visit(normalized);

      SqlExpressionRewriter.IsBooleanLogicalWithFunction(expression);

      // x == true (in either operand order), where x is already a comparison, IN, LIKE or logical
      // node, writes just x; for example (a > b) == true becomes a > b. A false constant is left
      // untouched here.
      if (expression.NodeType == ExpressionType.Equal)
      {
        ConstantExpression constant = expression.Right as ConstantExpression;
        Expression otherExpression = expression.Left;
        if (constant == null)
        {
          constant = expression.Left as ConstantExpression;
          otherExpression = expression.Right;
        }
        if (constant != null)
        {
          if (constant.Type == typeof(bool) && constant.Value is bool && (bool)constant.Value
              && otherExpression.Type == typeof(bool))
          {
            if (ExpressionExtensions.IsAnyKind(otherExpression, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals,
              DbExpressionKind.GreaterThan, DbExpressionKind.GreaterThanOrEquals,
              DbExpressionKind.LessThan, DbExpressionKind.LessThanOrEquals,
              DbExpressionKind.In, DbExpressionKind.Like, DbExpressionKind.And, DbExpressionKind.Or, DbExpressionKind.Not }))
            {
              Visit(otherExpression);
              return otherExpression;
            }

            // For a NewInstance operand the constant is replaced by a typed Boolean value, so it
            // is written as a typed literal; the original operand order is kept.
            if (ExpressionExtensions.IsKind(otherExpression, DbExpressionKind.NewInstance))
            {
              var newExpression = ValueExpression.Create(constant.Value, PrimitiveTypeKind.Boolean,
                TypedExpression.DefaultSize, constant.Type);
              if (expression.Left == constant)
                expression = ExpressionFactory.Equal(newExpression, otherExpression);
              else
                expression = ExpressionFactory.Equal(otherExpression, newExpression);
            }
          }
        }
      }

      // Bitwise And/Or over two bool operands become AndAlso/OrElse, so they are written as
      // logical operators.
      if (expression.NodeType == ExpressionType.And || expression.NodeType == ExpressionType.Or)
      {
        if (expression.Left.Type == typeof(bool) && expression.Right.Type == typeof (bool))
        {
          expression = ExpressionFactory.MakeBinary(expression.NodeType == ExpressionType.And
            ? ExpressionType.AndAlso
            : ExpressionType.OrElse,
            expression.Left, expression.Right, expression.IsLiftedToNull, expression.Method, expression.Conversion);
        }
      }

      // Operands of the form c ? true : false become c, and c ? false : true become NOT c; the
      // node is rebuilt only when one side actually changed.
      if (expression.NodeType == ExpressionType.And || expression.NodeType == ExpressionType.AndAlso || expression.NodeType == ExpressionType.Or || expression.NodeType == ExpressionType.OrElse)
      {
        Expression newLeftExpr = RemoveFirstLastZeroOneFromBoolExpr(expression.Left as ConditionalExpression);
        Expression newRightExpr = RemoveFirstLastZeroOneFromBoolExpr(expression.Right as ConditionalExpression);
        if ((newLeftExpr != null && (object) newLeftExpr != expression.Left) ||
          (newRightExpr != null && (object) newRightExpr != expression.Right))
          expression = ExpressionFactory.MakeBinary(expression.NodeType,
            newLeftExpr ?? expression.Left, newRightExpr ?? expression.Right, expression.IsLiftedToNull, expression.Method, expression.Conversion);
      }

      // Only the order alias == parameter is checked: when the alias wraps a nullable column and
      // the parameter's value is null, the comparison is written as IS NULL, because col = NULL
      // never matches. A parameter that has no value falls through to normal output.
      if (expression.NodeType == ExpressionType.Equal)
      {
        TypedAliasExpression aliasExpression = expression.Left as TypedAliasExpression;
        ParameterExpression2 parameterExpr = expression.Right as ParameterExpression2;
        if (aliasExpression != null && parameterExpr != null)
        {
          TypedColumnExpression columnExpression = aliasExpression.Expression as TypedColumnExpression;
          if (columnExpression != null && columnExpression.IsNullable())
          {
            object paramValue;
            if (ParameterValues.TryGetValue(parameterExpr.ParameterName, out paramValue))
            {
              if (paramValue == null)
              {
                IsNullExpression isNullExpression = ExpressionFactory.IsNull(expression.Left);
                return Visit(isNullExpression);
              }
            }
          }
        }
      }

      return VisitBinaryNormalized(expression);
    }

    /// <summary>
    /// Coalesce is written as COALESCE(left, right), using the provider's delimiter and
    /// parenthesizing unaliased subqueries; every other operator is written through
    /// GenerateOperator and AppendOperator.
    /// </summary>
    private  Expression VisitBinaryNormalized(BinaryExpression expression)
    {
      if (expression.NodeType == ExpressionType.Coalesce)
      {
        Sql.Append("COALESCE(");
        VisitComplexCase(expression.Left);
        Sql.Append(ProviderRegistry.GetSqlOperatorFormat().GetPhysicalParametersDelimiter());
        VisitComplexCase(expression.Right);
        Sql.Append(")");
      }
      else
      {
        string @operator = GenerateOperator(expression);
        AppendOperator(@operator, expression.Left, expression.Right);
      }
      return expression;
    }


    /// <summary>
    /// Returns null for a null input, which callers use to mean that operand is not a conditional.
    /// When both branches are bool constants, the result depends only on IfTrue: true returns Test
    /// and false returns Not(Test); for example c ? false : true gives NOT c.
    /// </summary>
    private Expression RemoveFirstLastZeroOneFromBoolExpr(ConditionalExpression expression)
    {
      if (expression == null)
        return expression;
      ConstantExpression left = expression.IfTrue as ConstantExpression;
      ConstantExpression right = expression.IfFalse as ConstantExpression;
      if (left != null && right != null && left.Value is bool && right.Value is bool)
      {
        Expression result = expression.Test;
        if (!((bool) left.Value))
          result = Expression.Not(result);
        return result;
      }
      return expression;
    }

    public override Expression VisitStringCompare(StringCompareExpression expression)
    {
      return base.VisitStringCompare(expression);
    }

    /// <summary>
    /// An aliased expression that wraps an unaliased SELECT (casts stripped) is written as
    /// "(subquery) AS alias". VisitSelect adds no parentheses when the alias is null, so they are
    /// written here.
    /// </summary>
    public override Expression VisitAlias (AliasExpression aliasExpression)
    {
      if (string.IsNullOrEmpty(aliasExpression.Alias))
        return base.VisitAlias(aliasExpression);
      SelectExpression selectExpr = (ExpressionExtensions.StripCasts(aliasExpression.Expression) as SelectExpression);
      if (selectExpr != null && string.IsNullOrEmpty(selectExpr.Alias))
      {
        Sql.Append("(");
        Visit(selectExpr);
        Sql.Append(") AS " + SqlGenerator.DelimitIdentifier(aliasExpression.Alias));
        return aliasExpression;
      }
      return base.VisitAlias(aliasExpression);
    }

    protected override Expression VisitConditional(ConditionalExpression expression)
    {
      // The test goes through the same null and IN preparation as WHERE predicates before anything
      // is written.
      Expression test = PrepareExpression(expression.Test);
      expression = expression.Update(test, expression.IfTrue, expression.IfFalse);

      // CASE is written here only when a branch is an unaliased subquery; every other conditional
      // is handled by the base class. The output is CASE, then an indented WHEN test, THEN x ELSE
      // y, then END.
      if (IsSelectExpressionWithoutAlias(expression.IfTrue) || IsSelectExpressionWithoutAlias(expression.IfFalse))
      {
        Sql.AppendLine("CASE");
        using (Sql.Indent())
        {
          Sql.Append("WHEN ");
          Visit(expression.Test);
          Sql.AppendLine();
          Sql.Append("THEN ");
          ConstantExpression trueConstant = ExpressionExtensions.StripCasts(expression.IfTrue) as ConstantExpression;
          // Non-null boolean constant branches, including nullable ones, are written as typed
          // true/false literals; other branches go through VisitComplexCase, which parenthesizes
          // subqueries.
          if (trueConstant != null && trueConstant.Value != null &&
            ClrTypeHelpers.GetNonNullableType(trueConstant.Type) == typeof(bool))
            Sql.Append((bool)trueConstant.Value ? TypedTrueLiteral : TypedFalseLiteral);
          else
            VisitComplexCase(expression.IfTrue);

          Sql.Append(" ELSE ");
          ConstantExpression falseConstant = ExpressionExtensions.StripCasts(expression.IfFalse) as ConstantExpression;
          if (falseConstant != null && falseConstant.Value != null &&
            ClrTypeHelpers.GetNonNullableType(falseConstant.Type) == typeof(bool))
            Sql.Append((bool)falseConstant.Value ? TypedTrueLiteral : TypedFalseLiteral);
          else
            VisitComplexCase(expression.IfFalse);
          Sql.AppendLine();
        }
        Sql.Append("END");
        return expression;
      }
      else
        return base.VisitConditional(expression);
    }

    public override Expression VisitIn (InExpression inExpression)
    {
      return base.VisitIn(inExpression);
    }

    protected override void GenerateIn (InExpression expression, bool negated = false)
    {
      Visit(expression.Operand);

      if (negated)
      {
        Sql.Append(" NOT IN ");
      }
      else
      {
        Sql.Append(" IN ");
      }

      Sql.Append("(");
      if (expression.Values != null)
        GenerateList(expression.Values, (Action<IRelationalCommandBuilder>) null, (IReadOnlyList<RelationalTypeMapping>) null);
      else
        Visit(expression.SubQuery);
      Sql.Append(")");
    }

    /// <summary>
    /// Casts and nullable wrappers are removed first; both a null and an empty alias count as
    /// unaliased, and a null expression returns false.
    /// </summary>
    private bool IsSelectExpressionWithoutAlias(Expression expr)
    {
      if (expr == null)
        return false;
      expr = ExpressionExtensions.StripCastsAndNullable(expr);
      SelectExpression selectExpr;
      if ((selectExpr = (expr as SelectExpression)) != null)
        return string.IsNullOrEmpty(selectExpr.Alias);
      return false;
    }

    /// <summary>
    /// Parenthesizes an unaliased subquery so that it can appear as a scalar operand.
    /// </summary>
    private void VisitComplexCase(Expression expression)
    {
      bool isSelectExpressionWithoutAlias = IsSelectExpressionWithoutAlias(expression);
      if (isSelectExpressionWithoutAlias)
        Sql.Append("(");
      Visit(expression);
      if (isSelectExpressionWithoutAlias)
        Sql.Append(")");
    }

    /// <summary>
    /// Booleans are written as the numbers 1 and 0.
    /// </summary>
    protected override string TrueLiteral { get { return "1"; } }

    protected override string FalseLiteral { get { return "0"; } }

    Expression IEntityExpressionVisitor.Visit(CastExpression expression)
    {
      this.AppendNode(this.Sql, expression.PrimitiveKind(), (IKindedValue) expression);
      return expression;
    }

    Expression IEntityExpressionVisitor.Visit(ValueExpression constantExpr)
    {
      // A ValueExpression with a null value throws; non-null values are formatted by the formatter
      // from CreateColumnMapper.
      ArgumentValidator.ThrowIfNull(constantExpr, "constantExpr");
      if (constantExpr.Value == null)
        throw new NotImplementedException("Untyped NULL constant value is not supported.");
      Sql.Append(ExpressionHelper.FormatTypedValue(constantExpr));
      return constantExpr;
    }

    Expression IEntityExpressionVisitor.Visit(FunctionExpression function)
    {
      Collector.GenerateFunction(function);
      return function;
    }

    Expression IEntityExpressionVisitor.Visit(LikeExpression expression)
    {
      ArgumentValidator.ThrowIfNull(expression, "expression");
      BuildLike(expression);
      return expression;
    }

    Expression IEntityExpressionVisitor.Visit(NullExpression expression)
    {
      return GenerateNull(expression);
    }

    protected virtual Expression GenerateNull (NullExpression expression)
    {
      ArgumentValidator.ThrowIfNull(expression, "expression");
      Sql.Append("NULL");
      return expression;
    }

    /// <summary>
    /// The SQL parameter name is written at every occurrence, but the parameter is registered with
    /// the command only once per invariant name. Without its own mapping, the type mapper must be
    /// an EntityTypeMapper2 (otherwise the cast throws); when it finds no mapping either,
    /// NotSupportedException names the type and parameter.
    /// </summary>
    Expression IEntityExpressionVisitor.Visit(ParameterExpression2 expression)
    {
      ArgumentValidator.ThrowIfNull(expression, "expression");
      object arg;
      if (!ParameterValues.TryGetValue(expression.ParameterName, out arg))
        arg = (object) string.Empty;
      string sqlParameterName = SqlGenerator.GenerateParameterName(expression.ParameterName);
      this.Sql.Append(sqlParameterName);
      if (!Sql.ParameterBuilder.Parameters.Any((IRelationalParameter p) => p.InvariantName == expression.ParameterName))
      {
        DevartTypeMapping typeMapping = expression.Mapping ?? ((EntityTypeMapper2) _relationalTypeMapper).GetMappingForColumn((IKindedValue) expression);
        if (typeMapping == null)
          throw new NotSupportedException("Not supported type '" + expression.Type.FullName + "' of the parameter '" + expression.ParameterName + "'.");
        Sql.AddParameter(expression.ParameterName, sqlParameterName, typeMapping, true);
      }
      return expression;
    }

    Expression IEntityExpressionVisitor.Visit(TableExpression expression)
    {
      this.Sql.Append(SqlGenerator.DelimitIdentifier(expression.GetTableName(), expression.GetAlias()));
      return expression;
    }

    public IRelationalCommandBuilder GetCommandBuilder()
    {
      return this.Sql;
    }

    /// <summary>
    /// Storage is set first, then the literal formatter, the name transformer and the function
    /// collector; each comes from an abstract Create method.
    /// </summary>
    private void InitializeAfterSqlStorage (ProviderVersionBase storage)
    {
      ArgumentValidator.ThrowIfNull(storage, "storage");
      this.SetStorage(storage);
      this.SetExpressionHelper(this.CreateColumnMapper());
      this.SetMemberMapper(this.CreateMemberMapper());
      this.Collector = this.CreateCollector();
    }

    /// <summary>
    /// Doubles every embedded single quote and wraps the result in quotes, so it's becomes 'it''s'.
    /// </summary>
    public static string QuoteString (string value)
    {
      return "'" + value.Replace("'", "''") + "'";
    }

    /// <summary>
    /// The operator text is appended exactly as given, so any spacing must come from it; each side
    /// is parenthesized only when NeedsParentheses says so, for example a = (b + c).
    /// </summary>
    private IRelationalCommandBuilder AppendOperator (string op, Expression left, Expression right)
    {
      IRelationalCommandBuilder commandBuilder = this.GetSqlBuilder();
      bool needOpenParentheses = this.NeedsParentheses(left);
      if (needOpenParentheses)
        commandBuilder.Append("(");
      VisitExpressionTo(left, commandBuilder);
      if (needOpenParentheses)
        commandBuilder.Append(")");
      commandBuilder.Append(op);
      bool needCloseParentheses = this.NeedsParentheses(right);
      if (needCloseParentheses)
        commandBuilder.Append("(");
      VisitExpressionTo(right, commandBuilder);
      if (needCloseParentheses)
        commandBuilder.Append(")");
      return commandBuilder;
    }

    /// <summary>
    /// Casts are stripped first, then one alias layer; only constants, parameter references,
    /// properties and raw SQL fragments are written without parentheses.
    /// </summary>
    protected virtual bool NeedsParentheses (Expression value)
    {
      Expression unaliased = ExpressionExtensions.StripCasts(value);
      AliasExpression aliasExpression;
      if ((aliasExpression = unaliased as AliasExpression) != null)
        unaliased = aliasExpression.Expression;
      return !ExpressionExtensions.IsAnyKind(unaliased, new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference,
        DbExpressionKind.Property, DbExpressionKind.Sql });
    }

    protected void VisitObject (IRelationalCommandBuilder commandBuilder, object value)
    {
      Visit((Expression) value);
    }

    /// <summary>
    /// Writes argument [NOT] LIKE pattern, followed by ESCAPE e only when an escape exists and is
    /// not a Null-kind node.
    /// </summary>
    public virtual IRelationalCommandBuilder BuildLike (LikeExpression likeExpression)
    {
      IRelationalCommandBuilder commandBuilder = this.GetSqlBuilder();
      VisitExpressionTo(likeExpression.GetArgument(), commandBuilder);
      if (likeExpression.GetIsNegated())
        commandBuilder.Append(" NOT");
      AppendLikeKind(commandBuilder, likeExpression);
      VisitExpressionTo(likeExpression.GetPattern(), commandBuilder);
      if (likeExpression.GetEscape() != null && !ExpressionExtensions.IsKind(likeExpression.GetEscape(), DbExpressionKind.Null))
        AppendEscape(commandBuilder, likeExpression);
      return commandBuilder;
    }

    protected virtual void AppendLikeKind (IRelationalCommandBuilder commandBuilder, LikeExpression likeExpression)
    {
      // Only LevelKind.Low is mapped, to LIKE; any other kind throws InvalidOperationException.
      LevelKind likeKind = likeExpression.GetComparison();
      switch (likeKind)
      {
        case LevelKind.Low:
          commandBuilder.Append(" LIKE ");
          break;
        default:
          throw new InvalidOperationException("Unexpected LikeKind in SQL tree.");
      }
    }

    protected virtual void AppendEscape (IRelationalCommandBuilder commandBuilder, LikeExpression likeExpression)
    {
      commandBuilder.Append(" ESCAPE ");
      VisitExpressionTo(likeExpression.GetEscape(), commandBuilder);
    }

    protected IRelationalCommandBuilder GetSqlBuilder()
    {
      return Sql;
    }

    /// <summary>
    /// Output goes through Visit, which appends to Sql; callers pass GetSqlBuilder(), which returns
    /// that same builder.
    /// </summary>
    protected void VisitExpressionTo (Expression expression, IRelationalCommandBuilder commandBuilder)
    {
      Visit(expression);
    }

    public virtual int GetPrecedence { get { return -1; } }

    internal ProviderVersionBase GetStorage { get; private set; }

    private void SetStorage (ProviderVersionBase value)
    {
      this.GetStorage = value;
    }
    internal ValueLiteralFormatter ExpressionHelper { get; private set; }

    private void SetExpressionHelper (ValueLiteralFormatter value)
    {
      this.ExpressionHelper = value;
    }
    public NameTransformer GetMemberMapper { get; private set; }

    private void SetMemberMapper (NameTransformer value)
    {
      this.GetMemberMapper = value;
    }

    /// <summary>
    /// The base constructor runs first and InitializeAfterSqlStorage runs before any derived
    /// constructor body, so overrides of the Create methods cannot rely on fields that a derived
    /// constructor assigns.
    /// </summary>
    protected RelationalSqlGenerator (QuerySqlGeneratorDependencies services, SelectExpression selectExpression, ProviderVersionBase storage) : base(services, selectExpression)
    {
      _relationalTypeMapper = services.RelationalTypeMapper;
      this.InitializeAfterSqlStorage(storage);
    }

    /// <summary>
    /// Called from GenerateSql after ParameterValues is set; derived classes can supply a different
    /// IN visitor here.
    /// </summary>
    protected virtual InExpressionVisitor CreateNullabilityVisitor()
    {
      return new InExpressionVisitor(ParameterValues);
    }

    protected override void GeneratePredicate(Expression predicate)
    {
      predicate = PrepareExpression(predicate);
      Sql.AppendLine().Append("WHERE ");
      Visit(predicate);
    }

    /// <summary>
    /// Requires GenerateSql to have created the visitors. Null-comparison optimization runs only
    /// when the query options enable it; the IN visitor always runs, and once it reports expanded
    /// parameters IsCacheable returns false.
    /// </summary>
    protected Expression PrepareExpression(Expression expression)
    {
      if (ProviderRegistry.GetQueryOptions().OptimizeNullComparisons())
      {
        expression = _nullComparisonVisitor.Visit(expression);
      }

      expression = _inExpressionVisitor.Visit(expression);
      if (_inExpressionVisitor.ExpandedParameters)
      {
        _isCacheable = false;
      }
      return expression;
    }

    protected override void GenerateOrdering (Ordering ordering)
    {
      base.GenerateOrdering(ordering);
    }

    /// <summary>
    /// Gives internal callers access to the protected ordering generation.
    /// </summary>
    internal void ApplyOrdering(Ordering ordering)
    {
      GenerateOrdering(ordering);
    }

    /// <summary>
    /// Each Expression item is prepared first and replaced only if the result is still assignable
    /// to T. Separators go only between items, from joinAction or else the provider delimiter, and
    /// unaliased subquery items are parenthesized; with no joinAction, items a, b and (SELECT ...)
    /// are written as a, b, (SELECT ...).
    /// </summary>
    protected override void GenerateList<T>(IReadOnlyList<T> items, Action<T> generateItem, Action<IRelationalCommandBuilder> joinAction = null, IReadOnlyList<RelationalTypeMapping> typeMappings = null)
    {
      for (int i = 0; i < items.Count; i++)
      {
        T item = items[i];
        Expression itemExpression = item as Expression;
        if (itemExpression != null)
        {
          itemExpression = PrepareExpression(itemExpression);
          if (itemExpression is T)
            item = (T) (object) itemExpression;
        }

        if (i > 0)
        {
          if (joinAction != null)
            joinAction(Sql);
          else
            Sql.Append(ProviderRegistry.GetSqlOperatorFormat().GetPhysicalParametersDelimiter());
        }

        bool needParentheses = IsSelectExpressionWithoutAlias(item as Expression);
        if (needParentheses)
          Sql.Append("(");

        generateItem(item);

        if (needParentheses)
          Sql.Append(")");
      }
    }
  }
}
