/*
 * Holds small design-time helpers that share no state. A span record keeps a source string, label,
 * flag, offset and length. Static converters turn any value into bool, int, long or string and
 * rethrow failures as InvalidOperationException. A lexicon's static constructor fills two
 * case-insensitive tables that map SQL punctuation to codes in the 1000s and keywords to codes in
 * the 2000s. A license record asks LicenseChecker for a checksum once, when it is built.
 */
using System;
namespace Devart.Common
{
	class TextSpan
	{
		private string source;
		private string label;
		private bool flagged;
		private int offset;
		private int length;
		public TextSpan(string source, string label, int offset, int length, bool flagged)
		{
			this.source = source;
			this.label = label;
			this.flagged = flagged;
			this.offset = offset;
			// A length of zero means the whole source plus one, so source "abc" with length 0
			// gives Length 4. In that case source must not be null, or reading its Length throws.
			if (length == 0) this.length = source.Length + 1; else this.length = length;
		}
		/// <summary>
		/// Copies every field, so later changes to Label, IsFlagged or Offset on the copy leave the
		/// original unchanged.
		/// </summary>
		public TextSpan(TextSpan other)
		{
			source = other.source;
			label = other.label;
			offset = other.offset;
			length = other.length;
			flagged = other.flagged;
		}
		public string Source
		{
			get
			{
				return source;
			}
		}
		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}
		public bool IsFlagged
		{
			get
			{
				return flagged;
			}
			set
			{
				flagged = value;
			}
		}
		public int Offset
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}
		public int Length
		{
			get
			{
				return length;
			}
		}
		public int Gap
		{
			get
			{
				// Gap is derived, not stored: offset 10 and length 4 give 10 - 4 - 1 = 5. The
				// setter is the exact inverse, so setting Gap to 5 with length 4 puts offset back
				// at 10.
				return offset - length - 1;
			}
			set
			{
				offset = value + length + 1;
			}
		}
	}
	internal sealed class ValueConverter
	{
		private ValueConverter()
		{
		}
		/// <summary>
		/// Strings are first matched as given against true, yes, false and no, then matched again
		/// after trimming, so " yes " becomes true on the second pass. Anything else goes to
		/// bool.Parse on the untrimmed text, and its exception is not wrapped. Non-strings go
		/// through IConvertible, and every failure becomes InvalidOperationException.
		/// </summary>
		internal static bool ToBoolean2(object value)
		{
			Utils.CheckArgumentNull(value, "value");
			bool result;
			string text = value as string;
			if ((object)text != null)
			{
				if (Utils.CompareInvariant(text, "true") || Utils.CompareInvariant(text, "yes")) return true; else if (Utils.CompareInvariant(text, "false") || Utils.CompareInvariant(text, "no")) return false; else
				{
					string trimmed = text.Trim();
					if (Utils.CompareInvariant(trimmed, "true") || Utils.CompareInvariant(trimmed, "yes")) return true; else if (Utils.CompareInvariant(trimmed, "false") || Utils.CompareInvariant(trimmed, "no")) return false; else return bool.Parse(text);
				}
			}
			else
			{
				try
				{
					// A value that does not implement IConvertible fails this cast inside the try,
					// so it is reported like any other conversion failure.
					result = ((System.IConvertible)value).ToBoolean(null);
				}
				catch (System.Exception ex)
				{
					throw new System.InvalidOperationException(ResourceStrings.GetString("ConvertFailed", value.GetType(), typeof(bool)), ex);
				}
				return result;
			}
		}
		/// <summary>
		/// Failures from casting, format or overflow, such as 3000000000L, are all rethrown with
		/// the source type and Int32 named and the original kept as the inner exception. A double
		/// 2.5 converts by rounding to even and gives 2.
		/// </summary>
		internal static int ToInt322(object value)
		{
			Utils.CheckArgumentNull(value, "value");
			int result;
			try
			{
				result = ((System.IConvertible)value).ToInt32(null);
			}
			catch (System.Exception ex)
			{
				throw new System.InvalidOperationException(ResourceStrings.GetString("ConvertFailed", value.GetType(), typeof(int)), ex);
			}
			return result;
		}
		internal static long ToInt642(object value)
		{
			Utils.CheckArgumentNull(value, "value");
			long result;
			try
			{
				result = ((System.IConvertible)value).ToInt64(null);
			}
			catch (System.Exception ex)
			{
				throw new System.InvalidOperationException(ResourceStrings.GetString("ConvertFailed", value.GetType(), typeof(long)), ex);
			}
			return result;
		}
		/// <summary>
		/// With a null format provider, numbers and dates are formatted using the current culture.
		/// </summary>
		internal static string ToText(object value)
		{
			Utils.CheckArgumentNull(value, "value");
			string result;
			try
			{
				result = ((System.IConvertible)value).ToString(null);
			}
			catch (System.Exception ex)
			{
				throw new System.InvalidOperationException(ResourceStrings.GetString("ConvertFailed", value.GetType(), typeof(string)), ex);
			}
			return result;
		}
	}
	internal class SqlLexicon
	{
		/// <summary>
		/// Both tables compare keys ignoring case, so "select" finds the Select code. Their values
		/// are boxed ints that callers must unbox.
		/// </summary>
		public static System.Collections.Hashtable SymbolCodes;
		public static System.Collections.Hashtable KeywordCodes;
		public const int Asterisk = 1001;
		/// <summary>
		/// The new modifier is required because this constant hides the inherited object.Equals
		/// method inside this class.
		/// </summary>
		public new const int Equals = 1002;
		public const int Colon = 1003;
		public const int Comma = 1004;
		public const int Minus = 1005;
		public const int Dot = 1006;
		public const int Slash = 1007;
		public const int CloseParen = 1008;
		public const int OpenParen = 1009;
		public const int Semicolon = 1010;
		public const int From = 2001;
		public const int Where = 2002;
		public const int Order = 2003;
		public const int By = 2004;
		public const int Group = 2005;
		public const int Union = 2006;
		public const int As = 2007;
		public const int All = 2008;
		public const int Distinct = 2009;
		public const int Unique = 2010;
		public const int On = 2011;
		public const int Inner = 2012;
		public const int Left = 2013;
		public const int Right = 2014;
		public const int Outer = 2015;
		public const int Join = 2016;
		public const int Cross = 2017;
		public const int Null = 2018;
		public const int Or = 2019;
		public const int And = 2020;
		public const int Into = 2021;
		public const int Having = 2022;
		public const int Full = 2023;
		public const int Using = 2024;
		public const int Alter = 2025;
		public const int Create = 2026;
		public const int Drop = 2027;
		public const int Select = 2028;
		public const int Insert = 2029;
		public const int Delete = 2030;
		public const int Update = 2031;
		public const int With = 2032;
		public const int Truncate = 2033;
		public const int Commit = 2034;
		public const int Rollback = 2035;
		/// <summary>
		/// Runs once, before the class is first used. Hashtable.Add throws on a duplicate key, so
		/// each symbol and keyword may be added only once.
		/// </summary>
		static SqlLexicon()
		{
			SymbolCodes = new System.Collections.Hashtable(System.StringComparer.OrdinalIgnoreCase);
			KeywordCodes = new System.Collections.Hashtable(System.StringComparer.OrdinalIgnoreCase);
			SymbolCodes.Add("*", Asterisk);
			SymbolCodes.Add("=", Equals);
			SymbolCodes.Add(":", Colon);
			SymbolCodes.Add(",", Comma);
			SymbolCodes.Add("-", Minus);
			SymbolCodes.Add(".", Dot);
			SymbolCodes.Add("/", Slash);
			SymbolCodes.Add("(", OpenParen);
			SymbolCodes.Add(")", CloseParen);
			SymbolCodes.Add(";", Semicolon);
			KeywordCodes.Add("SELECT", Select);
			KeywordCodes.Add("INSERT", Insert);
			KeywordCodes.Add("DELETE", Delete);
			KeywordCodes.Add("UPDATE", Update);
			KeywordCodes.Add("WITH", With);
			KeywordCodes.Add("TRUNCATE", Truncate);
			KeywordCodes.Add("COMMIT", Commit);
			KeywordCodes.Add("ROLLBACK", Rollback);
			KeywordCodes.Add("ALTER", Alter);
			KeywordCodes.Add("CREATE", Create);
			KeywordCodes.Add("DROP", Drop);
			KeywordCodes.Add("FROM", From);
			KeywordCodes.Add("WHERE", Where);
			KeywordCodes.Add("ORDER", Order);
			KeywordCodes.Add("BY", By);
			KeywordCodes.Add("GROUP", Group);
			KeywordCodes.Add("UNION", Union);
			KeywordCodes.Add("AS", As);
			KeywordCodes.Add("ALL", All);
			KeywordCodes.Add("DISTINCT", Distinct);
			KeywordCodes.Add("UNIQUE", Unique);
			KeywordCodes.Add("INNER", Inner);
			KeywordCodes.Add("FULL", Full);
			KeywordCodes.Add("LEFT", Left);
			KeywordCodes.Add("RIGHT", Right);
			KeywordCodes.Add("OUTER", Outer);
			KeywordCodes.Add("CROSS", Cross);
			KeywordCodes.Add("JOIN", Join);
			KeywordCodes.Add("NULL", Null);
			KeywordCodes.Add("OR", Or);
			KeywordCodes.Add("ON", On);
			KeywordCodes.Add("AND", And);
			KeywordCodes.Add("INTO", Into);
			KeywordCodes.Add("HAVING", Having);
			KeywordCodes.Add("USING", Using);
		}
		/// <summary>
		/// Every member is static, so an instance carries no data of its own.
		/// </summary>
		public SqlLexicon()
		{
		}
	}
	internal class ProductLicense : System.ComponentModel.License
	{
		private string licenseKey;
		private string productName;
		private string checksum;
		private bool isEvaluation;
		internal int ProductId;
		internal string SerialNumber;
		public ProductLicense(string licenseKey, string productName, bool isEvaluation, int productId, string serialNumber)
		{
			// An empty key is stored as null, so LicenseKey returns null for both "" and null.
			if (licenseKey == "") this.licenseKey = null; else this.licenseKey = licenseKey;
			this.productName = productName;
			this.isEvaluation = isEvaluation;
			this.ProductId = productId;
			this.SerialNumber = serialNumber;
			// The checksum is computed only here. Later writes to the ProductId or SerialNumber
			// fields do not refresh Checksum.
			checksum = LicenseChecker.GetInstance().GetOptionalValue(productId, serialNumber);
		}
		/// <summary>
		/// Holds no resources, so there is nothing to release.
		/// </summary>
		public override void Dispose()
		{
		}
		public override string LicenseKey
		{
			get
			{
				return licenseKey;
			}
		}
		public string ProductName
		{
			get
			{
				return productName;
			}
		}
		public string Checksum
		{
			get
			{
				return checksum;
			}
		}
		public bool IsEvaluation
		{
			get
			{
				return this.isEvaluation;
			}
		}
	}
}
