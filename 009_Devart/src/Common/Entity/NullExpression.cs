namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a NULL expression over a single operand.
  /// </summary>
  internal class NullExpression : SingleOperandExpression
  {
    /// <summary>
    /// The node kind is always Null; the single operand is kept by the base class.
    /// </summary>
    public NullExpression(DbExpression operand)
      : base(ExpressionKind2.Null, operand)
    {
    }

    /// <summary>
    /// This untyped visitor entry goes to VisitTrimExpression; the typed Accept below goes to
    /// VisitNull.
    /// </summary>
    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitTrimExpression(this);
    }

    /// <summary>
    /// Invokes the appropriate Visit method in the specified visitor passing in this object.
    /// </summary>
    /// <typeparam name="TResultType">The return type of the visit method.</typeparam>
    /// <param name="visitor">A typed visitor whose visit method is to be invoked.</param>
    /// <returns>The return value of calling the visit method in the <paramref name="visitor" /> based on the <see cref="P:System.Data.Common.CommandTrees.DbExpression.ExpressionKind" />.</returns>
    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitNull(this);
    }

    /// <summary>
    /// Creates a copy of this expression replacing the children of this expression with the corresponding expressions provided.
    /// </summary>
    /// <param name="copier">The expression copier.</param>
    /// <returns></returns>
    public override DbExpression Transform(ExpressionRewriter copier)
    {
      // The rewriter decides whether a new node is built or this one is returned.
      return copier.Rewrite(this);
    }
  }
}
