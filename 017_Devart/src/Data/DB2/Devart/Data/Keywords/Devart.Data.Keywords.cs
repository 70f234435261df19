/*
 * Holds the DB2 dialect's lexer tables as static fields that the static constructor fills once.
 * QuoteCharTable starts from the shared symbol map and gains the double quote, and Keywords starts
 * from the shared keyword map and gains the statement words listed below, each mapped to one of
 * the constants here. Lexer reads delimiter settings from the symbol table by value code and looks
 * up every word upper-cased in the keyword table. QuoteChars and AltQuoteChars each hold the
 * double quote.
 */
using System.Collections;

namespace Devart.Data.DB2.Devart.Data.Keywords
{
    internal class KeywordTable
    {
        /// <summary>
        /// Besides symbols, this table carries delimiter entries that the Lexer constructor reads
        /// by their value code.
        /// </summary>
        public static Hashtable QuoteCharTable;
        /// <summary>
        /// Keys are upper case to match Lexer, which upper-cases each word before lookup.
        /// </summary>
        public static Hashtable Keywords;
        public static char[] QuoteChars;
        public static char[] AltQuoteChars;

        public const int KeywordBegin = 3001;
        public const int KeywordDeclare = 3002;
        public const int KeywordProcedure = 3003;
        public const int KeywordFunction = 3005;
        public const int KeywordTrigger = 3006;
        public const int KeywordCascade = 3007;
        public const int KeywordConstraint = 3008;
        public const int KeywordForeign = 3009;
        public const int KeywordKey = 3010;
        public const int KeywordReferences = 3011;
        public const int KeywordOffset = 3014;
        public const int KeywordFor = 3015;
        public const int KeywordLock = 3016;
        public const int KeywordLimit = 3017;
        public const int KeywordIntersect = 3018;
        public const int KeywordExcept = 3019;
        public const int KeywordEnd = 3020;
        public const int KeywordType = 3021;
        public const int KeywordAsc = 3022;
        public const int KeywordDesc = 3023;

        static KeywordTable()
        {
          // Both tables start from the shared symbol and keyword maps and are built with the
          // comparers passed here, so lookups follow those comparers rather than the default.
          QuoteCharTable = new Hashtable(global::Devart.Common.SqlTokenCodes.SymbolMap, global::Devart.Common.Devart.Data.DB2188717.KeywordComparers.SymbolComparer);
          // Hashtable.Add throws on a key already present under the comparer, so none of the words
          // below may already be in the shared keyword map, or the type initializer fails.
          Keywords = new Hashtable(global::Devart.Common.SqlTokenCodes.KeywordMap, global::Devart.Common.Devart.Data.DB2188717.KeywordComparers.KeywordComparer);
          QuoteChars = new char[] { '"' };
          AltQuoteChars = new char[] { '"' };
          // The Lexer constructor takes the first character of a key with this code as its opening
          // identifier quote.
          QuoteCharTable.Add("\"", 10002);
          Keywords.Add("BEGIN", KeywordTable.KeywordBegin);
          Keywords.Add("DECLARE", KeywordTable.KeywordDeclare);
          Keywords.Add("PROCEDURE", KeywordTable.KeywordProcedure);
          Keywords.Add("FUNCTION", KeywordTable.KeywordFunction);
          Keywords.Add("TRIGGER", KeywordTable.KeywordTrigger);
          Keywords.Add("CASCADE", KeywordTable.KeywordCascade);
          Keywords.Add("CONSTRAINT", KeywordTable.KeywordConstraint);
          Keywords.Add("FOREIGN", KeywordTable.KeywordForeign);
          Keywords.Add("KEY", KeywordTable.KeywordKey);
          Keywords.Add("REFERENCES", KeywordTable.KeywordReferences);
          Keywords.Add("OFFSET", KeywordTable.KeywordOffset);
          Keywords.Add("FOR", KeywordTable.KeywordFor);
          Keywords.Add("LOCK", KeywordTable.KeywordLock);
          Keywords.Add("LIMIT", KeywordTable.KeywordLimit);
          Keywords.Add("EXCEPT", KeywordTable.KeywordExcept);
          Keywords.Add("INTERSECT", KeywordTable.KeywordIntersect);
          Keywords.Add("END", KeywordTable.KeywordEnd);
          Keywords.Add("TYPE", KeywordTable.KeywordType);
          Keywords.Add("ASC", KeywordTable.KeywordAsc);
          Keywords.Add("DESC", KeywordTable.KeywordDesc);
        }
    }
}
