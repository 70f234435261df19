/*
 * The shared part of the SELECT parser. It reads a SELECT statement with the lexer that the
 * subclass makes and keeps where each part lies in the text: the select list, the FROM list, the
 * WHERE and HAVING conditions and the GROUP BY and ORDER BY lists. A subclass changes the parts
 * (the WHERE condition above all) and rebuilds the text in GenerateQuery, either by patching only
 * the changed parts in place or, when the parts have no place in the text, by writing the whole
 * query anew. The subclass hooks decide where a condition ends, what may follow the statement and
 * which keywords end a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// The kind of statement a parser reads.
  /// </summary>
  internal enum SqlSource
  {
    Select = 0
  }

  /// <summary>
  /// How a public statement parser reads its text.
  /// </summary>
  public enum ParserBehavior
  {
    Default = 0
  }

  /// <summary>
  /// A span of the parsed text; Start is -1 when the part was not found in it.
  /// </summary>
  internal sealed class TextRange
  {
    internal int Start = -1;
    internal int End = -1;

    /// <summary>
    /// True when the span lies in the parsed text, so the part can be patched in place.
    /// </summary>
    internal bool IsInText()
    {
      return Start >= 0 && End >= Start;
    }
  }

  /// <summary>
  /// One list clause of a statement: its items and its place in the text.
  /// </summary>
  internal sealed class SqlClause
  {
    internal readonly TextRange Range = new TextRange();
    internal readonly SqlItemCollection Items;

    internal SqlClause(SqlItemCollection items)
    {
      Items = items;
    }

    internal TextRange GetRange()
    {
      return Range;
    }
  }

  /// <summary>
  /// The items of a list clause. Any change after parsing marks the list changed, so that its
  /// text is written anew.
  /// </summary>
  internal sealed class SqlItemCollection : CollectionBase
  {
    private readonly SqlClause clause;
    internal bool Changed;

    internal SqlItemCollection()
    {
      clause = new SqlClause(this);
    }

    internal SqlClause GetClause()
    {
      return clause;
    }

    public SqlItem this[int index]
    {
      get { return (SqlItem)List[index]; }
    }

    public int Add(SqlItem item)
    {
      return List.Add(item);
    }

    public void Remove(SqlItem item)
    {
      List.Remove(item);
    }

    protected override void OnInsertComplete(int index, object value)
    {
      Changed = true;
    }

    protected override void OnRemoveComplete(int index, object value)
    {
      Changed = true;
    }

    protected override void OnSetComplete(int index, object oldValue, object newValue)
    {
      Changed = true;
    }

    protected override void OnClearComplete()
    {
      Changed = true;
    }
  }

  /// <summary>
  /// An item of a list clause with the text it was read from, if any.
  /// </summary>
  internal abstract class SqlItem
  {
    /// <summary>
    /// The item as it stood in the parsed text, alias included; null for an item made in code.
    /// </summary>
    internal string Text;

    /// <summary>
    /// The item's SQL text; an item made in code joins its alias with aliasOperator.
    /// </summary>
    internal abstract string GetText(string aliasOperator);

    public override string ToString()
    {
      return GetText(" ");
    }
  }

  /// <summary>
  /// An item of the select list, GROUP BY or ORDER BY: an expression with an optional alias. For a
  /// plain column reference Table and Name hold its parts.
  /// </summary>
  internal sealed class SelectItem : SqlItem
  {
    public string Expression;
    public string Alias;
    public string Table;
    public string Name;

    internal override string GetText(string aliasOperator)
    {
      if (Text != null)
        return Text;
      if (Alias != null && Alias.Length > 0)
        return Expression + (aliasOperator ?? " ") + Alias;
      return Expression;
    }
  }

  /// <summary>
  /// An item of the FROM list. Catalog and Name are the parts of the first table it names (the
  /// schema and the table), Alias its correlation name; a derived table has no name.
  /// </summary>
  internal sealed class TableSource : SqlItem
  {
    private readonly string quoteStart;
    private readonly string quoteEnd;

    public string Catalog;
    public string Name;
    public string Alias;

    internal TableSource(string quoteStart, string quoteEnd)
    {
      this.quoteStart = quoteStart;
      this.quoteEnd = quoteEnd;
    }

    internal override string GetText(string aliasOperator)
    {
      if (Text != null)
        return Text;
      string text = Quote(Name);
      if (!CommonUtils.IsNullOrEmpty(Catalog))
        text = Quote(Catalog) + "." + text;
      if (!CommonUtils.IsNullOrEmpty(Alias))
        text += (aliasOperator ?? " ") + Alias;
      return text;
    }

    private string Quote(string name)
    {
      if (name == null)
        return string.Empty;
      return quoteStart + name.Replace(quoteEnd, quoteEnd + quoteEnd) + quoteEnd;
    }
  }

  internal abstract class SqlParserBase
  {
    private readonly string quoteStart;
    private readonly string quoteEnd;

    /// <summary>
    /// The statement text: the text to parse, and after GenerateQuery the text built.
    /// </summary>
    protected internal string statementText;
    /// <summary>
    /// When set, a parse error throws; otherwise it makes the parse return false.
    /// </summary>
    protected internal bool throwErrors;
    /// <summary>
    /// The WHERE condition, without the keyword; empty when there is none.
    /// </summary>
    protected internal string whereCondition = string.Empty;
    /// <summary>
    /// The HAVING condition, without the keyword; empty when there is none.
    /// </summary>
    protected internal string havingCondition = string.Empty;
    /// <summary>
    /// Start and end of the WHERE condition in the parsed text. With no WHERE clause the start is
    /// -1 and the end is where a WHERE clause would go (after the FROM list).
    /// </summary>
    protected internal int whereStart = -1;
    protected internal int whereEnd = -1;
    /// <summary>
    /// Start and end of the HAVING condition, in the same way as whereStart and whereEnd.
    /// </summary>
    protected internal int havingStart = -1;
    protected internal int havingEnd = -1;

    private readonly SqlItemCollection columns = new SqlItemCollection();
    private readonly SqlItemCollection tables = new SqlItemCollection();
    private readonly SqlItemCollection orderBy = new SqlItemCollection();
    private readonly SqlItemCollection groupBy = new SqlItemCollection();
    private bool distinct;
    private bool all;
    private SqlSource source;
    /// <summary>
    /// The text the positions refer to.
    /// </summary>
    private string parsedText;

    protected SqlParserBase(string quoteStart, string quoteEnd)
    {
      this.quoteStart = quoteStart;
      this.quoteEnd = quoteEnd;
    }

    #region Parts

    /// <summary>
    /// The select list.
    /// </summary>
    internal SqlItemCollection GetColumns()
    {
      return columns;
    }

    /// <summary>
    /// The FROM list.
    /// </summary>
    internal SqlItemCollection GetTables()
    {
      return tables;
    }

    /// <summary>
    /// The WHERE condition.
    /// </summary>
    internal string GetWhereCondition()
    {
      return whereCondition;
    }

    /// <summary>
    /// The ORDER BY list.
    /// </summary>
    internal SqlItemCollection GetOrderBy()
    {
      return orderBy;
    }

    /// <summary>
    /// The GROUP BY list.
    /// </summary>
    internal SqlItemCollection GetGroupBy()
    {
      return groupBy;
    }

    /// <summary>
    /// SELECT DISTINCT.
    /// </summary>
    internal bool IsDistinct()
    {
      return distinct;
    }

    /// <summary>
    /// SELECT ALL.
    /// </summary>
    internal bool IsAll()
    {
      return all;
    }

    /// <summary>
    /// The WHERE condition without the keyword; empty when there is none. Setting it changes the
    /// text that ToString gives.
    /// </summary>
    public string WhereClause
    {
      get { return whereCondition; }
      set { whereCondition = value == null ? string.Empty : value; }
    }

    /// <summary>
    /// The statement with the changes made to its parts.
    /// </summary>
    public override string ToString()
    {
      string before = statementText;
      GenerateQuery();
      // The positions belong to the old text, so the new text is read again; if that fails the
      // parts keep no place in the text and the next call writes the whole query.
      if (statementText != before)
        Reparse();
      return statementText;
    }

    private void Reparse()
    {
      string text = statementText;
      bool throwOnError = throwErrors;
      throwErrors = false;
      try
      {
        if (!Parse(source))
        {
          statementText = text;
          parsedText = null;
          columns.GetClause().Range.Start = -1;
          tables.GetClause().Range.Start = -1;
        }
      }
      catch
      {
        statementText = text;
        parsedText = null;
        columns.GetClause().Range.Start = -1;
        tables.GetClause().Range.Start = -1;
      }
      finally
      {
        throwErrors = throwOnError;
      }
    }

    #endregion

    #region Hooks

    protected abstract object CreateCursor();

    /// <summary>
    /// Called on the token after the last clause; false when something else follows.
    /// </summary>
    protected abstract bool CheckStatementEnd(object cursor);

    /// <summary>
    /// Called on the WHERE (isWhere) or HAVING keyword; leaves the cursor on the first token after
    /// the condition.
    /// </summary>
    protected abstract bool SkipCondition(object cursor, bool isWhere);

    /// <summary>
    /// Rebuilds statementText from the parts.
    /// </summary>
    protected abstract bool GenerateQuery();

    /// <summary>
    /// False for a keyword code that ends a list.
    /// </summary>
    protected virtual bool IsNotTerminator(int code)
    {
      return true;
    }

    /// <summary>
    /// Called on FROM and on each comma of the FROM list, before the table reference.
    /// </summary>
    protected virtual bool SkipOnlyKeyword(object cursor, bool flag)
    {
      return true;
    }

    /// <summary>
    /// True when a keyword that would end a list is to be taken once as part of the item.
    /// </summary>
    protected virtual bool RemoveSkippedCode(int code)
    {
      return false;
    }

    protected virtual string AliasOperator()
    {
      return " ";
    }

    public virtual void Reset()
    {
      columns.Clear();
      tables.Clear();
      orderBy.Clear();
      groupBy.Clear();
      columns.GetClause().Range.Start = columns.GetClause().Range.End = -1;
      tables.GetClause().Range.Start = tables.GetClause().Range.End = -1;
      orderBy.GetClause().Range.Start = orderBy.GetClause().Range.End = -1;
      groupBy.GetClause().Range.Start = groupBy.GetClause().Range.End = -1;
      distinct = false;
      all = false;
      whereCondition = string.Empty;
      havingCondition = string.Empty;
      whereStart = whereEnd = havingStart = havingEnd = -1;
      parsedText = null;
    }

    #endregion

    #region Parsing

    /// <summary>
    /// Reports a parse error: throws when throwErrors is set, otherwise returns false. The message is a
    /// message key or a plain message.
    /// </summary>
    protected internal bool ParseError(string message)
    {
      if (throwErrors)
        throw new InvalidOperationException(ErrorMessages.GetString(message));
      return false;
    }

    /// <summary>
    /// Parses statementText as a statement of the given kind.
    /// </summary>
    protected internal bool Parse(SqlSource source)
    {
      this.source = source;
      Reset();
      object cursor = CreateCursor();
      Lexer lexer = (Lexer)cursor;
      parsedText = statementText;

      Token token = Next(lexer);
      if (!IsKeyword(token, SqlTokenCodes.SelectKeyword))
        return ParseError("SelectStatement_SelectExpected");
      token = Next(lexer);
      if (IsKeyword(token, SqlTokenCodes.DistinctKeyword))
      {
        distinct = true;
        Next(lexer);
      }
      else if (IsKeyword(token, SqlTokenCodes.AllKeyword))
      {
        all = true;
        Next(lexer);
      }

      if (!ParseList(lexer, columns, false, true))
        return false;
      if (!IsKeyword(lexer.CurrentToken, SqlTokenCodes.FromKeyword))
        return ParseError("SelectStatement_FromExpected");
      if (!SkipOnlyKeyword(cursor, true))
        return false;
      Next(lexer);
      if (!ParseList(lexer, tables, true, false))
        return false;
      if (tables.Count == 0)
        return ParseError("SelectStatement_TableExpected");

      whereEnd = tables.GetClause().Range.End;
      if (IsKeyword(lexer.CurrentToken, SqlTokenCodes.WhereKeyword))
      {
        if (!ReadCondition(cursor, true, out whereStart, out whereEnd, out whereCondition))
          return false;
      }

      if (IsKeyword(lexer.CurrentToken, SqlTokenCodes.GroupKeyword))
      {
        if (!IsKeyword(Next(lexer), SqlTokenCodes.ByKeyword))
          return ParseError("SelectStatement_ByExpected");
        Next(lexer);
        if (!ParseList(lexer, groupBy, false, false))
          return false;
      }

      havingEnd = End(lexer.PreviousToken());
      if (IsKeyword(lexer.CurrentToken, SqlTokenCodes.HavingKeyword))
      {
        if (!ReadCondition(cursor, false, out havingStart, out havingEnd, out havingCondition))
          return false;
      }

      // With no ORDER BY in the text, its end marks where an added ORDER BY goes.
      orderBy.GetClause().Range.End = havingEnd;
      if (IsKeyword(lexer.CurrentToken, SqlTokenCodes.OrderKeyword))
      {
        if (!IsKeyword(Next(lexer), SqlTokenCodes.ByKeyword))
          return ParseError("SelectStatement_ByExpected");
        Next(lexer);
        if (!ParseList(lexer, orderBy, false, false))
          return false;
      }

      if (!CheckStatementEnd(cursor))
        return false;

      columns.Changed = tables.Changed = orderBy.Changed = groupBy.Changed = false;
      return true;
    }

    /// <summary>
    /// Reads the condition after WHERE or HAVING through SkipCondition and gives its span and text.
    /// </summary>
    private bool ReadCondition(object cursor, bool isWhere, out int start, out int end, out string text)
    {
      Lexer lexer = (Lexer)cursor;
      int keywordEnd = End(lexer.CurrentToken);
      start = -1;
      end = keywordEnd;
      text = string.Empty;
      if (!SkipCondition(cursor, isWhere))
        return false;
      // SkipCondition stops on the first token after the condition, so the condition ends with
      // the token before it.
      end = Math.Max(keywordEnd, End(lexer.PreviousToken()));
      start = keywordEnd;
      while (start < end && char.IsWhiteSpace(parsedText[start]))
        start++;
      text = parsedText.Substring(start, end - start);
      return true;
    }

    /// <summary>
    /// Reads comma separated items up to a keyword that ends the list. Parentheses nest; a ')'
    /// that closes nothing is an error.
    /// </summary>
    private bool ParseList(Lexer lexer, SqlItemCollection list, bool isTables, bool hasAliases)
    {
      Token token = lexer.CurrentToken;
      List<Token> item = new List<Token>();
      int depth = 0;
      while (true)
      {
        bool endOfList = false;
        bool endOfItem = false;
        if (token.Kind == TokenKind.sEOF)
          endOfList = true;
        else if (depth == 0)
        {
          if (token.Kind == TokenKind.sSYMBOL && token.Code == SqlTokenCodes.SemicolonToken)
            endOfList = true;
          else if (token.Kind == TokenKind.sSYMBOL && token.Code == SqlTokenCodes.CommaToken)
            endOfItem = true;
          else if (token.Kind == TokenKind.sSYMBOL && token.Code == SqlTokenCodes.CloseParenToken)
            return ParseError("SelectStatement_ParenthesesMismatch");
          else if (IsListEnd(token))
            endOfList = true;
        }
        if (endOfItem || endOfList)
        {
          if (item.Count > 0)
          {
            list.Add(isTables ? (SqlItem)MakeTable(item) : MakeSelectItem(item, hasAliases));
            if (list.GetClause().Range.Start < 0)
              list.GetClause().Range.Start = Start(item[0]);
            list.GetClause().Range.End = End(item[item.Count - 1]);
          }
          else if (endOfItem || list.Count > 0)
            return ParseError(isTables ? "SelectStatement_TableExpected" : "SelectStatement_ColumnExpected");
          if (endOfList)
            return true;
          item.Clear();
          if (isTables && !SkipOnlyKeyword(lexer, true))
            return false;
          token = Next(lexer);
          continue;
        }
        if (token.Kind == TokenKind.sSYMBOL && token.Code == SqlTokenCodes.OpenParenToken)
          depth++;
        else if (token.Kind == TokenKind.sSYMBOL && token.Code == SqlTokenCodes.CloseParenToken)
          depth--;
        item.Add(token);
        token = Next(lexer);
      }
    }

    /// <summary>
    /// The clause keywords end a list, as do the words that start a trailing clause (FETCH, FOR,
    /// OFFSET, LIMIT, set operators, isolation and optimize clauses) and the keywords the subclass
    /// names through IsNotTerminator.
    /// </summary>
    private bool IsListEnd(Token token)
    {
      if (token.Kind == TokenKind.sKEYWORD)
      {
        bool end;
        switch (token.Code)
        {
          case SqlTokenCodes.FromKeyword:
          case SqlTokenCodes.WhereKeyword:
          case SqlTokenCodes.GroupKeyword:
          case SqlTokenCodes.HavingKeyword:
          case SqlTokenCodes.OrderKeyword:
          case SqlTokenCodes.UnionKeyword:
          case SqlTokenCodes.WithKeyword:
            end = true;
            break;
          default:
            end = !IsNotTerminator(token.Code) || IsTrailingWord(token);
            break;
        }
        return end && !RemoveSkippedCode(token.Code);
      }
      return token.Kind == TokenKind.sID && IsTrailingWord(token);
    }

    private static bool IsTrailingWord(Token token)
    {
      switch (token.ToString().ToUpperInvariant())
      {
        case "FETCH":
        case "FOR":
        case "OFFSET":
        case "LIMIT":
        case "EXCEPT":
        case "INTERSECT":
        case "OPTIMIZE":
          return true;
        default:
          return false;
      }
    }

    private SelectItem MakeSelectItem(List<Token> tokens, bool hasAliases)
    {
      SelectItem item = new SelectItem();
      int start = Start(tokens[0]);
      int end = End(tokens[tokens.Count - 1]);
      item.Text = parsedText.Substring(start, end - start);
      item.Expression = item.Text;
      int count = tokens.Count;
      if (hasAliases && count >= 2 && IsName(tokens[count - 1]))
      {
        Token prev = tokens[count - 2];
        int exprEnd = -1;
        if (IsKeyword(prev, SqlTokenCodes.AsKeyword) && count >= 3)
          exprEnd = End(tokens[count - 3]);
        else if (prev.Kind == TokenKind.sID || prev.Kind == TokenKind.sLITERAL || prev.Kind == TokenKind.sNUMBER ||
          (prev.Kind == TokenKind.sSYMBOL && prev.Code == SqlTokenCodes.CloseParenToken) ||
          (prev.Kind == TokenKind.sKEYWORD && prev.ToString().ToUpperInvariant() == "END"))
          exprEnd = End(prev);
        if (exprEnd >= 0)
        {
          Token alias = tokens[count - 1];
          item.Alias = parsedText.Substring(Start(alias), End(alias) - Start(alias));
          item.Expression = parsedText.Substring(start, exprEnd - start);
          count = IsKeyword(prev, SqlTokenCodes.AsKeyword) ? count - 2 : count - 1;
        }
      }
      // A plain column reference: name, or qualifier '.' name.
      if (count == 1 && (IsName(tokens[0]) || IsSymbol(tokens[0], SqlTokenCodes.AsteriskToken)))
        item.Name = tokens[0].ToString();
      else if (count >= 3 && IsSymbol(tokens[count - 2], SqlTokenCodes.DotToken) &&
        (IsName(tokens[count - 1]) || IsSymbol(tokens[count - 1], SqlTokenCodes.AsteriskToken)))
      {
        bool plain = true;
        for (int i = 0; i < count - 1; i++)
          plain &= (i % 2 == 0) ? IsName(tokens[i]) : IsSymbol(tokens[i], SqlTokenCodes.DotToken);
        if (plain)
        {
          item.Name = tokens[count - 1].ToString();
          item.Table = tokens[count - 3].ToString();
        }
      }
      return item;
    }

    private TableSource MakeTable(List<Token> tokens)
    {
      TableSource table = new TableSource(quoteStart, quoteEnd);
      int start = Start(tokens[0]);
      table.Text = parsedText.Substring(start, End(tokens[tokens.Count - 1]) - start);
      if (!IsName(tokens[0]))
        return table;
      // schema.table or table, then an optional [AS] alias.
      int i = 0;
      List<string> parts = new List<string>();
      parts.Add(tokens[i++].ToString());
      while (i + 1 < tokens.Count && IsSymbol(tokens[i], SqlTokenCodes.DotToken) && IsName(tokens[i + 1]))
      {
        parts.Add(tokens[i + 1].ToString());
        i += 2;
      }
      table.Name = parts[parts.Count - 1];
      if (parts.Count > 1)
        table.Catalog = parts[parts.Count - 2];
      if (i < tokens.Count && IsKeyword(tokens[i], SqlTokenCodes.AsKeyword))
        i++;
      if (i < tokens.Count && IsName(tokens[i]))
        table.Alias = tokens[i].ToString();
      return table;
    }

    /// <summary>
    /// Moves to the next token, passing over blanks and comments in case the lexer returns them.
    /// </summary>
    private static Token Next(Lexer lexer)
    {
      Token token = lexer.NextToken();
      while (token.Kind == TokenKind.sBLANK || token.Kind == TokenKind.sCOMMENT)
        token = lexer.NextToken();
      return token;
    }

    private static bool IsKeyword(Token token, int code)
    {
      return token.Kind == TokenKind.sKEYWORD && token.Code == code;
    }

    private static bool IsSymbol(Token token, int code)
    {
      return token.Kind == TokenKind.sSYMBOL && token.Code == code;
    }

    private static bool IsName(Token token)
    {
      return token.Kind == TokenKind.sID;
    }

    /// <summary>
    /// Token offsets: EndOffset holds where the token starts and StartOffset where the next scan
    /// starts, that is, where the token ends.
    /// </summary>
    private static int Start(Token token)
    {
      return token.EndOffset;
    }

    private static int End(Token token)
    {
      return token.StartOffset;
    }

    #endregion

    #region Text patching

    /// <summary>
    /// Writes a changed list clause anew in sb. offset is the length added so far by earlier
    /// patches and position the end of the last part patched, both in parsed text terms. A list
    /// that the text lacks is added with its keyword at the end of its range, when one is given.
    /// </summary>
    protected void PatchClause(SqlClause clause, StringBuilder sb, ref int position, ref int offset, string aliasOperator, string keyword = null)
    {
      TextRange range = clause.GetRange();
      bool missing = !range.IsInText() && keyword != null && range.End >= 0 && clause.Items.Count > 0;
      if (!range.IsInText() && !missing)
        return;
      if (clause.Items.Changed)
      {
        StringBuilder text = new StringBuilder();
        foreach (SqlItem item in clause.Items)
        {
          if (text.Length > 0)
            text.Append(", ");
          text.Append(item.GetText(aliasOperator));
        }
        if (missing)
          Replace(sb, range.End, range.End, " " + keyword + " " + text, ref offset);
        else
          Replace(sb, range.Start, range.End, text.ToString(), ref offset);
      }
      position = Math.Max(position, range.End);
    }

    /// <summary>
    /// Writes a changed WHERE or HAVING condition in sb: replaces the old one, adds keyword and
    /// condition at end when there was none, or drops keyword and condition when it became empty.
    /// </summary>
    protected void PatchCondition(int start, int end, string condition, StringBuilder sb, ref int position, ref int offset, string keyword)
    {
      condition = condition == null ? string.Empty : condition.Trim();
      if (parsedText == null || end < 0)
        return;
      if (start >= 0)
      {
        string original = parsedText.Substring(start, end - start);
        if (condition != original)
        {
          if (condition.Length > 0)
            Replace(sb, start, end, condition, ref offset);
          else
          {
            // The keyword goes too, with the blanks before the condition.
            int keywordStart = start;
            while (keywordStart > 0 && char.IsWhiteSpace(parsedText[keywordStart - 1]))
              keywordStart--;
            if (keywordStart >= keyword.Length &&
              string.Compare(parsedText, keywordStart - keyword.Length, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) == 0)
              keywordStart -= keyword.Length;
            Replace(sb, keywordStart, end, string.Empty, ref offset);
          }
        }
      }
      else if (condition.Length > 0)
        Replace(sb, end, end, " " + keyword + " " + condition, ref offset);
      position = Math.Max(position, end);
    }

    private static void Replace(StringBuilder sb, int start, int end, string text, ref int offset)
    {
      sb.Remove(start + offset, end - start);
      sb.Insert(start + offset, text);
      offset += text.Length - (end - start);
    }

    #endregion
  }
}
