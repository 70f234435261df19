/*
 * Holds the token tables shared by the SQL lexers. There are ten single-character symbols coded
 * 1001 to 1010 and thirty-five keywords coded 2001 to 2035. Each code is a public int constant,
 * and the static constructor fills it into a case-insensitive Hashtable keyed by its text. A
 * lookup by symbol or word text returns the boxed code, which is compared with these constants.
 * The DB2 tables copy both Hashtables and add their own entries.
 */
using System;
using System.Collections;

namespace Devart.Common
{
	class SqlLexerTables
	{
		/// <summary>
		/// Symbol codes use the 1001 range and keyword codes the 2001 range. A new constant must
		/// not reuse an existing value, or codes taken from either table could no longer be told
		/// apart.
		/// </summary>
		public const int StarToken = 1001;
		public const int EqualsToken = 1002;
		public const int ColonToken = 1003;
		public const int CommaToken = 1004;
		public const int MinusToken = 1005;
		public const int DotToken = 1006;
		public const int SlashToken = 1007;
		public const int CloseParenToken = 1008;
		public const int OpenParenToken = 1009;
		public const int SemicolonToken = 1010;
		public const int FromKeyword = 2001;
		public const int WhereKeyword = 2002;
		public const int OrderKeyword = 2003;
		public const int ByKeyword = 2004;
		public const int GroupKeyword = 2005;
		public const int UnionKeyword = 2006;
		public const int AsKeyword = 2007;
		public const int AllKeyword = 2008;
		public const int DistinctKeyword = 2009;
		public const int UniqueKeyword = 2010;
		public const int OnKeyword = 2011;
		public const int InnerKeyword = 2012;
		public const int LeftKeyword = 2013;
		public const int RightKeyword = 2014;
		public const int OuterKeyword = 2015;
		public const int JoinKeyword = 2016;
		public const int CrossKeyword = 2017;
		public const int NullKeyword = 2018;
		public const int OrKeyword = 2019;
		public const int AndKeyword = 2020;
		public const int IntoKeyword = 2021;
		public const int HavingKeyword = 2022;
		public const int FullKeyword = 2023;
		public const int UsingKeyword = 2024;
		public const int AlterKeyword = 2025;
		public const int CreateKeyword = 2026;
		public const int DropKeyword = 2027;
		public const int SelectKeyword = 2028;
		public const int InsertKeyword = 2029;
		public const int DeleteKeyword = 2030;
		public const int UpdateKeyword = 2031;
		public const int WithKeyword = 2032;
		public const int TruncateKeyword = 2033;
		public const int CommitKeyword = 2034;
		public const int RollbackKeyword = 2035;

		/// <summary>
		/// Keys are strings and values are boxed ints. A lookup returns an object, null when the
		/// key is absent, which must be cast back to int before it is compared with the constants.
		/// </summary>
		public static Hashtable SymbolTokens;
		public static Hashtable SqlKeywordTokens;

		static SqlLexerTables()
		{
			// OrdinalIgnoreCase lets "select" or "Select" find the entry stored as "SELECT". It
			// compares char by char with no culture rules.
			SymbolTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
			SqlKeywordTokens = new Hashtable(StringComparer.OrdinalIgnoreCase);
			// The literal 1001 equals StarToken, so this entry is the same as one added with the
			// constant.
			SymbolTokens.Add("*", 1001);
			SymbolTokens.Add("=", EqualsToken);
			SymbolTokens.Add(":", ColonToken);
			SymbolTokens.Add(",", CommaToken);
			SymbolTokens.Add("-", MinusToken);
			SymbolTokens.Add(".", DotToken);
			SymbolTokens.Add("/", SlashToken);
			SymbolTokens.Add("(", OpenParenToken);
			SymbolTokens.Add(")", CloseParenToken);
			SymbolTokens.Add(";", SemicolonToken);
			// Hashtable.Add throws if the key is already present, ignoring case. A repeated
			// keyword here makes the static constructor fail, and any use of the type then throws
			// TypeInitializationException.
			SqlKeywordTokens.Add("SELECT", SelectKeyword);
			SqlKeywordTokens.Add("INSERT", InsertKeyword);
			SqlKeywordTokens.Add("DELETE", DeleteKeyword);
			SqlKeywordTokens.Add("UPDATE", UpdateKeyword);
			SqlKeywordTokens.Add("WITH", WithKeyword);
			SqlKeywordTokens.Add("TRUNCATE", TruncateKeyword);
			SqlKeywordTokens.Add("COMMIT", CommitKeyword);
			SqlKeywordTokens.Add("ROLLBACK", RollbackKeyword);
			SqlKeywordTokens.Add("ALTER", AlterKeyword);
			SqlKeywordTokens.Add("CREATE", CreateKeyword);
			SqlKeywordTokens.Add("DROP", DropKeyword);
			SqlKeywordTokens.Add("FROM", FromKeyword);
			SqlKeywordTokens.Add("WHERE", WhereKeyword);
			SqlKeywordTokens.Add("ORDER", OrderKeyword);
			SqlKeywordTokens.Add("BY", ByKeyword);
			SqlKeywordTokens.Add("GROUP", GroupKeyword);
			SqlKeywordTokens.Add("UNION", UnionKeyword);
			SqlKeywordTokens.Add("AS", AsKeyword);
			SqlKeywordTokens.Add("ALL", AllKeyword);
			SqlKeywordTokens.Add("DISTINCT", DistinctKeyword);
			SqlKeywordTokens.Add("UNIQUE", UniqueKeyword);
			SqlKeywordTokens.Add("INNER", InnerKeyword);
			SqlKeywordTokens.Add("FULL", FullKeyword);
			SqlKeywordTokens.Add("LEFT", LeftKeyword);
			SqlKeywordTokens.Add("RIGHT", RightKeyword);
			SqlKeywordTokens.Add("OUTER", OuterKeyword);
			SqlKeywordTokens.Add("CROSS", CrossKeyword);
			SqlKeywordTokens.Add("JOIN", JoinKeyword);
			SqlKeywordTokens.Add("NULL", NullKeyword);
			SqlKeywordTokens.Add("OR", OrKeyword);
			SqlKeywordTokens.Add("ON", OnKeyword);
			SqlKeywordTokens.Add("AND", AndKeyword);
			SqlKeywordTokens.Add("INTO", IntoKeyword);
			SqlKeywordTokens.Add("HAVING", HavingKeyword);
			SqlKeywordTokens.Add("USING", UsingKeyword);
		}
	}
}
