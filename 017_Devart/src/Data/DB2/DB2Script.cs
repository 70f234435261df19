/*
 * The statement reader of DB2Script: it cuts the script into statements at each ';' outside a
 * compound block. BEGIN ... END blocks (procedure, function and trigger bodies) stay whole with
 * the ';' inside them; CASE ... END is counted the same way so that its END does not close the
 * block around it, while END IF, END WHILE, END LOOP, END REPEAT and END FOR close nothing that
 * was counted. Blanks and comments before a statement are not part of it.
 */
namespace Devart.Data.DB2
{
  using System;
  using System.Globalization;
  using global::Devart.Common;
  using global::Devart.Data.DB2.Devart.Data.Keywords;

  public partial class DB2Script
  {
    /// <summary>
    /// Reads the next statement from the lexer; false when only blanks, comments and empty
    /// statements are left. The statement carries its own text, so this works for reader input
    /// as well as for script text.
    /// </summary>
    protected override bool TryReadStatement(out SqlStatement stmt)
    {
      stmt = null;
      Token first = scriptSource.PeekToken();
      // Blanks and empty statements between statements are passed over.
      while (first.Kind == TokenKind.sBLANK || first.Kind == TokenKind.sCOMMENT ||
        (first.Kind == TokenKind.sSYMBOL && first.Code == SqlTokenCodes.SemicolonToken))
      {
        scriptSource.NextToken();
        first = scriptSource.PeekToken();
      }
      if (first.Kind == TokenKind.sEOF)
        return false;

      // The bookmark is set on the peeked first token, so the statement text starts with it.
      scriptSource.SetBookmark();
      Token token = scriptSource.NextToken();
      ErrorKind kind = MapErrorKind(token);

      Token last = token;
      int depth = 0;
      bool afterEnd = false;
      while (token.Kind != TokenKind.sEOF)
      {
        if (token.Kind == TokenKind.sBLANK || token.Kind == TokenKind.sCOMMENT)
        {
          token = scriptSource.NextToken();
          continue;
        }
        if (depth <= 0 && token.Kind == TokenKind.sSYMBOL && token.Code == SqlTokenCodes.SemicolonToken)
          break;
        last = token;

        bool isEnd = false;
        if (token.Kind == TokenKind.sKEYWORD && token.Code == KeywordTable.KeywordBegin)
          depth++;
        else if (token.Kind == TokenKind.sKEYWORD && token.Code == KeywordTable.KeywordEnd)
        {
          depth--;
          isEnd = true;
        }
        else if (token.Kind == TokenKind.sID || token.Kind == TokenKind.sKEYWORD)
        {
          string word = token.ToString().ToUpperInvariant();
          if (afterEnd)
          {
            // END IF and the like closed a block that was never counted, so the count is
            // restored; END CASE closed the CASE counted before.
            if (word == "IF" || word == "WHILE" || word == "LOOP" || word == "REPEAT" || word == "FOR")
              depth++;
          }
          else if (word == "CASE")
            depth++;
        }
        afterEnd = isEnd;
        token = scriptSource.NextToken();
      }

      // The text runs from the first token to the end of the last one before the ';' or the end
      // of input, so blanks and comments after it stay out. EndOffset holds where a token
      // starts and StartOffset where it ends.
      int offset = first.EndOffset;
      string text = scriptSource.GetTextUpTo(token);
      text = text.Substring(0, Math.Min(text.Length, last.StartOffset - offset));
      int line = first.EndColumn + 1;
      int column = first.EndOffset - first.StartColumn + 1;
      stmt = CreateStatement(offset, text.Length, line, column, text, kind);
      return true;
    }
  }
}
