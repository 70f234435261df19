/*
 * Extension checks that throw ArgumentNullException with the given parameter name for a null value
 * or a null, empty or whitespace-only string.
 */
using System;

namespace Devart.Common.Web.Identity
{
	internal static class Guard
	{
		public static void ThrowIfNull(this object value, string name)
		{
			if (value == null)
				throw new ArgumentNullException(name);
		}

		public static void ThrowIfNullOrWhiteSpace(this string value, string name)
		{
			if (String.IsNullOrWhiteSpace(value))
				throw new ArgumentNullException(name);
		}

	}
}
