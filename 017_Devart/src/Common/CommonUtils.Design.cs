/*
 * CommonUtils members used by the design-time code, which names the class Utils: the design mode
 * flag that the designers set, name comparison, empty and null checks and item splitting.
 */
using System;

namespace Devart.Common
{
  partial class CommonUtils
  {
    /// <summary>
    /// Set by the designers when a component is sited in a designer.
    /// </summary>
    public static bool DesignMode { get; set; }

    /// <summary>
    /// Compares two names ignoring case.
    /// </summary>
    public static bool Compare(string a, string b)
    {
      return CompareStr(a, b, true);
    }

    public static bool CompareInvariant(string a, string b)
    {
      return string.Compare(a, b, StringComparison.InvariantCultureIgnoreCase) == 0;
    }

    /// <summary>
    /// True for null and DBNull.
    /// </summary>
    public static bool IsNull(object value)
    {
      return value == null || value is DBNull;
    }

    public static string ToLowerInvariant(string value)
    {
      return value == null ? null : value.ToLowerInvariant();
    }

    /// <summary>
    /// The items of a list such as UpdatingFields, as Split gives them.
    /// </summary>
    public static string[] SplitItems(string value, char[] separators)
    {
      return Split(value, separators);
    }

    public static void CheckArgumentNull(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }
  }

  /// <summary>
  /// The name the design-time code gives CommonUtils.
  /// </summary>
  internal class Utils : CommonUtils
  {
  }
}
