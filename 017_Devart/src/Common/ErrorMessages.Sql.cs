/*
 * Messages of the script runner and the SELECT parser, and the formatted lookup that the script
 * uses for its argument checks.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common
{
  partial class ErrorMessages
  {
    private static readonly Dictionary<string, string> SqlMessages = new Dictionary<string, string>
    {
      { "Script_ConnectionNotSet", "Connection property has not been initialized." },
      { "Script_ConnectionNotOpened", "Connection must be opened." },
      { "InvalidCommandTimeout", "Invalid CommandTimeout value {0}; the value must be zero or positive." },
      { "SelectStatement_SelectExpected", "SELECT expected." },
      { "SelectStatement_FromExpected", "FROM expected." },
      { "SelectStatement_ByExpected", "BY expected." },
      { "SelectStatement_TableExpected", "Table name expected." },
      { "SelectStatement_ColumnExpected", "Column expected." },
      { "SelectStatement_ParenthesesMismatch", "Parentheses do not match." },
      { "SelectStatement_EndExpected", "End of SELECT statement expected." },
    };
  }

  partial class ResourceStrings
  {
    /// <summary>
    /// The message of key with args formatted into it.
    /// </summary>
    public static string GetValue(string key, params object[] args)
    {
      return ErrorMessages.GetMessage(key, args);
    }
  }
}
