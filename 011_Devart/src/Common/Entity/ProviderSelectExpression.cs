/*
 * A SelectExpression subclass in which each override, constructor and property accessor passes its
 * arguments to the base unchanged, so instances behave like the base query model. A change to any
 * one member here applies to every query that builds this type instead of the base.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Remotion.Linq.Clauses;

namespace Devart.Common.Entity
{
  // Provides a SQL abstraction for SELECT-expressions.
  internal class ProviderSelectExpression : SelectExpression
  {
    public override void AddTable(TableExpressionBase table)
    {
      base.AddTable(table);
    }

    public override void ClearTables()
    {
      base.ClearTables();
    }

    public override SelectExpression PushDownSubquery()
    {
      return base.PushDownSubquery();
    }

    /// <summary>
    /// The default for resetProjectStar is taken from the static type at the call site, so a call
    /// through a SelectExpression reference uses the base's default, not this one.
    /// </summary>
    public override int AddToProjection(Expression expression, bool resetProjectStar = true)
    {
      return base.AddToProjection(expression, resetProjectStar);
    }

    /// <summary>
    /// Returns the base's projection index unchanged, as the expression overload does.
    /// </summary>
    public override int AddToProjection(IProperty property, IQuerySource querySource)
    {
      return base.AddToProjection(property, querySource);
    }

    public override void SetProjectionExpression(Expression expression)
    {
      base.SetProjectionExpression(expression);
    }

    public override void SetProjectionForMemberInfo(System.Reflection.MemberInfo memberInfo, Expression projection)
    {
      base.SetProjectionForMemberInfo(memberInfo, projection);
    }

    public override void ReplaceProjection(IEnumerable<Expression> expressions)
    {
      base.ReplaceProjection(expressions);
    }

    public override void ExplodeStarProjection()
    {
      base.ExplodeStarProjection();
    }

    public override void ClearProjection()
    {
      base.ClearProjection();
    }

    public override void AddToPredicate(Expression predicate)
    {
      base.AddToPredicate(predicate);
    }

    public override void RemoveRangeFromProjection(int index)
    {
      base.RemoveRangeFromProjection(index);
    }

    public override Ordering AddToOrderBy(Ordering ordering)
    {
      return base.AddToOrderBy(ordering);
    }

    public override void PrependToOrderBy(IEnumerable<Ordering> orderings)
    {
      base.PrependToOrderBy(orderings);
    }

    /// <summary>
    /// Marking the override obsolete too makes calls through a ProviderSelectExpression reference
    /// raise the same compiler warning as calls on the base.
    /// </summary>
    [System.Obsolete]
    public override void ReplaceOrderBy(IEnumerable<Ordering> orderings)
    {
      base.ReplaceOrderBy(orderings);
    }

    public override void LiftOrderBy()
    {
      base.LiftOrderBy();    
    }

    public override void ClearOrderBy()
    {
      base.ClearOrderBy();
    }

    public override void AddToGroupBy(Expression[] groupingExpressions)
    {
      base.AddToGroupBy(groupingExpressions);
    }

    /// <summary>
    /// Both accessors forward, so reading Offset or Limit returns exactly what the base stored.
    /// </summary>
    public override Expression Offset
    {
      get { return base.Offset; }
      set { base.Offset = value; }
    }

    public override Expression Limit
    {
      get { return base.Limit; }
      set { base.Limit = value; }
    }

    /// <summary>
    /// Neither constructor adds state; the optional alias is passed on as given.
    /// </summary>
    public ProviderSelectExpression(SelectExpressionDependencies dependencies, RelationalQueryCompilationContext queryCompilationContext) : base(dependencies, queryCompilationContext)
    {
    }

    public ProviderSelectExpression(SelectExpressionDependencies dependencies, RelationalQueryCompilationContext queryCompilationContext, string alias) : base(dependencies, queryCompilationContext, alias)
    {
    }

    public override string ToString()
    {
      return base.ToString();
    }
  }
}
