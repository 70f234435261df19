// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// Rewrites DB2 SQL for PostgreSQL: parameter markers (?, @name, :name) become Npgsql
// placeholders @p1..@pn, and DB2 special registers, SET [CURRENT] SCHEMA/PATH and
// IDENTITY_VAL_LOCAL() take their PostgreSQL forms; other DB2 syntax is rewritten first by
// SqlRewriter. String literals, quoted identifiers, dollar-quoted bodies and comments pass
// through untouched.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace IBM.Data.DB2
{
  internal static class SqlTranslator
  {
    private static readonly Regex[] patterns =
    {
      new Regex(@"(^\s*|;\s*)SET\s+(?:CURRENT\s+)?(?:SCHEMA|SQLID)\b\s*=?\s*", RegexOptions.IgnoreCase),
      new Regex(@"(^\s*|;\s*)SET\s+(?:CURRENT\s+)?(?:PATH|FUNCTION\s+PATH)\b\s*=?\s*", RegexOptions.IgnoreCase),
      new Regex(@"\bCURRENT(?:\s+|_)(?:SCHEMA|SQLID)\b", RegexOptions.IgnoreCase),
      new Regex(@"\bCURRENT(?:\s+|_)TIMESTAMP\b", RegexOptions.IgnoreCase),
      new Regex(@"\bCURRENT(?:\s+|_)DATE\b", RegexOptions.IgnoreCase),
      new Regex(@"\bCURRENT(?:\s+|_)TIME\b", RegexOptions.IgnoreCase),
      new Regex(@"\bCURRENT(?:\s+|_)USER\b", RegexOptions.IgnoreCase),
      new Regex(@"\bCURRENT(?:\s+|_)SERVER\b", RegexOptions.IgnoreCase),
      new Regex(@"\bCURRENT(?:\s+|_)PATH\b", RegexOptions.IgnoreCase),
      new Regex(@"\bIDENTITY_VAL_LOCAL\s*\(\s*\)", RegexOptions.IgnoreCase),
      new Regex(@"\s+WITH\s+(?:UR|CS|RS|RR)\s*$", RegexOptions.IgnoreCase),
    };

    private static readonly string[] replacements =
    {
      "$1SET search_path TO ",
      "$1SET search_path TO ",
      // DB2's register holds the schema that was set, whether or not it exists; PostgreSQL's
      // current_schema is NULL when no schema of the search path exists.
      "COALESCE(current_schema, btrim(split_part(current_setting('search_path'), ',', 1), ' \"'))",
      "localtimestamp",
      "current_date",
      "localtime",
      "current_user",
      "current_database()",
      "current_setting('search_path')",
      "lastval()",
      "",
    };

    /// <summary>
    /// Translates the text; used receives the index (into parameters) of each parameter referenced,
    /// once, in the order the placeholders @p{index+1} were first used.
    /// </summary>
    internal static string Translate(string sql, IList<DB2Parameter> parameters, List<int> used)
    {
      sql = SqlRewriter.Rewrite(sql);
      StringBuilder result = new StringBuilder(sql.Length + 16);
      StringBuilder code = new StringBuilder();
      int positional = 0;
      int markers = 0;
      int i = 0;
      int n = sql.Length;
      while (i < n)
      {
        char c = sql[i];
        int end = -1;
        if (c == '\'' || c == '"')
          end = SkipQuoted(sql, i, c);
        else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
        {
          end = sql.IndexOf('\n', i);
          end = end < 0 ? n : end;
        }
        else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
        {
          end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
          end = end < 0 ? n : end + 2;
        }
        else if (c == '$' && (i == 0 || !IsIdentChar(sql[i - 1])))
        {
          Match m = Regex.Match(sql.Substring(i), @"^\$([A-Za-z_][A-Za-z_0-9]*)?\$");
          if (m.Success)
          {
            int close = sql.IndexOf(m.Value, i + m.Length, StringComparison.Ordinal);
            end = close < 0 ? n : close + m.Length;
          }
        }
        if (end >= 0)
        {
          Flush(result, code);
          result.Append(sql, i, end - i);
          i = end;
          continue;
        }

        int index = -1;
        int length = 0;
        if (c == '?' && !(i + 1 < n && (sql[i + 1] == '|' || sql[i + 1] == '&')))
        {
          index = positional++;
          length = 1;
        }
        else if ((c == '@' || c == ':') && i + 1 < n && (IsIdentStart(sql[i + 1]) || IsDoubledAt(sql, i))
          && (i == 0 || (sql[i - 1] != ':' && !IsIdentChar(sql[i - 1]))))
        {
          // "@@name" is the marker of the parameter named "@name".
          int j = IsDoubledAt(sql, i) ? i + 2 : i + 1;
          while (j < n && IsIdentChar(sql[j]))
            j++;
          string name = sql.Substring(i + 1, j - i - 1).TrimStart('@');
          index = FindByName(parameters, name);
          if (index < 0)
            index = markers;
          length = j - i;
        }
        if (length > 0)
        {
          markers++;
          Flush(result, code);
          if (index >= parameters.Count)
            throw new DB2Exception("ERROR [07001] The number of parameter markers exceeds the number of parameters.", "07001", -313, null);
          if (!used.Contains(index))
            used.Add(index);
          result.Append("@p").Append(index + 1);
          i += length;
          continue;
        }
        code.Append(c);
        i++;
      }
      Flush(result, code);
      return result.ToString();
    }

    private static void Flush(StringBuilder result, StringBuilder code)
    {
      if (code.Length == 0)
        return;
      string text = code.ToString();
      for (int k = 0; k < patterns.Length; k++)
        text = patterns[k].Replace(text, replacements[k]);
      result.Append(text);
      code.Length = 0;
    }

    private static int SkipQuoted(string sql, int start, char quote)
    {
      int i = start + 1;
      while (i < sql.Length)
      {
        if (sql[i] == quote)
        {
          if (i + 1 < sql.Length && sql[i + 1] == quote)
          {
            i += 2;
            continue;
          }
          return i + 1;
        }
        i++;
      }
      return sql.Length;
    }

    private static int FindByName(IList<DB2Parameter> parameters, string name)
    {
      for (int k = 0; k < parameters.Count; k++)
      {
        string pn = parameters[k].ParameterName ?? "";
        pn = pn.TrimStart('@', ':');
        if (string.Equals(pn, name, StringComparison.OrdinalIgnoreCase))
          return k;
      }
      return -1;
    }

    private static bool IsDoubledAt(string sql, int i)
    {
      return sql[i] == '@' && i + 2 < sql.Length && sql[i + 1] == '@' && IsIdentStart(sql[i + 2]);
    }

    private static bool IsIdentStart(char c)
    {
      return char.IsLetter(c) || c == '_';
    }

    private static bool IsIdentChar(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_' || c == '$';
    }

    /// <summary>
    /// Splits a routine name "schema.name" (parts may be quoted) into PostgreSQL catalog names:
    /// unquoted parts are folded to lower case as the server does; blanks outside quotes are skipped.
    /// </summary>
    internal static void SplitName(string text, out string schema, out string name)
    {
      List<string> parts = new List<string>();
      StringBuilder sb = new StringBuilder();
      bool quoted = false;
      bool wasQuoted = false;
      string t = text.Trim();
      for (int i = 0; i < t.Length; i++)
      {
        char c = t[i];
        if (c == '"')
        {
          if (quoted && i + 1 < t.Length && t[i + 1] == '"')
          {
            sb.Append('"');
            i++;
          }
          else
          {
            quoted = !quoted;
            wasQuoted = true;
          }
        }
        else if (!quoted && char.IsWhiteSpace(c))
          continue;
        else if (c == '.' && !quoted)
        {
          parts.Add(wasQuoted ? sb.ToString() : sb.ToString().Trim().ToLowerInvariant());
          sb.Length = 0;
          wasQuoted = false;
        }
        else
          sb.Append(c);
      }
      parts.Add(wasQuoted ? sb.ToString() : sb.ToString().Trim().ToLowerInvariant());
      name = parts[parts.Count - 1];
      schema = parts.Count > 1 ? parts[parts.Count - 2] : null;
    }
  }
}
