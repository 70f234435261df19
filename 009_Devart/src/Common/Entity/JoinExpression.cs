using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents an expression over an input binding with a list of keys.
  /// </summary>
  internal class CaseExpression2 : DbExpression
  {
    /// <summary>
    /// Gets the input binding.
    /// </summary>
    private ExpressionBinding operand;
    /// <summary>
    /// Gets the list of keys.
    /// </summary>
    private List<WhenClause> branches;
    /// <summary>
    /// Gets the else result.
    /// </summary>
    private DbExpression elseResult;

    /// <summary>
    /// The kind is always Case; the branch list is stored as given and can be replaced only from
    /// inside this class.
    /// </summary>
    public CaseExpression2(ExpressionBinding operand, List<WhenClause> branches, DbExpression elseResult)
      : base(ExpressionKind2.Case)
    {
      // Operand, branches and else result are not checked, so any of them may be null.
      this.SetOperand(operand);
      this.Branches = branches;
      this.SetElseResult(elseResult);
    }

    /// <summary>
    /// Gets the input binding.
    /// </summary>
    public ExpressionBinding Operand { get { return operand; } }

    /// <summary>
    /// Sets the input binding.
    /// </summary>
    public void SetOperand(ExpressionBinding value) { operand = value; }
    /// <summary>
    /// Gets the list of keys.
    /// </summary>
    public List<WhenClause> Branches { get { return branches; } private set { branches = value; } }

    /// <summary>
    /// Gets the else result.
    /// </summary>
    public DbExpression ElseResult { get { return elseResult; } }

    /// <summary>
    /// Sets the else result.
    /// </summary>
    public void SetElseResult(DbExpression value) { elseResult = value; }

    /// <summary>
    /// Untyped dispatch goes to VisitSetOperationExpression; typed dispatch goes to VisitCase.
    /// </summary>
    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitSetOperationExpression(this);
    }

    /// <summary>
    /// Invokes the appropriate Visit method in the specified visitor passing in this object.
    /// </summary>
    /// <typeparam name="TResultType">The return type of the visit method.</typeparam>
    /// <param name="visitor">A typed visitor whose visit method is to be invoked.</param>
    /// <returns>The return value of calling the visit method in the <paramref name="visitor" /> based on the <see cref="P:System.Data.Common.CommandTrees.DbExpression.ExpressionKind" />.</returns>
    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      // Dispatches to the typed handler for case expressions.
      return visitor.VisitCase(this);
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

  /// <summary>
  /// One branch of a CaseExpression2, holding a value expression, an order flag and an optional
  /// collation.
  /// </summary>
  internal class WhenClause
  {
    /// <summary>
    /// Gets the expression representing this key.
    /// </summary>
    private DbExpression expression;
    /// <summary>
    /// Gets a value indicating whether this key represents an ascending sort order.
    /// </summary>
    private bool ascending;
    /// <summary>
    /// Gets the optional collation of this key.
    /// </summary>
    private string collation;

    /// <summary>
    /// Collation may be null; no argument is checked.
    /// </summary>
    public WhenClause(DbExpression value, bool ascending, string collation)
    {
      this.SetValue(value);
      this.SetAscending(ascending);
      this.SetCollation(collation);
    }

    /// <summary>
    /// Gets the expression representing this key.
    /// </summary>
    public DbExpression Value { get { return expression; } }

    /// <summary>
    /// Sets the expression representing this key.
    /// </summary>
    public void SetValue(DbExpression value) { expression = value; }
    /// <summary>
    /// Gets a value indicating whether this key represents an ascending sort order.
    /// </summary>
    public bool IsAscending { get { return ascending; } }

    /// <summary>
    /// Sets a value indicating whether this key represents an ascending sort order.
    /// </summary>
    public void SetAscending(bool value) { ascending = value; }
    /// <summary>
    /// Gets the optional collation of this key.
    /// </summary>
    public string Collation { get { return collation; } }

    /// <summary>
    /// Sets the optional collation of this key.
    /// </summary>
    public void SetCollation(string value) { collation = value; }
  }
}
