/*
 * CommonUtils members used by the self-filling tables, the bulk loader, its columns and the
 * metadata provider: null and connection checks and name comparison.
 */
using System;
using System.Data;

namespace Devart.Common
{
  partial class CommonUtils
  {
    public static void NotNull(object value)
    {
      if (value == null)
        throw new ArgumentNullException();
    }

    public static void NotNull(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }

    /// <summary>
    /// True for null or "".
    /// </summary>
    public static bool IsEmpty(string value)
    {
      return value == null || value.Length == 0;
    }

    /// <summary>
    /// Compares two names, ordinally or ignoring case.
    /// </summary>
    public static bool CompareStr(string a, string b, bool ignoreCase)
    {
      return string.Compare(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0;
    }

    /// <summary>
    /// Throws unless the connection is set and open.
    /// </summary>
    public static void a(IDbConnection connection)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      if (connection.State != ConnectionState.Open)
        throw new InvalidOperationException(ErrorMessages.GetString("DbLoader_ConnectionNotOpened"));
    }
  }
}
