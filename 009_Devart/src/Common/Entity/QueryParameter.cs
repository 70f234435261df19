/*
 * Parameter node of the expression tree, carrying a name plus mode, replaceable and quoted flags.
 * The two shorter constructors chain to the three-argument one, filling in
 * ObjectNameKind.Unspecified and TypedExpression.DefaultLength as needed. Visit, Accept and
 * Transform each hand this node to one named method of the visitor or rewriter.
 */
namespace Devart.Common.Entity
{
  internal class QueryParameter : TypedExpression
  {
    public QueryParameter(string parameterName)
      : this(parameterName, ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
    {
    }

    public QueryParameter(string parameterName, ObjectNameKind kind)
      : this(parameterName, kind, TypedExpression.DefaultLength)
    {
    }

    public QueryParameter(string parameterName, ObjectNameKind kind, int length)
      : base(ExpressionKind2.Parameter, kind, length)
    {
      ParameterName = parameterName;
    }

    public string ParameterName { get; set; }

    public ValueMode Mode { get; set; }

    public bool IsReplaceable { get; set; }

    public bool IsQuoted { get; set; }

    public override void Visit(ExpressionVisitor2 visitor)
    {
      visitor.VisitConstantNullExpression(this);
    }

    public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
    {
      return visitor.VisitAa(this);
    }

    public override DbExpression Transform(ExpressionRewriter rewriter)
    {
      return rewriter.VisitQueryParameter(this);
    }
  }
}
