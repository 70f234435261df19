/*
 * Argument guards that throw on bad input. ThrowIfEmpty lets null through and rejects only a
 * zero-length string, while ThrowIfNullOrWhiteSpace throws ArgumentNullException even for non-null
 * blank text.
 */
using System;

namespace Devart.Common.Entity
{
	internal static class ArgumentValidator
	{
		public static void ThrowIfNull(object value, string parameterName)
		{
			if (value == null)
				throw new ArgumentNullException(parameterName);
		}

		public static void ThrowIfNullOrWhiteSpace(string value, string parameterName)
		{
			if (string.IsNullOrWhiteSpace(value))
				throw new ArgumentNullException(parameterName);
		}

		public static void ThrowIfEmpty(string value, string parameterName)
		{
			if (value != null && value.Length == 0)
				throw new ArgumentException(parameterName);
		}

		public static T RequireNotNull<T>(T value, string parameterName)
		{
			ThrowIfNull(value, parameterName);
			// Returning the checked value lets a guard sit inline inside an expression.
			return value;
		}
	}
}
