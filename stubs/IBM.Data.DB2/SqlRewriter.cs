// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// Rewrites DB2 syntax that PostgreSQL lacks, on tokens (string literals, quoted identifiers,
// dollar-quoted bodies, comments and parameter markers pass through untouched):
//   X'01AB'                                  -> '\x01AB'::bytea
//   BLOB(1M), CLOB(n), DBCLOB(n)             -> blob, clob, dbclob (domains of db2-catalog.sql)
//   DECFLOAT[(n)], DOUBLE (as a type)        -> numeric, double precision
//   NEXT VALUE FOR s, PREVIOUS VALUE FOR s   -> nextval('s'), currval('s')
//   STRIP(x[, BOTH|LEADING|TRAILING[, c]])   -> btrim/ltrim/rtrim(x[, c])
//   MIN(a, b, ...), MAX(a, b, ...)           -> LEAST(...), GREATEST(...)
//   CREATE [UNIQUE] INDEX s.i ON ...         -> CREATE [UNIQUE] INDEX i ON ... (the table's schema)
//   SELECT cols FROM NEW|FINAL TABLE (dml)   -> dml RETURNING cols
//   CHAR(n) FOR BIT DATA (also VARCHAR, LONG VARCHAR) -> bytea
//   GRAPHIC(n), VARGRAPHIC(n) (as types)     -> char(n), varchar(n)
//   CHAR(expression) (the function)          -> db2_char(expression) (db2-catalog.sql)
//   RENAME TABLE a TO b                      -> ALTER TABLE a RENAME TO b
//   ALTER TABLE t DROP PRIMARY KEY           -> CALL sysibm.drop_primary_key('t') (db2-catalog.sql)
//   DROP TABLE t                             -> DROP TABLE t CASCADE (DB2 drops the foreign keys that
//                                               reference t with it; PostgreSQL also drops views over t)
//   ... WHERE c AND ROWNUM <= n [ORDER BY k] -> ... WHERE c [ORDER BY k] LIMIT n; other ROWNUM -> row_number() OVER ()
// LOCATE, YEAR .. SECOND are functions created by db2-catalog.sql.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace IBM.Data.DB2
{
  internal static class SqlRewriter
  {
    private enum Kind
    {
      Space,
      Comment,
      Text,
      Word,
      QuotedName,
      Number,
      Marker,
      Symbol,
      BinaryLiteral,
    }

    private sealed class Token
    {
      internal Kind Kind;
      internal string Text;

      internal Token(Kind kind, string text)
      {
        Kind = kind;
        Text = text;
      }

      internal bool Is(string word)
      {
        return Kind == Kind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
      }

      internal bool IsSymbol(char c)
      {
        return Kind == Kind.Symbol && Text.Length == 1 && Text[0] == c;
      }

      internal bool IsName
      {
        get { return Kind == Kind.Word || Kind == Kind.QuotedName; }
      }
    }

    internal static string Rewrite(string sql)
    {
      List<Token> tokens = Tokenize(sql);
      bool any = false;
      foreach (Token t in tokens)
        if (t.Kind == Kind.BinaryLiteral || t.Kind == Kind.Word)
        {
          any = true;
          break;
        }
      if (!any)
        return sql;
      List<List<Token>> statements = Split(tokens);
      StringBuilder sb = new StringBuilder(sql.Length + 16);
      foreach (List<Token> statement in statements)
      {
        RewriteStatement(statement);
        foreach (Token t in statement)
          sb.Append(t.Text);
      }
      return sb.ToString();
    }

    private static void RewriteStatement(List<Token> s)
    {
      int first = Next(s, -1);
      bool ddl = first >= 0 && (s[first].Is("CREATE") || s[first].Is("ALTER") || s[first].Is("DECLARE"));
      for (int i = 0; i < s.Count; i++)
      {
        Token t = s[i];
        if (t.Kind == Kind.BinaryLiteral)
        {
          t.Kind = Kind.Text;
          t.Text = "'\\x" + t.Text.Substring(2, t.Text.Length - 3) + "'::bytea";
          continue;
        }
        if (t.Kind != Kind.Word)
          continue;
        int n1 = Next(s, i);
        if (t.Is("BLOB") || t.Is("CLOB") || t.Is("DBCLOB"))
        {
          int close = LengthClose(s, n1);
          if (close > 0)
            s.RemoveRange(n1, close - n1 + 1);
        }
        else if (t.Is("DECFLOAT") && IsTypePosition(s, i, ddl))
        {
          int close = LengthClose(s, n1);
          if (close > 0)
            s.RemoveRange(n1, close - n1 + 1);
          t.Text = "numeric";
        }
        else if (t.Is("FOR"))
        {
          int type = BitData(s, i);
          if (type >= 0)
            i = type;
        }
        else if ((t.Is("GRAPHIC") || t.Is("VARGRAPHIC")) && IsTypePosition(s, i, ddl))
          t.Text = t.Is("GRAPHIC") ? "char" : "varchar";
        else if (t.Is("CHAR") && n1 >= 0 && s[n1].IsSymbol('(') && !IsTypePosition(s, i, ddl) && !AfterDot(s, i))
          t.Text = "db2_char";
        else if (t.Is("DOUBLE") && IsTypePosition(s, i, ddl) && !(n1 >= 0 && (s[n1].Is("PRECISION") || s[n1].IsSymbol('('))))
          t.Text = "double precision";
        else if ((t.Is("NEXT") || t.Is("PREVIOUS")) && n1 >= 0 && s[n1].Is("VALUE") && Next(s, n1) >= 0 && s[Next(s, n1)].Is("FOR"))
          SequenceCall(s, i, Next(s, n1), t.Is("NEXT"));
        else if ((t.Is("NEXTVAL") || t.Is("PREVVAL")) && n1 >= 0 && s[n1].Is("FOR"))
          SequenceCall(s, i, n1, t.Is("NEXTVAL"));
        else if ((t.Is("STRIP") || t.Is("MIN") || t.Is("MAX")) && n1 >= 0 && s[n1].IsSymbol('(') && !AfterDot(s, i))
        {
          List<int> commas;
          int close = Arguments(s, n1, out commas);
          if (close < 0)
            continue;
          if (t.Is("STRIP"))
            Strip(s, t, n1, close, commas);
          else if (commas.Count > 0)
            t.Text = t.Is("MIN") ? "LEAST" : "GREATEST";
        }
        else if (t.Is("ROWNUM") && !AfterDot(s, i))
          i = RowNumber(s, i);
        else if (t.Is("INDEX") && i == IndexOfCreateIndex(s))
        {
          // CREATE [UNIQUE] INDEX schema.name: PostgreSQL puts an index in its table's schema.
          int dot = Next(s, n1);
          if (n1 >= 0 && s[n1].IsName && dot >= 0 && s[dot].IsSymbol('.'))
          {
            int name = Next(s, dot);
            if (name >= 0 && s[name].IsName)
              s.RemoveRange(n1, name - n1);
          }
        }
      }
      DataChangeTable(s);
      RenameTableOrDropKey(s);
    }

    /// <summary>
    /// At the FOR of "CHAR|VARCHAR|LONG VARCHAR[(n)] FOR BIT DATA": makes the type bytea and
    /// returns its index; else -1 (nothing changed).
    /// </summary>
    private static int BitData(List<Token> s, int i)
    {
      int bit = Next(s, i);
      int data = bit < 0 ? -1 : Next(s, bit);
      if (data < 0 || !s[bit].Is("BIT") || !s[data].Is("DATA"))
        return -1;
      int type = Previous(s, i);
      if (type >= 0 && s[type].IsSymbol(')'))
      {
        while (type >= 0 && !s[type].IsSymbol('('))
          type--;
        type = Previous(s, type);
      }
      if (type < 0 || !(s[type].Is("CHAR") || s[type].Is("CHARACTER") || s[type].Is("VARCHAR")))
        return -1;
      if (Previous(s, type) >= 0 && s[Previous(s, type)].Is("LONG"))
        type = Previous(s, type);
      s[type].Text = "bytea";
      s.RemoveRange(type + 1, data - type);
      return type;
    }

    /// <summary>
    /// "RENAME TABLE a TO b" becomes "ALTER TABLE a RENAME TO b"; "ALTER TABLE t DROP PRIMARY KEY",
    /// as the whole statement, a call of the catalog's procedure that drops the key by the name
    /// PostgreSQL gave it; "DROP TABLE t" drops the foreign keys that reference t with it, as DB2
    /// does.
    /// </summary>
    private static void RenameTableOrDropKey(List<Token> s)
    {
      int first = Next(s, -1);
      int table = first < 0 ? -1 : Next(s, first);
      if (table < 0 || !s[table].Is("TABLE"))
        return;
      if (s[first].Is("DROP"))
      {
        int last = Previous(s, s.Count);
        if (s[last].IsSymbol(';'))
          last = Previous(s, last);
        s.Insert(last + 1, new Token(Kind.Text, " CASCADE"));
        return;
      }
      if (s[first].Is("RENAME"))
      {
        for (int k = Next(s, table); k >= 0; k = Next(s, k))
          if (s[k].Is("TO"))
          {
            s[first].Text = "ALTER";
            s[k].Text = "RENAME TO";
            return;
          }
        return;
      }
      if (!s[first].Is("ALTER"))
        return;
      StringBuilder name = new StringBuilder();
      int drop = Next(s, table);
      while (drop >= 0 && (s[drop].IsName || s[drop].IsSymbol('.')) && !s[drop].Is("DROP"))
      {
        name.Append(s[drop].Text);
        drop = Next(s, drop);
      }
      int primary = drop < 0 ? -1 : Next(s, drop);
      int key = primary < 0 ? -1 : Next(s, primary);
      if (key < 0 || !s[drop].Is("DROP") || !s[primary].Is("PRIMARY") || !s[key].Is("KEY"))
        return;
      int rest = Next(s, key);
      if (rest >= 0 && !(s[rest].IsSymbol(';') && Next(s, rest) < 0))
        return;
      s[first].Kind = Kind.Text;
      s[first].Text = "CALL sysibm.drop_primary_key('" + name.ToString().Replace("'", "''") + "')";
      s.RemoveRange(first + 1, key - first);
    }

    /// <summary>
    /// "AND ROWNUM <= n" ends the rows of its select after n: LIMIT n at the end of that select.
    /// Returns the index the scan goes on from.
    /// </summary>
    private static int RowNumber(List<Token> s, int i)
    {
      int and = Previous(s, i);
      int lt = Next(s, i);
      int eq = lt < 0 ? -1 : Next(s, lt);
      if (and < 0 || !s[and].Is("AND") || eq != lt + 1 || !s[lt].IsSymbol('<') || !s[eq].IsSymbol('='))
      {
        s[i].Text = "row_number() OVER ()";
        return i;
      }
      int depth = 0;
      int end = eq + 1;
      for (; end < s.Count; end++)
      {
        Token t = s[end];
        if (t.IsSymbol('('))
          depth++;
        else if (t.IsSymbol(')') && --depth < 0)
          break;
        else if (depth == 0 && (t.IsSymbol(';') || t.Is("ORDER") || t.Is("FETCH") || t.Is("GROUP") || t.Is("UNION")))
          break;
      }
      int close = end;
      for (depth = 0; close < s.Count; close++)
      {
        if (s[close].IsSymbol('('))
          depth++;
        else if ((s[close].IsSymbol(')') && --depth < 0) || (depth == 0 && s[close].IsSymbol(';')))
          break;
      }
      List<Token> limit = new List<Token> { new Token(Kind.Space, " "), new Token(Kind.Word, "LIMIT") };
      limit.AddRange(s.GetRange(eq + 1, end - eq - 1));
      s.InsertRange(close, limit);
      s.RemoveRange(and, end - and);
      return and - 1;
    }

    /// <summary>
    /// The index of INDEX in "CREATE [UNIQUE] INDEX" at the start of the statement, else -1.
    /// </summary>
    private static int IndexOfCreateIndex(List<Token> s)
    {
      int a = Next(s, -1);
      if (a < 0 || !s[a].Is("CREATE"))
        return -1;
      int b = Next(s, a);
      if (b >= 0 && s[b].Is("UNIQUE"))
        b = Next(s, b);
      return b >= 0 && s[b].Is("INDEX") ? b : -1;
    }

    /// <summary>
    /// A type is expected: after AS (CAST; a column alias is no type keyword) or RETURNS, or in DDL
    /// after a column name or TYPE.
    /// </summary>
    private static bool IsTypePosition(List<Token> s, int i, bool ddl)
    {
      int p = Previous(s, i);
      if (p < 0)
        return false;
      if (s[p].Is("AS") || s[p].Is("RETURNS"))
        return true;
      return ddl && s[p].IsName;
    }

    private static bool AfterDot(List<Token> s, int i)
    {
      int p = Previous(s, i);
      return p >= 0 && s[p].IsSymbol('.');
    }

    /// <summary>
    /// At open a length "(n [K|M|G] [CODEUNITS16|CODEUNITS32|OCTETS])": the index of its ")".
    /// </summary>
    private static int LengthClose(List<Token> s, int open)
    {
      if (open < 0 || !s[open].IsSymbol('('))
        return -1;
      int k = Next(s, open);
      if (k < 0 || s[k].Kind != Kind.Number)
        return -1;
      k = Next(s, k);
      if (k >= 0 && (s[k].Is("K") || s[k].Is("M") || s[k].Is("G")))
        k = Next(s, k);
      if (k >= 0 && (s[k].Is("CODEUNITS16") || s[k].Is("CODEUNITS32") || s[k].Is("OCTETS") || s[k].Is("CHARACTERS")))
        k = Next(s, k);
      return k >= 0 && s[k].IsSymbol(')') ? k : -1;
    }

    /// <summary>
    /// NEXT VALUE FOR name from start to the FOR at forIndex: nextval('name') or currval('name').
    /// A quoted name keeps its quotes inside the regclass text.
    /// </summary>
    private static void SequenceCall(List<Token> s, int start, int forIndex, bool next)
    {
      int k = Next(s, forIndex);
      if (k < 0 || !s[k].IsName)
        return;
      int last = k;
      StringBuilder name = new StringBuilder(s[k].Text);
      int dot = Next(s, k);
      if (dot >= 0 && s[dot].IsSymbol('.'))
      {
        int second = Next(s, dot);
        if (second >= 0 && s[second].IsName)
        {
          name.Append('.').Append(s[second].Text);
          last = second;
        }
      }
      s[start].Kind = Kind.Text;
      s[start].Text = (next ? "nextval('" : "currval('") + name.ToString().Replace("'", "''") + "')";
      s.RemoveRange(start + 1, last - start);
    }

    /// <summary>
    /// STRIP(x[, BOTH|B|LEADING|L|TRAILING|T[, c]]): the trim function of that side, without the
    /// side argument.
    /// </summary>
    private static void Strip(List<Token> s, Token name, int open, int close, List<int> commas)
    {
      string function = "btrim";
      if (commas.Count > 0)
      {
        int k = Next(s, commas[0]);
        int end = commas.Count > 1 ? commas[1] : close;
        if (k < 0 || s[k].Kind != Kind.Word || Next(s, k) != end)
          return;
        if (s[k].Is("LEADING") || s[k].Is("L"))
          function = "ltrim";
        else if (s[k].Is("TRAILING") || s[k].Is("T"))
          function = "rtrim";
        else if (!s[k].Is("BOTH") && !s[k].Is("B"))
          return;
        // Drops ", SIDE" and keeps ", c" if given.
        s.RemoveRange(commas[0], end - commas[0]);
      }
      name.Text = function;
    }

    /// <summary>
    /// The index of the ")" closing the "(" at open; commas receives the top-level commas.
    /// </summary>
    private static int Arguments(List<Token> s, int open, out List<int> commas)
    {
      commas = new List<int>();
      int depth = 0;
      for (int k = open; k < s.Count; k++)
      {
        if (s[k].IsSymbol('('))
          depth++;
        else if (s[k].IsSymbol(')'))
        {
          depth--;
          if (depth == 0)
            return k;
        }
        else if (depth == 1 && s[k].IsSymbol(','))
          commas.Add(k);
      }
      return -1;
    }

    /// <summary>
    /// "SELECT cols FROM NEW TABLE (dml)" or FINAL TABLE, as the whole statement, becomes
    /// "dml RETURNING cols".
    /// </summary>
    private static void DataChangeTable(List<Token> s)
    {
      int select = Next(s, -1);
      if (select < 0 || !s[select].Is("SELECT"))
        return;
      int depth = 0;
      int from = -1;
      for (int k = select + 1; k < s.Count && from < 0; k++)
      {
        if (s[k].IsSymbol('('))
          depth++;
        else if (s[k].IsSymbol(')'))
          depth--;
        else if (depth == 0 && s[k].Is("FROM"))
          from = k;
        else if (s[k].Kind == Kind.Marker || s[k].IsSymbol('?'))
          return;
      }
      if (from < 0)
        return;
      int kind = Next(s, from);
      if (kind < 0 || !(s[kind].Is("NEW") || s[kind].Is("FINAL")))
        return;
      int table = Next(s, kind);
      int open = table < 0 ? -1 : Next(s, table);
      if (open < 0 || !s[table].Is("TABLE") || !s[open].IsSymbol('('))
        return;
      int dml = Next(s, open);
      if (dml < 0 || !(s[dml].Is("INSERT") || s[dml].Is("UPDATE")))
        return;
      List<int> commas;
      int close = Arguments(s, open, out commas);
      if (close < 0)
        return;
      int rest = Next(s, close);
      if (rest >= 0 && !(s[rest].IsSymbol(';') && Next(s, rest) < 0))
        return;
      List<Token> result = new List<Token>();
      result.AddRange(s.GetRange(0, select));
      result.AddRange(s.GetRange(dml, Previous(s, close) + 1 - dml));
      result.Add(new Token(Kind.Text, " RETURNING "));
      result.AddRange(s.GetRange(Next(s, select), Previous(s, from) + 1 - Next(s, select)));
      result.AddRange(s.GetRange(close + 1, s.Count - close - 1));
      s.Clear();
      s.AddRange(result);
    }

    private static int Next(List<Token> s, int i)
    {
      for (int k = i + 1; k < s.Count; k++)
        if (s[k].Kind != Kind.Space && s[k].Kind != Kind.Comment)
          return k;
      return -1;
    }

    private static int Previous(List<Token> s, int i)
    {
      for (int k = i - 1; k >= 0; k--)
        if (s[k].Kind != Kind.Space && s[k].Kind != Kind.Comment)
          return k;
      return -1;
    }

    /// <summary>
    /// Statements end after a ";" outside parentheses; the ";" stays with its statement.
    /// </summary>
    private static List<List<Token>> Split(List<Token> tokens)
    {
      List<List<Token>> result = new List<List<Token>>();
      List<Token> current = new List<Token>();
      int depth = 0;
      foreach (Token t in tokens)
      {
        current.Add(t);
        if (t.IsSymbol('('))
          depth++;
        else if (t.IsSymbol(')'))
          depth--;
        else if (t.IsSymbol(';') && depth <= 0)
        {
          result.Add(current);
          current = new List<Token>();
          depth = 0;
        }
      }
      if (current.Count > 0)
        result.Add(current);
      return result;
    }

    private static List<Token> Tokenize(string sql)
    {
      List<Token> tokens = new List<Token>();
      int n = sql.Length;
      int i = 0;
      while (i < n)
      {
        char c = sql[i];
        int start = i;
        Kind kind;
        bool identBefore = i > 0 && IsIdentChar(sql[i - 1]);
        if (char.IsWhiteSpace(c))
        {
          while (i < n && char.IsWhiteSpace(sql[i]))
            i++;
          kind = Kind.Space;
        }
        else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
        {
          i = sql.IndexOf('\n', i);
          i = i < 0 ? n : i;
          kind = Kind.Comment;
        }
        else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
        {
          i = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
          i = i < 0 ? n : i + 2;
          kind = Kind.Comment;
        }
        else if ((c == 'X' || c == 'x') && i + 1 < n && sql[i + 1] == '\'' && !identBefore)
        {
          i = Quoted(sql, i + 1, '\'');
          kind = Regex.IsMatch(sql.Substring(start, i - start), @"^[Xx]'(?:[0-9A-Fa-f]{2})*'$") ? Kind.BinaryLiteral : Kind.Text;
        }
        else if (c == '\'')
        {
          i = Quoted(sql, i, c);
          kind = Kind.Text;
        }
        else if (c == '"')
        {
          i = Quoted(sql, i, c);
          kind = Kind.QuotedName;
        }
        else if (c == '$' && !identBefore && Regex.IsMatch(sql.Substring(i), @"^\$([A-Za-z_][A-Za-z_0-9]*)?\$"))
        {
          string tag = Regex.Match(sql.Substring(i), @"^\$([A-Za-z_][A-Za-z_0-9]*)?\$").Value;
          int close = sql.IndexOf(tag, i + tag.Length, StringComparison.Ordinal);
          i = close < 0 ? n : close + tag.Length;
          kind = Kind.Text;
        }
        else if ((c == '@' || c == ':') && i + 1 < n && (IsIdentStart(sql[i + 1]) || (c == '@' && sql[i + 1] == '@'))
          && (i == 0 || (sql[i - 1] != ':' && !identBefore)))
        {
          i++;
          while (i < n && (IsIdentChar(sql[i]) || sql[i] == '@'))
            i++;
          kind = Kind.Marker;
        }
        else if (IsIdentStart(c))
        {
          while (i < n && IsIdentChar(sql[i]))
            i++;
          kind = Kind.Word;
        }
        else if (char.IsDigit(c) && !identBefore)
        {
          while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.'))
            i++;
          if (i + 1 < n && (sql[i] == 'E' || sql[i] == 'e')
            && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '+' || sql[i + 1] == '-') && i + 2 < n && char.IsDigit(sql[i + 2]))))
          {
            i += 2;
            while (i < n && char.IsDigit(sql[i]))
              i++;
          }
          kind = Kind.Number;
        }
        else
        {
          i++;
          kind = Kind.Symbol;
        }
        tokens.Add(new Token(kind, sql.Substring(start, i - start)));
      }
      return tokens;
    }

    private static int Quoted(string sql, int start, char quote)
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

    private static bool IsIdentStart(char c)
    {
      return char.IsLetter(c) || c == '_';
    }

    private static bool IsIdentChar(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_' || c == '$';
    }
  }
}
