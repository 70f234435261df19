using System;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Builds the InvalidOperationException messages raised when a value of an enum falls outside the
  /// cases the caller handles.
  /// </summary>
  internal static class ExceptionFactory
  {
    internal static Exception UnexpectedExpressionKind(DbExpressionKind kind)
    {
      return new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", (object) kind));
    }

    internal static Exception UnexpectedCommandTreeKind(DbCommandTreeKind kind)
    {
      return new InvalidOperationException(string.Format("Unexpected command tree kind '{0}'.", (object) kind));
    }

    internal static Exception UnexpectedLikeType(LikeType likeType)
    {
      return new InvalidOperationException(string.Format("Unexpected like type '{0}'.", (object) likeType));
    }

    internal static Exception UnexpectedPrimitiveTypeKind(PrimitiveTypeKind kind)
    {
      return new InvalidOperationException(string.Format("Unexpected primitive type kind '{0}'.", (object) kind));
    }

    /// <summary>
    /// Reports both the primitive kind and the ordinal so the failing mapping can be told apart.
    /// </summary>
    /// <summary>
    /// A primitive kind with no CLR type (a), and a kind or typed value that a switch does not
    /// know (ExprNotSupportedUnknownEnum).
    /// </summary>
    internal static Exception a(PrimitiveTypeKind kind)
    {
      return UnexpectedPrimitiveTypeKind(kind);
    }

    internal static Exception ExprNotSupportedUnknownEnum(PrimitiveTypeKind kind)
    {
      return UnexpectedPrimitiveTypeKind(kind);
    }

    internal static Exception ExprNotSupportedUnknownEnum(IKindedValue value)
    {
      return UnexpectedTypeUsage(value);
    }

    internal static Exception UnexpectedTypeUsage(IKindedValue value)
    {
      return new InvalidOperationException(string.Format("Unexpected type usage: PrimitiveTypeKind '{0}', DatabaseSpecificType: '{1}'.", (object) value.PrimitiveKind(), (object) value.Ordinal()));
    }
  }
}
