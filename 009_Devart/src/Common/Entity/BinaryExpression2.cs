namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a binary expression over two bindings.
  /// </summary>
  internal class BinaryExpression2 : DbExpression
  {
    /// <summary>
    /// Returns the left argument of the binary expression.
    /// </summary>
    private ExpressionBinding left;
    /// <summary>
    /// Returns the right argument of the binary expression.
    /// </summary>
    private ExpressionBinding right;

    /// <summary>
    /// The setters run in the same order as the parameters; neither binding is checked for null.
    /// </summary>
    public BinaryExpression2(ExpressionKind2 kind, ExpressionBinding left, ExpressionBinding right)
      : base(kind)
    {
      this.SetLeft(left);
      this.SetRight(right);
    }

    /// <summary>
    /// Returns the left argument of the binary expression.
    /// </summary>
    public ExpressionBinding Left { get { return left; } }
    /// <summary>
    /// Sets the left argument of the binary expression.
    /// </summary>
    public void SetLeft(ExpressionBinding value) { left = value; }
    /// <summary>
    /// Returns the right argument of the binary expression.
    /// </summary>
    public ExpressionBinding Right { get { return right; } }
    /// <summary>
    /// Sets the right argument of the binary expression.
    /// </summary>
    public void SetRight(ExpressionBinding value) { right = value; }

    /// <summary>
    /// Untyped visitors see this node through VisitLambdaExpression, while typed visitors get
    /// VisitBinary.
    /// </summary>
    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitLambdaExpression(this);
    }

    /// <summary>
    /// Invokes the appropriate Visit method in the specified visitor passing in this object.
    /// </summary>
    /// <typeparam name="TResultType">The return type of the visit method.</typeparam>
    /// <param name="visitor">A typed visitor whose visit method is to be invoked.</param>
    /// <returns>The return value of calling the visit method in the <paramref name="visitor" /> based on the <see cref="P:System.Data.Common.CommandTrees.DbExpression.ExpressionKind" />.</returns>
    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      // Dispatches to the typed handler for two-binding expressions.
      return visitor.VisitBinary(this);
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
