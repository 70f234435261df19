/*
 * Maps SQL punctuation characters and keywords to integer token codes through two lookup tables
 * that the static constructor fills once. Punctuation codes run 1001–1010 and keyword codes run
 * 2001–2035. The ranges never overlap, so a code alone shows which table it came from. Both tables
 * compare keys with OrdinalIgnoreCase, so "select", "Select" and "SELECT" all find SelectKeyword.
 * A lookup of text that is in neither table returns null from the Hashtable indexer rather than
 * throwing. Found values come back boxed and need an (int) cast.
 */
namespace Devart.Common
{
    internal class SqlTokens
    {
        /// <summary>
        /// Single-character punctuation codes. Each one is added to PunctuationTokens under its
        /// character in the static constructor, so a new constant also needs a matching Add there
        /// before lookups can find it.
        /// </summary>
        public const int AsteriskToken = 1001; // ASTERISK
        public const int EqualsToken = 1002; // EQUALS
        public const int ColonToken = 1003; // COLON
        public const int CommaToken = 1004; // COMMA
        public const int MinusToken = 1005; // MINUS
        public const int DotToken = 1006; // PERIOD
        public const int SlashToken = 1007; // SOLIDUS
        public const int CloseParenToken = 1008; // RIGHT_PAREN
        public const int OpenParenToken = 1009; // LEFT_PAREN
        public const int SemicolonToken = 1010; // SEMICOLON

        /// <summary>
        /// Keyword codes follow declaration order, not the order of the Add calls below, so code
        /// should compare against these constants rather than rely on positions or sequence.
        /// </summary>
        public const int FromKeyword = 2001; // FROM
        public const int WhereKeyword = 2002; // WHERE
        public const int OrderKeyword = 2003; // ORDER
        public const int ByKeyword = 2004; // BY
        public const int GroupKeyword = 2005; // GROUP
        public const int UnionKeyword = 2006; // UNION
        public const int AsKeyword = 2007; // AS
        public const int AllKeyword = 2008; // ALL
        public const int DistinctKeyword = 2009; // DISTINCT
        public const int UniqueKeyword = 2010; // UNIQUE
        public const int OnKeyword = 2011; // ON
        public const int InnerKeyword = 2012; // INNER
        public const int LeftKeyword = 2013; // LEFT
        public const int RightKeyword = 2014; // RIGHT
        public const int OuterKeyword = 2015; // OUTER
        public const int JoinKeyword = 2016; // JOIN
        public const int CrossKeyword = 2017; // CROSS
        public const int NullKeyword = 2018; // NULL
        public const int OrKeyword = 2019; // OR
        public const int AndKeyword = 2020; // AND
        public const int IntoKeyword = 2021; // INTO
        public const int HavingKeyword = 2022; // HAVING
        public const int FullKeyword = 2023; // FULL
        public const int UsingKeyword = 2024; // USING
        public const int AlterKeyword = 2025; // ALTER
        public const int CreateKeyword = 2026; // CREATE
        public const int DropKeyword = 2027; // DROP
        public const int SelectKeyword = 2028; // SELECT
        public const int InsertKeyword = 2029; // INSERT
        public const int DeleteKeyword = 2030; // DELETE
        public const int UpdateKeyword = 2031; // UPDATE
        public const int WithKeyword = 2032; // WITH
        public const int TruncateKeyword = 2033; // TRUNCATE
        public const int CommitKeyword = 2034; // COMMIT
        public const int RollbackKeyword = 2035; // ROLLBACK

        /// <summary>
        /// Keyed by punctuation text, with boxed int codes as values. It is non-generic, so callers
        /// cast the result and get null for a miss.
        /// </summary>
        public static System.Collections.Hashtable PunctuationTokens;
        public static System.Collections.Hashtable KeywordTokens;

        /// <summary>
        /// Runs once, before the first use of the class. Hashtable.Add throws on a duplicate key,
        /// and with the case-insensitive comparer "as" and "AS" count as duplicates. A repeated
        /// entry here would fail the type initializer, and every later access to SqlTokens would
        /// then throw TypeInitializationException.
        /// </summary>
        static SqlTokens()
        {
            PunctuationTokens = new System.Collections.Hashtable(System.StringComparer.OrdinalIgnoreCase);
            KeywordTokens = new System.Collections.Hashtable(System.StringComparer.OrdinalIgnoreCase);

            PunctuationTokens.Add("*", AsteriskToken);
            PunctuationTokens.Add("=", EqualsToken);
            PunctuationTokens.Add(":", ColonToken);
            PunctuationTokens.Add(",", CommaToken);
            PunctuationTokens.Add("-", MinusToken);
            PunctuationTokens.Add(".", DotToken);
            PunctuationTokens.Add("/", SlashToken);
            PunctuationTokens.Add("(", OpenParenToken);
            PunctuationTokens.Add(")", CloseParenToken);
            PunctuationTokens.Add(";", SemicolonToken);

            // All 35 keyword constants are registered. The grouping of these calls only orders the
            // source and has no effect on lookups.
            KeywordTokens.Add("SELECT", SelectKeyword);
            KeywordTokens.Add("INSERT", InsertKeyword);
            KeywordTokens.Add("DELETE", DeleteKeyword);
            KeywordTokens.Add("UPDATE", UpdateKeyword);
            KeywordTokens.Add("WITH", WithKeyword);
            KeywordTokens.Add("TRUNCATE", TruncateKeyword);
            KeywordTokens.Add("COMMIT", CommitKeyword);
            KeywordTokens.Add("ROLLBACK", RollbackKeyword);

            KeywordTokens.Add("ALTER", AlterKeyword);
            KeywordTokens.Add("CREATE", CreateKeyword);
            KeywordTokens.Add("DROP", DropKeyword);

            KeywordTokens.Add("FROM", FromKeyword);
            KeywordTokens.Add("WHERE", WhereKeyword);
            KeywordTokens.Add("ORDER", OrderKeyword);
            KeywordTokens.Add("BY", ByKeyword);
            KeywordTokens.Add("GROUP", GroupKeyword);
            KeywordTokens.Add("UNION", UnionKeyword);

            KeywordTokens.Add("AS", AsKeyword);
            KeywordTokens.Add("ALL", AllKeyword);
            KeywordTokens.Add("DISTINCT", DistinctKeyword);
            KeywordTokens.Add("UNIQUE", UniqueKeyword);

            KeywordTokens.Add("INNER", InnerKeyword);
            KeywordTokens.Add("FULL", FullKeyword);
            KeywordTokens.Add("LEFT", LeftKeyword);
            KeywordTokens.Add("RIGHT", RightKeyword);
            KeywordTokens.Add("OUTER", OuterKeyword);
            KeywordTokens.Add("CROSS", CrossKeyword);
            KeywordTokens.Add("JOIN", JoinKeyword);

            KeywordTokens.Add("NULL", NullKeyword);
            KeywordTokens.Add("OR", OrKeyword);
            KeywordTokens.Add("ON", OnKeyword);
            KeywordTokens.Add("AND", AndKeyword);
            KeywordTokens.Add("INTO", IntoKeyword);
            KeywordTokens.Add("HAVING", HavingKeyword);
            KeywordTokens.Add("USING", UsingKeyword);
        }
    }
}
