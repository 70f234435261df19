/*
 * Turns an option value of any type into the invariant text that option parsers switch on; null
 * and DBNull give an empty string.
 */
using System;
using System.Globalization;

namespace Devart.Common.InternalHelpers
{
  internal static class ValueConverter
  {
    internal static string ToOptionText(object value)
    {
      if (value == null || value is DBNull)
        return "";
      return Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
    }
  }
}
