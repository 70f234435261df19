/*
 * Holds one immutable token: its kind, value, keyword or symbol code, and four position integers
 * stored as given. ToString gives the value's text, or an empty string for a null value. Empty and
 * Eof are shared instances with every position zero.
 */
using System;

namespace Devart.Common
{
  /// <summary>
  /// Token element
  /// </summary>
  public class Token
  {
    // class fields
    public readonly TokenKind Kind;
    public readonly object Value;
    public readonly int Code;
    public readonly int EndOffset;
    public readonly int StartOffset;
    public readonly int StartColumn;
    public readonly int EndColumn;

    public Token(TokenKind kind, object value, int code, int endOffset, int startOffset, int startColumn, int endColumn)
    {
      this.Kind = kind;
      this.Value = value;
      this.Code = code;
      this.EndOffset = endOffset;
      this.StartOffset = startOffset;
      this.StartColumn = startColumn;
      this.EndColumn = endColumn;
    }

    /// <summary>
    /// Used at convert object to string
    /// </summary>
    /// <returns>Value token</returns>
    public override string ToString()
    {
      if (this.Value == null)
        return String.Empty;
      return this.Value.ToString();
    }

    public int GetSpan()
    {
      return EndOffset - StartColumn;
    }

    /// <summary>
    /// Virtual, so a subclass can report other values; Lexer.MakeToken reads this and GetEndColumn
    /// to seed its line tracking.
    /// </summary>
    public virtual int GetStartColumn()
    {
      return StartColumn;
    }

    public virtual int GetEndColumn()
    {
      return EndColumn;
    }

    public virtual int GetLength()
    {
      return StartOffset - StartColumn;
    }

    // statics

    public static Token Empty = new Token(TokenKind.sEMPTY, "", 0, 0, 0, 0, 0);

    public static Token Eof = new Token(TokenKind.sEOF, null, 0, 0, 0, 0, 0);
  }
}
