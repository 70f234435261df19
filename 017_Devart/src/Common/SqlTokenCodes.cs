/*
 * Defines integer codes for ten punctuation symbols (1001 to 1010) and thirty-five SQL keywords
 * (2001 to 2035). The static constructor builds, once, two lookup tables that map each symbol's or
 * keyword's text to its code. Both tables ignore case, so "select" and "SELECT" give the same
 * code. Db2Keywords copies both tables and extends them with codes from 3001 up, which keeps its
 * codes in a range of their own.
 */
using System;
using System.Collections;

using System.Diagnostics.CodeAnalysis;

using Devart.Common;

namespace Devart.Common
{
  internal class SqlTokenCodes
  {
    /// <summary>
    /// Maps each one-character symbol string to its 1001–1010 code. Looking up any other string
    /// returns null rather than throwing, as Hashtable does for a missing key.
    /// </summary>
    public static Hashtable SymbolMap;
    /// <summary>
    /// Maps each keyword's text to its 2001–2035 code, ignoring case, so "order" and "ORDER" both
    /// give 2003. A two-word clause such as ORDER BY is two entries, ORDER and BY.
    /// </summary>
    public static Hashtable KeywordMap;

    /// <summary>
    /// Symbol codes occupy 1001 to 1010 and keyword codes start at 2001, so the range of a code
    /// alone tells a symbol from a keyword.
    /// </summary>
    public const int  AsteriskToken = 1001;
    public const int	EqualsToken = 1002;
    public const int	ColonToken = 1003;
    public const int	CommaToken = 1004;
    public const int	MinusToken = 1005;

    public const int	DotToken = 1006;
    public const int	SlashToken = 1007;
    public const int	CloseParenToken = 1008;
    public const int	OpenParenToken = 1009;
    public const int	SemicolonToken = 1010;

    public const int	FromKeyword = 2001;
    public const int	WhereKeyword = 2002;
    public const int	OrderKeyword = 2003;
    public const int	ByKeyword = 2004;
    public const int	GroupKeyword = 2005;
    public const int	UnionKeyword = 2006;
    public const int	AsKeyword = 2007;
    public const int	AllKeyword = 2008;

    public const int	DistinctKeyword = 2009;
    public const int	UniqueKeyword = 2010;
    public const int	OnKeyword = 2011;
    public const int	InnerKeyword = 2012;
    public const int	LeftKeyword = 2013;
    public const int	RightKeyword = 2014;
    public const int	OuterKeyword = 2015;
    public const int	JoinKeyword = 2016;
    public const int	CrossKeyword = 2017;

    public const int	NullKeyword = 2018;
    public const int	OrKeyword = 2019;
    public const int	AndKeyword = 2020;
    public const int	IntoKeyword = 2021;
    public const int	HavingKeyword = 2022;

    public const int	FullKeyword = 2023;
    public const int	UsingKeyword = 2024;
    public const int	AlterKeyword = 2025;
    public const int	CreateKeyword = 2026;
    public const int	DropKeyword = 2027;
    public const int	SelectKeyword = 2028;
    public const int	InsertKeyword = 2029;

    public const int	DeleteKeyword = 2030;
    public const int	UpdateKeyword = 2031;
    public const int	WithKeyword = 2032;
    public const int	TruncateKeyword = 2033;
    public const int	CommitKeyword = 2034;

    public const int	RollbackKeyword = 2035;

    /// <summary>
    /// Reading the const codes does not run this constructor, because their values are compiled
    /// into the callers; only the first touch of SymbolMap or KeywordMap does. The collection
    /// initializers call Add, so a repeated key would throw here and surface as a
    /// TypeInitializationException on first use.
    /// </summary>
    static SqlTokenCodes()
    {
      SymbolMap = new Hashtable(StringComparer.OrdinalIgnoreCase)
      {
        { "*", AsteriskToken },
        { "=", EqualsToken },
        { ":", ColonToken },
        { ",", CommaToken },
        { "-", MinusToken },
        { ".", DotToken },
        { "/", SlashToken },
        { "(", OpenParenToken },
        { ")", CloseParenToken },
        { ";", SemicolonToken }
      };

      // Each of the 35 keyword constants appears exactly once. A new constant needs an entry here
      // as well, or no lookup will ever produce it.
      KeywordMap = new Hashtable(StringComparer.OrdinalIgnoreCase)
      {
        { "SELECT", SelectKeyword },
        { "INSERT", InsertKeyword },
        { "DELETE", DeleteKeyword },
        { "UPDATE", UpdateKeyword },
        { "WITH", WithKeyword },
        { "TRUNCATE", TruncateKeyword },

        { "COMMIT", CommitKeyword },
        { "ROLLBACK", RollbackKeyword },

        { "ALTER", AlterKeyword },
        { "CREATE", CreateKeyword },
        { "DROP", DropKeyword },
        { "FROM", FromKeyword },
        { "WHERE", WhereKeyword },
        { "ORDER", OrderKeyword },
        { "BY", ByKeyword },
        { "GROUP", GroupKeyword },
        { "UNION", UnionKeyword },
        { "AS", AsKeyword },
        { "ALL", AllKeyword },
        { "DISTINCT", DistinctKeyword },
        { "UNIQUE", UniqueKeyword },

        { "INNER", InnerKeyword },
        { "FULL", FullKeyword },
        { "LEFT", LeftKeyword },
        { "RIGHT", RightKeyword },
        { "OUTER", OuterKeyword },
        { "CROSS", CrossKeyword },
        { "JOIN", JoinKeyword },
        { "NULL", NullKeyword },

        { "OR", OrKeyword },
        { "ON", OnKeyword },
        { "AND", AndKeyword },
        { "INTO", IntoKeyword },
        { "HAVING", HavingKeyword },

        { "USING", UsingKeyword },
      };
    }
  }
}
