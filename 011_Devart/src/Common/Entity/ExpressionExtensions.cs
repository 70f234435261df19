/*
 * Extension helpers for reading query expression trees. They test node kinds through
 * ExpressionKindConverter and peel off cast and nullable wrappers. They also pull constant,
 * boolean, string or parameter-name values out of either the provider's own node types or standard
 * LINQ nodes. Provider node types are checked before their LINQ counterparts.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Query.Expressions;

namespace Devart.Common.Entity
{
  internal static class ExpressionExtensions
  {
		public static bool IsKind(this Expression expression, DbExpressionKind expressionKind)
		{
			return ExpressionKindConverter.ToDbExpressionKind(expression) == expressionKind;
		}

		/// <summary>
		/// An empty list of kinds returns false.
		/// </summary>
		public static bool IsAnyKind(this Expression expression, params DbExpressionKind[] expressionKinds)
		{
			DbExpressionKind exp = ExpressionKindConverter.ToDbExpressionKind(expression);

			foreach (DbExpressionKind kind in expressionKinds)
			{
				if (exp == kind)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Peels every cast layer. A provider CastExpression yields its operand through
		/// PrimitiveKind, and any other cast-kind node is read as a UnaryExpression. A null input
		/// or a non-cast node is returned as is.
		/// </summary>
		public static Expression StripCasts(this Expression expression)
		{
			while (expression != null && expression.IsKind(DbExpressionKind.Cast))
			{
				CastExpression dbexpression = expression as CastExpression;
				if (dbexpression != null)
					expression = dbexpression.PrimitiveKind().StripCasts();
				else
					expression = ((UnaryExpression)expression).Operand.StripCasts();
			}
			return expression;
		}

		/// <summary>
		/// Works like StripCasts but also unwraps NullableExpression, so alternating layers such as
		/// a cast over a nullable over a cast all come off.
		/// </summary>
		public static Expression StripCastsAndNullable(this Expression expression)
		{
			while (expression != null && expression.IsAnyKind(DbExpressionKind.Cast, DbExpressionKind.Nullable))
			{
				NullableExpression dbexpression;
				if ((dbexpression = expression as NullableExpression) != null)
					expression = dbexpression.Operand.StripCastsAndNullable();
				else
				{
					CastExpression castDbExpression = expression as CastExpression;
					if (castDbExpression != null)
						expression = castDbExpression.PrimitiveKind().StripCastsAndNullable();
					else
						expression = ((UnaryExpression)expression).Operand.StripCastsAndNullable();
				}
			}
			return expression;
		}
		
		/// <summary>
		/// True for constants, parameter references, properties, property aliases and column
		/// references once wrappers are removed. An alias counts when it wraps nothing or, checked
		/// recursively, wraps a simple value.
		/// </summary>
		public static bool IsSimpleValue(this Expression expression)
		{
			Expression expr = expression.StripCastsAndNullable();

			AliasExpression aliasExpression = expr as AliasExpression;
			if (aliasExpression != null)
			{
				return aliasExpression.Expression == null || aliasExpression.Expression.IsSimpleValue();
			}

			return expr.IsAnyKind(DbExpressionKind.Constant, DbExpressionKind.ParameterReference, DbExpressionKind.Property, DbExpressionKind.PropertyAlias)
				|| expr is ColumnReferenceExpression;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public static ColumnExpression GetAliasedColumn(this AliasExpression expression)
		{
			return expression.Expression as ColumnExpression;
		}

		/// <summary>
		/// A constant holding null still returns true with a null value, so success means the node
		/// is a constant, not that it has a value.
		/// </summary>
		public static bool TryGetConstantValue(this Expression expression, out object value)
		{
			ValueExpression constExpression = expression as ValueExpression;
			if (constExpression != null)
			{
				value = constExpression.Value;
				return true;
			}

			ConstantExpression constEx = expression as ConstantExpression;
			if (constEx != null)
			{
				value = constEx.Value;
				return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Succeeds only when the kind or static type is boolean and the boxed value really is a
		/// bool, so a null bool? constant returns false.
		/// </summary>
		public static bool TryGetBoolean(this Expression expression, out bool value)
		{
			value = false;

			ValueExpression constExpression = expression as ValueExpression;
			if (constExpression != null)
			{
				if (constExpression.GetTypeKind() != PrimitiveTypeKind.Boolean || !(constExpression.Value is bool))
				{
					return false;
				}

				value = (bool)constExpression.Value;
				return true;
			}

			ConstantExpression constEx = expression as ConstantExpression;
			if (constEx != null)
			{
				if ((constEx.Type != typeof(bool) && constEx.Type != typeof(bool?)) || !(constEx.Value is bool))
				{
					return false;
				}

				value = (bool)constEx.Value;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Follows the same rules as TryGetBoolean for strings: a string-typed constant holding
		/// null returns false.
		/// </summary>
		public static bool TryGetString(this Expression expression, out string value)
		{
			value = null;

			ValueExpression constExpression = expression as ValueExpression;
			if (constExpression != null)
			{
				if (constExpression.GetTypeKind() != PrimitiveTypeKind.String || !(constExpression.Value is string))
				{
					return false;
				}

				value = (string)constExpression.Value;
				return true;
			}

			ConstantExpression constEx = expression as ConstantExpression;
			if (constEx != null)
			{
				if (constEx.Type != typeof(string) || !(constEx.Value is string))
				{
					return false;
				}

				value = (string)constEx.Value;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Provider parameters report ParameterName and LINQ parameters report their Name, which
		/// can be null even when the method returns true.
		/// </summary>
		public static bool TryGetParameterName(this Expression expression, out string name)
		{
			ParameterExpression2 parameterExpression = expression as ParameterExpression2;
			if (parameterExpression != null)
			{
				name = parameterExpression.ParameterName;
				return true;
			}

			ParameterExpression paramEx = expression as ParameterExpression;
			if (paramEx != null)
			{
				name = paramEx.Name;
				return true;
			}
			name = null;
			return false;
		}

		/// <summary>
		/// Returns the node itself when it implements IKindedValue and null otherwise, so callers
		/// must handle null for plain LINQ nodes.
		/// </summary>
		public static IKindedValue AsTypedExpression(this Expression expression)
		{
			if (expression == null)
			{
				return null;
			}

			IKindedValue source = expression as IKindedValue;
			if (source != null)
			{
				return source;
			}

			return null;
		}
  }
}
