/*
 * Walks EF Core relational SQL expression trees together with Devart entity expression nodes.
 * SqlExpressionVisitorBase returns leaf nodes unchanged. A select and the entity function and LIKE
 * nodes have their visited children written back into the same object, while EF Core joins,
 * EXISTS, LIKE and CASE are rebuilt as new nodes only when a visited child differs by reference.
 * Entity nodes reach the virtual VisitWrapper and MarkVisited handlers through the explicit
 * IEntityExpressionVisitor methods. SqlExpressionFlagVisitor reuses the walk from TraverseSelect
 * but overrides every entity handler to set IsMarked and stop, so it reports whether the walk
 * reaches any entity node.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Remotion.Linq.Parsing;
using CastExpression = Devart.Common.Entity.CastExpression;
using EntityLikeExpression = Devart.Common.Entity.LikeExpression;
using EntityTableExpression = Devart.Common.Entity.TableExpression;
using FunctionExpression = Devart.Common.Entity.FunctionExpression;
using IEntityExpressionVisitor = Devart.Common.Entity.IEntityExpressionVisitor;
using NullExpression = Devart.Common.Entity.NullExpression;
using ParameterExpression2 = Devart.Common.Entity.ParameterExpression2;
using ValueExpression = Devart.Common.Entity.ValueExpression;

namespace System.Data.Common.CommandTrees
{
  /// <summary>
  /// IsMarked only ever goes from false to true and nothing resets it. One instance therefore
  /// answers whether any traversal it has run met an entity node, and each independent check needs
  /// a fresh instance.
  /// </summary>
  internal class SqlExpressionFlagVisitor : SqlExpressionVisitorBase
  {
    public SqlExpressionFlagVisitor()
    {
    }
    
    /// <summary>
    /// Walks the select through the base traversal of projection, predicate and tables; the
    /// overrides below set the flag instead of descending into the nodes they catch.
    /// </summary>
    public void TraverseSelect (SelectExpression e)
    {
      Visit (e);
    }

    public bool IsMarked { get; private set; }

    public override Expression VisitSelect(SelectExpression e)
    {
      return base.VisitSelect(e);
    }

    public override Expression VisitWrapper(CastExpression e)
    {
      IsMarked = true;

      return e;
    }

    /// <summary>
    /// Every entity handler in this class follows the same pattern: set the flag and return the
    /// node unchanged, so the walk does not go below that node.
    /// </summary>
    public override Expression MarkVisited(ValueExpression e)
    {
      IsMarked = true;

      return e;
    }

    public override Expression MarkVisited(FunctionExpression e)
    {
      IsMarked = true;

      return e;
    }

    public override Expression MarkVisited(EntityLikeExpression e)
    {
      IsMarked = true;

      return e;
    }

    public override Expression MarkVisited(NullExpression e)
    {
      IsMarked = true;

      return e;
    }

    public override Expression MarkVisited(ParameterExpression2 e)
    {
      IsMarked = true;

      return e;
    }

    public override Expression MarkVisited(EntityTableExpression e)
    {
      IsMarked = true;

      return e;
    }
  }

  /// <summary>
  /// Leaf methods return their node as is. A subclass therefore overrides only the node types it
  /// handles and inherits the walk over selects, joins, EXISTS, LIKE, CASE and entity nodes.
  /// </summary>
  internal abstract class SqlExpressionVisitorBase : RelinqExpressionVisitor, ISqlExpressionVisitor, IEntityExpressionVisitor
  {
    public virtual Expression VisitColumn(ColumnExpression e)
    {
      return e;
    }

    public virtual Expression VisitAlias(AliasExpression e)
    {
      return e;
    }

    public virtual Expression VisitPropertyParameter(PropertyParameterExpression e)
    {
      return e;
    }

    public virtual Expression VisitTable(TableExpression e)
    {
      return e;
    }

    public virtual Expression VisitFromSql(FromSqlExpression e)
    {
      return e;
    }

    public virtual Expression VisitIn(InExpression e)
    {
      return e;
    }

    public virtual Expression VisitSqlFunction(SqlFunctionExpression e)
    {
      return e;
    }

    public virtual Expression VisitStringCompare(StringCompareExpression e)
    {
      return e;
    }

    public virtual Expression VisitExplicitCast(ExplicitCastExpression e)
    {
      return e;
    }

    /// <summary>
    /// Changes the select in place. Each projection item, the predicate and each table are visited,
    /// and a result that differs by reference is stored back through the IList indexer, so the same
    /// select instance is returned.
    /// </summary>
    public virtual Expression VisitSelect(SelectExpression selectExpression)
    {
      for (var index = 0; index < selectExpression.Projection.Count; index++)
      {
        var expression = selectExpression.Projection[index];
        var expression2 = Visit(expression);
        if (expression2 != expression)
        {
          ((IList<Expression>)selectExpression.Projection)[index] = expression2;
        }
      }

      if (selectExpression.Predicate != null)
      {
        var predicate = Visit(selectExpression.Predicate);
        if (predicate != selectExpression.Predicate)
        {
          selectExpression.Predicate = predicate;
        }
      }

      // Every table source is walked, and a replaced source is written back into its slot.
      for (var index = 0; index < selectExpression.Tables.Count; index++)
      {
        var tables = selectExpression.Tables[index];
        var tables2 = Visit(tables);
        if (tables2 != tables)
        {
          ((IList<TableExpressionBase>)selectExpression.Tables)[index] = (TableExpressionBase)tables2;
        }
      }

      return selectExpression;

    }

    public virtual Expression VisitInnerJoin(InnerJoinExpression e)
    {
      // Only the joined table is visited; the join predicate is copied unvisited onto the new
      // node, and the original join is returned when the table is unchanged.
      var innerJoinExpression = (TableExpressionBase)Visit(e.TableExpression);
      if (innerJoinExpression != e.TableExpression)
      {
        var joinExpression = new InnerJoinExpression(innerJoinExpression)
        {
          Predicate = e.Predicate
        };
        return joinExpression;
      }

      return e;
    }

    /// <summary>
    /// Left outer, cross and lateral joins follow the inner-join rule, rebuilding the node only
    /// when the visited table differs.
    /// </summary>
    public virtual Expression VisitLeftOuterJoin(LeftOuterJoinExpression e)
    {
      var tableExpression = (TableExpressionBase)Visit(e.TableExpression);
      if (tableExpression != e.TableExpression)
      {
        return new LeftOuterJoinExpression(tableExpression)
        {
          Predicate = e.Predicate
        };
      }

      return e;
    }

    public virtual Expression VisitCrossJoin(CrossJoinExpression e)
    {
      var tableExpression = (TableExpressionBase)Visit(e.TableExpression);
      if (tableExpression != e.TableExpression)
      {
        return new CrossJoinExpression(tableExpression);
      }

      return e;
    }

    public virtual Expression VisitExists(ExistsExpression e)
    {
      // The subquery visit must return a SelectExpression or the cast throws; a new
      // ExistsExpression is built only when the instance differs.
      var select = (SelectExpression)Visit(e.Subquery);
      if (select != e.Subquery)
      {
        return new ExistsExpression(select);
      }

      return e;
    }

    public virtual Expression VisitIsNull(IsNullExpression e)
    {
      return e;
    }

    public virtual Expression VisitLike(LikeExpression e)
    {
      var expression = Visit(e.Match);
      var expression2 = Visit(e.Pattern);
      var expression3 = e.EscapeChar == null ? null : Visit(e.EscapeChar);
      // The escape check compares the visited escape with the old escape.
      if (expression != e.Match || expression2 != e.Pattern || expression3 != null && expression3 != e.EscapeChar)
      {
        // The rebuild uses the two-argument form when the visited escape is null, which includes
        // every node that had no escape, and the three-argument form otherwise.
        e = expression3 == null
          ? new LikeExpression(expression, expression2)
          : new LikeExpression(expression, expression2, expression3);
      }

      return e;
    }

    public virtual Expression VisitColumnReference(ColumnReferenceExpression e)
    {
      return e;
    }

    public virtual Expression VisitCrossJoinLateral(CrossJoinLateralExpression e)
    {
      var tableExpression = (TableExpressionBase)Visit(e.TableExpression);
      if (tableExpression != e.TableExpression)
      {
        return new CrossJoinLateralExpression(tableExpression);
      }

      return e;
    }

    public virtual Expression VisitSqlFragment(SqlFragmentExpression e)
    {
      return e;
    }

    /// <summary>
    /// Worked case: with two WHEN clauses where only the second result changes, the list holds the
    /// first clause itself plus a new clause for the second, changed becomes true and a new
    /// CaseExpression is built. With no change the list is dropped and e is returned.
    /// </summary>
    public virtual Expression VisitCase(CaseExpression e)
    {
      var changed = false;
      // A CASE without an operand has a null Operand. ExpressionVisitor.Visit returns null for
      // null, so operand stays null and compares equal to the original.
      var operand = Visit(e.Operand);
      if (operand != e.Operand)
      {
        changed = true;
      }

      var list = new List<CaseWhenClause>(e.WhenClauses.Count);
      foreach (var caseWhenClause in e.WhenClauses)
      {
        var test = Visit(caseWhenClause.Test);
        var result = Visit(caseWhenClause.Result);
        if (test != caseWhenClause.Test || result != caseWhenClause.Result)
        {
          list.Add(new CaseWhenClause(test, result));
          changed = true;
        }
        else
        {
          list.Add(caseWhenClause);
        }
      }

      Expression elseResult = null;
      if (e.ElseResult != null)
      {
        elseResult = Visit(e.ElseResult);
        if (elseResult != e.ElseResult)
        {
          changed = true;
        }
      }

      if (changed)
      {
        return new CaseExpression(operand, list, elseResult);
      }

      return e;
    }

    public virtual Expression VisitWrapper(CastExpression e)
    {
      e.Operand(Visit(e.PrimitiveKind()));

      return e;
    }

    public virtual Expression MarkVisited(ValueExpression e)
    {
      return e;
    }

    /// <summary>
    /// Arguments are replaced in the node's own list one slot at a time, without building a new
    /// node.
    /// </summary>
    public virtual Expression MarkVisited(FunctionExpression e)
    {
      for (var index = 0; index < e.Expressions().Count; index++)
      {
        e.Expressions()[index] = Visit(e.Expressions()[index]);
      }

      return e;
    }

    /// <summary>
    /// Argument and pattern are always visited and written back; the escape is visited only when
    /// present.
    /// </summary>
    public virtual Expression MarkVisited(EntityLikeExpression e)
    {
      e.SetArgument(Visit(e.GetArgument()));

      e.SetPattern(Visit(e.GetPattern()));

      if (e.GetEscape() != null)
      {
        e.SetEscape(Visit(e.GetEscape()));
      }

      return e;
    }

    public virtual Expression MarkVisited(NullExpression e)
    {
      return e;
    }

    public virtual Expression MarkVisited(ParameterExpression2 e)
    {
      return e;
    }

    public virtual Expression MarkVisited(EntityTableExpression e)
    {
      return e;
    }

    /// <summary>
    /// These explicit interface methods forward each entity node type to its virtual handler. A
    /// subclass changes behaviour by overriding VisitWrapper or the matching MarkVisited overload
    /// rather than these methods.
    /// </summary>
    Expression IEntityExpressionVisitor.Visit(CastExpression e)
    {
      return this.VisitWrapper(e);
    }

    Expression IEntityExpressionVisitor.Visit(ValueExpression e)
    {
      return this.MarkVisited(e);
    }

    Expression IEntityExpressionVisitor.Visit(FunctionExpression e)
    {
      return this.MarkVisited(e);
    }

    Expression IEntityExpressionVisitor.Visit(EntityLikeExpression e)
    {
      return this.MarkVisited(e);
    }

    Expression IEntityExpressionVisitor.Visit(NullExpression e)
    {
      return this.MarkVisited(e);
    }

    Expression IEntityExpressionVisitor.Visit(ParameterExpression2 e)
    {
      return this.MarkVisited(e);
    }

    Expression IEntityExpressionVisitor.Visit(EntityTableExpression e)
    {
      return this.MarkVisited(e);
    }

    protected SqlExpressionVisitorBase()
    {
    }
  }
}
