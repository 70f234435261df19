namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a conditional expression.
  /// </summary>
  internal class ConditionalExpression2 : DbExpression
  {
    /// <summary>
    /// Gets the condition expression to be tested.
    /// </summary>
    private DbExpression condition;
    /// <summary>
    /// Gets the expression returned if <see cref="P:System.Data.Common.CommandTrees.DbConditionalExpression.Condition" /> evaluates to true.
    /// </summary>
    private DbExpression consequent;
    /// <summary>
    /// Gets a value indicating whether the condition is negated.
    /// </summary>
    private bool negated;

    /// <summary>
    /// The kind is always Conditional; the fields are set in the order condition, consequent,
    /// negation.
    /// </summary>
    public ConditionalExpression2(DbExpression condition, DbExpression consequent, bool negated)
      : base(ExpressionKind2.Conditional)
    {
      // The condition is stored as given; IsNegated tells consumers to read the test as its
      // opposite.
      this.SetCondition(condition);
      this.SetConsequent(consequent);
      this.SetNegated(negated);
    }

    /// <summary>
    /// Gets the condition expression to be tested.
    /// </summary>
    public DbExpression Condition { get { return condition; } }
    /// <summary>
    /// Sets the condition expression to be tested.
    /// </summary>
    public void SetCondition(DbExpression value) { condition = value; }
    /// <summary>
    /// Gets the expression returned if <see cref="P:System.Data.Common.CommandTrees.DbConditionalExpression.Condition" /> evaluates to true.
    /// </summary>
    public DbExpression Consequent { get { return consequent; } }

    /// <summary>
    /// Sets the expression returned if <see cref="P:System.Data.Common.CommandTrees.DbConditionalExpression.Condition" /> evaluates to true.
    /// </summary>
    public void SetConsequent(DbExpression value) { consequent = value; }
    /// <summary>
    /// Gets a value indicating whether the condition is negated.
    /// </summary>
    public bool IsNegated { get { return negated; } }

    /// <summary>
    /// Sets a value indicating whether the condition is negated.
    /// </summary>
    public void SetNegated(bool value) { negated = value; }

    /// <summary>
    /// Untyped visitors see this node as a returning clause; typed visitors get VisitConditional.
    /// </summary>
    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitReturningClause(this);
    }

    /// <summary>
    /// Invokes the appropriate Visit method in the specified visitor passing in this object.
    /// </summary>
    /// <typeparam name="TResultType">The return type of the visit method.</typeparam>
    /// <param name="visitor">A typed visitor whose visit method is to be invoked.</param>
    /// <returns>The return value of calling the visit method in the <paramref name="visitor" /> based on the <see cref="P:System.Data.Common.CommandTrees.DbExpression.ExpressionKind" />.</returns>
    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      // Dispatches to the typed handler for conditional expressions.
      return visitor.VisitConditional(this);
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
