/*
 * Rewrites an Entity Framework Core SQL expression tree into provider nodes. Columns, constants
 * and parameters become typed nodes that carry a primitive kind and a size. SQL functions become
 * routine or parameterized function nodes. String methods become LIKE conditions, case-folded
 * comparisons or shifted index arithmetic. Every node reaches a hook through Visit, whether it
 * arrives through the Relinq base visitor or through the explicit ISqlExpressionVisitor and
 * IEntityExpressionVisitor members. Binary nodes pass through VisitBinary and then RewriteBinary,
 * and function nodes pass through RewriteFunctionCall and then TryRewriteRoutine. The shared state
 * is the mapping context, the tree kind, the select depth and the scope flag, and many steps
 * change nodes in place instead of copying them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Remotion.Linq.Parsing;
using Remotion.Linq.Clauses;
using LikeExpression = Devart.Common.Entity.LikeExpression;
using TableExpression = Devart.Common.Entity.TableExpression;

namespace System.Data.Common.CommandTrees
{
  /// <summary>
  /// Abstract base for a provider's rewriter. A subclass must supply ProviderNamespace and can
  /// override Initialize and the virtual Rewrite and Build hooks to change single steps while
  /// keeping the visiting order defined here.
  /// </summary>
  internal abstract class SqlExpressionRewriter : RelinqExpressionVisitor, ISqlExpressionVisitor, IEntityExpressionVisitor
  {
    /// <summary>
    /// Lookup used by RewriteSqlFunction to spot schema-less aggregates. Keys match
    /// case-insensitively and each key maps to the same word, so a hit only normalizes casing: a
    /// function named "SUM" yields the Edm routine name "Sum", while a name not listed stays an
    /// ordinary function.
    /// </summary>
    private Dictionary<string, string> aggregateFunctions = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
    {
      {
        "Count",
        "Count"
      },
      {
        "Sum",
        "Sum"
      },
      {
        "Min",
        "Min"
      },
      {
        "Max",
        "Max"
      },
      {
        "Avg",
        "Avg"
      }
    };

    /// <summary>
    /// Count of SELECT nodes currently being rewritten. VisitSelect raises it on entry and lowers
    /// it in a finally block, so it is 0 outside any select, 1 inside the top-level select and 2 or
    /// more inside subqueries; IsOutermostSelect reads it.
    /// </summary>
    private int selectDepth;

    /// <summary>
    /// Mapping context set once by the constructor; it supplies the Storage options, DefaultLength
    /// for new string constants, and property mappings for value converters.
    /// </summary>
    private EntityTypeMapper2 context;

    /// <summary>
    /// Read by TryRewriteStringEqualityToLower, which folds string equality only when this is
    /// DbCommandTreeKind.Query.
    /// </summary>
    private DbCommandTreeKind treeKind;

    /// <summary>
    /// True only while VisitInProviderScope is running its visit; subclasses read it through
    /// InRewriteScope.
    /// </summary>
    private bool inRewriteScope;

    /// <summary>
    /// Accessor for the mapping context; CurrentOptions, ApplyConverter, BuildLikePattern and
    /// RewriteEnumAsStringComparison all read through it.
    /// </summary>
    public EntityTypeMapper2 Context()
    {
      return this.context;
    }

    private void SetContext(EntityTypeMapper2 value)
    {
      this.context = value;
    }

    public DbCommandTreeKind TreeKind()
    {
      return this.treeKind;
    }

    public void SetTreeKind(DbCommandTreeKind value)
    {
      this.treeKind = value;
    }

    protected ProviderVersionBase CurrentOptions()
    {
      return this.Context().Storage;
    }

    protected bool InRewriteScope()
    {
      return this.inRewriteScope;
    }

    private void SetInRewriteScope(bool value)
    {
      this.inRewriteScope = value;
    }

    /// <summary>
    /// Schema name that TryRewriteBoolColumnComparison requires on a routine before folding a
    /// boolean comparison, as opposed to the "Edm" schema checked by the other rewrites.
    /// </summary>
    protected abstract string ProviderNamespace();

    /// <summary>
    /// Called by the base constructor after the context is set, so an override can use Context();
    /// per C# rules it runs before the derived constructor's body, so fields assigned in that body
    /// are not yet set.
    /// </summary>
    protected virtual void Initialize()
    {
    }

    /// <summary>
    /// Every EF column becomes a TypedColumnExpression built from its name, property, CLR type,
    /// table and the context. A new node is returned each time, which later steps such as
    /// RewriteEnumAsStringComparison rely on to read a primitive kind.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitColumn(ColumnExpression column)
    {
      return (Expression)TypedColumnExpression.Create(column.Name, column.Property, ((Expression)column).Type, (TableExpressionBase)column.Table, this.Context());
    }

    /// <summary>
    /// The alias is rebuilt only when visiting its inner expression returned a different object; an
    /// unchanged child keeps the original node.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitAlias(AliasExpression alias)
    {
      Expression operand = this.Visit(alias.Expression);
      if (operand != alias.Expression)
        return (Expression)TypedAliasExpression.Create(alias.Alias, operand);
      return (Expression)alias;
    }

    /// <summary>
    /// Same copy-on-change rule as VisitAlias: a new IS NULL node only when the operand was
    /// replaced.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitIsNull(IsNullExpression isNull)
    {
      Expression operand = this.Visit(isNull.Operand);
      if (operand != isNull.Operand)
        return (Expression)ExpressionFactory.IsNull(operand);
      return (Expression)isNull;
    }

    /// <summary>
    /// EF LIKE, table and FROM SQL nodes are returned as they are, so nothing inside them is
    /// visited or rewritten.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitLike(Microsoft.EntityFrameworkCore.Query.Expressions.LikeExpression like)
    {
      return (Expression)like;
    }

    Expression ISqlExpressionVisitor.VisitTable(Microsoft.EntityFrameworkCore.Query.Expressions.TableExpression table)
    {
      return (Expression)table;
    }

    Expression ISqlExpressionVisitor.VisitFromSql(FromSqlExpression fromSql)
    {
      return (Expression)fromSql;
    }

    /// <summary>
    /// Only the joined table is visited; a new cross join is built when that table comes back as a
    /// different object.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitCrossJoin(CrossJoinExpression crossJoin)
    {
      TableExpressionBase tableExpressionBase = (TableExpressionBase)this.Visit((Expression)((JoinExpressionBase)crossJoin).TableExpression);
      if ((object)tableExpressionBase != (object)((JoinExpressionBase)crossJoin).TableExpression)
        return (Expression)new CrossJoinExpression(tableExpressionBase);
      return (Expression)crossJoin;
    }

    /// <summary>
    /// Walks down from a column reference through nested column references and both kinds of alias
    /// until a ColumnExpression is reached, and returns that column's property. For Reference →
    /// Alias → Column the result is the column's property. Any other node, or a null expression,
    /// ends the walk with null.
    /// </summary>
    public static IProperty ResolveColumnProperty(ColumnReferenceExpression columnReference)
    {
      Expression expression1 = columnReference.Expression;
      IProperty property = (IProperty)null;
      // Each pass either moves one level down, stops on a column with its property, or breaks on
      // an unknown node kind.
      while (expression1 != null && property == null)
      {
        ColumnExpression columnExpression;
        if ((columnExpression = expression1 as ColumnExpression) != null)
        {
          property = columnExpression.Property;
          break;
        }
        ColumnReferenceExpression columnReferenceExpression;
        if ((columnReferenceExpression = expression1 as ColumnReferenceExpression) != null)
          expression1 = columnReferenceExpression.Expression;
        else
        {
          AliasExpression aliasExpression;
          if ((aliasExpression = expression1 as AliasExpression) != null)
          {
            expression1 = aliasExpression.Expression;
          }
          else
          {
            TypedAliasExpression typedAlias;
            if ((typedAlias = expression1 as TypedAliasExpression) == null)
              break;
            expression1 = typedAlias.Expression;
          }
        }
      }
      return property;
    }

    /// <summary>
    /// Same rule as VisitCrossJoin, for the lateral form.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitCrossJoinLateral(CrossJoinLateralExpression crossJoinLateral)
    {
      TableExpressionBase tableExpressionBase = (TableExpressionBase)this.Visit((Expression)((JoinExpressionBase)crossJoinLateral).TableExpression);
      if ((object)tableExpressionBase != (object)((JoinExpressionBase)crossJoinLateral).TableExpression)
        return (Expression)new CrossJoinLateralExpression(tableExpressionBase);
      return (Expression)crossJoinLateral;
    }

    /// <summary>
    /// When the reference leads to a mapped property, it is replaced by a typed column that keeps
    /// the reference's own name and table rather than those of the underlying column. A reference
    /// that cannot be resolved is returned unchanged.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitColumnReference(ColumnReferenceExpression columnReference)
    {
      IProperty property = SqlExpressionRewriter.ResolveColumnProperty(columnReference);
      if (property != null)
        return (Expression)TypedColumnExpression.Create(columnReference.Name, property, ((Expression)columnReference).Type, (TableExpressionBase)columnReference.Table, this.Context());
      return (Expression)columnReference;
    }

    /// <summary>
    /// SQL fragments are passed through untouched.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitSqlFragment(SqlFragmentExpression sqlFragment)
    {
      return (Expression)sqlFragment;
    }

    Expression ISqlExpressionVisitor.VisitCase(CaseExpression caseExpression)
    {
      // The tests and results are rewritten like any other expression, so that functions and
      // constants inside a CASE become provider nodes as well.
      List<CaseWhenClause> whenClauses = caseExpression.WhenClauses.Select(clause => new CaseWhenClause(this.Visit(clause.Test), this.Visit(clause.Result))).ToList();
      // Unlike the other visitors here, a new CaseExpression is built every time, even when no
      // test, result, operand or else part changed.
      return (Expression)new CaseExpression(this.Visit(caseExpression.Operand), whenClauses, this.Visit(caseExpression.ElseResult));
    }

    /// <summary>
    /// The predicate is visited first and written back onto the original join, so when the table is
    /// replaced next, the new join copies the already rewritten predicate instead of the old one.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitInnerJoin(InnerJoinExpression innerJoin)
    {
      Expression expression = this.Visit(((PredicateJoinExpressionBase)innerJoin).Predicate);
      if (expression != ((PredicateJoinExpressionBase)innerJoin).Predicate)
        ((PredicateJoinExpressionBase)innerJoin).Predicate = expression;
      TableExpressionBase tableExpressionBase = (TableExpressionBase)this.Visit((Expression)((JoinExpressionBase)innerJoin).TableExpression);
      if ((object)tableExpressionBase != (object)((JoinExpressionBase)innerJoin).TableExpression)
      {
        InnerJoinExpression innerJoinExpression = new InnerJoinExpression(tableExpressionBase);
        ((PredicateJoinExpressionBase)innerJoinExpression).Predicate = ((PredicateJoinExpressionBase)innerJoin).Predicate;
        return (Expression)innerJoinExpression;
      }
      return (Expression)innerJoin;
    }

    /// <summary>
    /// Same two-step order as VisitInnerJoin: the predicate is rewritten in place, then the table,
    /// and a new join copies the rewritten predicate.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitLeftOuterJoin(LeftOuterJoinExpression leftOuterJoin)
    {
      Expression expression = this.Visit(((PredicateJoinExpressionBase)leftOuterJoin).Predicate);
      if (expression != ((PredicateJoinExpressionBase)leftOuterJoin).Predicate)
        ((PredicateJoinExpressionBase)leftOuterJoin).Predicate = expression;
      TableExpressionBase tableExpressionBase = (TableExpressionBase)this.Visit((Expression)((JoinExpressionBase)leftOuterJoin).TableExpression);
      if ((object)tableExpressionBase != (object)((JoinExpressionBase)leftOuterJoin).TableExpression)
      {
        LeftOuterJoinExpression outerJoinExpression = new LeftOuterJoinExpression(tableExpressionBase);
        ((PredicateJoinExpressionBase)outerJoinExpression).Predicate = ((PredicateJoinExpressionBase)leftOuterJoin).Predicate;
        return (Expression)outerJoinExpression;
      }
      return (Expression)leftOuterJoin;
    }

    /// <summary>
    /// Visiting the subquery goes through VisitSelect, so selectDepth rises while it is rewritten;
    /// a new EXISTS is built only when a different select comes back.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitExists(ExistsExpression exists)
    {
      SelectExpression sqlExpression1 = exists.Subquery;
      SelectExpression sqlExpression2 = (SelectExpression)this.Visit((Expression)sqlExpression1);
      if ((object)sqlExpression2 != (object)sqlExpression1)
        return (Expression)new ExistsExpression(sqlExpression2);
      return (Expression)exists;
    }

    /// <summary>
    /// An IN with neither a subquery nor a non-empty value list skips all visiting and goes
    /// straight to RewriteInExpression as it is. Otherwise the flag records whether the operand or
    /// any value changed, and a rebuilt node is made only then.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitIn(InExpression inExpression)
    {
      InExpression inExpression1 = inExpression;
      if (inExpression.SubQuery != null || inExpression.Values != null && inExpression.Values.Count > 0)
      {
        bool flag = false;
        Expression operand = this.Visit(inExpression.Operand);
        if (operand != inExpression.Operand)
          flag = true;
        if (inExpression.SubQuery != null)
        {
          SelectExpression sqlExpression2 = (SelectExpression)this.Visit((Expression)inExpression.SubQuery);
          if (!flag && (object)sqlExpression2 != (object)inExpression.SubQuery)
            flag = true;
          if (flag)
            inExpression1 = new InExpression(operand, sqlExpression2);
        }
        else
        {
          // For a value list, the operand, stripped of casts and nullable wrappers, is checked for
          // a column value converter. Each visited value then gets that column's converted mapping
          // through ApplyConverter, so the values are sent in the column's provider form.
          Expression expression1 = ExpressionExtensions.StripCastsAndNullable(operand);
          IProperty property;
          ValueConverter valueConverter = this.GetValueConverter(expression1, out property);
          List<Expression> expressionList = new List<Expression>(inExpression.Values.Count);
          foreach (Expression expression2 in inExpression.Values)
          {
            Expression expression3 = this.Visit(expression2);
            if ((object)valueConverter != null)
              this.ApplyConverter(valueConverter, property, expression3, (UnaryExpression)null, (UnaryExpression)null);
            // Once any part has changed the flag stays true, so a single replaced value is enough
            // to rebuild the whole list.
            if (!flag && (object)expression3 != (object)expression2)
              flag = true;
            expressionList.Add(expression3);
          }
          if (flag)
            inExpression1 = new InExpression(operand, (IReadOnlyList<Expression>)expressionList);
        }
      }
      // The subclass hook always runs, with either the original node or the rebuilt one.
      return (Expression)this.RewriteInExpression(inExpression1);
    }

    /// <summary>
    /// Default hook for IN nodes; it returns the node unchanged.
    /// </summary>
    protected virtual InExpression RewriteInExpression(InExpression inExpression)
    {
      return inExpression;
    }

    /// <summary>
    /// EF function calls all go to the public virtual RewriteSqlFunction, which turns them into
    /// provider function nodes.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitSqlFunction(SqlFunctionExpression sqlFunction)
    {
      return this.RewriteSqlFunction(sqlFunction);
    }

    /// <summary>
    /// Rebuilt with the same operator when either side came back as a different object.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitStringCompare(StringCompareExpression stringCompare)
    {
      Expression left = this.Visit(stringCompare.Left);
      Expression right = this.Visit(stringCompare.Right);
      if (left != stringCompare.Left || right != stringCompare.Right)
        return (Expression)new StringCompareExpression(stringCompare.Operator, left, right);
      return (Expression)stringCompare;
    }

    /// <summary>
    /// The operand is visited first, and the cast is rebuilt around it only if it changed. The
    /// subclass hook RewriteExplicitCast then runs.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitExplicitCast(ExplicitCastExpression explicitCast)
    {
      Expression operand = this.Visit(explicitCast.Operand);
      ExplicitCastExpression visitedCast = (ExplicitCastExpression)null;
      if (operand != explicitCast.Operand)
        visitedCast = new ExplicitCastExpression(operand, ((Expression)explicitCast).Type);
      else
        visitedCast = explicitCast;
      Expression rewritten = this.RewriteExplicitCast(visitedCast);
      // A provider CastExpression from the hook is final. An ExplicitCastExpression whose target
      // type maps to a concrete primitive kind, that is anything but Default or Enum, becomes a
      // provider cast with size 0 and is passed to RewriteTypedCast. Any other result is returned
      // as the hook gave it.
      if (rewritten is CastExpression)
        return rewritten;
      ExplicitCastExpression castExpression = rewritten as ExplicitCastExpression;
      if (castExpression != null)
      {
        PrimitiveTypeKind primitiveTypeKind = ClrTypeHelpers.GetPrimitiveTypeKind(((Expression)castExpression).Type);
        if (primitiveTypeKind != PrimitiveTypeKind.Default && primitiveTypeKind != PrimitiveTypeKind.Enum)
        {
          CastExpression typedCast = new CastExpression(castExpression.Operand, primitiveTypeKind, 0);
          return this.RewriteTypedCast(typedCast);
        }
      }
      return rewritten;
    }

    protected virtual Expression RewriteExplicitCast(ExplicitCastExpression explicitCast)
    {
      return (Expression)explicitCast;
    }

    /// <summary>
    /// Property parameters are passed through untouched.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitPropertyParameter(PropertyParameterExpression propertyParameter)
    {
      return (Expression)propertyParameter;
    }

    /// <summary>
    /// Provider casts, values, LIKE nodes, nulls, parameters and tables are returned unchanged
    /// without visiting their children; only provider function nodes are reprocessed.
    /// </summary>
    Expression IEntityExpressionVisitor.Visit(CastExpression cast)
    {
      return (Expression)cast;
    }

    Expression IEntityExpressionVisitor.Visit(ValueExpression value)
    {
      return (Expression)value;
    }

    /// <summary>
    /// Function nodes go back through RewriteFunctionCall, so their arguments are visited again and
    /// the routine rewrites are tried on them.
    /// </summary>
    Expression IEntityExpressionVisitor.Visit(FunctionExpression function)
    {
      return this.RewriteFunctionCall(function);
    }

    Expression IEntityExpressionVisitor.Visit(LikeExpression like)
    {
      return (Expression)like;
    }

    Expression IEntityExpressionVisitor.Visit(NullExpression nullExpression)
    {
      return (Expression)nullExpression;
    }

    Expression IEntityExpressionVisitor.Visit(ParameterExpression2 parameter)
    {
      return (Expression)parameter;
    }

    Expression IEntityExpressionVisitor.Visit(TableExpression table)
    {
      return (Expression)table;
    }

    /// <summary>
    /// Every entry point (VisitExpression, VisitAll, VisitInProviderScope and the rewrite steps)
    /// goes through this override before reaching the Relinq dispatch.
    /// </summary>
    public override Expression Visit(Expression node)
    {
      return base.Visit(node);
    }

    /// <summary>
    /// A Convert to int, long or short applied directly to an enum-typed parameter keeps the
    /// Convert. Only the parameter is visited, turning it into a ParameterExpression2, and the node
    /// is updated around it, bypassing the base unary visit.
    /// </summary>
    protected override Expression VisitUnary(UnaryExpression node)
    {
      if (node.NodeType == ExpressionType.Convert && (node.Type == typeof (int) || node.Type == typeof (long) || node.Type == typeof (short)) && node.Operand.NodeType == ExpressionType.Parameter)
      {
        Type type = node.Operand.Type;
        if (type.IsEnum)
        {
          Expression expression = this.Visit(node.Operand);
          return (Expression)node.Update(expression);
        }
      }
      UnaryExpression unaryExpression = (UnaryExpression)base.VisitUnary(node);
      // After the base visit, a NOT over a provider LIKE is folded into the LIKE by flipping its
      // negation flag in place, and the LIKE is returned without the NOT. For NOT(NOT(like)) the
      // inner NOT already set the flag to true, so the outer one sets it back to false.
      if (unaryExpression.NodeType == ExpressionType.Not && unaryExpression.Operand is LikeExpression)
      {
        LikeExpression like;
        if ((like = unaryExpression.Operand as LikeExpression) != null)
        {
          like.SetIsNegated(!like.GetIsNegated());
          return (Expression) like;
        }
      }
      return (Expression) unaryExpression;
    }

    /// <summary>
    /// Children are visited before the checks, so constants have already become ValueExpression
    /// nodes.
    /// </summary>
    protected override Expression VisitConditional(ConditionalExpression source)
    {
      ConditionalExpression conditionalExpression = (ConditionalExpression) base.VisitConditional(source);
      // A constant boolean test collapses the conditional to one branch: true ? a : b gives a and
      // false ? a : b gives b.
      if (conditionalExpression.Test is ValueExpression && (((ValueExpression) conditionalExpression.Test).GetTypeKind() == PrimitiveTypeKind.Boolean && ((ValueExpression) conditionalExpression.Test).Value != null && (((ValueExpression) conditionalExpression.Test).Value is bool)))
      {
        if ((bool) ((ValueExpression) conditionalExpression.Test).Value)
          return conditionalExpression.IfTrue;
        else
          return conditionalExpression.IfFalse;
      }
      else
      {
        // A test that is itself a conditional choosing between two boolean constants is replaced
        // by its own test. (c ? true : false) ? a : b becomes c ? a : b, and (c ? false : true) ?
        // a : b becomes c ? b : a. Equal constants in both branches leave the node unchanged.
        ConditionalExpression c = conditionalExpression.Test as ConditionalExpression;
        if (c != null && c.IfTrue is ValueExpression && (c.IfFalse is ValueExpression && ((ValueExpression) c.IfTrue).GetTypeKind() == PrimitiveTypeKind.Boolean && (((ValueExpression) c.IfTrue).Value != null && ((ValueExpression) c.IfTrue).Value is bool) && (((ValueExpression) c.IfFalse).GetTypeKind() == PrimitiveTypeKind.Boolean && ((ValueExpression) c.IfFalse).Value != null && ((ValueExpression) c.IfFalse).Value is bool)))
        {
          bool flag1 = (bool) ((ValueExpression) c.IfTrue).Value;
          bool flag2 = (bool) ((ValueExpression) c.IfFalse).Value;
          if (flag1 && !flag2)
            return Expression.Condition(c.Test, conditionalExpression.IfTrue, conditionalExpression.IfFalse);
          if (!flag1 && flag2)
            return Expression.Condition(c.Test, conditionalExpression.IfFalse, conditionalExpression.IfTrue);
        }
        return (Expression) conditionalExpression;
      }
    }

    /// <summary>
    /// After the base visit of an extension node, a NullableExpression wrapper is dropped and its
    /// operand is visited again and returned in its place.
    /// </summary>
    protected override Expression VisitExtension(Expression source)
    {
      Expression expression = base.VisitExtension(source);
      NullableExpression nullableExpression;
      if ((nullableExpression = expression as NullableExpression) != null)
        return this.Visit(nullableExpression.Operand);
      else
        return expression;
    }

    /// <summary>
    /// Rewrites the ordering's expression in place instead of building a new Ordering, so the
    /// select's OrderBy list keeps the same objects.
    /// </summary>
    protected virtual void VisitOrdering(Ordering ordering)
    {
      Expression expression = this.Visit(ordering.Expression);
      if (expression != ordering.Expression)
        ordering.Expression = expression;
    }

    /// <summary>
    /// The finally block lowers selectDepth even when the rewrite throws, so the count stays
    /// matched to the nesting.
    /// </summary>
    Expression ISqlExpressionVisitor.VisitSelect(SelectExpression select)
    {
      ++this.selectDepth;
      try
      {
        return this.RewriteSelect(select);
      }
      finally
      {
        --this.selectDepth;
      }
    }

    /// <summary>
    /// Tables and projections are copy-on-write. The first replaced item clones the select and
    /// later replacements go into that clone. Predicate, offset, limit and ordering are then
    /// applied to whichever select is current: the clone if any table or projection changed,
    /// otherwise the original select itself.
    /// </summary>
    protected virtual SelectExpression RewriteSelect(SelectExpression select)
    {
      SelectExpression selectExpression1 = select;
      for (int index = 0; index < select.Tables.Count; ++index)
      {
        TableExpressionBase tableExpressionBase1 = selectExpression1.Tables[index];
        TableExpressionBase tableExpressionBase2 = (TableExpressionBase)this.Visit((Expression)tableExpressionBase1);
        if ((object) tableExpressionBase2 != (object) tableExpressionBase1)
        {
          if ((object) selectExpression1 == (object) select)
          {
            // Clone is called with a null alias, so the original alias, when non-empty, is copied
            // back onto the clone afterwards.
            selectExpression1 = (SelectExpression) select.Clone((string) null);
            if (!string.IsNullOrEmpty(((TableExpressionBase) select).Alias))
              ((TableExpressionBase) selectExpression1).Alias = ((TableExpressionBase) select).Alias;
          }
          ((IList<TableExpressionBase>) selectExpression1.Tables)[index] = tableExpressionBase2;
        }
      }
      for (int index = 0; index < select.Projection.Count; ++index)
      {
        Expression expression1 = select.Projection[index];
        Expression expression2 = this.Visit(expression1);
        if (expression2 != expression1)
        {
          if ((object) selectExpression1 == (object) select)
          {
            selectExpression1 = (SelectExpression) select.Clone((string) null);
            if (!string.IsNullOrEmpty(((TableExpressionBase) select).Alias))
              ((TableExpressionBase) selectExpression1).Alias = ((TableExpressionBase) select).Alias;
          }
          ((IList<Expression>) selectExpression1.Projection)[index] = expression2;
        }
      }
      // The predicate is visited and assigned directly; no clone is made for this step.
      if (selectExpression1.Predicate != null)
      {
        Expression expression = this.Visit(selectExpression1.Predicate);
        if (expression != selectExpression1.Predicate)
          selectExpression1.Predicate = expression;
      }
      // When the offset is rewritten, the sequence is to remember Limit, set it to null, clear
      // Offset, assign the new Offset and then restore Limit. The offset is therefore assigned
      // while no limit is set.
      if (selectExpression1.Offset != null)
      {
        Expression expression1 = this.Visit(selectExpression1.Offset);
        if (expression1 != selectExpression1.Offset)
        {
          Expression expression2 = selectExpression1.Limit;
          if (expression2 != null)
            selectExpression1.Limit = (Expression) null;
          if (selectExpression1.Offset != null)
            selectExpression1.Offset = (Expression) null;
          selectExpression1.Offset = expression1;
          if (expression2 != null)
            selectExpression1.Limit = expression2;
        }
      }
      // The limit is cleared before the new value is assigned, matching the clearing done for the
      // offset.
      if (selectExpression1.Limit != null)
      {
        Expression expression = this.Visit(selectExpression1.Limit);
        if (expression != selectExpression1.Limit)
        {
          selectExpression1.Limit = (Expression) null;
          selectExpression1.Limit = expression;
        }
      }
      // Orderings are changed in place through the overridable VisitOrdering.
      if (selectExpression1.OrderBy != null)
      {
        foreach (Ordering ordering in selectExpression1.OrderBy)
          this.VisitOrdering(ordering);
      }
      return selectExpression1;
    }

    /// <summary>
    /// Both 0 (no select entered) and 1 (inside the top-level select) count as outermost; a
    /// subquery sees 2 or more.
    /// </summary>
    protected bool IsOutermostSelect()
    {
      return this.selectDepth <= 1;
    }

    /// <summary>
    /// Runs the LIKE comparison fold, then the condition-function constant fold, each of which sets
    /// result. The last check only marks StartsWith, Contains or EndsWith routines under an And or
    /// Or and returns true while leaving result as it was.
    /// </summary>
    protected bool TryRewriteComparison(BinaryExpression binary, ref Expression result)
    {
      if (SqlExpressionRewriter.TryRewriteNullComparison(binary, ref result))
        return true;
      if (SqlExpressionRewriter.TryRewriteBoolConstantComparison(binary, ref result))
        return true;
      return SqlExpressionRewriter.IsBooleanLogicalWithFunction(binary);
    }

    /// <summary>
    /// Matches a routine compared with a bool constant on either side, where the routine is an Edm
    /// StartsWith, Contains or EndsWith. MarkConditionFunction renames that routine in place to its
    /// Condition form. The comparison is then reduced to the routine or to its negation, for
    /// example Contains(a, b) == false becomes NOT ContainsCondition(a, b).
    /// </summary>
    internal static bool TryRewriteBoolConstantComparison(BinaryExpression binary, ref Expression result)
    {
      if (binary == null)
        return false;
      if (binary.NodeType == ExpressionType.Equal || binary.NodeType == ExpressionType.NotEqual)
      {
        RoutineExpression routine = binary.Left as RoutineExpression;
        ConstantExpression constant = binary.Right as ConstantExpression;
        // The routine-left, constant-right order is tried first; if either piece is missing, the
        // swapped order is tried.
        if (routine == null || constant == null)
        {
          routine = binary.Right as RoutineExpression;
          constant = binary.Left as ConstantExpression;
        }
        if (routine != null && constant != null && (constant.Type == typeof (bool) && constant.Value is bool) && (MarkConditionFunction((IColumnOptions) routine) || IsUnhandledFunction(routine)))
        {
          bool flag = (bool) constant.Value;
          // == true and != false keep the routine as it is, while == false and != true negate it.
          if (flag && binary.NodeType == ExpressionType.Equal || !flag && binary.NodeType == ExpressionType.NotEqual)
            result = (Expression) routine;
          else
            result = ExpressionFactory.Not((Expression) routine);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Operator precedence makes this Kind &amp;&amp; (markLeft | markRight). The non-short-circuit
    /// | runs MarkConditionFunction on both sides, so both routines are renamed even when the left
    /// one already matched.
    /// </summary>
    internal static bool IsBooleanLogicalWithFunction(BinaryExpression binary)
    {
      return (binary.NodeType == ExpressionType.And || binary.NodeType == ExpressionType.AndAlso || binary.NodeType == ExpressionType.Or || binary.NodeType == ExpressionType.OrElse) && SqlExpressionRewriter.MarkConditionFunction(binary.Left as IColumnOptions) | SqlExpressionRewriter.MarkConditionFunction(binary.Right as IColumnOptions);
    }

    /// <summary>
    /// For an Edm StartsWith, Contains or EndsWith this renames the node in place to
    /// StartsWithCondition, ContainsCondition or EndsWithCondition and returns true. A null node,
    /// another schema or any other name returns false with no change.
    /// </summary>
    protected static bool MarkConditionFunction(IColumnOptions function)
    {
      if (function == null)
        return false;
      if (function.GetSchema() == "Edm")
      {
        switch (function.Alias())
        {
          case "StartsWith":
            ((IAliasedSource)function).SetName("StartsWithCondition");
            return true;
          case "Contains":
            ((IAliasedSource)function).SetName("ContainsCondition");
            return true;
          case "EndsWith":
            ((IAliasedSource)function).SetName("EndsWithCondition");
            return true;
        }
      }
      return false;
    }

    protected static bool IsUnhandledFunction(RoutineExpression routine)
    {
      return false;
    }

    /// <summary>
    /// Only the two-argument Edm forms are turned into LIKE: the first argument is the searched
    /// text and the second is the pattern. Three-argument forms reach this point already trimmed by
    /// TryNormalizeStringComparison.
    /// </summary>
    private bool TryRewriteLikeFunction(IColumnOptions function, ref Expression result)
    {
      if (function.GetSchema() == "Edm" && function.Expressions().Count == 2)
      {
        switch (function.Alias())
        {
          case "StartsWith":
            result = this.BuildLikePattern(function.Expressions()[0], function.Expressions()[1], LikeType.StartsWith);
            return true;
          case "Contains":
            result = this.BuildLikePattern(function.Expressions()[0], function.Expressions()[1], LikeType.Contains);
            return true;
          case "EndsWith":
            result = this.BuildLikePattern(function.Expressions()[0], function.Expressions()[1], LikeType.EndsWith);
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Folds an equality or inequality between a bool constant and either a provider LIKE or a
    /// conditional whose test is a LIKE. The LIKE is returned as it is or negated: (like ? true :
    /// false) == false becomes NOT like. Any other shape returns false and leaves result unchanged.
    /// </summary>
    internal static bool TryRewriteNullComparison(BinaryExpression binary, ref Expression result)
    {
      if (binary == null)
        return false;
      if (ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
      {
        ConditionalExpression conditional = binary.Left as ConditionalExpression;
        LikeExpression like = binary.Left as LikeExpression;
        bool? nullable = SqlExpressionRewriter.GetBooleanConstant(binary.Right);
        // The left side is tried as the LIKE or conditional with the constant on the right. If
        // either part fails, the sides are swapped and read again.
        if (conditional == null && like == null || !nullable.HasValue)
        {
          conditional = binary.Right as ConditionalExpression;
          like = binary.Right as LikeExpression;
          nullable = SqlExpressionRewriter.GetBooleanConstant(binary.Left);
        }
        if (!nullable.HasValue)
          return false;
        // A conditional is unwrapped only when it maps the LIKE to true and its negation to false;
        // reversed or equal branches are not folded.
        if (like == null && conditional != null && conditional.Test is LikeExpression)
        {
          bool? nullable1 = SqlExpressionRewriter.GetBooleanConstant(conditional.IfTrue);
          bool? nullable2 = SqlExpressionRewriter.GetBooleanConstant(conditional.IfFalse);
          if (nullable1.HasValue && nullable2.HasValue && (nullable1.Value && !nullable2.Value))
            like = (LikeExpression) conditional.Test;
        }
        if (like != null)
        {
          // == true and != false keep the LIKE, while == false and != true wrap it in a negation.
          if (nullable.Value && ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.Equals) || !nullable.Value && ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.NotEquals))
            result = (Expression) like;
          else
            result = ExpressionFactory.Not((Expression) like);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Accepts both a LINQ ConstantExpression and a provider ValueExpression, since a comparison
    /// may contain either depending on whether it has been visited yet. A null value, a non-bool
    /// value or any other node gives no value.
    /// </summary>
    private static bool? GetBooleanConstant(Expression expression)
    {
      ConstantExpression constantExpression = expression as ConstantExpression;
      if (constantExpression != null && constantExpression.Value != null && constantExpression.Value is bool)
        return new bool?((bool) constantExpression.Value);
      ValueExpression valueExpression = expression as ValueExpression;
      if (valueExpression != null && valueExpression.Value != null && valueExpression.Value is bool)
        return new bool?((bool) valueExpression.Value);
      return new bool?();
    }

    /// <summary>
    /// Simplifies And or Or with a boolean constant on one side, checking the right side first. x
    /// And true gives x, x Or true gives the true constant, x And false gives the false constant
    /// and x Or false gives x. A constant result reuses the constant node itself.
    /// </summary>
    private bool TrySimplifyBooleanLogic(BinaryExpression binary, ref Expression result)
    {
      if (!ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.And, DbExpressionKind.Or }))
        return false;
      bool constantValue;
      Expression expression1 = (Expression) null;
      Expression expression2 = (Expression) null;
      if (ExpressionExtensions.TryGetBoolean(binary.Right, out constantValue))
      {
        expression1 = binary.Right;
        expression2 = binary.Left;
      }
      else if (ExpressionExtensions.TryGetBoolean(binary.Left, out constantValue))
      {
        expression1 = binary.Left;
        expression2 = binary.Right;
      }
      if (expression1 != null)
      {
        if (constantValue)
        {
          if (ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.And))
            result = expression2;
          else
            result = expression1;
        }
        else if (ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.And))
          result = expression1;
        else
          result = expression2;
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Matches (subquery ? true : false) == b, where the subquery has exactly one projection, and
    /// both the subquery and that projection are bool or bool?. The conditional is then dropped,
    /// giving subquery == b. Any other shape returns false with result unchanged.
    /// </summary>
    private bool TryUnwrapConditionalSelect(BinaryExpression binary, ref Expression result)
    {
      if (!ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.Equals))
        return false;
      bool rightValue;
      if (!ExpressionExtensions.TryGetBoolean(binary.Right, out rightValue))
        return false;
      ConditionalExpression conditionalExpression;
      if ((conditionalExpression = binary.Left as ConditionalExpression) == null)
        return false;
      bool ifTrueValue;
      bool ifFalseValue;
      if (!ExpressionExtensions.TryGetBoolean(conditionalExpression.IfTrue, out ifTrueValue) || !ExpressionExtensions.TryGetBoolean(conditionalExpression.IfFalse, out ifFalseValue) || (!ifTrueValue || ifFalseValue))
        return false;
      SelectExpression sqlExpression;
      if ((sqlExpression = conditionalExpression.Test as SelectExpression) == null)
        return false;
      if (sqlExpression.Projection == null || sqlExpression.Projection.Count != 1 || (((Expression)sqlExpression).Type != typeof (bool) && ((Expression)sqlExpression).Type != typeof (bool?)))
        return false;
      Expression expression = sqlExpression.Projection[0];
      if (expression.Type != typeof (bool) && expression.Type != typeof (bool?))
        return false;
      result = binary.Update((Expression) sqlExpression, binary.Conversion, binary.Right);
      return true;
    }

    /// <summary>
    /// For an equality or inequality between an enum column stored as String and an integer
    /// constant on the right, the integer is turned back into the enum value and emitted as an
    /// EnumAsString constant. The column's text is then compared with the enum, not with the
    /// number. RewriteBinary moves constants to the right beforehand.
    /// </summary>
    private BinaryExpression RewriteEnumAsStringComparison(BinaryExpression binary)
    {
      if (!ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
        return binary;
      Expression expression = binary.Right;
      object constantValue;
      if (!ExpressionExtensions.TryGetConstantValue(expression, out constantValue))
        return binary;
      if (!ClrTypeHelpers.IsIntegerType(expression.Type))
        return binary;
      TypedColumnExpression column;
      if ((column = ExpressionExtensions.StripCastsAndNullable(binary.Left) as TypedColumnExpression) == null)
        return binary;
      Type type = ClrTypeHelpers.GetNonNullableType(((Expression)column).Type);
      if (!type.IsEnum)
        return binary;
      if (column.PrimitiveKind() != PrimitiveTypeKind.String)
        return binary;
      // A long constant outside the Int32 range makes Convert.ToInt32 throw an OverflowException
      // here.
      int num = Convert.ToInt32(constantValue);
      // The new constant keeps the CLR type of the original integer constant and takes the
      // context's default string length as its size.
      ValueExpression expression1 = ValueExpression.Create(Enum.ToObject(type, num), PrimitiveTypeKind.EnumAsString, this.Context().DefaultLength(), expression.Type);
      return binary.Update(binary.Left, binary.Conversion, (Expression) expression1);
    }

    /// <summary>
    /// The kind and size come from ResolvePrimitiveKind. A schema-less name found in
    /// aggregateFunctions becomes an Edm routine flagged by SetIsIdentity(true), so COUNT with no
    /// schema becomes Edm "Count". Every other call becomes a ParameterizedFunctionExpression
    /// copying schema, name, kind, size and CLR type. Both paths add the original arguments and
    /// finish in RewriteFunctionCall, which visits them.
    /// </summary>
    public virtual Expression RewriteSqlFunction(SqlFunctionExpression sqlFunction)
    {
      int size;
      PrimitiveTypeKind primitiveType = this.ResolvePrimitiveKind((Expression) sqlFunction, out size);
      string str;
      if (string.IsNullOrEmpty(sqlFunction.Schema) && this.aggregateFunctions.TryGetValue(sqlFunction.FunctionName, out str))
      {
        RoutineExpression aggregate = RoutineExpression.Create("Edm", str, primitiveType);
        aggregate.SetIsIdentity(true);
        aggregate.Expressions().AddRange((IEnumerable<Expression>) sqlFunction.Arguments);
        return this.RewriteFunctionCall((FunctionExpression) aggregate);
      }
      ParameterizedFunctionExpression function = ParameterizedFunctionExpression.Ordinal();
      function.PrimitiveKind(primitiveType);
      function.DatabaseSpecificType2(size);
      function.SetClrType(((Expression) sqlFunction).Type);
      function.SetSchema(sqlFunction.Schema);
      function.SetFunctionName(sqlFunction.FunctionName);
      function.Expressions().AddRange((IEnumerable<Expression>) sqlFunction.Arguments);
      return this.RewriteFunctionCall((FunctionExpression) function);
    }

    /// <summary>
    /// result enters holding this routine, since RewriteFunctionCall set it.
    /// TryNormalizeStringComparison edits the argument list in place without touching result, so
    /// the same routine is then turned into a LIKE. Routines it does not claim try LIKE, IndexOf,
    /// String.Equals and Substring in that order, stopping at the first match.
    /// </summary>
    private bool TryRewriteRoutine(RoutineExpression routine, ref Expression result)
    {
      if (this.TryNormalizeStringComparison((IColumnOptions) routine, ref result))
      {
        RoutineExpression normalized = result as RoutineExpression;
        if (normalized != null)
          this.TryRewriteLikeFunction((IColumnOptions) normalized, ref result);
        return true;
      }
      else if (this.TryRewriteLikeFunction((IColumnOptions) routine, ref result))
        return true;
      else
        return this.TryRewriteIndexOf((IColumnOptions) routine, ref result) || this.TryRewriteStringEquals((IColumnOptions) routine, ref result) || this.TryRewriteSubstring((IColumnOptions) routine, ref result);
    }

    /// <summary>
    /// Handles Edm Contains, StartsWith and EndsWith. Two arguments return true with no change, and
    /// fewer than two or more than three throw. A third argument must be a constant
    /// StringComparison, which is then removed. An ignore-case value first wraps both text
    /// arguments in a case function: StartsWith(name, "ab", OrdinalIgnoreCase) becomes
    /// StartsWith(ToUpper(name), ToUpper("ab")).
    /// </summary>
    private bool TryNormalizeStringComparison(IColumnOptions function, ref Expression result)
    {
      if (function.GetSchema() != "Edm")
        return false;
      if (!(function.Alias() == "Contains") && !(function.Alias() == "StartsWith") && !(function.Alias() == "EndsWith"))
        return false;
      if (function.Expressions().Count < 2 || function.Expressions().Count > 3)
        throw new NotSupportedException("Unsupported overload of " + function.Alias() + "() method.");
      if (function.Expressions().Count == 3)
      {
        Expression expression1 = function.Expressions().First<Expression>();
        Expression expression2 = function.Expressions().Last<Expression>();
        if (expression2.Type != typeof (StringComparison) && expression2.Type != typeof (StringComparison?))
          throw new NotSupportedException("Unsupported overload of " + function.Alias() + "() method.");
        object comparisonValue;
        if (!ExpressionExtensions.TryGetConstantValue(expression2, out comparisonValue) || (!(comparisonValue is StringComparison)))
          throw new NotSupportedException("Unsupported overload of " + function.Alias() + "() method.");
        // Case-sensitive StringComparison values fall through, so only the argument is dropped and
        // the comparison uses the database's own collation.
        switch ((StringComparison) comparisonValue)
        {
          case StringComparison.CurrentCultureIgnoreCase:
          case StringComparison.InvariantCultureIgnoreCase:
          case StringComparison.OrdinalIgnoreCase:
            // ToLower is chosen instead of ToUpper when either argument is already an Edm ToLower,
            // so both sides end up folded the same way.
            bool toUpper = this.IsNotLowerFunction(expression1, function.Expressions()[1]);
            function.Expressions()[0] = (Expression) this.WrapWithCaseFunction(function.Expressions()[0], toUpper);
            function.Expressions()[1] = (Expression) this.WrapWithCaseFunction(function.Expressions()[1], toUpper);
            break;
        }
        // Slots 0 and 1 were replaced but the comparison node is still the last item, so removing
        // it by reference leaves exactly the two text arguments.
        function.Expressions().Remove(expression2);
      }
      return true;
    }

    /// <summary>
    /// Decodes the IndexOf overload from its argument count and types. 2 is (text, value). 3 is
    /// (text, value, start) or (text, value, comparison). 4 is (text, value, start, count) or
    /// (text, value, start, comparison). 5 is (text, value, start, count, comparison). A count
    /// outside 2 to 5, or an argument of the wrong type, throws NotSupportedException.
    /// </summary>
    private bool TryRewriteIndexOf(IColumnOptions function, ref Expression result)
    {
      if (!(function.GetSchema() == "Edm") || !(function.Alias() == "IndexOf"))
        return false;
      if (function.Expressions().Count < 2 || function.Expressions().Count > 5)
        throw new NotSupportedException();
      Expression expression1 = function.Expressions().First<Expression>();
      Expression expression2 = function.Expressions().Last<Expression>();
      Expression startIndex = (Expression) null;
      Expression count = (Expression) null;
      Expression comparison = (Expression) null;
      if (function.Expressions().Count == 3)
      {
        if (expression2.Type == typeof (int) || expression2.Type == typeof (int?))
          startIndex = expression2;
        else if (expression2.Type == typeof (StringComparison) || expression2.Type == typeof (StringComparison?))
          comparison = expression2;
        else
          throw new NotSupportedException();
      }
      else if (function.Expressions().Count == 4)
      {
        if (expression2.Type == typeof (int) || expression2.Type == typeof (int?))
          count = expression2;
        else if (expression2.Type == typeof (StringComparison) || expression2.Type == typeof (StringComparison?))
          comparison = expression2;
        else
          throw new NotSupportedException();
        startIndex = function.Expressions()[2];
        if (startIndex.Type != typeof (int) && startIndex.Type != typeof (int?))
          throw new NotSupportedException();
      }
      else if (function.Expressions().Count == 5)
      {
        startIndex = function.Expressions()[2];
        count = function.Expressions()[3];
        comparison = expression2;
        if ((startIndex.Type != typeof (int) && startIndex.Type != typeof (int?) || (count.Type != typeof (int) && count.Type != typeof (int?) || comparison.Type != typeof (StringComparison) && comparison.Type != typeof (StringComparison?))))
          throw new NotSupportedException();
      }
      // A start index narrows the searched text to Substring(text, start + 1). The +1 turns the
      // 0-based .NET index into the 1-based position given to Substring, matching
      // TryRewriteSubstring, so IndexOf(s, "x", 2) searches Substring(s, 3).
      if (startIndex != null)
      {
        RoutineExpression substring = RoutineExpression.Create("Edm", "Substring", PrimitiveTypeKind.String);
        substring.Expressions().Add(function.Expressions()[0]);
        ValueExpression expression5 = ValueExpression.Create((object) 1, PrimitiveTypeKind.Int32, TypedExpression.DefaultSize, typeof (int));
        BinaryExpression binaryExpression = ExpressionFactory.MakeBinary(ExpressionType.Add, startIndex, (Expression) expression5, false, (MethodInfo) null, (LambdaExpression) null);
        substring.Expressions().Add((Expression) binaryExpression);
        // The Substring takes the size of the text it wraps, so the narrowed text keeps the
        // original facet.
        IKindedValue typed = function.Expressions()[0] as IKindedValue;
        if (typed != null)
          ((TypedExpression) substring).DatabaseSpecificType2(typed.Ordinal());
        function.Expressions()[0] = (Expression) substring;
      }
      // A count wraps the current first argument, which may already be the start Substring, in
      // Substring(…, 1, count). With start 2 and count 4 the search runs over
      // Substring(Substring(s, 3), 1, 4).
      if (count != null)
      {
        ValueExpression expression5 = ValueExpression.Create((object) 1, PrimitiveTypeKind.Int32, TypedExpression.DefaultSize, typeof (int));
        RoutineExpression substring = RoutineExpression.Create("Edm", "Substring", PrimitiveTypeKind.String);
        substring.Expressions().Add(function.Expressions()[0]);
        substring.Expressions().Add((Expression) expression5);
        substring.Expressions().Add(count);
        IKindedValue typed = function.Expressions()[0] as IKindedValue;
        if (typed != null)
          ((TypedExpression) substring).DatabaseSpecificType2(typed.Ordinal());
        function.Expressions()[0] = (Expression) substring;
      }
      if (comparison != null)
      {
        object comparisonValue;
        if (!ExpressionExtensions.TryGetConstantValue(comparison, out comparisonValue) || !(comparisonValue is StringComparison))
          throw new NotSupportedException();
        switch ((StringComparison) comparisonValue)
        {
          case StringComparison.CurrentCultureIgnoreCase:
          case StringComparison.InvariantCultureIgnoreCase:
          case StringComparison.OrdinalIgnoreCase:
            bool toUpper = this.IsNotLowerFunction(expression1, function.Expressions()[1]);
            function.Expressions()[0] = (Expression) this.WrapWithCaseFunction(function.Expressions()[0], toUpper);
            function.Expressions()[1] = (Expression) this.WrapWithCaseFunction(function.Expressions()[1], toUpper);
            break;
        }
      }
      // Only the extra arguments are removed by reference, so the function is left as (text,
      // value) for the provider.
      if (comparison != null)
        function.Expressions().Remove(comparison);
      if (count != null)
        function.Expressions().Remove(count);
      if (startIndex != null)
        function.Expressions().Remove(startIndex);
      // The provider routine's 1-based position is turned into .NET's 0-based one by subtracting
      // 1, so position 3 gives 2 and the 0 returned on a miss gives -1.
      result = (Expression) ExpressionFactory.MakeBinary(ExpressionType.Subtract, (Expression) (RoutineExpression) function, (Expression) ValueExpression.Create((object) 1, PrimitiveTypeKind.Int32, TypedExpression.DefaultSize, typeof (int)), false, (MethodInfo) null, (LambdaExpression) null);
      // With a start index the position is relative to the substring, so the start index is added
      // back when a match is found; a miss still gives -1.
      if (startIndex != null)
        result = (Expression) Expression.Condition((Expression) ExpressionFactory.MakeBinary(ExpressionType.Equal, (Expression) (RoutineExpression) function, (Expression) ValueExpression.Create((object) 0, PrimitiveTypeKind.Int32, TypedExpression.DefaultSize, typeof (int)), false, (MethodInfo) null, (LambdaExpression) null), result, (Expression) ExpressionFactory.MakeBinary(ExpressionType.Add, result, startIndex, false, (MethodInfo) null, (LambdaExpression) null));
      // Traced for IndexOf(s, "x", 2) with s = "abxd": the search runs in Substring(s, 3) = "xd",
      // the routine returns 1, that is not 0, so the result is (1 - 1) + 2 = 2, the same as .NET.
      return true;
    }

    /// <summary>
    /// Turns Edm StringEquals into a plain Equal binary. With an ignore-case StringComparison as
    /// the third argument, both sides are case-folded first, and a non-constant or
    /// non-StringComparison third argument throws. Case-sensitive values compare the two sides as
    /// given.
    /// </summary>
    private bool TryRewriteStringEquals(IColumnOptions function, ref Expression result)
    {
      if (!(function.GetSchema() == "Edm") || !(function.Alias() == "StringEquals"))
        return false;
      if (function.Expressions().Count < 2 || function.Expressions().Count > 3)
        throw new NotSupportedException("Unsupported overload of String.Equals() method.");
      Expression expression1 = function.Expressions()[0];
      Expression expression2 = function.Expressions()[1];
      if (function.Expressions().Count == 3)
      {
        Expression expression3 = function.Expressions().Last<Expression>();
        if (expression3.Type != typeof (StringComparison) && expression3.Type != typeof (StringComparison?))
          throw new NotSupportedException("Unsupported overload of String.Equals() method.");
        object comparisonValue;
        if (!ExpressionExtensions.TryGetConstantValue(expression3, out comparisonValue) || (!(comparisonValue is StringComparison)))
          throw new NotSupportedException("Unsupported overload of String.Equals() method.");
        switch ((StringComparison) comparisonValue)
        {
          case StringComparison.CurrentCultureIgnoreCase:
          case StringComparison.InvariantCultureIgnoreCase:
          case StringComparison.OrdinalIgnoreCase:
            bool toUpper = this.IsNotLowerFunction(expression1, expression2);
            expression1 = this.WrapWithCaseFunction(expression1, toUpper);
            expression2 = this.WrapWithCaseFunction(expression2, toUpper);
            break;
        }
      }
      result = (Expression) ExpressionFactory.MakeBinary(ExpressionType.Equal, expression1, expression2, false, (MethodInfo) null, (LambdaExpression) null);
      return true;
    }

    /// <summary>
    /// Adds 1 to the start argument so the 0-based .NET index becomes the 1-based SQL position:
    /// Substring(s, 0, 3) becomes Substring(s, 1, 3). A length argument, if present, is kept. The
    /// routine itself is returned as result.
    /// </summary>
    private bool TryRewriteSubstring(IColumnOptions function, ref Expression result)
    {
      if (!(function.GetSchema() == "Edm") || !(function.Alias() == "Substring"))
        return false;
      Expression expression = function.Expressions()[1];
      ValueExpression expression1 = ValueExpression.Create((object) 1, PrimitiveTypeKind.Int32, TypedExpression.DefaultSize, typeof (int));
      BinaryExpression binaryExpression = ExpressionFactory.MakeBinary(ExpressionType.Add, expression, (Expression) expression1, false, (MethodInfo) null, (LambdaExpression) null);
      function.Expressions()[1] = (Expression) binaryExpression;
      result = (Expression) (RoutineExpression) function;
      return true;
    }

    /// <summary>
    /// Applies only to comparisons and Coalesce. One Convert is peeled off each side and remembered
    /// only when it changes the non-nullable type, so int? to int is forgotten while int to long is
    /// kept. The side holding a column with a value converter is found, left first, and a parameter
    /// or constant on the other side takes the converter's mapping in place. The binary itself is
    /// returned unchanged.
    /// </summary>
    private BinaryExpression ApplyValueConverter(BinaryExpression binary)
    {
      if (!ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals, DbExpressionKind.GreaterThan, DbExpressionKind.GreaterThanOrEquals, DbExpressionKind.LessThan, DbExpressionKind.LessThanOrEquals, DbExpressionKind.Coalesce }))
        return binary;
      Expression left = binary.Left;
      Expression expression1 = binary.Right;
      UnaryExpression unaryExpression1;
      if ((unaryExpression1 = left as UnaryExpression) != null && unaryExpression1.NodeType == ExpressionType.Convert)
      {
        // The Convert is dropped only from this local view; the binary passed on still holds it.
        left = (unaryExpression1.Operand);
        if (ClrTypeHelpers.GetNonNullableType(left.Type) == ClrTypeHelpers.GetNonNullableType(unaryExpression1.Type))
          unaryExpression1 = (UnaryExpression) null;
      }
      else
        unaryExpression1 = (UnaryExpression) null;
      UnaryExpression unaryExpression2;
      if ((unaryExpression2 = expression1 as UnaryExpression) != null && unaryExpression2.NodeType == ExpressionType.Convert)
      {
        expression1 = (unaryExpression2.Operand);
        if (ClrTypeHelpers.GetNonNullableType(expression1.Type) == ClrTypeHelpers.GetNonNullableType(unaryExpression2.Type))
          unaryExpression2 = (UnaryExpression) null;
      }
      else
        unaryExpression2 = (UnaryExpression) null;
      Expression value = (Expression) null;
      IProperty property;
      ValueConverter valueConverter = this.GetValueConverter(left, out property);
      UnaryExpression valueConvert = (UnaryExpression) null;
      UnaryExpression columnConvert = (UnaryExpression) null;
      if (valueConverter != null)
      {
        // A value on the opposite side is changed only when it is a provider parameter or
        // constant; other expressions, such as another column, are left alone.
        if (expression1 is ParameterExpression2 || expression1 is ValueExpression)
        {
          value = expression1;
          valueConvert = unaryExpression2;
          columnConvert = unaryExpression1;
        }
      }
      else
      {
        // No converter on the left sends the search to the right side, and no converter on either
        // side returns the binary at once.
        valueConverter = this.GetValueConverter(expression1, out property);
        if (valueConverter == null)
          return binary;
        if (left is ParameterExpression2 || left is ValueExpression)
        {
          value = left;
          valueConvert = unaryExpression1;
          columnConvert = unaryExpression2;
        }
      }
      if (value != null)
        this.ApplyConverter(valueConverter, property, value, valueConvert, columnConvert);
      return binary;
    }

    /// <summary>
    /// Arrays are handled element by element. A parameter takes the mapping's kind, size and the
    /// mapping itself. A constant takes the kind and size, and its value is converted to provider
    /// form. The return value is always null and both callers ignore it.
    /// </summary>
    private Expression ApplyConverter(ValueConverter converter, IProperty property, Expression value, UnaryExpression valueConvert, UnaryExpression columnConvert)
    {
      NewArrayExpression newArray;
      if ((newArray = value as NewArrayExpression) != null)
      {
        foreach (Expression expression in newArray.Expressions)
          this.ApplyConverter(converter, property, expression, valueConvert, columnConvert);
        return (Expression) null;
      }
      else
      {
        ParameterExpression2 parameter = value as ParameterExpression2;
        ValueExpression constant = value as ValueExpression;
        if (parameter == null && constant == null)
          return (Expression) null;
        DevartTypeMapping mapping = this.Context().GetPropertyMapping(property);
        // CoreTypeMapping.Clone with a converter returns a new mapping, so the property's own
        // mapping is left as it was.
        mapping = (DevartTypeMapping) ((CoreTypeMapping) mapping).Clone(converter);
        if (parameter != null)
        {
          ((TypedExpression) parameter).PrimitiveKind(mapping.PrimitiveTypeKind);
          ((TypedExpression) parameter).DatabaseSpecificType2(mapping.DatabaseSpecificType);
          parameter.Mapping = mapping;
        }
        else
        {
          // The value is converted only once, and only when neither side had a type-changing
          // Convert. ValueConverted blocks a second conversion when the same constant is reached
          // again, for example through a second visit.
          if (constant.Value != null && valueConvert == null && (columnConvert == null && !constant.ValueConverted))
          {
            constant.Value = converter.ConvertToProvider(constant.Value);
            constant.ValueConverted = true;
          }
          ((TypedExpression) constant).PrimitiveKind(mapping.PrimitiveTypeKind);
          ((TypedExpression) constant).DatabaseSpecificType2(mapping.DatabaseSpecificType);
        }
        return (Expression) null;
      }
    }

    /// <summary>
    /// Only an EF ColumnExpression yields a property; any other node, including null, gives a null
    /// property and a null converter. For a column, the result is whatever FindValueConverter
    /// reports for its property.
    /// </summary>
    private ValueConverter GetValueConverter(Expression expression, out IProperty property)
    {
      property = (IProperty) null;
      if (expression == null)
        return (ValueConverter) null;
      ColumnExpression columnExpression;
      if ((columnExpression = expression as ColumnExpression) != null)
        property = columnExpression.Property;
      if (property == null)
        return (ValueConverter) null;
      else
        return ValueConverterExtensions.FindValueConverter(property);
    }

    /// <summary>
    /// The context is stored before Initialize runs, so overrides of Initialize can already use
    /// Context() and CurrentOptions().
    /// </summary>
    protected SqlExpressionRewriter(EntityTypeMapper2 context)
    {
      this.SetContext(context);
      this.Initialize();
    }

    /// <summary>
    /// Both sides and the conversion lambda are visited before any decision, so the checks below
    /// see provider nodes and their CLR types.
    /// </summary>
    protected override Expression VisitBinary(BinaryExpression expression)
    {
      ExpressionType nodeType = expression.NodeType;
      Expression left = this.Visit(expression.Left);
      Expression right = this.Visit(expression.Right);
      LambdaExpression conversion = this.VisitAndConvert<LambdaExpression>(expression.Conversion, "VisitBinary");
      // AndAlso and OrElse become And and Or only when both sides are plain bool; bool? operands
      // keep the short-circuit node types here.
      if (nodeType == ExpressionType.AndAlso || nodeType == ExpressionType.OrElse)
      {
        if (left.Type == typeof (bool) && right.Type == typeof (bool))
          nodeType = (nodeType == ExpressionType.AndAlso ? ExpressionType.And : ExpressionType.Or);
      }
      else if (nodeType == ExpressionType.And || nodeType == ExpressionType.Or)
      {
        // And and Or on two integer operands are bitwise, so they become Edm BitwiseAnd or
        // BitwiseOr routines and return at once, skipping RewriteBinary: flags & 4 becomes
        // BitwiseAnd(flags, 4).
        if (ClrTypeHelpers.IsIntegerType(left.Type) && ClrTypeHelpers.IsIntegerType(right.Type))
        {
          PrimitiveTypeKind primitiveTypeKind = ClrTypeHelpers.GetPrimitiveTypeKind(expression.Type);
          string functionName = (nodeType == ExpressionType.And ? "BitwiseAnd" : "BitwiseOr");
          RoutineExpression bitwise = RoutineExpression.Create("Edm", functionName, primitiveTypeKind);
          bitwise.Expressions().Add(left);
          bitwise.Expressions().Add(right);
          return (Expression) bitwise;
        }
      }
      // The binary is rebuilt from the visited parts with the possibly changed node type and
      // passed to the overridable RewriteBinary.
      return this.RewriteBinary(ExpressionFactory.MakeBinary(nodeType, left, right, expression.IsLiftedToNull, expression.Method, conversion));
    }

    /// <summary>
    /// Runs the binary rewrites in a fixed order. The sides are normalized, value converters are
    /// applied, then the LIKE comparison fold, the constant And/Or fold and the conditional
    /// subquery unwrap are tried, with the first match returned.
    /// </summary>
    protected virtual Expression RewriteBinary(BinaryExpression binary)
    {
      // For equality and inequality, a constant or parameter on the left facing a non-constant on
      // the right is moved to the right: 5 == x becomes x == 5. The later right-side checks, such
      // as the enum-as-string rewrite, depend on this.
      if (ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }) && ExpressionExtensions.IsAnyKind(binary.Left, new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }) && !ExpressionExtensions.IsAnyKind(binary.Right, new DbExpressionKind[] { DbExpressionKind.Constant, DbExpressionKind.ParameterReference }))
        binary = Expression.MakeBinary(binary.NodeType, binary.Right, binary.Left);
      // And and Or whose two sides are bool or bool? are rebuilt through ExpressionFactory.And and
      // Or.
      if ((binary.NodeType == ExpressionType.And || binary.NodeType == ExpressionType.Or) && (binary.Left.Type == typeof (bool) || binary.Left.Type == typeof (bool?)) && (binary.Right.Type == typeof (bool) || binary.Right.Type == typeof (bool?)))
      {
        if (binary.NodeType == ExpressionType.And)
          binary = ExpressionFactory.And(binary.Left, binary.Right);
        else
          binary = ExpressionFactory.Or(binary.Left, binary.Right);
      }
      // Converters are applied before the folds, so a constant that survives into the result
      // already carries its provider mapping and value.
      binary = this.ApplyValueConverter(binary);
      Expression result = (Expression) binary;
      if (SqlExpressionRewriter.TryRewriteNullComparison(binary, ref result))
        return result;
      if (this.TrySimplifyBooleanLogic(binary, ref result))
        return result;
      if (this.TryUnwrapConditionalSelect(binary, ref result))
        return result;
      // These run last, after the null, boolean and conditional rewrites have all returned without
      // a match: enums compared as strings, then the case folding of string equality.
      binary = this.RewriteEnumAsStringComparison(binary);
      this.TryRewriteStringEqualityToLower(ref binary, ref result);
      // The binary may have been updated by the enum and case-folding steps; result is not used
      // past this point.
      return (Expression) binary;
    }

    /// <summary>
    /// Case-folds both the text and the pattern of a LIKE in place and returns the same node.
    /// BuildCondition calls it when CaseInsensitiveLike is on. ToUpper is used unless either side
    /// is already ToLower, so name LIKE ToLower(p) gives ToLower(name) LIKE ToLower(p).
    /// </summary>
    protected virtual LikeExpression RewriteCondition(LikeExpression like)
    {
      Expression argument = like.GetArgument();
      Expression pattern = like.GetPattern();
      bool toUpper = this.IsNotLowerFunction(argument, pattern);
      argument = this.WrapWithCaseFunction(argument, toUpper);
      pattern = this.WrapWithCaseFunction(pattern, toUpper);
      like.SetArgument(argument);
      like.SetPattern(pattern);
      return like;
    }

    /// <summary>
    /// Returns false when either side is an Edm ToLower function, otherwise true. Callers pass the
    /// result as the toUpper flag, so an existing ToLower on one side makes both sides use ToLower
    /// instead of ToUpper.
    /// </summary>
    protected bool IsNotLowerFunction(Expression left, Expression right)
    {
      if (ExpressionExtensions.IsKind(left, DbExpressionKind.Function))
      {
        IColumnOptions leftFunction = left as IColumnOptions;
        if (leftFunction != null && leftFunction.GetSchema() == "Edm" && leftFunction.Alias() == "ToLower")
          return false;
      }
      if (ExpressionExtensions.IsKind(right, DbExpressionKind.Function))
      {
        IColumnOptions rightFunction = right as IColumnOptions;
        if (rightFunction != null && rightFunction.GetSchema() == "Edm" && rightFunction.Alias() == "ToLower")
          return false;
      }
      return true;
    }

    /// <summary>
    /// Folds string equality or inequality to a common case, despite the name usually with ToUpper.
    /// This happens only in query trees, with the global CaseInsensitiveComparison option on, and
    /// when both sides are typed nodes of kind String. Untyped sides or other kinds leave the
    /// binary as it is.
    /// </summary>
    protected void TryRewriteStringEqualityToLower(ref BinaryExpression binary, ref Expression result)
    {
      if (this.TreeKind() != DbCommandTreeKind.Query)
        return;
      if (!ProviderRegistry.GetQueryOptions().CaseInsensitiveComparison)
        return;
      if (!ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
        return;
      IKindedValue leftTyped = ExpressionExtensions.AsTypedExpression(binary.Left);
      IKindedValue rightTyped = ExpressionExtensions.AsTypedExpression(binary.Right);
      if (leftTyped == null || rightTyped == null)
        return;
      if (leftTyped.PrimitiveKind() != PrimitiveTypeKind.String || rightTyped.PrimitiveKind() != PrimitiveTypeKind.String)
        return;
      // With ToLower(name) == "Ab" the flag is false, so the existing ToLower is kept as it is and
      // the constant becomes ToLower("Ab").
      bool toUpper = this.IsNotLowerFunction(binary.Left, binary.Right);
      RoutineExpression left = this.WrapWithCaseFunction(binary.Left, toUpper);
      RoutineExpression right = this.WrapWithCaseFunction(binary.Right, toUpper);
      binary = binary.Update((Expression) left, binary.Conversion, (Expression) right);
      result = (Expression) binary;
    }

    /// <summary>
    /// Returns the expression itself when it is already the Edm case function being asked for, so a
    /// side is never wrapped twice. Otherwise a new Edm ToUpper or ToLower routine of kind String
    /// is built around it and takes the argument's size.
    /// </summary>
    protected RoutineExpression WrapWithCaseFunction(Expression expression, bool toUpper)
    {
      string str = toUpper ? "ToUpper" : "ToLower";
      if (ExpressionExtensions.IsKind(expression, DbExpressionKind.Function) && expression is IColumnOptions && (((IColumnOptions) expression).GetSchema() == "Edm" && ((IColumnOptions) expression).Alias() == str))
        return (RoutineExpression) (IColumnOptions) expression;
      RoutineExpression routine = RoutineExpression.Create("Edm", str, PrimitiveTypeKind.String);
      routine.Expressions().Add(expression);
      IKindedValue typed = expression as IKindedValue;
      if (typed != null)
        ((TypedExpression) routine).DatabaseSpecificType2(typed.Ordinal());
      return routine;
    }

    /// <summary>
    /// The kind and size come from ResolvePrimitiveKind. A null constant becomes a NullExpression
    /// that keeps that kind, size and CLR type, so a typed NULL can still be emitted.
    /// </summary>
    protected override Expression VisitConstant(ConstantExpression expression)
    {
      int facet;
      PrimitiveTypeKind primitiveType = this.ResolvePrimitiveKind((Expression) expression, out facet);
      Type type = ((Expression) expression).Type;
      if (expression.Value == null)
        return (Expression) new NullExpression(primitiveType, facet, type);
      ValueExpression value = ValueExpression.Create(expression.Value, primitiveType, facet, type);
      // Char values are turned into one-character strings, so 'a' is sent as "a".
      if (value.Value is char)
        value.Value = (object) new string((char) value.Value, 1);
      return (Expression) value;
    }

    /// <summary>
    /// Every LINQ parameter becomes a ParameterExpression2 with the same name and CLR type, plus a
    /// resolved kind and size.
    /// </summary>
    protected override Expression VisitParameter(ParameterExpression expression)
    {
      ParameterExpression2 parameter = (ParameterExpression2) null;
      if (parameter == null)
      {
        int facet;
        PrimitiveTypeKind primitiveType = this.ResolvePrimitiveKind((Expression) expression, out facet);
        // When the type resolves to Default with the default size, a constructed generic type with
        // one type argument takes that argument's kind. A parameter typed IEnumerable<int>
        // therefore gets the kind of int.
        if (primitiveType == PrimitiveTypeKind.Default && facet == TypedExpression.DefaultSize)
        {
          Type type = ((Expression) expression).Type;
          if (type.IsConstructedGenericType)
          {
            Type[] genericArguments = type.GetGenericArguments();
            if (genericArguments.Length == 1)
              primitiveType = ClrTypeHelpers.GetPrimitiveTypeKind(genericArguments[0]);
          }
        }
        parameter = new ParameterExpression2(expression.Name, primitiveType, facet, expression.Type);
      }
      return (Expression) parameter;
    }

    /// <summary>
    /// The size comes from ResolvePrimitiveKind, which for a typed node is its own, and is written
    /// back after each argument has been visited and replaced in place. Only RoutineExpression
    /// nodes then go through TryRewriteRoutine; other function nodes are returned once their
    /// arguments are visited.
    /// </summary>
    public virtual Expression RewriteFunctionCall(FunctionExpression function)
    {
      int size;
      this.ResolvePrimitiveKind((Expression) function, out size);
      FunctionExpression target = function;
      for (int index = 0; index < function.Expressions().Count; ++index)
      {
        Expression expression1 = function.Expressions()[index];
        Expression expression2 = this.VisitExpression(expression1);
        if (expression1 != expression2)
          function.Expressions()[index] = expression2;
      }
      target.DatabaseSpecificType2(size);
      Expression result = (Expression) function;
      RoutineExpression routine = result as RoutineExpression;
      if (routine != null)
      {
        this.TryRewriteRoutine(routine, ref result);
        return result;
      }
      else
        return result;
    }

    /// <summary>
    /// Hook that receives the provider cast built in VisitExplicitCast; by default it returns the
    /// cast unchanged.
    /// </summary>
    protected virtual Expression RewriteTypedCast(CastExpression cast)
    {
      return (Expression) cast;
    }

    /// <summary>
    /// Sets the scope flag for the duration of one visit so overrides can tell, through
    /// InRewriteScope, that they run inside this call; the flag is set back to false afterwards.
    /// </summary>
    public Expression VisitInProviderScope(Expression expression)
    {
      this.SetInRewriteScope(true);
      Expression result = this.VisitExpression(expression);
      this.SetInRewriteScope(false);
      return result;
    }

    public Expression VisitExpression(Expression expression)
    {
      return this.Visit(expression);
    }

    /// <summary>
    /// Returns a new list of visited expressions in input order; the input list itself is not
    /// changed.
    /// </summary>
    public List<Expression> VisitAll(IList<Expression> expressions)
    {
      List<Expression> expressionList = new List<Expression>();
      foreach (Expression expression in (IEnumerable<Expression>) expressions)
        expressionList.Add(this.VisitExpression(expression));
      return expressionList;
    }

    /// <summary>
    /// A typed node reports its own kind and its Ordinal value as the size. Any other expression
    /// takes the kind mapped from its CLR type and TypedExpression.DefaultSize.
    /// </summary>
    protected virtual PrimitiveTypeKind ResolvePrimitiveKind(Expression expression, out int size)
    {
      PrimitiveTypeKind primitiveTypeKind;
      IKindedValue typed = expression as IKindedValue;
      if (typed != null)
      {
        primitiveTypeKind = typed.PrimitiveKind();
        size = typed.Ordinal();
      }
      else
      {
        primitiveTypeKind = ClrTypeHelpers.GetPrimitiveTypeKind(expression.Type);
        size = TypedExpression.DefaultSize;
      }
      return primitiveTypeKind;
    }

    /// <summary>
    /// Turns a two-argument function compared with a constant into a LIKE. IndexOf(p, s) == 1
    /// becomes s LIKE 'p%' and IndexOf(p, s) &gt; 0 becomes s LIKE '%p%'. IndexOf(Reverse(p),
    /// Reverse(s)) == 1 becomes s LIKE '%p'. The second argument is the searched text and the first
    /// is the pattern. Unmatched shapes leave result as it was.
    /// </summary>
    protected void TryRewriteIndexOfPredicate(BinaryExpression binary, ref Expression result)
    {
      if (!ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.GreaterThan }))
        return;
      if (!ExpressionExtensions.IsKind(binary.Left, DbExpressionKind.Function))
        return;
      FunctionExpression function = binary.Left as FunctionExpression;
      if (function == null || function.Expressions().Count != 2)
        return;
      // The comparison kind and the function name together choose the LIKE form; Right under
      // Equals sets EndsWith, and other kinds return at once.
      LikeType likeType = LikeType.None;
      switch (ExpressionKindConverter.ToDbExpressionKind((Expression) binary))
      {
        case DbExpressionKind.Equals:
          if (function.Alias() == "IndexOf")
          {
            likeType = LikeType.StartsWith;
            break;
          }
          if (function.Alias() == "Right")
            likeType = LikeType.EndsWith;
          break;
        case DbExpressionKind.GreaterThan:
          if (!(function.Alias() == "IndexOf"))
            return;
          likeType = LikeType.Contains;
          break;
        default:
          return;
      }
      if (likeType == LikeType.None)
        return;
      // The compared constant must be exactly 1 for the StartsWith form and exactly 0 for the
      // Contains form, checked through its ToString text.
      if (likeType == LikeType.StartsWith || likeType == LikeType.Contains)
      {
        if (!ExpressionExtensions.IsKind(binary.Right, DbExpressionKind.Constant))
          return;
        ValueExpression value = (ValueExpression) binary.Right;
        if (value.Value == null)
          return;
        string text = value.Value.ToString();
        if (likeType == LikeType.StartsWith && text != "1")
          return;
        if (likeType == LikeType.Contains && text != "0")
          return;
      }
      Expression first = function.Expressions()[0];
      Expression second = function.Expressions()[1];
      // IndexOf(Reverse(a), Reverse(b)) == 1 means b ends with a, so both Reverse calls are peeled
      // off and an EndsWith LIKE is built on the inner arguments.
      if (likeType == LikeType.StartsWith && ExpressionExtensions.IsKind(first, DbExpressionKind.Function) && ExpressionExtensions.IsKind(second, DbExpressionKind.Function))
      {
        RoutineExpression firstRoutine = first as RoutineExpression;
        RoutineExpression secondRoutine = second as RoutineExpression;
        if (firstRoutine.Alias() == "Reverse" && secondRoutine.Alias() == "Reverse")
        {
          likeType = LikeType.EndsWith;
          first = firstRoutine.Expressions()[0];
          second = secondRoutine.Expressions()[0];
          LikeExpression reversedLike = this.BuildLikePattern(second, first, likeType);
          result = (Expression) reversedLike;
          return;
        }
      }
      // Only the StartsWith and Contains forms go on to build a LIKE here; the reversed EndsWith
      // case has already returned.
      if (likeType != LikeType.StartsWith && likeType != LikeType.Contains)
        return;
      LikeExpression like = this.BuildLikePattern(second, first, likeType);
      result = (Expression) like;
    }

    protected virtual LikeExpression BuildLikePattern(Expression argument, Expression pattern, LikeType likeType)
    {
      // The escape starts as a NullExpression and is replaced by a backslash constant only when
      // the constant pattern needed escaping.
      Expression escape = (Expression) new NullExpression();
      Expression patternExpression = pattern;
      // A non-empty constant pattern is changed in place by adding the wildcards directly.
      // Example: "ab" becomes "ab%" for StartsWith. A null or empty constant, or a non-constant
      // pattern, goes through Concat instead, so the wildcard is added in SQL. A percent sign,
      // underscore or backslash of the constant itself is escaped with a backslash, so it matches
      // only itself.
      if (ExpressionExtensions.IsKind(patternExpression, DbExpressionKind.Constant))
      {
        ValueExpression value = (ValueExpression) patternExpression;
        string str = value.Value as string;
        if (!string.IsNullOrEmpty(str))
        {
          // The escaped text goes to a new constant, so the query's own constant is not escaped
          // again when the SQL is generated once more.
          if (str.IndexOfAny(new char[] { '%', '_', '\\' }) >= 0 && !ProviderRegistry.GetQueryOptions().RemoveLikeEscape)
          {
            // Backslashes are doubled first, so the backslashes added before % and _ are not
            // doubled again: 50%_a becomes 50\%\_a.
            str = str.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
            value = ValueExpression.Create((object) str, value.GetTypeKind(), value.GetSize(), value.GetClrType());
            patternExpression = (Expression) value;
            escape = (Expression) ValueExpression.Create((object) "\\", PrimitiveTypeKind.String, this.Context().DefaultLength(), typeof (string));
          }
          switch (likeType)
          {
            case LikeType.StartsWith:
              str += "%";
              break;
            case LikeType.Contains:
              str = "%" + str + "%";
              break;
            case LikeType.EndsWith:
              str = "%" + str;
              break;
          }
          value.Value = (object) str;
          return this.BuildCondition(argument, patternExpression, escape);
        }
      }
      // Non-constant, null or empty patterns are wrapped in Edm Concat with a '%' constant, so a
      // parameter p becomes Concat(p, '%') for StartsWith. Its value is not escaped.
      RoutineExpression concat = RoutineExpression.Create("Edm", "Concat", PrimitiveTypeKind.String);
      ValueExpression wildcard = ValueExpression.Create((object) "%", PrimitiveTypeKind.String, this.Context().DefaultLength(), typeof (string));
      switch (likeType)
      {
        case LikeType.StartsWith:
          concat.Expressions().Add(patternExpression);
          concat.Expressions().Add((Expression) wildcard);
          break;
        // Concat takes two arguments here, so Contains nests them: Concat('%', Concat(p, '%')).
        case LikeType.Contains:
          concat.Expressions().Add((Expression) wildcard);
          RoutineExpression innerConcat = RoutineExpression.Create("Edm", "Concat", PrimitiveTypeKind.String);
          innerConcat.Expressions().Add(patternExpression);
          innerConcat.Expressions().Add((Expression) wildcard);
          concat.Expressions().Add((Expression) innerConcat);
          break;
        case LikeType.EndsWith:
          concat.Expressions().Add((Expression) wildcard);
          concat.Expressions().Add(patternExpression);
          break;
      }
      return this.BuildCondition(argument, (Expression) concat, escape);
    }

    /// <summary>
    /// Every LIKE built by this class passes through here. The query options are read from
    /// ProviderRegistry on each call, so CaseInsensitiveLike case-folds both sides through
    /// RewriteCondition and RemoveLikeEscape replaces any escape with a NullExpression.
    /// </summary>
    protected virtual LikeExpression BuildCondition(Expression argument, Expression pattern, Expression escape)
    {
      LikeExpression like = LikeExpression.Create(argument, pattern, escape);
      if (ProviderRegistry.GetQueryOptions().CaseInsensitiveLike)
        like = this.RewriteCondition(like);
      if (ProviderRegistry.GetQueryOptions().RemoveLikeEscape)
        like.SetEscape((Expression) new NullExpression());
      return like;
    }

    /// <summary>
    /// Folds a comparison between a Boolean routine in the provider's own namespace on the left and
    /// a bool ValueExpression on the right, which is the order RewriteBinary produces. f(x) == true
    /// and f(x) != false give f(x), and the other two give NOT f(x).
    /// </summary>
    protected bool TryRewriteBoolColumnComparison(BinaryExpression binary, ref Expression result)
    {
      if (!ExpressionExtensions.IsAnyKind((Expression) binary, new DbExpressionKind[] { DbExpressionKind.Equals, DbExpressionKind.NotEquals }))
        return false;
      RoutineExpression routine = binary.Left as RoutineExpression;
      if (routine == null || routine.GetSchema() != this.ProviderNamespace())
        return false;
      if (routine.GetTypeKind() != PrimitiveTypeKind.Boolean)
        return false;
      ValueExpression value = binary.Right as ValueExpression;
      if (value == null || !(value.Value is bool))
        return false;
      if (ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.Equals) && (bool) value.Value || ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.NotEquals) && !(bool) value.Value)
        result = (Expression) routine;
      else
        result = ExpressionFactory.Not((Expression) routine);
      return true;
    }

    protected void ApplyBinaryHook(BinaryExpression binary, ref Expression result)
    {
    }

    /// <summary>
    /// Returns the right side's typed view when both sides are typed nodes of kind String,
    /// otherwise null.
    /// </summary>
    protected IKindedValue GetCommonStringType(Expression left, Expression right)
    {
      if (!this.IsStringTyped(ExpressionExtensions.AsTypedExpression(left)) || !this.IsStringTyped(ExpressionExtensions.AsTypedExpression(right)))
        return (IKindedValue) null;
      else
        return ExpressionExtensions.AsTypedExpression(right);
    }

    /// <summary>
    /// A node that is not typed counts as not String.
    /// </summary>
    protected bool IsStringTyped(IKindedValue typed)
    {
      if (typed == null)
        return false;
      if (typed.PrimitiveKind() != PrimitiveTypeKind.String)
        return false;
      return true;
    }

    /// <summary>
    /// Same as GetCommonStringType for kind Binary: the right side's typed view when both sides are
    /// Binary, otherwise null.
    /// </summary>
    protected IKindedValue GetCommonBinaryType(Expression left, Expression right)
    {
      if (!this.IsBinaryTyped(ExpressionExtensions.AsTypedExpression(left)) || !this.IsBinaryTyped(ExpressionExtensions.AsTypedExpression(right)))
        return (IKindedValue) null;
      else
        return ExpressionExtensions.AsTypedExpression(right);
    }

    protected bool IsBinaryTyped(IKindedValue typed)
    {
      if (typed == null)
        return false;
      if (typed.PrimitiveKind() != PrimitiveTypeKind.Binary)
        return false;
      return true;
    }
  }
}
