/*
 * Adds ToUpper and ToLower overloads that take a CultureInfo; each forwards to the parameterless
 * string method.
 */
using System.Globalization;

namespace System
{
	public static class StringExtensions
	{
		public static string ToUpper(this string value, CultureInfo culture)
		{
			return value.ToUpper();
		}

		public static string ToLower(this string value, CultureInfo culture)
		{
			return value.ToLower();
		}
	}
}
