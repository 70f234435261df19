/*
 * Joins a CaseExpression2 and a ConditionalExpression2 into one node of kind ExpressionKind2.Pair.
 * Both parts are plain settable fields, assigned in the constructor and replaceable afterwards.
 * Visit, Accept and Transform each forward the whole pair to its own callback.
 */
namespace Devart.Common.Entity
{
    class PairExpression : DbExpression
    {
        private CaseExpression2 scan;

        private ConditionalExpression2 returning;

        public PairExpression(CaseExpression2 scan, ConditionalExpression2 returning)
            : base(ExpressionKind2.Pair)
        {
            Scan(scan);
            Returning(returning);
        }

        public CaseExpression2 Scan()
        {
            return this.scan;
        }

        public void Scan(CaseExpression2 value)
        {
            this.scan = value;
        }

        public ConditionalExpression2 Returning()
        {
            return this.returning;
        }

        public void Returning(ConditionalExpression2 value)
        {
            this.returning = value;
        }

        /// <summary>
        /// ExpressionWalker visits Scan first and Returning second, with no null test, so both
        /// parts need to be set before a walk.
        /// </summary>
        public override void Visit(ExpressionVisitor2 visitor)
        {
            visitor.VisitPairExpression(this);
        }

        public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
        {
            return visitor.VisitBq(this);
        }

        public override DbExpression Transform(ExpressionRewriter rewriter)
        {
            return rewriter.a(this);
        }
    }
}
