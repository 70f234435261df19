/*
 * A NOT node of kind ExpressionKind2.Unary over a single operand. The walker visits only that
 * operand through VisitUnaryBase. Accept and Transform hand the node to its own callbacks.
 */
namespace Devart.Common.Entity
{
    class NotExpression : SingleOperandExpression
    {
        public NotExpression(DbExpression operand)
            : base(ExpressionKind2.Unary, operand)
        {
        }

        public override void Visit(ExpressionVisitor2 visitor)
        {
            visitor.VisitNotExpression(this);
        }

        public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
        {
            return visitor.VisitA1(this);
        }

        public override DbExpression Transform(ExpressionRewriter rewriter)
        {
            return rewriter.a(this);
        }
    }
}
