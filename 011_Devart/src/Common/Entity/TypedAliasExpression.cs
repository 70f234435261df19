/*
 * An alias node that also carries the primitive kind and database-specific type of the expression
 * it names. These are copied at construction when the wrapped node implements IKindedValue and
 * otherwise stay at their defaults.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Devart.Common.Entity
{
	internal class TypedAliasExpression : Microsoft.EntityFrameworkCore.Query.Expressions.AliasExpression, IKindedValue
	{
		private PrimitiveTypeKind primitiveKind;
		private int databaseSpecificType;

		private TypedAliasExpression(string alias, Expression expression)
			: base(alias, expression)
		{
			CopyFrom(expression);
		}

		public static TypedAliasExpression Create(string alias, Expression expression)
		{
			return new TypedAliasExpression(alias, expression);
		}

		private void CopyFrom(Expression expression)
		{
			IKindedValue source = expression as IKindedValue;
			if (source != null)
			{
				PrimitiveKind(source.PrimitiveKind());
				DatabaseSpecificType2(source.Ordinal());
			}
		}

    public PrimitiveTypeKind PrimitiveKind()
    {
      return primitiveKind;
    }

    public void PrimitiveKind(PrimitiveTypeKind value)
    {
      primitiveKind = value;
    }

    public int Ordinal()
    {
      return databaseSpecificType;
    }

    public void DatabaseSpecificType2(int value)
    {
      databaseSpecificType = value;
    }

		protected override Expression Accept(System.Linq.Expressions.ExpressionVisitor visitor)
		{
			return base.Accept(visitor);
		}

		/// <summary>
		/// A changed inner expression yields a new alias with the same name. Its kind and type are
		/// copied again from the new inner node, not from this one.
		/// </summary>
		protected override Expression VisitChildren(System.Linq.Expressions.ExpressionVisitor visitor)
		{
			Expression expression = visitor.Visit(Expression);

			if (expression != Expression)
			{
				return Create(Alias, expression);
			}

			return this;
		}
	}
}
