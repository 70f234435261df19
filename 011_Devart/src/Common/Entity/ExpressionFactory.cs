/*
 * Thin factory over the Expression builders, adding provider IsNull nodes and typed
 * ValueExpression constants for building predicates.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore.Query.Expressions;

namespace Devart.Common.Entity
{
  internal static class ExpressionFactory
  {
		public static IsNullExpression IsNull(Expression operand)
		{
			return new IsNullExpression(operand);
		}

    public static UnaryExpression Not(Expression operand)
    {
      return Expression.Not(operand);
    }

    public static BinaryExpression Equal(Expression left, Expression right)
    {
      return Expression.Equal(left, right);
    }

    public static BinaryExpression NotEqual(Expression left, Expression right)
    {
      return Expression.NotEqual(left, right);
    }

		/// <summary>
		/// Expression.And and Expression.Or build And/Or nodes, not the short-circuit
		/// AndAlso/OrElse.
		/// </summary>
		public static BinaryExpression And(Expression left, Expression right)
    {
			return Expression.And(left, right);
    }

		public static BinaryExpression Or(Expression left, Expression right)
    {
			return Expression.Or(left, right);
    }


    /// <summary>
    /// Equal and NotEqual go through their dedicated builders, which take no conversion lambda, so
    /// coversion reaches only the other node types.
    /// </summary>
    public static BinaryExpression MakeBinary(ExpressionType expressionType, Expression left, Expression right, bool liftToNull = false, MethodInfo method = null, LambdaExpression coversion = null)
    {
      if (expressionType == ExpressionType.Equal)
      {
        return Expression.Equal(left, right, liftToNull, method);
      }

      if (expressionType == ExpressionType.NotEqual)
      {
        return Expression.NotEqual(left, right, liftToNull, method);
      }

      return Expression.MakeBinary(expressionType, left, right, liftToNull, method, coversion);
    }

    public static ValueExpression CreateConstant(object value, PrimitiveTypeKind typeKind, int typeSize, Type valueType)
    {
      return ValueExpression.Create(value, typeKind, typeSize, valueType);
    }

		/// <summary>
		/// Builds the predicate 1 = 1 from two Int32 ValueExpression constants, so the result is a
		/// comparison node.
		/// </summary>
		public static Expression AlwaysTrue()
		{
			return Equal(CreateConstant(1, PrimitiveTypeKind.Int32, 0, typeof(int)), CreateConstant(1, PrimitiveTypeKind.Int32, 0, typeof(int)));
		}

		/// <summary>
		/// Same shape as AlwaysTrue, but compares 0 with 1, so it never holds.
		/// </summary>
		public static Expression AlwaysFalse()
		{
			return Equal(CreateConstant(0, PrimitiveTypeKind.Int32, 0, typeof(int)), CreateConstant(1, PrimitiveTypeKind.Int32, 0, typeof(int)));
		}
  }
}
