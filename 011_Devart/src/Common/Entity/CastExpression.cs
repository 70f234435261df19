/*
 * A cast node in the query expression tree that holds one operand and a converted flag. Visitors
 * that implement IEntityExpressionVisitor receive it through their own Visit overload. When
 * visiting replaces the operand, the node rebuilds itself as a shallow copy.
 */
using Microsoft.EntityFrameworkCore.Query.Expressions;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Devart.Common.Entity
{
	internal class CastExpression : TypedExpression
	{
		private Expression operand;
		private bool isConverted;

		/// <summary>
		/// The base receives null as the value type, so only typeKind and typeSize describe the
		/// result of the cast.
		/// </summary>
		public CastExpression(Expression operand, PrimitiveTypeKind typeKind, int typeSize)
			: base(DbExpressionKind.Cast, typeKind, typeSize, null)
		{
			Operand(operand);
		}

    public Expression PrimitiveKind()
    {
      return operand;
    }

    public void Operand(Expression value)
    {
      operand = value;
    }

    internal bool Ordinal()
    {
      return isConverted;
    }

    internal void IsConverted(bool value)
    {
      isConverted = value;
    }

		protected override Expression Accept(ExpressionVisitor visitor)
		{
			ArgumentValidator.ThrowIfNull(visitor, "visitor");

			IEntityExpressionVisitor cedVisitor = visitor as IEntityExpressionVisitor;
			if (cedVisitor != null)
			{
				return cedVisitor.Visit(this);
			}

			return base.Accept(visitor);
		}

		/// <summary>
		/// When the operand changes, a copy of this node is returned with the new operand.
		/// </summary>
		protected override Expression VisitChildren(ExpressionVisitor visitor)
		{
			Expression expression = visitor.Visit(this.PrimitiveKind());

			if (expression != this.PrimitiveKind())
			{
				// MemberwiseClone carries over the converted flag and all base state, and only the
				// operand is swapped in. The original node stays unchanged, so trees that share it
				// are not affected.
				CastExpression copy = (CastExpression)this.MemberwiseClone();
				copy.Operand(expression);
				return copy;
			}

			return this;
		}
	}
}
