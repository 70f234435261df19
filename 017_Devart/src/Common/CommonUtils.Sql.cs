/*
 * CommonUtils members used by the script runner and the SQL text helpers: the open-connection
 * check before a script step, the empty-string test, reading a number out of a version string and
 * name tables that ignore case.
 */
using System;
using System.Collections;
using System.Data;

namespace Devart.Common
{
  partial class CommonUtils
  {
    /// <summary>
    /// Throws InvalidOperationException when no connection is set or it is not open.
    /// </summary>
    public static void CheckConnectionOpen(IDbConnection connection)
    {
      if (connection == null)
        throw new InvalidOperationException(ErrorMessages.GetString("Script_ConnectionNotSet"));
      if ((connection.State & ConnectionState.Open) == 0)
        throw new InvalidOperationException(ErrorMessages.GetString("Script_ConnectionNotOpened"));
    }

    /// <summary>
    /// True for null or an empty string.
    /// </summary>
    public static bool CheckStringEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// Reads the decimal digits that start at index and leaves index on the first character after
    /// them. No digit there gives 0.
    /// </summary>
    public static int ParseNumber(string text, ref int index)
    {
      int result = 0;
      while (index < text.Length && text[index] >= '0' && text[index] <= '9')
      {
        result = result * 10 + (text[index] - '0');
        index++;
      }
      return result;
    }

    /// <summary>
    /// Same as ParseNumber.
    /// </summary>
    public static int ParseInt(string text, ref int index)
    {
      return ParseNumber(text, ref index);
    }

    /// <summary>
    /// A Hashtable of string keys, compared without regard to case when ignoreCase is set.
    /// </summary>
    public static Hashtable CreateHashtable(bool ignoreCase)
    {
      if (ignoreCase)
        return new Hashtable(StringComparer.OrdinalIgnoreCase);
      return new Hashtable();
    }

    /// <summary>
    /// Same as CreateHashtable.
    /// </summary>
    public static Hashtable CaseInsensitiveHashtable(bool ignoreCase)
    {
      return CreateHashtable(ignoreCase);
    }
  }
}
