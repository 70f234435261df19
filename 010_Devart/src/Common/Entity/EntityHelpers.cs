/*
 * Small helpers of the entity provider: the errors the pipeline raises for unsupported kinds
 * (BatchErrorFactory, ExceptionFactory), SQL string quoting, the fields of BinaryExpression2, and
 * the type accessors of a parameter reference.
 */
using System;

namespace Devart.Common.Entity
{
  internal static class BatchErrorFactory
  {
    public static NotSupportedException NotSupported(DbCommandTreeKind kind)
    {
      return new NotSupportedException(string.Format("Command tree kind '{0}' is not supported.", kind));
    }

    public static InvalidOperationException NotExpectedValue(DbCommandTreeKind kind)
    {
      return new InvalidOperationException(string.Format("Unexpected command tree kind '{0}'.", kind));
    }

    public static NotSupportedException NotSupported(PrimitiveTypeKind kind)
    {
      return new NotSupportedException(string.Format("Primitive type kind '{0}' is not supported.", kind));
    }
  }

  internal static class ExceptionFactory
  {
    public static NotSupportedException CreateUnsupportedTypeError(PrimitiveTypeKind kind)
    {
      return new NotSupportedException(string.Format("Literals of type '{0}' are not supported.", kind));
    }
  }

  internal static class StringLiteralHelper
  {
    /// <summary>
    /// An SQL string literal: the value in single quotes, inner quotes doubled.
    /// </summary>
    public static string Quote(string value)
    {
      return "'" + value.Replace("'", "''") + "'";
    }
  }

  internal partial class BinaryExpression2
  {
    private ColumnInitializer _left;
    private ColumnInitializer _right;
  }

  internal static class ParameterReferenceExtensions
  {
    public static PrimitiveTypeKind GetTypeKind(this ParameterReferenceExpression parameter)
    {
      return parameter.PrimitiveTypeKind;
    }

    /// <summary>
    /// The parameter's type as a mapping (primitive kind and store type).
    /// </summary>
    public static TypeMapping GetTypeUsage(this ParameterReferenceExpression parameter)
    {
      return new TypeMapping(parameter.PrimitiveTypeKind, parameter.DatabaseSpecificType);
    }
  }
}
