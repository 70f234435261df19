/*
 * The abstract base for function-call nodes of kind ExpressionKind2.Function. It carries a title,
 * an argument list and an optional ordering list on top of the primitive type and length that
 * TypedExpression keeps. The argument list object is stored as given, not copied, so later changes
 * to the caller's list show up in Items(). The walker descends only into these arguments, in index
 * order.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
    abstract class FunctionExpression : TypedExpression, IEntityProperties
    {
        private string title;
        private List<DbExpression> items;
        private SetClauseList ordering;

        /// <summary>
        /// The parameterless constructor gives an empty title, a new empty argument list,
        /// ObjectNameKind.Unspecified and TypedExpression.DefaultLength, so Items() is never null
        /// for this form.
        /// </summary>
        protected FunctionExpression()
            : this("", new List<DbExpression>(), ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
        {
        }

        protected FunctionExpression(string title, List<DbExpression> items)
            : this(title, items, ObjectNameKind.Unspecified, TypedExpression.DefaultLength)
        {
        }

        protected FunctionExpression(string title, List<DbExpression> items, ObjectNameKind primitiveTypeKind, int length)
            : base(ExpressionKind2.Function, primitiveTypeKind, length)
        {
            this.Title(title);
            this.SetItems(items);
        }

        public string Title()
        {
            return this.title;
        }

        public void Title(string value)
        {
            this.title = value;
        }

        public List<DbExpression> Items()
        {
            return this.items;
        }

        private void SetItems(List<DbExpression> value)
        {
            this.items = value;
        }

        /// <summary>
        /// Returns what Ordering(value) stored, or null if it has never been set.
        /// </summary>
        public SetClauseList Summary()
        {
            return this.ordering;
        }

        public void Ordering(SetClauseList value)
        {
            this.ordering = value;
        }

        private IEntityProperties AsEntityProperties()
        {
            return this;
        }

        /// <summary>
        /// ExpressionWalker walks only Items(); the ordering list set through Ordering is not
        /// visited.
        /// </summary>
        public override void Visit(ExpressionVisitor2 visitor)
        {
            visitor.VisitFunctionExpression(this);
        }

        public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
        {
            return visitor.VisitFunctionCall(this);
        }
    }
}
