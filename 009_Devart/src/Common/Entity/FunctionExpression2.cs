using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a function expression over a list of arguments.
  /// </summary>
  internal class FunctionExpression2 : TypedExpression
  {
    /// <summary>
    /// Gets the list of arguments to the function.
    /// </summary>
    private List<DbExpression> arguments;

    /// <summary>
    /// Without a type kind or length, the node uses Unspecified and the default length.
    /// </summary>
    public FunctionExpression2(ExpressionKind2 kind, List<DbExpression> arguments)
      : this(kind, arguments, ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
    {
    }

    public FunctionExpression2(ExpressionKind2 kind, List<DbExpression> arguments, ObjectNameKind primitiveTypeKind)
      : this(kind, arguments, primitiveTypeKind, TypedExpression.DefaultLength)
    {
    }

    /// <summary>
    /// The argument list is stored as given, not copied, so later changes by the caller show
    /// through Arguments.
    /// </summary>
    public FunctionExpression2(ExpressionKind2 kind, List<DbExpression> arguments, ObjectNameKind primitiveTypeKind, int length)
      : base(kind, primitiveTypeKind, length)
    {
      this.Arguments = arguments;
    }

    /// <summary>
    /// Gets the list of arguments to the function.
    /// </summary>
    public List<DbExpression> Arguments { get { return arguments; } private set { arguments = value; } }

    /// <summary>
    /// Untyped dispatch goes to VisitCollectionExpression; typed dispatch goes to VisitFunction.
    /// </summary>
    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitCollectionExpression(this);
    }

    /// <summary>
    /// Invokes the appropriate Visit method in the specified visitor passing in this object.
    /// </summary>
    /// <typeparam name="TResultType">The return type of the visit method.</typeparam>
    /// <param name="visitor">A typed visitor whose visit method is to be invoked.</param>
    /// <returns>The return value of calling the visit method in the <paramref name="visitor" /> based on the <see cref="P:System.Data.Common.CommandTrees.DbExpression.ExpressionKind" />.</returns>
    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitFunction(this);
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
