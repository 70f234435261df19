/*
 * A list node of kind ExpressionKind2.List2 that holds ExpressionBinding items. FunctionExpression
 * uses it for its ordering. The list object is kept as given, so adding to it later changes the
 * node. The walker passes the list to the binding overload of VisitAggregates.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
    internal class SetClauseList : DbExpression
    {
        private List<ExpressionBinding> items;

        /// <summary>
        /// Starts with a new empty list, so Items() is not null. Walking an empty list visits
        /// nothing.
        /// </summary>
        public SetClauseList()
            : this(new List<ExpressionBinding>())
        {
        }

        public SetClauseList(List<ExpressionBinding> items)
            : base(ExpressionKind2.List2)
        {
            this.SetItems(items);
        }

        public List<ExpressionBinding> Items()
        {
            return this.items;
        }

        private void SetItems(List<ExpressionBinding> value)
        {
            this.items = value;
        }

        public override void Visit(ExpressionVisitor2 visitor)
        {
            visitor.VisitSetClauseList(this);
        }

        public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
        {
            return visitor.VisitAp(this);
        }

        public override DbExpression Transform(ExpressionRewriter rewriter)
        {
            return rewriter.a(this);
        }
    }
}
