/*
 * An IS NULL test over one operand, of kind ExpressionKind2.IsNull. ExpressionWalker descends
 * through VisitUnaryBase into the single operand, and Accept and Transform dispatch to this node's
 * callbacks.
 */
namespace Devart.Common.Entity
{
    class IsNullExpression : SingleOperandExpression
    {
        public IsNullExpression(DbExpression operand)
            : base(ExpressionKind2.IsNull, operand)
        {
        }

        public override void Visit(ExpressionVisitor2 visitor)
        {
            visitor.VisitIsNullExpression(this);
        }

        public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
        {
            return visitor.VisitBo(this);
        }

        public override DbExpression Transform(ExpressionRewriter rewriter)
        {
            return rewriter.a(this);
        }
    }
}
