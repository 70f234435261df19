/*
 * Quotes, unquotes and sanitizes identifiers with double quotes. QuoteQualifiedName splits a name
 * with exactly one dot into schema and object, quoting each through QuoteIfConfigured, which picks
 * full quoting or QuoteIfNeeded by the DisableQuoting workaround.
 */
using System;
using System.Data.Metadata.Edm;
using System.Text;

using Devart.Common.Entity;

namespace Devart.Data.DB2
{
  internal class IdentifierQuoter
  {
    internal const string SelectAnyTable = "SELECT ANY TABLE";
    internal const string ExecuteAnyProcedure = "EXECUTE ANY PROCEDURE";
    internal const string Select = "SELECT";
    internal const string Execute = "EXECUTE";

    /// <summary>
    /// Example: S.T:3 gives quoted S, a dot, quoted T, then :3; in S.T:x the suffix is not numeric
    /// so T:x is quoted whole; A.B.C and A. are quoted as one name.
    /// </summary>
    public static string QuoteQualifiedName(string name)
    {
      int dotIndex = name.IndexOf('.');
      if (name.Contains(".") && dotIndex == name.LastIndexOf('.') && dotIndex < name.Length - 1)
      {
        string schema = name.Substring(0, dotIndex);
        string objectName = name.Substring(dotIndex + 1, name.Length - dotIndex - 1);

        int colonIndex = objectName.IndexOf(":");
        if (colonIndex > 0 && colonIndex < objectName.Length - 1 && colonIndex == objectName.LastIndexOf(":"))
        {
          string suffix = objectName.Substring(colonIndex + 1, objectName.Length - colonIndex - 1);
          string baseName = objectName.Substring(0, colonIndex);
          int number;
          if (int.TryParse(suffix, out number))
            return QuoteIfConfigured(schema) + "." + QuoteIfConfigured(baseName) + ":" + suffix;
        }

        return QuoteIfConfigured(schema) + "." + QuoteIfConfigured(objectName);
      }

      return QuoteIfConfigured(name);
    }

    public static string GetMemberName(EdmMember member)
    {
      return QuoteIfConfigured(member.Name);
    }

    /// <summary>
    /// Every name is quoted; with DisableQuoting only a name that DB2Utils says needs quotes.
    /// </summary>
    public static string QuoteIfConfigured(string name)
    {
      // Example: a"b becomes "a""b", while an already wrapped "ab" is returned unchanged.
      if (!EntityProviderConfig.GetWorkarounds().GetDisableQuoting())
        return name.Length > 1 && name[0] == '"' && name[name.Length - 1] == '"' ? name : "\"" + name.Replace("\"", "\"\"") + "\"";

      return QuoteIfNeeded(name);
    }

    public static string UnquoteIdentifier(string name)
    {
      return RemoveQuotes(name);
    }

    /// <summary>
    /// Wraps without doubling inner quotes, unlike QuoteIfConfigured.
    /// </summary>
    public static string QuoteIfNeeded(string name)
    {
      if (DB2Utils.NeedQuote(name))
        return "\"" + name + "\"";

      return name;
    }

    /// <summary>
    /// Strips one quote from each end only when both ends are quotes; a lone quote becomes empty,
    /// and doubled inner quotes stay doubled.
    /// </summary>
    public static string RemoveQuotes(string name)
    {
      if (name.Length == 0)
        return name;

      int lastIndex = name.Length - 1;
      if (name[0] == '"' && name[lastIndex] == '"')
      {
        name = name.Remove(lastIndex, 1);
        if (name.Length > 0)
          name = name.Remove(0, 1);
        return name;
      }

      return name;
    }

    public static string SanitizeMemberName(EdmMember member)
    {
      return SanitizeName(member.Name);
    }

    /// <summary>
    /// Replaces each non-letter, non-digit character with an underscore in place, keeping the
    /// length: a-b c becomes a_b_c.
    /// </summary>
    public static string SanitizeName(string name)
    {
      StringBuilder sb = new StringBuilder(name);
      for (int i = 0; i < sb.Length; i++)
      {
        char ch = sb[i];
        if (!char.IsLetterOrDigit(ch))
          sb = sb.Replace(ch, '_', i, 1);
      }

      return sb.ToString();
    }
  }
}
