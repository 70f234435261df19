/*
 * Holds a binary expression node of a given kind whose two operands are column initializers, with
 * a getter and setter for each side. Each Accept method passes this node to the visitor, typed
 * visitor or rewriter it receives, so the callee's overload for this node type runs and its
 * result, if any, is returned.
 */
using DbExpressionKind = System.Data.Common.CommandTrees.DbExpressionKind;

namespace Devart.Common.Entity
{
	internal partial class BinaryExpression2 : EntityExpression
	{
		public BinaryExpression2(DbExpressionKind expressionKind, ColumnInitializer left, ColumnInitializer right)
			: base(expressionKind)
		{
			this.SetLeft(left);
			this.SetRight(right);
		}

		public ColumnInitializer GetLeft()
		{
			return this._left;
		}

		public void SetLeft(ColumnInitializer left)
		{
			this._left = left;
		}

		public ColumnInitializer GetRight()
		{
			return this._right;
		}

		public void SetRight(ColumnInitializer right)
		{
			this._right = right;
		}

		public override void AcceptVisitor(ExpressionVisitor aVisitor)
		{
			aVisitor.Visit(this);
		}

		public override TResultType AcceptTypedVisitor<TResultType>(IResultVisitor<TResultType> aVisitor)
		{
			return aVisitor.Visit(this);
		}
		public override EntityExpression AcceptTransformer(IExpressionRewriter binder)
		{
			return binder.Bind(this);
		}
	}
}
