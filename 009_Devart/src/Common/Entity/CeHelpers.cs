/*
 * Builds commonly used nodes of the expression tree through one-line factory methods and answers
 * simple questions about value kinds. True and False are not boolean literals but equality nodes
 * over two Int32 constants, 1 = 1 and 0 = 1, so they can be used anywhere another comparison can.
 */
using System;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Creates frequently used expressions.
  /// </summary>
  internal static class ExpressionFactory
  {
    public static NotExpression Not(DbExpression operand)
    {
      return new NotExpression(operand);
    }

    public static IsNullExpression IsNull(DbExpression operand)
    {
      return new IsNullExpression(operand);
    }

    public static LogicalExpression Equal(DbExpression left, DbExpression right)
    {
      // Equal and NotEqual differ only in the ExpressionKind2 passed to LogicalExpression, and
      // both keep left and right in the given order.
      return new LogicalExpression(ExpressionKind2.Equals, left, right);
    }

    public static LogicalExpression NotEqual(DbExpression left, DbExpression right)
    {
      return new LogicalExpression(ExpressionKind2.NotEquals, left, right);
    }

    public static BinaryExpression Binary(DbExpression left, DbExpression right)
    {
      return new BinaryExpression(left, right);
    }

    public static AndExpression And(DbExpression left, DbExpression right)
    {
      return new AndExpression(left, right);
    }

    /// <summary>
    /// Forwards to ConstantExpression.Create with the arguments in the same order; True and False
    /// pass length 0 for their int constants.
    /// </summary>
    public static ConstantExpression Constant(object value, ObjectNameKind kind, int length, Type type)
    {
      return ConstantExpression.Create(value, kind, length, type);
    }

    /// <summary>
    /// Returns a condition that is always true.
    /// </summary>
    public static DbExpression True()
    {
      return Equal(Constant(1, ObjectNameKind.Int32, 0, typeof(int)), Constant(1, ObjectNameKind.Int32, 0, typeof(int)));
    }

    /// <summary>
    /// Returns a condition that is always false.
    /// </summary>
    public static DbExpression False()
    {
      return Equal(Constant(0, ObjectNameKind.Int32, 0, typeof(int)), Constant(1, ObjectNameKind.Int32, 0, typeof(int)));
    }
  }

  internal static class ValueKindExtensions
  {
    public static bool IsNumeric(this ObjectNameKind kind)
    {
      // Exactly five kinds count as numeric: Int32, Int64, Int16, Decimal and Double. Every other
      // kind gives false.
      return kind == ObjectNameKind.Int32 || kind == ObjectNameKind.Int64 || kind == ObjectNameKind.Int16 || kind == ObjectNameKind.Decimal || kind == ObjectNameKind.Double;
    }

    public static bool IsNullable(this ObjectNameKind kind)
    {
      return false;
    }
  }
}
