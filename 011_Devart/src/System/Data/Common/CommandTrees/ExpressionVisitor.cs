/*
 * Provides a base visitor for relational SQL expression trees and a subclass that detects certain
 * node kinds. SqlExpressionVisitor walks a select's projections, predicate and nested select
 * tables, and it walks join, exists and like nodes. It rebuilds or writes back a node only when a
 * child comes back as a different object, and it returns leaf nodes such as columns, tables and
 * aggregates unchanged. Single-operand, expression-list and range nodes have their children
 * overwritten in place. ProjectionMarkingVisitor runs the same walk but does not descend into
 * those custom or leaf nodes; it sets Modified instead, so a caller visits a select and then reads
 * the flag.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using Devart.Common.Entity;

using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Remotion.Linq.Parsing;

namespace System.Data.Common.CommandTrees
{
  internal class ProjectionMarkingVisitor : SqlExpressionVisitor
  {
    public ProjectionMarkingVisitor()
    {
    }

    /// <summary>
    /// The cast selects the inherited Visit(Expression), which dispatches through the node's Accept
    /// method.
    /// </summary>
    public void VisitSelectExpression(SelectExpression expr) =>
      Visit((Expression)expr);

    /// <summary>
    /// Starts false and is only ever set to true, so an instance that is reused keeps reporting
    /// true after its first hit.
    /// </summary>
    public bool Modified { get; private set; }

    public override Expression VisitSelect(SelectExpression selectExpression)
    {
      return base.VisitSelect(selectExpression);
    }

    /// <summary>
    /// Unlike the base, this override and the six below it do not descend into child nodes.
    /// Reaching any node of these kinds is enough to set Modified.
    /// </summary>
    public override Expression VisitSingleOperand(SingleOperandNode node)
    {
      Modified = true;
      return node;
    }

    public override Expression VisitParameter(ParameterNode node)
    {
      Modified = true;
      return node;
    }

    public override Expression VisitExpressionList(ExpressionListNode node)
    {
      Modified = true;
      return node;
    }

    public override Expression VisitRange(RangeNode node)
    {
      Modified = true;
      return node;
    }

    public override Expression VisitConstant(ConstantNode node)
    {
      Modified = true;
      return node;
    }

    public override Expression VisitLiteral(LiteralNode node)
    {
      Modified = true;
      return node;
    }

    public override Expression VisitMarker(MarkerNode node)
    {
      Modified = true;
      return node;
    }
  }

  /// <summary>
  /// Default visit methods return the node untouched; those with children visit them and keep the
  /// original node when nothing changed.
  /// </summary>
  internal abstract class SqlExpressionVisitor : RelinqExpressionVisitor, ISqlExpressionVisitor, IEntityExpressionVisitor
  {
    public virtual Expression VisitColumn(ColumnExpression columnExpression)
    {
      return columnExpression;
    }

    public virtual Expression VisitAlias(AliasExpression aliasExpression)
    {
      return aliasExpression;
    }

    public virtual Expression VisitPropertyParameter(PropertyParameterExpression propertyParameterExpression)
    {
      return propertyParameterExpression;
    }

    public virtual Expression VisitTable(TableExpression tableExpression)
    {
      return tableExpression;
    }

    public virtual Expression VisitFromSql(FromSqlExpression fromSqlExpression)
    {
      return fromSqlExpression;
    }

    public virtual Expression VisitIn(InExpression inExpression)
    {
      return inExpression;
    }

    public virtual Expression VisitSqlFunction(SqlFunctionExpression sqlFunctionExpression)
    {
      return sqlFunctionExpression;
    }

    public virtual Expression VisitStringCompare(StringCompareExpression stringCompareExpression)
    {
      return stringCompareExpression;
    }

    public virtual Expression VisitExplicitCast(ExplicitCastExpression castExpression)
    {
      return castExpression;
    }

    public virtual Expression VisitSelect(SelectExpression selectExpression)
    {
      // Changed projections are written back into the existing SelectExpression through its IList
      // view, so the select is mutated rather than copied.
      for (var i = 0; i < selectExpression.Projection.Count; i++)
      {
        var originalProjection = selectExpression.Projection[i];
          var updatedProjection = this.Visit(originalProjection);
          if (updatedProjection != originalProjection)
          {
            ((IList<Expression>)selectExpression.Projection)[i] = updatedProjection;
          }
      }

      if (selectExpression.Predicate != null)
      {
        var updatedPredicate = this.Visit(selectExpression.Predicate);
          if (updatedPredicate != selectExpression.Predicate)
          {
            selectExpression.Predicate = updatedPredicate;
          }
      }

      // Only tables that are themselves selects are visited, and the returned value is discarded.
      // Changes inside nested selects therefore persist only when made in place, as VisitSelect
      // does.
      foreach (var tableExpression in selectExpression.Tables)
      {
        if (tableExpression is SelectExpression selectExpr)
        {
          this.Visit(selectExpr);
        }
      }

      return selectExpression;
    }

    public virtual Expression VisitInnerJoin(InnerJoinExpression innerJoinExpression)
    {
      // Only the joined table is visited. The predicate is copied to the new node without being
      // visited, and the cast throws if the visit returns something that is not a
      // TableExpressionBase.
      var visitedExpression = (TableExpressionBase)this.Visit(innerJoinExpression.TableExpression);
        if (visitedExpression != innerJoinExpression.TableExpression)
        {
          return new InnerJoinExpression(visitedExpression)
                 {
                   Predicate = innerJoinExpression.Predicate
                 };
        }
      return innerJoinExpression;
    }
    public virtual Expression VisitLeftOuterJoin(LeftOuterJoinExpression leftOuterJoinExpression)
    {
      // Same rule as the inner join: the table is visited and the predicate is carried over
      // unvisited.
      var visitedExpression = (TableExpressionBase)this.Visit(leftOuterJoinExpression.TableExpression);
        if (visitedExpression != leftOuterJoinExpression.TableExpression)
        {
          return new LeftOuterJoinExpression(visitedExpression)
          {
            Predicate = leftOuterJoinExpression.Predicate
          };
        }
      return leftOuterJoinExpression;
    }

    public virtual Expression VisitCrossJoin(CrossJoinExpression crossJoinExpression)
    {
      var visitedExpression = (TableExpressionBase)this.Visit(crossJoinExpression.TableExpression);
        if (visitedExpression != crossJoinExpression.TableExpression)
        {
          return new CrossJoinExpression(visitedExpression);
        }
      return crossJoinExpression;
    }

    public virtual Expression VisitExists(ExistsExpression existsExpression)
    {
      // The cast throws InvalidCastException if visiting the subquery returns something other than
      // a SelectExpression.
      var visitedExpression = (SelectExpression)this.Visit(existsExpression.Expression);
        if (visitedExpression != existsExpression.Expression)
        {
          return new ExistsExpression(visitedExpression);
        }
        return existsExpression;
    }

    public virtual Expression VisitIsNull(IsNullExpression isNullExpression)
    {
      return isNullExpression;
    }

    public virtual Expression VisitLike(LikeExpression likeExpression)
    {
      // Both operands are always visited, and a new LikeExpression is built from the two results
      // if either one changed.
      var match = Visit(likeExpression.Match);
        var pattern = Visit(likeExpression.Pattern);
        if (match != likeExpression.Match || pattern != likeExpression.Pattern)
        {
          likeExpression = new LikeExpression(match, pattern);
        }

        return likeExpression;
    }

    public virtual Expression VisitCount(CountExpression countExpression)
    {
      return countExpression;
    }

    public virtual Expression VisitSum(SumExpression sumExpression)
    {
      return sumExpression;
    }

    public virtual Expression VisitMin(MinExpression minExpression)
    {
      return minExpression;
    }

    public virtual Expression VisitMax(MaxExpression maxExpression)
    {
      return maxExpression;
    }

    public virtual Expression VisitLateralJoin(LateralJoinExpression lateralJoinExpression)
    {
      var visitedExpression = (TableExpressionBase)this.Visit(lateralJoinExpression.TableExpression);
      if (visitedExpression != lateralJoinExpression.TableExpression)
      {
          return new LateralJoinExpression(visitedExpression);
      }

      return lateralJoinExpression;
    }

    public virtual Expression VisitSingleOperand(SingleOperandNode node)
    {
      // Unlike the join visits, the operand is assigned back unconditionally, so this node is
      // mutated rather than replaced.
      node.Operand = Visit(node.Operand);
      return node;
    }

    public virtual Expression VisitParameter(ParameterNode node)
    {
      return node;
    }

    public virtual Expression VisitExpressionList(ExpressionListNode node)
    {
      // Each list element is overwritten in place with its visited result.
      for (int i = 0; i < node.Expressions.Count; i++)
      {
        node.Expressions[i] = Visit(node.Expressions[i]);
      }
      return node;
    }

    public virtual Expression VisitRange(RangeNode node)
    {
      node.Start = Visit(node.Start);
      node.End = Visit(node.End);
      // Start and End are always visited, while Step is optional and is visited only when present.
      if (node.Step != null)
      {
        node.Step = Visit(node.Step);
      }
      return node;
    }

    public virtual Expression VisitConstant(ConstantNode node)
    {
      return node;
    }

    public virtual Expression VisitLiteral(LiteralNode node)
    {
      return node;
    }

    public virtual Expression VisitMarker(MarkerNode node)
    {
      return node;
    }
  }
}
