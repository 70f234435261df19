/*
 * Builds InvalidOperationException objects whose messages name an unexpected enum value or type
 * usage, for a caller to throw when a switch or dispatch meets a case it does not handle, as
 * ExpressionNormalizer.ProcessTerm does in its default branch. Each method only formats the
 * message and returns the exception; none throws it.
 */
using System;

namespace Devart.Common.Entity
{
  internal static class ErrorFactory
  {
    internal static Exception CreateUnexpectedKindError(ExpressionKind2 kind)
    {
      return new InvalidOperationException(string.Format("Unexpected expression kind '{0}'.", kind));
    }

    internal static Exception CreateUnexpectedCommandTreeError(ConflictResolution kind)
    {
      return new InvalidOperationException(string.Format("Unexpected command tree kind '{0}'.", kind));
    }

    internal static Exception CreateUnexpectedLikeTypeError(b6 likeType)
    {
      return new InvalidOperationException(string.Format("Unexpected like type '{0}'.", likeType));
    }

    internal static Exception CreateUnexpectedPrimitiveTypeError(ObjectNameKind kind)
    {
      return new InvalidOperationException(string.Format("Unexpected primitive type kind '{0}'.", kind));
    }

    /// <summary>
    /// Reads two members of usage to build the text, so a null usage fails with
    /// NullReferenceException instead of producing this error.
    /// </summary>
    internal static Exception CreateUnexpectedUsageError(FunctionParameter2 usage)
    {
      return new InvalidOperationException(string.Format("Unexpected type usage: PrimitiveTypeKind '{0}', DatabaseSpecificType: '{1}'.", usage.PrimitiveTypeKind, usage.DatabaseSpecificType));
    }
  }
}
