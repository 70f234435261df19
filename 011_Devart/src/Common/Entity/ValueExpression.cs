/*
 * A constant node that records its value, primitive kind, size and optional CLR type. It has no
 * children, so visiting its children returns it unchanged. Visitors that implement
 * IEntityExpressionVisitor receive it through their own Visit overload.
 */
using Microsoft.EntityFrameworkCore.Query.Expressions;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Devart.Common.Entity
{
	internal class ValueExpression : TypedExpression
  {
    private object value;
    private bool valueConverted;

    private ValueExpression(object value, PrimitiveTypeKind typeKind, int typeSize, Type valueType)
			: base(DbExpressionKind.Constant, typeKind, typeSize, valueType)
		{
			Value = value;
		}

    public static ValueExpression Create(object value, PrimitiveTypeKind typeKind, int typeSize, Type valueType)
    {
      return new ValueExpression(value, typeKind, typeSize, valueType);
    }

    public object Value
    {
      get { return this.value; }
      set { this.value = value; }
    }

    public bool ValueConverted
    {
      get { return this.valueConverted; }
      set { this.valueConverted = value; }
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

		protected override Expression VisitChildren(ExpressionVisitor visitor)
		{
			return this;
		}

		/// <summary>
		/// A declared CLR type wins. Otherwise a null value reports object and any other value
		/// reports its runtime type, so 5 reports Int32.
		/// </summary>
		public override Type Type
		{
			get
			{
				if (GetClrType() != null)
				{
					return GetClrType();
				}

				if (Value == null)
				{
					return typeof(object);
				}

				return Value.GetType();
			}
		}
	}
}
