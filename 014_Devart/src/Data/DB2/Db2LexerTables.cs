/*
 * Builds the DB2 lexer tables by copying the shared symbol and keyword tables from SqlLexerTables
 * and extending them. The double-quote character is added to the copied symbol table, and twenty
 * DB2 keywords get codes in the 3001 range. The two char arrays each hold only the double quote.
 */
using System;
using System.Collections;
using Devart.Common;

namespace Devart.Data.DB2
{
	class Db2LexerTables
	{
		/// <summary>
		/// Codes start at 3001 to stay clear of the 1001 and 2001 ranges already present in the
		/// copied tables. The values are not consecutive.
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

		public static Hashtable QuoteTokenMap;
		public static Hashtable KeywordTokens;
		public static char[] QuoteChars;
		public static char[] TrimChars;

		static Db2LexerTables()
		{
			// Copying through the Hashtable(IDictionary) constructor takes entries but not the
			// source comparer, so these copies are given an ignore-case comparer to match the
			// ignore-case one the source tables use.
			QuoteTokenMap = new Hashtable(SqlLexerTables.SymbolTokens, StringComparer.OrdinalIgnoreCase);
			// Reading SqlLexerTables here runs its static constructor first if it has not run, so
			// the source tables are filled before they are copied. Later Add calls change only
			// these copies, never the shared tables.
			KeywordTokens = new Hashtable(SqlLexerTables.SqlKeywordTokens, StringComparer.OrdinalIgnoreCase);
			// These are separate arrays, so changing one leaves the other as it is.
			QuoteChars = new char[] { '"' };
			TrimChars = new char[] { '"' };
			QuoteTokenMap.Add("\"", 10002);
			// Add throws if the key is already in the copied table. A DB2 keyword that repeats a
			// shared one, such as AS or ON, would stop this static constructor.
			KeywordTokens.Add("BEGIN", BeginToken);
			KeywordTokens.Add("DECLARE", DeclareToken);
			KeywordTokens.Add("PROCEDURE", ProcedureToken);
			KeywordTokens.Add("FUNCTION", FunctionToken);
			KeywordTokens.Add("TRIGGER", TriggerToken);
			KeywordTokens.Add("CASCADE", CascadeToken);
			KeywordTokens.Add("CONSTRAINT", ConstraintToken);
			KeywordTokens.Add("FOREIGN", ForeignToken);
			KeywordTokens.Add("KEY", KeyToken);
			KeywordTokens.Add("REFERENCES", ReferencesToken);
			KeywordTokens.Add("OFFSET", OffsetToken);
			KeywordTokens.Add("FOR", ForToken);
			KeywordTokens.Add("LOCK", LockToken);
			KeywordTokens.Add("LIMIT", LimitToken);
			KeywordTokens.Add("EXCEPT", ExceptToken);
			KeywordTokens.Add("INTERSECT", IntersectToken);
			KeywordTokens.Add("END", EndToken);
			KeywordTokens.Add("TYPE", TypeToken);
			KeywordTokens.Add("ASC", AscToken);
			KeywordTokens.Add("DESC", DescToken);
		}
	}
}
