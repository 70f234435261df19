/*
 * Parses a DB2 SELECT statement and regenerates its text after the parsed clauses change. Static
 * entry points create a parser, store the text, lexer options and error mode, then run the base
 * Parse. The base parser calls back into the overrides here to get a lexer, skip WHERE/HAVING
 * conditions, and check how the statement ends. GenerateQuery then either patches the original
 * text or builds a fresh statement from the clause collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Devart.Common;
using Devart.Data.DB2.Devart.Data.Keywords;

namespace Devart.Data.DB2
{
  sealed class SelectParser : SqlParserBase
  {
    /// <summary>
    /// Passes a double quote to the base as both the opening and the closing quote string.
    /// </summary>
    public SelectParser()
      : base("\"", "\"")
    {
    }

    public static bool TryParse(string text, SqlSource source, out SelectParser parser)
    {
      // Adds LexerOptions.c to the default set and turns off throwing, so a parse failure shows up
      // as a false return.
      return TryParseCore(text, source, LexerOptions.a | LexerOptions.b | LexerOptions.c | LexerOptions.d | LexerOptions.g, false, out parser);
    }

    static bool TryParseCore(string text, SqlSource source, LexerOptions options, bool throwOnError, out SelectParser parser)
    {
      parser = new SelectParser();

      parser.options = options;
      parser.statementText = text;
      parser.throwErrors = throwOnError;

      return parser.Parse(source);
    }

    public static SelectParser Parse(string text, SqlSource source)
    {
      return ParseWithOptions(text, source, LexerOptions.a | LexerOptions.b | LexerOptions.d | LexerOptions.g);
    }

    internal static SelectParser ParseWithOptions(string text, SqlSource source, LexerOptions options)
    {
      SelectParser parser;
      // With throwOnError true, failures are expected to throw inside Parse, so a false return
      // here is treated as impossible.
      if (TryParseCore(text, source, options, true, out parser))
        return parser;
      throw new InvalidOperationException("Result can not be false");
    }

    protected override object CreateCursor()
    {
      Lexer lexer = new Lexer(statementText, KeywordTable.QuoteCharTable, KeywordTable.Keywords, options);
      // Fixes the decimal separator to the invariant one, so numeric literals lex the same
      // whatever the current culture is.
      lexer.DecimalSeparator = NumberFormatInfo.InvariantInfo.NumberDecimalSeparator;
      return lexer;
    }

    protected override bool CheckStatementEnd(object cursor)
    {
      Lexer lexer = (Lexer)cursor;
      // One trailing semicolon is consumed first, so "SELECT ... ;" ends cleanly.
      if (lexer.CurrentToken.Kind == TokenKind.b && lexer.CurrentToken.ToString() == ";")
      {
        lexer.NextToken();
      }
      // An empty token text means the input is used up. Anything else must be one of the listed
      // codes, which is consumed, or parsing fails.
      if (lexer.CurrentToken.ToString() != "")
      {
        int code = lexer.CurrentToken.Code;
        switch (code)
        {
          case 2006:
          case 2022:
          case 3003:
          case 3005:
          case 3018:
          case 3019:
            {
              lexer.NextToken();
              break;
            }
          default:
            {
              return this.ParseError("SelectStatement_EndExpected");
            }
        }
      }
      return true;
    }

    protected override bool SkipCondition(object cursor, bool isWhere)
    {
      Lexer lexer = (Lexer)cursor;
      Token token = lexer.CurrentToken;
      // Only starts when the current token matches the clause being skipped: 2002 when isWhere is
      // true, 2022 otherwise. Any other token returns true without moving the lexer.
      if (token.Code == (isWhere ? 2002 : 2022))
      {
        bool proceed = true;
        // Counts nesting through codes 1009 (up) and 1008 (down). A 1008 at depth zero is a parse
        // error.
        byte depth = 0;
        string stopWord = string.Empty;
        token = lexer.NextToken();
        while (proceed)
        {
          // Kind j ends the skip successfully, even if the nesting depth is not back to zero.
          if (token.Kind == TokenKind.j)
          {
            return true;
          }
          switch (token.Kind)
          {
            case TokenKind.b:
              {
                switch (token.Code)
                {
                  case 1009:
                    {
                      depth = (byte)(depth + 1);
                      break;
                    }
                  case 1008:
                    {
                      if (depth == 0)
                      {
                        return this.ParseError("Error occurred while parsing condition: invalid parentheses count.");
                      }
                      depth = (byte)(depth - 1);
                      break;
                    }
                }
                break;
              }
            case TokenKind.c:
              {
                // Keywords inside nested levels are ignored, so only top-level keywords can end
                // the condition.
                if (depth != 0)
                {
                  break;
                }
                switch (token.Code)
                {
                  case 2022:
                  case 3003:
                    {
                      return true;
                    }
                  case 2003:
                  case 2005:
                    {
                      // After code 2003 or 2005, the skip stops once the peeked next token is
                      // "BY", compared case-insensitively. The lexer is then left on that keyword.
                      stopWord = "BY";
                      break;
                    }
                }
                break;
              }
          }
          if (stopWord.Length != 0 && lexer.PeekToken().Value is string && string.Compare(stopWord, (string)lexer.PeekToken().Value, true) == 0)
          {
            return true;
          }
          token = lexer.NextToken();
        }
      }
      return true;
    }

    protected override bool IsNotTerminator(int code)
    {
      return code != 3003;
    }

    protected override bool SkipOnlyKeyword(object cursor, bool flag)
    {
      Lexer lexer = (Lexer)cursor;
      // Consumes an optional ONLY keyword before deferring to the base. The check is
      // case-insensitive through ToUpper.
      if (lexer.PeekToken().Value.ToString().ToUpper() == "ONLY")
      {
        lexer.NextToken();
      }
      return base.SkipOnlyKeyword(cursor, flag);
    }

    /// <summary>
    /// Writes the statement from scratch from the parsed collections. Each list is joined by
    /// appending "," after every item and then removing the last character. For example, columns a
    /// and b give "a AS x,b," and then "a AS x,b".
    /// </summary>
    private void BuildQuery()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("SELECT ");
      if (IsDistinct())
      {
        sb.Append(" DISTINCT ");
      }
      if (IsAll())
      {
        sb.Append(" ALL ");
      }
      foreach (SelectItem item in GetColumns())
      {
        sb.Append(item.GetText(AliasOperator()) + ",");
      }
      sb.Remove(sb.Length - 1, 1);
      sb.Append(" FROM ");
      foreach (TableSource table in GetTables())
      {
        sb.Append(table.ToString() + ",");
      }
      sb.Remove(sb.Length - 1, 1);

      if (GetWhereCondition() != null && GetWhereCondition().Length > 0)
        sb.Append(" WHERE " + GetWhereCondition());

      if (GetGroupBy().Count > 0)
      {
        sb.Append(" GROUP BY ");
        foreach (SelectItem groupItem in GetGroupBy())
        {
          // GROUP BY and ORDER BY items are rendered with a null alias operator, so aliases are
          // not written.
          sb.Append(groupItem.GetText(null) + ",");
        }
        sb.Remove(sb.Length - 1, 1);
      }

      if (havingCondition != null && havingCondition.Length > 0)
        sb.Append(" HAVING " + havingCondition);

      if (GetOrderBy().Count > 0)
      {
        sb.Append(" ORDER BY ");
        foreach (SelectItem orderItem in GetOrderBy())
        {
          sb.Append(orderItem.GetText(null) + ",");
        }
        sb.Remove(sb.Length - 1, 1);
      }

      statementText = sb.ToString();
    }

    private void UpdateQuery()
    {
      // Edits the original text in place. position and offset are passed by ref through each call
      // in turn, and the calls follow the order of the clauses in the statement.
      StringBuilder sb = new StringBuilder(statementText);
      int position = 0;
      int offset = 0;
      PatchClause(GetColumns().GetClause(), sb, ref position, ref offset, AliasOperator());
      PatchClause(GetTables().GetClause(), sb, ref position, ref offset, " ");
      PatchCondition(whereStart, whereEnd, whereCondition, sb, ref position, ref offset, "WHERE");
      PatchClause(GetGroupBy().GetClause(), sb, ref position, ref offset, (string)null);
      PatchCondition(havingStart, havingEnd, havingCondition, sb, ref position, ref offset, "HAVING");
      PatchClause(GetOrderBy().GetClause(), sb, ref position, ref offset, (string)null, "ORDER BY");
      statementText = sb.ToString();
    }

    protected override bool GenerateQuery()
    {
      // A column clause whose range is in the original text means that text can be patched.
      // Otherwise the whole query is rebuilt.
      if (GetColumns().GetClause().GetRange().IsInText())
      {
        UpdateQuery();
      }
      else
      {
        BuildQuery();
      }
      return true;
    }
    private LexerOptions options;
    protected override bool RemoveSkippedCode(int code)
    {
      // A code found in skippedCodes is removed once and reported as true. Otherwise the base
      // decides.
      if (skippedCodes.IndexOf(code) != -1)
      {
        skippedCodes.Remove(code);
        return true;
      }
      return base.RemoveSkippedCode(code);
    }
    /// <summary>
    /// Starts empty, so until codes are added every call falls through to the base.
    /// </summary>
    private ArrayList skippedCodes = new ArrayList(new int[0]);

    public override void Reset()
    {
      base.Reset();
    }

    protected override string AliasOperator()
    {
      // Used as the column alias separator in both BuildQuery and UpdateQuery.
      return " AS ";
    }
  }
}
