/*
 * Builds the lookup tables that map DB2 SQL text to token codes. The shared punctuation and
 * keyword maps are copied, then the double quote is added as the identifier quote and the
 * DB2-specific keywords are added with codes in the 3000 range, which are also exposed as named
 * constants.
 */
using System.Collections;

using Devart.Common;

namespace Devart.Data.DB2
{
  internal class Db2Tokens
  {
    /// <summary>
    /// Both maps are filled once by the static constructor and are public and mutable, so they are
    /// shared by all users of the class.
    /// </summary>
    public static Hashtable QuoteMap;
    public static Hashtable KeywordMap;
    public static char[] QuoteChars = new char[1] { '\"' };
    public static char[] QuoteDelimiters = new char[1] { '\"' };
    /// <summary>
    /// Each constant must equal the number registered for its keyword below, because the
    /// constructor repeats the values as literals.
    /// </summary>
    public const int TokenBegin = 3001;
    public const int TokenDeclare = 3002;
    public const int TokenProcedure = 3003;
    public const int TokenFunction = 3005;
    public const int TokenTrigger = 3006;
    public const int TokenCascade = 3007;
    public const int TokenConstraint = 3008;
    public const int TokenForeign = 3009;
    public const int TokenKey = 3010;
    public const int TokenReferences = 3011;
    public const int TokenOffset = 3014;
    public const int TokenFor = 3015;
    public const int TokenLock = 3016;
    public const int TokenLimit = 3017;
    public const int TokenIntersect = 3018;
    public const int TokenExcept = 3019;
    public const int TokenEnd = 3020;
    public const int TokenType = 3021;
    public const int TokenAsc = 3022;
    public const int TokenDesc = 3023;

    static Db2Tokens()
    {
      // Copying leaves the shared tables unchanged. Hashtable.Add throws on an existing key, so a
      // keyword already in SqlTokens.KeywordTokens would make the type initializer fail. Keys use
      // the default case-sensitive comparer, so lookups must use the uppercase forms.
      QuoteMap = new Hashtable(SqlTokens.PunctuationTokens);
      KeywordMap = new Hashtable(SqlTokens.KeywordTokens);
      QuoteMap.Add("\"", 10002);
      KeywordMap.Add("BEGIN", 3001);
      KeywordMap.Add("DECLARE", 3002);
      KeywordMap.Add("PROCEDURE", 3003);
      KeywordMap.Add("FUNCTION", 3005);
      KeywordMap.Add("TRIGGER", 3006);
      KeywordMap.Add("CASCADE", 3007);
      KeywordMap.Add("CONSTRAINT", 3008);
      KeywordMap.Add("FOREIGN", 3009);
      KeywordMap.Add("KEY", 3010);
      KeywordMap.Add("REFERENCES", 3011);
      KeywordMap.Add("OFFSET", 3014);
      KeywordMap.Add("FOR", 3015);
      KeywordMap.Add("LOCK", 3016);
      KeywordMap.Add("LIMIT", 3017);
      KeywordMap.Add("EXCEPT", 3019);
      KeywordMap.Add("INTERSECT", 3018);
      KeywordMap.Add("END", 3020);
      KeywordMap.Add("TYPE", 3021);
      KeywordMap.Add("ASC", 3022);
      KeywordMap.Add("DESC", 3023);
    }
  }
}
