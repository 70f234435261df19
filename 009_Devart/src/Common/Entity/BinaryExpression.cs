/*
 * A binary node of kind ExpressionKind2.Binary2 that holds a left and right operand through
 * BinaryExpression3. Visit, Accept and Transform each pass this node to the callback for its own
 * type, and ExpressionWalker then visits Left before Right.
 */
using System.Diagnostics.CodeAnalysis;

namespace Devart.Common.Entity
{
    class BinaryExpression : BinaryExpression3
    {
        public BinaryExpression(DbExpression left, DbExpression right)
            : base(ExpressionKind2.Binary2, left, right)
        {
        }

        public override void Visit(ExpressionVisitor2 visitor)
        {
            visitor.VisitBinaryExpression(this);
        }

        public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
        {
            return visitor.VisitBk(this);
        }

        public override DbExpression Transform(ExpressionRewriter rewriter)
        {
            return rewriter.a(this);
        }
    }
}
