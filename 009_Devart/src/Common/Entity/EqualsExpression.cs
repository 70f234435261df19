namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents an equality comparison of two operands.
  /// </summary>
  internal class EqualsExpression : BinaryExpression3
  {
    /// <summary>
    /// The kind is always Except, the set difference that TranslateExcept takes; both operands are
    /// handled by BinaryExpression3.
    /// </summary>
    public EqualsExpression(DbExpression left, DbExpression right)
      : base(ExpressionKind2.Except, left, right)
    {
    }

    /// <summary>
    /// Untyped dispatch goes to VisitComparisonExpression; typed dispatch goes to VisitEquals.
    /// </summary>
    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitComparisonExpression(this);
    }

    /// <summary>
    /// Invokes the appropriate Visit method in the specified visitor passing in this object.
    /// </summary>
    /// <typeparam name="TResultType">The return type of the visit method.</typeparam>
    /// <param name="visitor">A typed visitor whose visit method is to be invoked.</param>
    /// <returns>The return value of calling the visit method in the <paramref name="visitor" /> based on the <see cref="P:System.Data.Common.CommandTrees.DbExpression.ExpressionKind" />.</returns>
    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitEquals(this);
    }

    /// <summary>
    /// Creates a copy of this expression replacing the children of this expression with the corresponding expressions provided.
    /// </summary>
    /// <param name="copier">The expression copier.</param>
    /// <returns></returns>
    public override DbExpression Transform(ExpressionRewriter copier)
    {
      return copier.Rewrite(this);
    }
  }
}
