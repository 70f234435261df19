/*
 * A constant node holding raw text, of kind ExpressionKind2.Constant. It has no child expressions,
 * so ExpressionWalker does no work for it. Text can be replaced after construction.
 */
namespace Devart.Common.Entity
{
	internal class StringLiteralExpression : DbExpression
	{
		private string text;
		public StringLiteralExpression(string text) : base(ExpressionKind2.Constant)
		{
			Text(text);
		}
		public string Text()
		{
			return this.text;
		}
		public void Text(string value)
		{
			this.text = value;
		}
		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitStringLiteralExpression(this);
		}
		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitCv(this);
		}
		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.a(this);
		}
	}
}
