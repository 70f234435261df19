/*
 * Builds the DB2 symbol and keyword tables by copying the shared ones from SqlTokenCodes, then
 * adds the double quote and twenty more keywords with codes from 3001. DB2Utils.NeedQuote looks up
 * upper-cased names in Keywords, so any word listed here or in the shared table gets quoted.
 */
using System.Collections;

using Devart.Common;

namespace Devart.Data.DB2
{
  internal class Db2Keywords
  {
    public static Hashtable Symbols;
    public static Hashtable Keywords;

    public static char[] QuoteChars;
    public static char[] TrimChars;

    /// <summary>
    /// 3004, 3012 and 3013 are not used.
    /// </summary>
    public const int BeginToken = 3001;
    public const int DeclareToken = 3002;
    public const int ProcedureToken = 3003;
    public const int FunctionToken = 3005;
    public const int TriggerToken = 3006;
    public const int CascadeToken = 3007;
    public const int ConstraintToken = 3008;
    public const int ForeignToken = 3009;
    public const int KeyToken = 3010;
    public const int ReferencesToken = 3011;

    public const int OffsetToken = 3014;
    public const int ForToken = 3015;
    public const int LockToken = 3016;
    public const int LimitToken = 3017;
    public const int IntersectToken = 3018;
    public const int ExceptToken = 3019;
    public const int EndToken = 3020;
    public const int TypeToken = 3021;
    public const int AscToken = 3022;
    public const int DescToken = 3023;

    static Db2Keywords()
    {
      // The Hashtable(IDictionary) constructor does not take over the source's OrdinalIgnoreCase
      // comparer, so these copies match keys case-sensitively. Every letter key is upper case,
      // which is why NeedQuote upper-cases a name before looking it up.
      Symbols = new Hashtable(SqlTokenCodes.SymbolMap);
      Keywords = new Hashtable(SqlTokenCodes.KeywordMap);
      QuoteChars = new[] { '"' };
      TrimChars = new[] { '"' };

      Symbols.Add("\"", 10002);

      Keywords.Add("BEGIN", BeginToken);
      Keywords.Add("DECLARE", DeclareToken);
      Keywords.Add("PROCEDURE", ProcedureToken);
      Keywords.Add("FUNCTION", FunctionToken);
      Keywords.Add("TRIGGER", TriggerToken);
      Keywords.Add("CASCADE", CascadeToken);
      Keywords.Add("CONSTRAINT", ConstraintToken);
      Keywords.Add("FOREIGN", ForeignToken);
      Keywords.Add("KEY", KeyToken);
      Keywords.Add("REFERENCES", ReferencesToken);
      Keywords.Add("OFFSET", OffsetToken);
      Keywords.Add("FOR", ForToken);
      Keywords.Add("LOCK", LockToken);
      Keywords.Add("LIMIT", LimitToken);
      Keywords.Add("EXCEPT", ExceptToken);
      Keywords.Add("INTERSECT", IntersectToken);
      Keywords.Add("END", EndToken);
      Keywords.Add("TYPE", TypeToken);
      Keywords.Add("ASC", AscToken);
      Keywords.Add("DESC", DescToken);
    }
  }
}
