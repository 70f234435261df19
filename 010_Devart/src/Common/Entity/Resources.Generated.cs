/*
 * Argument checks that throw before bad input reaches later code.
 */
namespace Devart.Common.Entity
{
	using System;

	internal static class ArgumentGuard
	{
		public static T ReturnIfNotNull<T>(T value, string parameterName)
	    {
			ArgumentGuard.ThrowIfNull((object)value, parameterName);
			return value;
		}

		public static void ThrowIfNull(object value, string parameterName)
		{
			if (value == null)
			{
				throw new System.ArgumentNullException(parameterName);
			}
		}

		/// <summary>
		/// A whitespace-only string counts as missing here and throws ArgumentNullException, the
		/// same as null.
		/// </summary>
		public static void ThrowIfNullOrWhiteSpace(string value, string parameterName)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				throw new System.ArgumentNullException(parameterName);
			}
		}

		/// <summary>
		/// Null passes this check; only a zero-length string throws.
		/// </summary>
		public static void ThrowIfEmpty(string value, string parameterName)
		{
			if (value != null && value.Length == 0)
			{
				throw new System.ArgumentException(parameterName);
			}
		}
	}
}
