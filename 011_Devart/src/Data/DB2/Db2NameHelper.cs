/*
 * Formats DB2 identifiers and qualified names for SQL text. FormatIdentifier follows the global
 * QuoteIdentifiers option. When it is set, the upper-cased name is checked with
 * DB2Utils.QuoteIfNeed; otherwise the name is quoted as given only if DB2Utils.NeedQuote asks for
 * it. QualifyName splits a schema-qualified name and formats each part through FormatIdentifier.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Globalization;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.DB2;

namespace Devart.Data.DB2
{
  internal class Db2NameHelper
  {
    internal const string SelectAnyTablePrivilege = "SELECT ANY TABLE";
    internal const string ExecuteAnyProcedurePrivilege = "EXECUTE ANY PROCEDURE";
    internal const string SelectKeyword = "SELECT";
    internal const string ExecuteKeyword = "EXECUTE";

    public static string FormatIdentifier(string keyword)
    {
      if (ProviderRegistry.GetProviderOptions().QuoteIdentifiers)
      {
        string normalizedKeyword = keyword.ToUpper(CultureInfo.InvariantCulture);
        string quotedKeyword = DB2Utils.QuoteIfNeed(normalizedKeyword);
        // If quoting leaves the upper-cased name unchanged, the original casing is returned: for
        // "name", when QuoteIfNeed("NAME") returns "NAME", the result is "name".
        if (quotedKeyword != normalizedKeyword)
          return quotedKeyword;
        else
          return keyword;
      }
      else
      {
        return QuoteIdentifier(keyword);
      }
    }

    public static string QualifyName(string qualifiedName)
    {
      int periodIndex = qualifiedName.IndexOf('.');
      // Only a name with exactly one dot, not as its last character, is split. "A.B.C" and "A."
      // are formatted whole, and ".A" gives an empty schema part.
      if (qualifiedName.Contains(".") && periodIndex == qualifiedName.LastIndexOf('.') && 
          periodIndex < qualifiedName.Length - 1)
      {
        string schemaName = qualifiedName.Substring(0, periodIndex);
        string objectName = qualifiedName.Substring(periodIndex + 1, qualifiedName.Length - periodIndex - 1);

        int separatorIndex = objectName.IndexOf(":");
        // An ordinal suffix needs one colon inside the object part followed by an integer. "S.F:2"
        // formats S and F and keeps ":2", while "S.F:x" formats "F:x" as one identifier.
        if (separatorIndex > 0 && separatorIndex < objectName.Length - 1 && separatorIndex == objectName.LastIndexOf(":"))
        {
          string ordinalPart = objectName.Substring(separatorIndex + 1, objectName.Length - separatorIndex - 1);
          string functionName = objectName.Substring(0, separatorIndex);
          int ordinal;
          if (int.TryParse(ordinalPart, out ordinal))
            return FormatIdentifier(schemaName) + "." + FormatIdentifier(functionName) + ":" + ordinalPart;
        }

        return FormatIdentifier(schemaName) + "." + FormatIdentifier(objectName);
      }

      return FormatIdentifier(qualifiedName);
    }

    public static string FormatName(string name)
    {
      return UnquoteIdentifier(name);
    }

    public static string QuoteIdentifier(string identifier)
    {
      if (DB2Utils.NeedQuote(identifier))
        return "\"" + identifier + "\"";

      return identifier;
    }

    /// <summary>
    /// Unquotes quoted identifier.
    /// </summary>
    /// <param name="quoted">Quoted identifier</param>
    /// <returns>Unquoted identifier.</returns>
    public static string UnquoteIdentifier(string quoted)
    {
      if (quoted.Length == 0)
        return quoted;

      int length = quoted.Length - 1;
      // A single '"' is both the opening and the closing quote and comes back empty.
      if (quoted[0] == '"' && quoted[length] == '"')
      {
        quoted = quoted.Remove(length, 1);
        quoted = quoted.Remove(0, Math.Min(1, quoted.Length));
        return quoted;
      }

      return quoted;
    }

    public static string ReplaceNonAlphanumeric(string identifier)
    {
      // Each character that is not a letter or digit becomes an underscore, and the length stays
      // the same: "A-B C" gives "A_B_C".
      StringBuilder str = new StringBuilder(identifier);
      for (int i = 0; i < str.Length; i++)
      {
        char j = str[i];

        if (!char.IsLetterOrDigit(j))
          str = str.Replace(j, '_', i, 1);
      }

      return str.ToString();
    }
  }
}
