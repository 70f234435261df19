/*
 * Splits SQL-like text into tokens. Input comes either from an in-memory string or from a
 * TextReader, which is read through a sliding window of BUFFER_SIZE characters. The constructor
 * takes delimiter and comment settings from the symbol table, and the LexerOptions flags decide
 * whether blanks and comments are returned or skipped and how quotes, brackets, numbers and
 * identifier case are handled. NextToken, PeekToken and ReadUntil share one read index into m_Text
 * with the character helpers, which refill the window through ScreenToken. SetBookmark and
 * GetBookmarkText capture raw source text between two points, even across refills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections;

namespace Devart.Common
{
  public sealed class Lexer
  {
    /// <summary>
    /// Default for MaxLookahead, the longest candidate string MakeToken tries against the symbol
    /// table.
    /// </summary>
    public const int DefaultTokenLength = 3;

    /// <summary>
    /// Window size in reader mode. A window filled to exactly this size means more input may
    /// follow, so the helpers call ScreenToken before reporting the end.
    /// </summary>
    private const int BUFFER_SIZE = 8192;

    /// <summary>
    /// Returned by the character helpers past the end of input. A real U+FFFF in the text looks the
    /// same, so callers confirm with IsEnd before treating it as the end.
    /// </summary>
    private const char LEX_EOF = '\uFFFF';

    // class fields
    private string m_Text;
    /// <summary>
    /// Absolute position from the start of input. Unlike m_BufferLength it is not reset when the
    /// window slides, so token offsets and bookmarks are computed from it.
    /// </summary>
    private int m_Column;
    private TextReader m_TextReader;
    /// <summary>
    /// Count of valid characters in m_Text. In reader mode, a value equal to BUFFER_SIZE means the
    /// window is full and a refill may bring more.
    /// </summary>
    private int m_CharBufferLength;
    /// <summary>
    /// Current read index within m_Text. Every helper advances it, and ScreenToken sets it back to
    /// 0 after sliding the window.
    /// </summary>
    private int m_BufferLength;
    /// <summary>
    /// Index in m_Text where the current token's text begins. Skipped blanks, comments and
    /// unpreserved quotes move it forward so they are left out of the token.
    /// </summary>
    private int m_StartOffset;
    /// <summary>
    /// Number of trailing characters ExtractToken drops. It is set to 1 when a closing quote or
    /// bracket has been consumed but is not to be kept.
    /// </summary>
    private int m_TokenPosition;
    /// <summary>
    /// Bookmark index in m_Text, with -1 meaning no bookmark. ScreenToken copies the bookmarked
    /// text into m_WindowBuffer before the window slides away under it.
    /// </summary>
    private int m_CurStatementPos;
    /// <summary>
    /// Holds the current token's text once a refill has cut it off from m_Text. While it is
    /// non-null, ExtractToken returns its contents instead of a slice.
    /// </summary>
    private StringBuilder m_TokenBuffer;
    /// <summary>
    /// Collects bookmarked source text across window refills until GetBookmarkText returns it.
    /// </summary>
    private StringBuilder m_WindowBuffer;
    private LexerOptions m_Mode;
    /// <summary>
    /// Maps symbol strings to codes. The constructor also reads it once for delimiter and comment
    /// settings.
    /// </summary>
    private Hashtable m_SymTable;
    /// <summary>
    /// Keyword table, looked up with the upper-cased word for every word token.
    /// </summary>
    private Hashtable m_KeyTable;
    /// <summary>
    /// Prefix that starts an escaped identifier. It stays '\0' unless the symbol table sets it, and
    /// '\0' is always consumed as a blank before this check, so the branch then never runs.
    /// </summary>
    private char m_IdChar;
    private Token m_CurToken;
    private Token m_PrevToken;
    /// <summary>
    /// Token scanned ahead by PeekToken. The next NextToken call hands it out; null means nothing
    /// is pending.
    /// </summary>
    private Token m_NextToken;
    /// <summary>
    /// When set, replaces the symbol-table lookup in MakeToken's final symbol match. A null result
    /// means no match.
    /// </summary>
    private IdentifierResolver m_WordAction;
    /// <summary>
    /// True while a literal is scanned under REMOVE_PAIR. It stops ScreenToken from saving partial
    /// token text and makes the literal's value null.
    /// </summary>
    private bool m_RemovePair;
    /// <summary>
    /// Optional check given a line-comment prefix and the character after it, deciding whether the
    /// prefix really starts a comment.
    /// </summary>
    private MatchPredicate m_DelimiterMatcher;

    private string m_CommentEnd = "*/";

    /// <summary>
    /// Culture-aware comparison used by both string-matching helpers. The Culture setter keeps it
    /// in step with m_CultureInfo.
    /// </summary>
    private CompareInfo m_CompareInfo = CultureInfo.CurrentCulture.CompareInfo;
    private CultureInfo m_CultureInfo = CultureInfo.CurrentCulture;
    /// <summary>
    /// Characters that open string literals. A literal closes on the same character that opened it.
    /// </summary>
    private char[] m_CloseQuote = new char[] { '\'' };
    private char m_OpenQuote = '"';
    private char m_OpenBracket = '"';
    private char m_CloseBracket = '"';
    private string[] m_SingleComment = new string[] { "--" };
    private string m_MultilineComment = "/*";

    /// <summary>
    /// If the input at the read index starts with this text, MakeToken steps back over it, so no
    /// block comment is looked for there and the text is scanned as an ordinary token.
    /// </summary>
    private string m_RemoveStatementText = null;
    /// <summary>
    /// Separator between the integer and fraction digits of a number. It defaults to the current
    /// culture's separator and may be longer than one character.
    /// </summary>
    private string m_DecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
    /// <summary>
    /// Two extra characters allowed inside words. A '\0' slot means unused; see IdentifierChars.
    /// </summary>
    private char[] m_CustomIdentifierChars = new char[] {'$','#'};

    /// <summary>
    /// Longest symbol candidate MakeToken tries; it is exposed as MaxLookahead.
    /// </summary>
    private int m_ContextLineCount = DefaultTokenLength;

    /// <summary>
    /// Scans the symbol table once. Each entry whose value is one of the recognised codes sets a
    /// delimiter field from its key, so one table both maps symbols and configures quoting and
    /// comments. Hashtable enumeration order is unspecified, so if two entries share a
    /// single-valued code, which one wins is not defined.
    /// </summary>
    private Lexer(
      Hashtable symTable,
      Hashtable keyTable,
      LexerOptions mode
    )
    {
      m_Mode = mode;
      m_SymTable = symTable;
      m_KeyTable = keyTable;
      int count = 0;
      // A value of -1 marks that no bookmark is set.
      m_CurStatementPos = -1;
      foreach (DictionaryEntry de in symTable)
      {
        switch ((int) de.Value)
        {
          case 10001:
            // Every character of this key becomes a literal quote, while the other cases take only
            // the key's first character.
            m_CloseQuote = ((string) de.Key).ToCharArray();
            break;
          case 10008:
            m_IdChar = ((string) de.Key)[0];
            break;
          case 10002:
            m_OpenQuote = ((string) de.Key)[0];
            break;
          case 10003:
            m_OpenBracket = ((string) de.Key)[0];
            break;
          case 10004:
            m_CloseBracket = ((string) de.Key)[0];
            break;
          case 10005:
            // Each entry with this code adds one line-comment prefix. The first one replaces the
            // default "--", and each later one grows the array by one slot.
            count++;
            if (count == 1)
            {
              m_SingleComment = new string[] { de.Key.ToString() };
            }
            else
            {
              string[] tempComments = new string[count];
              m_SingleComment.CopyTo(tempComments, 0);
              tempComments[count - 1] = de.Key.ToString();
              m_SingleComment = tempComments;
            }
            break;
          case 10006:
            m_MultilineComment = (string) de.Key;
            break;
          case 10007:
            m_CommentEnd = (string) de.Key;
            break;
          case 10009:
            m_RemoveStatementText = (string) de.Key;
            break;
        }
      }
    }

    /// <summary>
    /// Reader-based lexer whose final symbol match goes through the resolver instead of the symbol
    /// table.
    /// </summary>
    public Lexer(
      TextReader textReader,
      IdentifierResolver resolver,
      Hashtable symTable,
      Hashtable keyTable,
      LexerOptions lexerMode
    ) : this(symTable, keyTable, lexerMode)
    {
      m_TextReader = textReader;
      m_WordAction = resolver;
      // In reader mode, Reset loads the first window from the reader.
      Reset();
    }

    /// <summary>
    /// String-based lexer using the shared LexerTables symbol and keyword tables.
    /// </summary>
    public Lexer(string text, LexerOptions mode) :
        this(text, LexerTables.Symbols, LexerTables.Keywords, mode)
    {}

    public Lexer(
      string text,
      Hashtable symTable,
      Hashtable keyTable,
      LexerOptions mode
    ) : this(symTable, keyTable, mode)
    {
      m_Text = text;
      Reset();
    }

    /// <summary>
    /// Reader-based lexer using the shared LexerTables symbol and keyword tables.
    /// </summary>
    public Lexer(
      TextReader textReader,
      LexerOptions mode
    ) :this (textReader, LexerTables.Symbols, LexerTables.Keywords, mode)
    {
    }

    public Lexer(
      TextReader textReader,
      Hashtable symTable,
      Hashtable keyTable,
      LexerOptions mode
    ) : this(symTable, keyTable, mode)
    {
      m_TextReader = textReader;
      Reset();
    }

    public CultureInfo Culture
    {
      get { return m_CultureInfo; }
      // Also switches the compare info, so string matching follows the same culture as identifier
      // case conversion.
      set 
      {
        m_CultureInfo = value;
        this.m_CompareInfo = m_CultureInfo.CompareInfo;
      }
    }

    /// <summary>
    /// Rewinds to the start of input and clears the current, previous and pending tokens. For a
    /// reader whose text is not yet loaded it reads the first window; for a string it makes the
    /// whole string readable.
    /// </summary>
    public void Reset()
    {
      m_PrevToken = m_CurToken = Token.Empty;
      m_NextToken = null;
      m_BufferLength = 0;
      m_Column = 0;
      m_StartOffset = 0;
      m_TokenBuffer = null;

      if(m_TextReader != null)
      {
        // The first window is loaded only while m_Text is still null; ScreenToken then fills
        // m_Text from the reader.
        if (m_Text == null)
        {
          m_CharBufferLength = 0;
          ScreenToken();
          return;
        }
      }
      else
        m_CharBufferLength = m_Text == null ? 0 : m_Text.Length;
    }

    public Token PreviousToken()
    {
      return m_PrevToken;
    }

    /// <summary>
    /// Uses the token cached by PeekToken if there is one, otherwise scans a new one. In both cases
    /// the old current token becomes PreviousToken.
    /// </summary>
    public Token NextToken()
    {
      m_PrevToken = m_CurToken;
      if (m_NextToken != null)
      {
        m_CurToken = m_NextToken;
        m_NextToken = null;
      }
      else
        m_CurToken = this.MakeToken(m_CurToken);

      return m_CurToken;
    }

    /// <summary>
    /// Slides the read window in reader mode. It saves any partly read token and bookmarked text
    /// into builders, moves the unread tail of m_Text to the front of a new BUFFER_SIZE array,
    /// fills the rest from the reader, and sets the read index to 0.
    /// </summary>
    private void ScreenToken()
    {
      if (m_TextReader == null)
      {
        return;
      }
      if (m_TokenBuffer == null)
      {
        // The part of the token read before the refill is copied into m_TokenBuffer so
        // ExtractToken can still return it. Under NO_TEXT or REMOVE_PAIR nothing is kept.
        if ((m_StartOffset < m_BufferLength) && ((m_Mode & LexerOptions.NO_TEXT) == 0) && !m_RemovePair)
          m_TokenBuffer = new StringBuilder(m_Text.Substring(m_StartOffset, m_BufferLength - m_StartOffset));
        else m_StartOffset = 0;
      }
      // With a bookmark set, text from the bookmark to the read index is moved into
      // m_WindowBuffer, or appended to it, before the window is replaced.
      if (m_CurStatementPos >= 0)
      {
        if (m_WindowBuffer != null)
        {
          m_WindowBuffer.Append(m_Text, 0, m_BufferLength);
        }
        else if (m_CurStatementPos < m_BufferLength)
          m_WindowBuffer = new StringBuilder(m_Text.Substring(m_CurStatementPos, m_BufferLength - m_CurStatementPos));
        else m_CurStatementPos = 0;
      }

      char[] temp = new char[BUFFER_SIZE];
      // Example: with 8192 valid characters and the read index at 8000, the last 192 characters
      // move to the front and up to 8000 new ones are read after them.
      if (m_BufferLength < m_CharBufferLength)
      {
        // With nothing consumed yet, sliding frees no room, so this throws.
        if (m_BufferLength == 0) throw new ArgumentException("'CharBufferCapacity' to small.");
        m_CharBufferLength -= m_BufferLength;
        m_Text.CopyTo(m_BufferLength, temp, 0, m_CharBufferLength);
      }
      else m_CharBufferLength = 0;
      // ReadBlock returns fewer characters than asked only at the end of the reader, so a window
      // shorter than BUFFER_SIZE is the last one.
      m_CharBufferLength += m_TextReader.ReadBlock(temp, m_CharBufferLength, BUFFER_SIZE - m_CharBufferLength);
      // The new string always has BUFFER_SIZE characters, but only the first m_CharBufferLength of
      // them are valid.
      m_Text = new string(temp);
      m_BufferLength = 0;
    }

    /// <summary>
    /// Returns the character at the read index without consuming it. It refills a full window first
    /// if needed and returns LEX_EOF past the end.
    /// </summary>
    private char GetChar()
    {
      if (m_BufferLength < m_CharBufferLength)
      {
        return (char) m_Text[m_BufferLength];
      }

      if (m_CharBufferLength == BUFFER_SIZE)
      {
        ScreenToken();
        if (m_BufferLength < m_CharBufferLength) 
          return (char) m_Text[m_BufferLength];
      }

      return (char) 65535;
    }

    /// <summary>
    /// Looks charOffset characters ahead of the read index. After a refill the read index starts
    /// again at 0, so the lookup index is recomputed from it.
    /// </summary>
    private char GetChar(int charOffset)
    {
      int BufferOffset = m_BufferLength + charOffset;
      if (BufferOffset < m_CharBufferLength)
      {
        return (char) m_Text[BufferOffset];
      }        
      if (m_CharBufferLength == BUFFER_SIZE)
      {
        ScreenToken();
        charOffset += m_BufferLength;
        if (charOffset < m_CharBufferLength) 
          return (char) m_Text[charOffset];
      }
      return (char) 65535;
    }

    /// <summary>
    /// Returns up to length characters from the read index without consuming them; near the end of
    /// input the result is shorter. MakeToken then shortens this string one character at a time to
    /// find the longest symbol.
    /// </summary>
    private string PeekString(int length)
    {
      if (m_BufferLength + length <= m_CharBufferLength)
        return m_Text.Substring(m_BufferLength, length);

      if (m_CharBufferLength == BUFFER_SIZE)
        ScreenToken();

      int CharLength = m_CharBufferLength - m_BufferLength;
      if (length <= CharLength)
        return m_Text.Substring(m_BufferLength, length);

      return m_Text.Substring(m_BufferLength, CharLength);
    }

    /// <summary>
    /// Consumes one character and advances m_Column with it, returning LEX_EOF at the end.
    /// </summary>
    private char ReadChar()
    {
      if (m_BufferLength < m_CharBufferLength)
      {
        m_Column++;
        return (char) m_Text[m_BufferLength++];
      }

      if (m_CharBufferLength == BUFFER_SIZE)
      {
        ScreenToken();
        if (m_BufferLength < m_CharBufferLength)
        {
          m_Column++;
          return (char) m_Text[m_BufferLength++];
        }
      }

      return (char) 65535;
    }

    /// <summary>
    /// Consumes one character without returning it. When the window is not full and has run out, it
    /// changes nothing.
    /// </summary>
    private void IncrementPosition()
    {
      if (m_BufferLength < m_CharBufferLength)
      {
        m_Column++;
        m_BufferLength++;
        return;
      }

      if (m_CharBufferLength == BUFFER_SIZE)
      {
        ScreenToken();
        m_Column++;
        m_BufferLength++;
      }
    }

    /// <summary>
    /// True only when no character remains, even after a refill.
    /// </summary>
    private bool IsEnd()
    {
      if (m_BufferLength < m_CharBufferLength)
        return false;
      if (m_CharBufferLength == BUFFER_SIZE)
      {
        ScreenToken();
        return m_BufferLength >= m_CharBufferLength; 
      }
      return true;
    }

    /// <summary>
    /// If the input at the read index matches s under m_CompareInfo, consumes it and returns true;
    /// otherwise the position is unchanged. An exact first-character test rejects most mismatches
    /// before the culture comparison runs.
    /// </summary>
    private bool PeekString(string s)
    {
      int ls = s.Length;
      if (m_CharBufferLength - m_BufferLength < ls && m_CharBufferLength == BUFFER_SIZE)
        ScreenToken();
      if ((m_CharBufferLength - m_BufferLength < ls) || (m_Text[m_BufferLength] != s[0]))
        return false;

      if (m_CompareInfo.Compare(m_Text, m_BufferLength, ls, s, 0, ls, CompareOptions.None) == 0)
      {
        m_Column += ls;
        m_BufferLength += ls;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Same test as PeekString(string), but it never consumes anything. A null or empty string
    /// never matches.
    /// </summary>
    private bool CheckString(string s)
    {
      if ((s == null) || s.Length == 0)
        return false;
      int ls = s.Length;
      if (m_CharBufferLength - m_BufferLength < ls && m_CharBufferLength == BUFFER_SIZE)
        ScreenToken();

      if ((m_CharBufferLength - m_BufferLength < ls) || (m_Text[m_BufferLength] != s[0]))
        return false;

      return m_CompareInfo.Compare(m_Text, m_BufferLength, ls, s, 0, ls, CompareOptions.None) == 0; 
    }

    /// <summary>
    /// Consumes up to count characters, limited to those left in the window after one refill.
    /// </summary>
    private void DoSkip(int count)
    {
      if (m_CharBufferLength - m_BufferLength < count && m_CharBufferLength == BUFFER_SIZE)
        ScreenToken();

      int l = Math.Min(m_CharBufferLength - m_BufferLength, count);
      m_Column += l;
      m_BufferLength += l;
    }

    /// <summary>
    /// Returns the current token's text. It uses m_TokenBuffer if the token crossed a refill,
    /// otherwise the slice of m_Text from m_StartOffset to the read index minus m_TokenPosition.
    /// Example: for 'abc' without PRESERVE_QUOTES, the start is just past the opening quote and
    /// m_TokenPosition is 1, so abc is returned. Under NO_TEXT with no buffer it returns null.
    /// </summary>
    private string ExtractToken()
    {
      if (m_TokenBuffer == null)
      {
        if ((m_Mode & LexerOptions.NO_TEXT) != 0)
          return null;
        return m_Text.Substring(m_StartOffset, m_BufferLength - m_StartOffset - m_TokenPosition);
      }
      return m_TokenBuffer.ToString(0, m_TokenBuffer.Length);
    }

    public void SetBookmark()
    {
      // m_Column minus a token offset is how far back that point lies, so subtracting it from the
      // read index gives the point's index in m_Text. The bookmark goes at the current token's
      // start, or at the peeked token's end when one is pending.
      m_CurStatementPos = m_BufferLength - (m_Column - CurrentToken.StartOffset);

      if (m_NextToken != null)
      {
        m_CurStatementPos = m_BufferLength - (m_Column - m_NextToken.EndOffset);
        // A negative index means the point lies before the current window. The first
        // -m_CurStatementPos characters of the peeked token's text seed m_WindowBuffer, and the
        // bookmark restarts at index 0.
        if (m_CurStatementPos < 0)
        {
          m_WindowBuffer = new StringBuilder(m_NextToken.ToString(), 0, -m_CurStatementPos, m_Text.Length);
          m_CurStatementPos = 0;
        }
      }
    }

    /// <summary>
    /// Discards the text saved across refills and keeps the bookmark active from the start of the
    /// current window. Without saved text it does nothing.
    /// </summary>
    public void ClearBookmark()
    {
      if (m_WindowBuffer != null)
      {
        m_WindowBuffer = new StringBuilder(m_Text.Length);
        m_CurStatementPos = 0;
      }
    }

    /// <summary>
    /// Returns source text from the bookmark to the read index, leaving off the last backlenth
    /// characters, then clears the bookmark. Text saved across refills is joined with the consumed
    /// part of the current window first.
    /// </summary>
    public string GetBookmarkText(int backlenth)
    {
      string windowText;
      if (m_WindowBuffer == null)
        windowText = m_Text.Substring(m_CurStatementPos, m_BufferLength - m_CurStatementPos - backlenth);
      else
      {
        if (m_BufferLength != 0)
        {
          m_WindowBuffer.Append(m_Text.Substring(0, m_BufferLength));
        }
        windowText = m_WindowBuffer.ToString(0, m_WindowBuffer.Length - backlenth);
        m_WindowBuffer = null;
      }
      m_CurStatementPos = -1;
      return windowText;
    }

    public string GetTextUpTo(Token token)
    {
      // m_Column minus the token's EndOffset is the number of trailing characters to leave off.
      // Example: with m_Column 50 and EndOffset 42, the last 8 characters are dropped.
      return GetBookmarkText(m_Column - token.EndOffset);
    }

    /// <summary>
    /// Scans the token that follows the given one. The loop first returns or skips blanks and
    /// comments; then the first remaining character chooses a literal, quoted or escaped
    /// identifier, number, word, or table symbol. In string mode the position comes from the
    /// previous token's StartOffset, so the scan does not depend on where a peek left the read
    /// index.
    /// </summary>
    private Token MakeToken(Token token)
    {
      // m_Text is null only when no input has been set.
      if (m_Text == null)
        return Token.Eof;
      // cols goes up by one for each line break passed, and lines records m_Column just after it.
      // Both start from the previous token's values.
      int line = token.GetStartColumn();
      int column = token.GetEndColumn();
      int lines = line;
      int cols = column;
      bool returnLineBreaks = (m_Mode & LexerOptions.STATEMENT_ENDLINE) != 0;
      if (m_TextReader == null)
        m_BufferLength = m_Column = token.StartOffset;

      int position = m_Column;
      m_StartOffset = m_BufferLength;
      m_TokenPosition = 0;
      m_TokenBuffer = null;

      // When the bookmark sits exactly at the token start and no text is saved, skipped blanks
      // move the bookmark along with them, so the bookmarked text does not begin with blanks.
      bool retainSource = m_WindowBuffer == null && m_CurStatementPos == m_BufferLength;
      char ch = this.GetChar();
      bool again;

      do
      {
        again = false;

        if (ch == LEX_EOF && this.IsEnd())
        {
          // Once input runs out, the reader is closed.
          if (m_TextReader != null)
            m_TextReader.Close();
          return new ScannedToken(TokenKind.sEOF, "", 0, position, position, line, column, lines, cols);
        }

        // Every character up to and including space counts as a blank, control characters
        // included.
        if (ch <= ' ')
        {
          bool skipSpace = (m_Mode & LexerOptions.SKIP_BLANKS) != 0;
          do
          {
            IncrementPosition();

            if (IsEndLine(ref ch))
            {
              cols++;
              lines = m_Column;
              // Under STATEMENT_ENDLINE, a line break followed by another blank ends the blank
              // token here, so callers see line ends.
              if (returnLineBreaks && this.GetChar() <= ' ')
                return new ScannedToken(TokenKind.sBLANK, this.ExtractToken(), 0, position, m_Column, line, column, lines, cols);
            }
            if (skipSpace)
            {
              m_StartOffset = m_BufferLength;
              if (retainSource)
              {
                m_CurStatementPos = m_BufferLength;
              }
            }
            else if (m_TokenBuffer != null)
            {
              m_TokenBuffer.Append(ch);
            }

            ch = this.GetChar();
            if (ch == LEX_EOF && this.IsEnd())
              break;
          } while (ch <= ' ');

          if (skipSpace)
            m_TokenBuffer = null;
        }

        // Blanks were consumed. They are returned unless SKIP_BLANKS is set; otherwise the loop
        // runs again so comments and blanks after them are skipped too.
        if (m_Column > position)
        {
          if ((m_Mode & LexerOptions.SKIP_BLANKS) == 0)
            return new ScannedToken(TokenKind.sBLANK, this.ExtractToken(), 0, position, m_Column, line, column, lines, cols);
          again = true;
          position = m_Column;
        }

        for (int j = 0; j < m_SingleComment.Length; j++)
        {
          string SINGLE_COMMENT = m_SingleComment[j];

          bool found;
          // With a matcher set, a prefix found at the read index counts as a comment only if the
          // matcher accepts it together with the character that follows it.
          if (m_DelimiterMatcher != null && CheckString(SINGLE_COMMENT))
            found = m_DelimiterMatcher(SINGLE_COMMENT, GetChar(SINGLE_COMMENT.Length)) ? PeekString(SINGLE_COMMENT) : false;
          else
            found = PeekString(SINGLE_COMMENT);

          if (found)
          {
            bool skipComment = (m_Mode & LexerOptions.SKIP_COMMENTS) != 0;
            again = true;
            if (skipComment)
              m_StartOffset = m_BufferLength;
            else if (m_TokenBuffer != null)
              m_TokenBuffer.Append(SINGLE_COMMENT);

            // The comment runs up to and including its line break, or to the end of input.
            ch = this.ReadChar();
            while (true)
            {
              if (IsEndLine(ref ch))
              {
                cols++;
                lines = m_Column;
                if (skipComment)
                  m_StartOffset = m_BufferLength;
                ch = this.GetChar();
                break;
              }
              ch = this.ReadChar();
              if (ch == LEX_EOF && this.IsEnd())
                break;
              if (skipComment)
                m_StartOffset = m_BufferLength;
              else if (m_TokenBuffer != null)
                m_TokenBuffer.Append(ch);
            }
            if (skipComment)
            {
              position = m_Column;
              m_TokenBuffer = null;
              // Leaves only the prefix loop. again stays true, so the outer loop keeps skipping
              // blanks and comments.
              break;
            }
            return new ScannedToken(TokenKind.sCOMMENT, this.ExtractToken(), 0, position, m_Column, line, column, lines, cols);
          }
        }

        if (m_RemoveStatementText != null && PeekString(m_RemoveStatementText))
        {
          m_Column -= m_RemoveStatementText.Length;
          m_BufferLength -= m_RemoveStatementText.Length;
        }
        else if (PeekString(m_MultilineComment))
        {
          // multi line comment
          bool skipComment = (m_Mode & LexerOptions.SKIP_COMMENTS) != 0;
          again = true;

          if (skipComment)
            m_StartOffset = m_BufferLength;
          else if (m_TokenBuffer != null)
            m_TokenBuffer.Append(m_MultilineComment);

          while (true)
          {
            // The end marker is tested before each character is read, so the comment closes at the
            // first end marker. An unterminated comment runs to the end of input.
            if (PeekString(m_CommentEnd))
            {
              ch = this.GetChar();
              if (skipComment)
                m_StartOffset = m_BufferLength;
              else if (m_TokenBuffer != null)
                m_TokenBuffer.Append(m_CommentEnd);
              break;
            }
            ch = this.ReadChar();

            if (IsEndLine(ref ch))
            {
              cols++;
              lines = m_Column;
            }
            else if (ch == LEX_EOF && this.IsEnd())
              break;

            if (skipComment)
              m_StartOffset = m_BufferLength;
            else if (m_TokenBuffer != null)
              m_TokenBuffer.Append(ch);
          }
          if (skipComment)
            position = m_Column;
          else
            return new ScannedToken(TokenKind.sCOMMENT, ExtractToken(), 0, position, m_Column, line, column, lines, cols);
        }

        // Line tracking for the next token starts after everything skipped so far.
        column = cols;
        line = lines;
      } while (again);

      // A literal opens on any string-quote character and closes on the same one.
      for (int j = 0; j < m_CloseQuote.Length; j++)
      {
        char quote = m_CloseQuote[j];
        if (ch == quote)
        {
          m_RemovePair = (m_Mode & LexerOptions.REMOVE_PAIR) != 0;
          IncrementPosition();
          // Without PRESERVE_QUOTES the start moves past the opening quote, and m_TokenPosition
          // later drops the closing one.
          if ((m_Mode & LexerOptions.PRESERVE_QUOTES) == 0)
            m_StartOffset = m_BufferLength;
          bool dupled = false;
          char closech = '\0';
          // After an identifier q in any case, the character following the quote is an alternative
          // delimiter, with (, [, { and < closed by their partners. The literal then ends only at
          // that closer followed by the quote. Example: in q'[it's]' the inner quote does not end
          // it, but ]' does.
          if ((m_Mode & LexerOptions.ALT_QUOTING) != 0 && m_CurToken.Kind == TokenKind.sID && m_CurToken.ToString().ToLower(CultureInfo.InvariantCulture) == "q")
          {
            dupled = true;
            closech = this.GetChar();
            if (closech == quote || closech == ' ' || closech == '\t' || closech == '\r')
              dupled = false;
            else if (closech == '(')
              closech = ')';
            else if (closech == '[')
              closech = ']';
            else if (closech == '{')
              closech = '}';
            else if (closech == '<')
              closech = '>';
          }

          while (true)
          {
            ch = this.ReadChar();

            if (IsEndLine(ref ch))
            {
              cols++;
              lines = m_Column;
            }
            else if (ch == '\\' && (m_Mode & LexerOptions.C_ESCAPES) != 0)
            {
              if (m_TokenBuffer != null)
                m_TokenBuffer.Append(ch);
              ch = this.ReadChar();
            }
            else if (ch == quote)
            {
              // Under SPLIT_QUOTE_CHAR a doubled quote stands for one quote inside the literal and
              // does not end it.
              if ((m_Mode & LexerOptions.SPLIT_QUOTE_CHAR) != 0 && this.GetChar() == quote)
              {
                if (m_TokenBuffer != null)
                  m_TokenBuffer.Append(ch);
                ch = this.ReadChar();
              }
              else
              {
                if ((m_Mode & LexerOptions.PRESERVE_QUOTES) != 0)
                {
                  if (m_TokenBuffer != null)
                    m_TokenBuffer.Append(ch);
                }
                else
                  m_TokenPosition = 1;
                if (!dupled)
                {
                  break;
                }
                continue;
              }
            }
            else if (dupled && ch == closech && this.GetChar() == quote)
              dupled = false;
            else if (ch == LEX_EOF && this.IsEnd())
              break;

            if (m_TokenBuffer != null)
              m_TokenBuffer.Append(ch);
          }

          string str = null;

          // Under REMOVE_PAIR the literal is consumed with a null value, and the flag is cleared
          // for the next token.
          if (!m_RemovePair)
          {
            str = ExtractToken();
            if ((m_Mode & LexerOptions.SPLIT_QUOTE_CHAR) != 0 && str != null)
            {
              // A doubled quote is reduced to one; under NO_TEXT the text is null and this is skipped.
              str = str.Replace(new string(quote, 2), quote.ToString());
            }
          }
          else
            m_RemovePair = false;

          return new ScannedToken(TokenKind.sLITERAL, str, 0, position, m_Column, line, column, lines, cols);
        }
      }

      if (ch == m_OpenQuote || ch == m_OpenBracket)
      {
        // quoted identifier or open bracket
        char endQuote = ch == m_OpenQuote ? m_OpenQuote : m_CloseBracket;

        // The open quote is closed by itself and the open bracket by m_CloseBracket. The text is
        // returned as sID with no keyword lookup and no case change.
        IncrementPosition();

        bool renderBracket = (m_Mode & LexerOptions.PRESERVE_BRACKETS) != 0;
        if (!renderBracket)
          m_StartOffset = m_BufferLength;

        bool needReplace = false;
        while (true)
        {
          ch = this.ReadChar();

          if (ch == endQuote)
          {
            // Under SPLIT_BRACKETS a doubled closer is kept as one character and does not end the
            // name.
            if ((m_Mode & LexerOptions.SPLIT_BRACKETS) != 0 && GetChar() == endQuote)
            {
              needReplace = true;
              if (m_TokenBuffer != null)
                m_TokenBuffer.Append(ch);
              ch = this.ReadChar();
            }
            else
            {
              if (renderBracket)
              {
                if (m_TokenBuffer != null)
                  m_TokenBuffer.Append(ch);
              }
              else
                m_TokenPosition = 1;
              break;
            }
          }
          if (this.IsEndLine(ref ch))
          {
            cols++;
            lines = m_Column;
          }
          else if (ch == LEX_EOF && this.IsEnd())
            break;

          if (m_TokenBuffer != null)
            m_TokenBuffer.Append(ch);
        }
        string name = ExtractToken();

        if (needReplace && name != null)
          name = name.Replace(new string(endQuote, 2), endQuote.ToString());

        return new ScannedToken(TokenKind.sID, name, 0, position, m_Column, line, column, lines, cols);
      }

      if (ch == m_IdChar)
      {
        // escaped identifier
        IncrementPosition();
        // Without PRESERVE_BRACKETS the prefix is left out of the text. A prefix with no word
        // characters after it gives an empty name.
        if ((m_Mode & LexerOptions.PRESERVE_BRACKETS) == 0)
          m_StartOffset = m_BufferLength;

        ch = this.GetChar();

        if (Char.IsLetterOrDigit(ch) || ch == '_' || ch == this.m_CustomIdentifierChars[0] ||
          ch == this.m_CustomIdentifierChars[1])
        {
          do
          {
            IncrementPosition();
            if (m_TokenBuffer != null)
              m_TokenBuffer.Append(ch);
            ch = this.GetChar();

          } while (Char.IsLetterOrDigit(ch) || ch == '_' || ch == this.m_CustomIdentifierChars[0] ||
                   ch == this.m_CustomIdentifierChars[1]);
        }

        string symbol = ExtractToken();

        if (symbol != null && (m_Mode & LexerOptions.UPPER_CASE_IDENT) != 0)
        {
          symbol = symbol.ToUpper(m_CultureInfo);
        }
        else if (symbol != null && (m_Mode & LexerOptions.LOWER_CASE_IDENT) != 0)
        {
          symbol = symbol.ToLower(m_CultureInfo);
        }

        return new ScannedToken(
          TokenKind.sID,
          symbol,
          0,
          position,
          m_Column,
          line,
          column,
          lines,
          cols
        );
      }

      // Integer digits come first. A fraction is added only if the separator is followed by a
      // digit, so in "1." the separator is left for the next token.
      if (ch >= '0' && ch <= '9')
      {
        do
        {
          IncrementPosition();
          if (m_TokenBuffer != null)
            m_TokenBuffer.Append(ch);
          ch = this.GetChar();
        } while (ch >= '0' && ch <= '9');

        if (CheckString(m_DecimalSeparator))
        {
          int j = m_DecimalSeparator.Length;
          char c = GetChar(j);
          if (c >= '0' && c <= '9')
          {
            if (m_TokenBuffer != null)
              m_TokenBuffer.Append(m_DecimalSeparator);
            DoSkip(j);
            ch = c;
            do
            {
              IncrementPosition();
              if (m_TokenBuffer != null)
                m_TokenBuffer.Append(ch);
              ch = this.GetChar();
            } while (ch >= '0' && ch <= '9');
          }
        }

        // A letter after the digits turns the token into a string-valued sNUM_OR_ID, or sID under
        // DUAL, and signs are then taken too. Example: 1e-5 stays the text "1e-5".
        if (Char.IsLetter(ch))
        {
          do
          {
            IncrementPosition();
            if (m_TokenBuffer != null)
              m_TokenBuffer.Append(ch);
            ch = this.GetChar();

          } while ((ch >= '0' && ch <= '9') || ch == '-' || ch == '+' || Char.IsLetter(ch));

          TokenKind tType = TokenKind.sNUM_OR_ID;

          if ((m_Mode & LexerOptions.DUAL) == LexerOptions.DUAL)
          {
            tType = TokenKind.sID;
          }

          return new ScannedToken(tType, ExtractToken(), 0, position, m_Column, line, column, lines, cols);
        }

        // Plain numbers are converted to decimal with the lexer's DecimalSeparator. If conversion
        // throws, for example on overflow, the text is kept as the value.
        object tObject = ExtractToken();

        try
        {
          if (tObject != null)
          {
            if (this.DecimalSeparator == NumberFormatInfo.InvariantInfo.NumberDecimalSeparator)
              tObject = Convert.ToDecimal(tObject, CultureInfo.InvariantCulture);
            else
            {
              // The copy carries the lexer's separator without altering the culture's own format.
              NumberFormatInfo nfi = (NumberFormatInfo) NumberFormatInfo.CurrentInfo.Clone();
              nfi.NumberDecimalSeparator = this.DecimalSeparator;
              tObject = Convert.ToDecimal(tObject, nfi);
            }
          }
        }
        catch{}
        return new ScannedToken(TokenKind.sNUMBER, tObject, 0, position, m_Column, line, column, lines, cols);
      }

      if (Char.IsLetter(ch) || ch == '_' || ch == this.m_CustomIdentifierChars[0] ||
        ch == this.m_CustomIdentifierChars[1])
      {
        // m_Mode is cleared during the scan so a refill keeps the partial word even under NO_TEXT
        // and ExtractToken returns text, never null. The finally block restores the mode before
        // the case checks below.
        LexerOptions mode = this.m_Mode;
        this.m_Mode = 0;
        string name;
        try
        {
          do
          {
            IncrementPosition();
            if (m_TokenBuffer != null)
              m_TokenBuffer.Append(ch);
            ch = this.GetChar();
          } while (Char.IsLetterOrDigit(ch) || ch == '_' || ch == this.m_CustomIdentifierChars[0] ||
                   ch == this.m_CustomIdentifierChars[1] || 
                   (ch == '-' && (mode & LexerOptions.MINUS_CONCATENATE) == LexerOptions.MINUS_CONCATENATE));
          name = ExtractToken();
        }
        finally
        {
          m_Mode = mode;
        }
        object code;
        // The lookup key is always upper case. UPPER_CASE_IDENT also upper-cases the returned
        // name, and LOWER_CASE_IDENT lower-cases it after the lookup.
        if ((m_Mode & LexerOptions.UPPER_CASE_IDENT) != 0)
        {
          name = name.ToUpper(m_CultureInfo);
          code = m_KeyTable[name];
        }
        else
        {
          code = m_KeyTable[name.ToUpper(m_CultureInfo)];
          if ((m_Mode & LexerOptions.LOWER_CASE_IDENT) != 0)
          {
            name = name.ToLower(m_CultureInfo);
          }
        }

        TokenKind tType = TokenKind.sKEYWORD;
        // Words not in the keyword table become sID with code 0.
        if (code == null)
        {
          code = 0;
          tType = TokenKind.sID;
        }

        return new ScannedToken(
          tType,
          name,
          (int) code,
          position,
          m_Column,
          line,
          column,
          lines,
          cols
        );
      }

      {
        object ret;
        // The longest candidate is tried first. Example: with MaxLookahead 3 and input <=>x, it
        // tries <=>, then <=, then <, and returns the first found with its code, consuming only
        // that many characters. With MaxLookahead 0 nothing matches.
        string symstr = PeekString(m_ContextLineCount);
        int length = symstr.Length;
        while (length > 0)
        {
          ret = m_WordAction == null ? m_SymTable[symstr] : m_WordAction(symstr);

          if (ret != null)
          {
            this.DoSkip(length);
            return new ScannedToken(
              TokenKind.sSYMBOL, symstr, (int) ret, position, m_Column, line,
              column, lines, cols
            );
          }

          length--;
          symstr = symstr.Substring(0, length);
        }

        // If no prefix matched, the single character is consumed and returned as sINVALIDCHAR so
        // scanning moves on.
        return new ScannedToken(TokenKind.sINVALIDCHAR, this.ReadChar(), 0, position, m_Column, line, column, lines, cols);
      }
    }

    /// <summary>
    /// Treats \n, \r\n and a lone \r as one line break. For \r\n the \n is consumed and ch becomes
    /// the character after it, which is not consumed.
    /// </summary>
    private bool IsEndLine(ref char ch)
    {
      if (ch == '\n')
        return true;
      if (ch == '\r')
      {
        if (GetChar() == '\n')
        {
          DoSkip(1);
          ch = GetChar();
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Consumes raw text up to, but not including, the first of the given strings, ignoring quotes
    /// and comments. The text is returned as an sSYMBOL that also becomes the current token, and
    /// any peeked token is dropped. If no string appears it runs to the end; at the end it returns
    /// sEOF.
    /// </summary>
    public Token ReadUntil(params string[] stringList)
    {
      if (m_Text == null)
        return Token.Eof;
      m_PrevToken = m_CurToken;
      m_NextToken = null;

      int line = m_CurToken.GetStartColumn();
      int column = m_CurToken.GetEndColumn();
      int lines = line;
      int cols = column;
      if (m_TextReader == null)
        m_BufferLength = m_Column = m_CurToken.StartOffset;
      int position = m_Column;
      m_StartOffset = m_BufferLength;
      m_TokenPosition = 0;
      m_TokenBuffer = null;

      char ch = GetChar();

      if (ch == LEX_EOF && this.IsEnd())
      {
        if (this.m_TextReader != null)
          this.m_TextReader.Close();
        return new ScannedToken(TokenKind.sEOF, "", 0, position, position, line, column, lines, cols);
      }

      while (true)
      {
        bool found = false;
        foreach (string str in stringList)
        {
          if (this.CheckString(str))
          {
            found = true;
            break;
          }
        }
        if (found)
          break;

        ch = ReadChar();

        if (IsEndLine(ref ch))
        {
          cols++;
          lines = m_Column;
        }
        else if (ch == LEX_EOF && this.IsEnd())
          break;

        if (this.m_TokenBuffer != null)
          this.m_TokenBuffer.Append(ch);
      }
      m_CurToken = new ScannedToken(TokenKind.sSYMBOL, this.ExtractToken(), 0, position, m_Column, line, column, lines, cols);
      return m_CurToken;
    }

    public Token PeekToken()
    {
      // The token is scanned once and cached, so repeated calls return it until NextToken consumes
      // it.
      if (m_NextToken == null)
      {
        m_NextToken = MakeToken(m_CurToken);
      }
      return m_NextToken;
    }

    public Token CurrentToken
    {
      get
      {
        return m_CurToken;
      }
    }

    /// <summary>
    /// Returns true if no input text is set
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return m_Text == null;
      }
    }

    #region properties
    /// <summary>
    /// Gets/sets current input text
    /// </summary>
    public string Source
    {
      get
      {
        // In reader mode there is no complete source string, so an empty string is returned.
        if (m_TextReader != null)
          return "";
        return m_Text;
      }
      set
      {
        // Switching to a string detaches any reader; Reset makes the whole string readable.
        m_Text = value;
        this.m_TextReader = null;
        Reset();
      }
    }

    /// <summary>
    /// Gets/sets current input reader
    /// </summary>
    public System.IO.TextReader Reader
    {
      get
      {
        return m_TextReader;
      }
      set
      {
        // Clearing m_Text makes Reset load the first window from the new reader.
        m_TextReader = value;
        m_Text = null;
        Reset();
      }
    }

    public string StringQuoteChars
    {
      get
      {
        return new string(m_CloseQuote);
      }
      set
      {
        // Each character of the string becomes a separate literal quote character.
        m_CloseQuote = value.ToCharArray();
      }
    }

    public int MaxLookahead
    {
      get
      {
        return m_ContextLineCount;
      }
      set
      {
        m_ContextLineCount = value;
      }
    }

    public Hashtable Keywords
    {
      get
      {
        return m_KeyTable;
      }
    }

    /// <summary>
    /// Gets dictionary of symbols
    /// </summary>
    public Hashtable Symbols
    {
      get
      {
        return m_SymTable;
      }
    }

    /// <summary>
    /// When set, it replaces the symbol table in the final symbol match. A non-null result is cast
    /// to int as the symbol code.
    /// </summary>
    public IdentifierResolver IdentifierResolver
    {
      get
      {
        return m_WordAction;
      }
      set
      {
        m_WordAction = value;
      }
    }

    public MatchPredicate DelimiterMatcher
    {
      get
      {
        return m_DelimiterMatcher;
      }
      set
      {
        m_DelimiterMatcher = value;
      }
    }

    public char[] IdentifierChars
    {
      get
      {
        // A '\0' slot marks an unused identifier character.
        if (m_CustomIdentifierChars[0] == (char)0 && m_CustomIdentifierChars[1] == (char)0)
          return new char[] {};
        if (m_CustomIdentifierChars[1] == (char)0)
          return new char[] { m_CustomIdentifierChars[0] };
        return new char[] { m_CustomIdentifierChars[0], m_CustomIdentifierChars[1] };
      }
      set
      {
        if (value == null) throw new ArgumentNullException("value");
        switch(value.Length)
        {
          case 0:
            m_CustomIdentifierChars[0] = (char)0;
            m_CustomIdentifierChars[1] = (char)0;
            break;
          case 1:
            m_CustomIdentifierChars[0] = value[0];
            m_CustomIdentifierChars[1] = (char)0;
            break;
          case 2:
            m_CustomIdentifierChars[0] = value[0];
            m_CustomIdentifierChars[1] = value[1];
            break;
          default:
            // At most two custom identifier characters are supported; longer arrays throw.
            throw new ArgumentNullException("Lexer does not support more than two custom identifier chars.");
        }
      }
    }

    /// <summary>
    /// Gets how identifiers are enquoted
    /// </summary>
    public string QuoteStart
    {
      get
      {
        return m_OpenQuote.ToString();
      }
      set
      {
        // Null or empty stores LEX_EOF in place of a quote character.
        if (value == null || value == String.Empty)
          m_OpenQuote = LEX_EOF;
        else
          m_OpenQuote = value[0];
      }
    }

    /// <summary>
    /// Gets the alternative opening identifier quote
    /// </summary>
    public string AltQuoteStart
    {
      get
      {
        return m_OpenBracket.ToString();
      }
      set
      {
        if (value == null || value == String.Empty)
          m_OpenBracket = LEX_EOF;
        else
          m_OpenBracket = value[0];
      }
    }

    /// <summary>
    /// Gets the closing quote for the alternative identifier quote
    /// </summary>
    public string QuoteEnd
    {
      get
      {
        return m_CloseBracket.ToString();
      }
      set
      {
        if (value == null || value == String.Empty)
          m_CloseBracket = LEX_EOF;
        else
          m_CloseBracket = value[0];
      } 
    }

    /// <summary>
    /// Gets the single-line comment prefixes
    /// </summary>
    public string[] LineCommentPrefixes
    {
      get { return m_SingleComment;}
      set {m_SingleComment = value;}
    }

    /// <summary>
    /// Gets the multi-line comment prefix
    /// </summary>
    public string BlockCommentStart
    {
      get
      {
        return m_MultilineComment;
      }
      set
      {
        // Must be non-empty, because PeekString(string) reads its first character.
        m_MultilineComment = value;
      }
    }

    /// <summary>
    /// Gets the multi-line comment suffix
    /// </summary>
    public string BlockCommentEnd
    {
      get
      {
        return m_CommentEnd;
      }
      set
      {
        m_CommentEnd = value;
      }
    }

    /// <summary>
    /// Gets the decimal separator
    /// </summary>
    public string DecimalSeparator
    {
      get
      {
        return m_DecimalSeparator;
      }
      set
      {
        // Used both to find a fraction while scanning and to convert the number. If it equals the
        // invariant ".", the invariant culture is used for conversion.
        m_DecimalSeparator = value;
      }
    }
    #endregion
  }
}
