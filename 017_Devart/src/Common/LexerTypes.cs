/*
 * The small types the Lexer works with: the option flags that steer scanning, the token kinds it
 * returns, the two callbacks it accepts, the token that carries line information for the next
 * scan, and the default symbol and keyword tables used when no tables are given.
 */
using System;
using System.Collections;

namespace Devart.Common
{
  /// <summary>
  /// Switches of the Lexer. The lower-case and descriptive names are other names of the same bits,
  /// as the callers write them.
  /// </summary>
  [Flags]
  public enum LexerOptions
  {
    /// <summary>Whitespace is not returned as tokens.</summary>
    SKIP_BLANKS = 0x0001,
    /// <summary>Comments are not returned as tokens.</summary>
    SKIP_COMMENTS = 0x0002,
    /// <summary>String literals keep their quotes in the token text.</summary>
    PRESERVE_QUOTES = 0x0004,
    /// <summary>A doubled quote inside a string literal is data; the token holds one.</summary>
    SPLIT_QUOTE_CHAR = 0x0008,
    UPPER_CASE_IDENT = 0x0010,
    LOWER_CASE_IDENT = 0x0020,
    /// <summary>A doubled closing quote inside a quoted identifier is data; the token holds one.</summary>
    SPLIT_BRACKETS = 0x0040,
    /// <summary>Quoted identifiers keep their quotes in the token text.</summary>
    PRESERVE_BRACKETS = 0x0080,
    /// <summary>Token text is not extracted where it can be left out.</summary>
    NO_TEXT = 0x0100,
    /// <summary>String literal text is dropped; the token value is null.</summary>
    REMOVE_PAIR = 0x0200,
    /// <summary>A backslash escapes the next character inside string literals.</summary>
    C_ESCAPES = 0x0400,
    /// <summary>q'[...]' style literals with their own delimiter.</summary>
    ALT_QUOTING = 0x0800,
    /// <summary>A number running into letters is an identifier.</summary>
    DUAL = 0x1000,
    /// <summary>'-' may continue a word.</summary>
    MINUS_CONCATENATE = 0x2000,
    /// <summary>A line break followed by more whitespace ends a blank token.</summary>
    STATEMENT_ENDLINE = 0x4000,

    a = SKIP_BLANKS,
    b = SKIP_COMMENTS,
    c = PRESERVE_QUOTES,
    d = SPLIT_QUOTE_CHAR,
    g = SPLIT_BRACKETS,

    /// <summary>Comments are dropped from the token stream.</summary>
    ReplaceComments = SKIP_COMMENTS,
    /// <summary>Doubled quotes inside delimited identifiers are reduced to one.</summary>
    ReplaceDelimitedIdentifiers = SPLIT_BRACKETS,
    UseBraces = SPLIT_BRACKETS,
    UseOdbcSequences = SPLIT_QUOTE_CHAR,
    /// <summary>Comments stay in the token stream, which is the default; it sets no bit.</summary>
    StoreComments = 0
  }

  /// <summary>
  /// Kind of a token. The one-letter names and Eof/OdbcCall are other names of the same kinds, as
  /// the callers write them: b symbol, c keyword, j end of input.
  /// </summary>
  public enum TokenKind
  {
    sID = 0,
    sSYMBOL = 1,
    sKEYWORD = 2,
    sLITERAL = 3,
    sNUMBER = 4,
    sNUM_OR_ID = 5,
    sCOMMENT = 6,
    sBLANK = 7,
    sINVALIDCHAR = 8,
    sEOF = 9,
    sEMPTY = 10,

    b = sSYMBOL,
    c = sKEYWORD,
    j = sEOF,
    Eof = sEOF,
    /// <summary>A keyword found in the keyword table; its code tells which.</summary>
    OdbcCall = sKEYWORD
  }

  /// <summary>
  /// Replaces the symbol table lookup: returns the code of the symbol text, or null when the text is
  /// no symbol.
  /// </summary>
  public delegate object IdentifierResolver(string symbol);

  /// <summary>
  /// Decides whether a line comment prefix followed by the given character starts a comment.
  /// </summary>
  public delegate bool MatchPredicate(string prefix, char next);

  /// <summary>
  /// A token made by the scanner. Besides the start line information kept by Token it carries the
  /// line information at its end, which the next scan starts from: GetStartColumn gives the offset
  /// where the current line begins and GetEndColumn the number of line breaks read so far.
  /// </summary>
  internal sealed class ScannedToken : Token
  {
    private readonly int lineStartAtEnd;
    private readonly int lineAtEnd;

    public ScannedToken(TokenKind kind, object value, int code, int position, int end,
      int lineStart, int line, int lineStartAtEnd, int lineAtEnd)
      : base(kind, value, code, position, end, lineStart, line)
    {
      this.lineStartAtEnd = lineStartAtEnd;
      this.lineAtEnd = lineAtEnd;
    }

    public override int GetStartColumn()
    {
      return lineStartAtEnd;
    }

    public override int GetEndColumn()
    {
      return lineAtEnd;
    }
  }

  /// <summary>
  /// Default tables of the Lexer: Symbols the symbol table (the shared symbols and the '"' identifier
  /// quote), Keywords the shared keyword table.
  /// </summary>
  internal static class LexerTables
  {
    public static readonly Hashtable Symbols;
    public static readonly Hashtable Keywords;

    static LexerTables()
    {
      Symbols = new Hashtable(SqlTokenCodes.SymbolMap, StringComparer.Ordinal);
      Symbols["\""] = 10002;
      Keywords = new Hashtable(SqlTokenCodes.KeywordMap, StringComparer.OrdinalIgnoreCase);
    }
  }
}
