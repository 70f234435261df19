/*
 * A scan node of kind ExpressionKind2.Scan that carries only a primitive type kind and a length
 * from TypedExpression. It has no children, so the walker stops at it.
 */
namespace Devart.Common.Entity
{
    class TableScanExpression : TypedExpression
    {
        /// <summary>
        /// The constructors chain: missing arguments default to ObjectNameKind.Unspecified and
        /// TypedExpression.DefaultLength.
        /// </summary>
        public TableScanExpression()
            : this(ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
        {
        }

        public TableScanExpression(ObjectNameKind primitiveTypeKind)
            : this(primitiveTypeKind, TypedExpression.DefaultLength)
        {
        }

        public TableScanExpression(ObjectNameKind primitiveTypeKind, int length)
            : base(ExpressionKind2.Scan, primitiveTypeKind, length)
        {
        }

        public override void Visit(ExpressionVisitor2 visitor)
        {
            visitor.VisitTableScanExpression(this);
        }

        public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
        {
            return visitor.VisitEd(this);
        }

        public override DbExpression Transform(ExpressionRewriter rewriter)
        {
            return rewriter.a(this);
        }
    }
}
