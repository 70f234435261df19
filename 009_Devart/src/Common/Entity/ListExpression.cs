/*
 * Wraps a list of expression bindings as a List-kind node; Visit routes it to
 * VisitBindingListExpression, Accept to VisitList, and Transform to the copier's Rewrite.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class ListExpression : DbExpression
  {
    private List<ExpressionBinding> items;

    public ListExpression(List<ExpressionBinding> items)
      : base(ExpressionKind2.List)
    {
      this.Items = items;
    }

    /// <summary>
    /// The setter is private, so only the constructor assigns the list; callers can still change
    /// its contents.
    /// </summary>
    public List<ExpressionBinding> Items { get { return items; } private set { items = value; } }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitBindingListExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitList(this);
    }

    public override DbExpression Transform(ExpressionRewriter copier)
    {
      return copier.Rewrite(this);
    }
  }
}
