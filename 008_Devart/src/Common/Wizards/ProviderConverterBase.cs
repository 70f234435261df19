/*
 * Rewrites a source file so that references to one of several ADO.NET provider namespaces point to
 * the namespace given by a derived class. ConvertFile reads the file with its detected encoding
 * and runs one regular-expression pass per provider whose flag is set in addinPanel, each pass
 * working on the output of the previous one. It writes the text back only if it changed. Each
 * match goes through Command, which leaves string literals intact, swaps namespace names, and maps
 * type and member names through typeMap and memberMap, which the derived class fills from the
 * constructor.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using VsWebSite;

namespace Devart.Common.Wizards
{
	abstract class ProviderConverterBase
	{
		/// <summary>
		/// Flag set fixed at construction; each provider pattern runs only when its bit is present.
		/// </summary>
		protected WizardFlags addinPanel;

		protected ProviderConverterBase(WizardFlags option)
		{
			addinPanel = option;
			// These abstract loaders run from the base constructor, before the derived class's own
			// constructor body, so they must not depend on state that body sets.
			LoadTypeMap();
			LoadMemberMap();
		}

		/// <summary>
		/// Text substituted for every matched provider namespace.
		/// </summary>
		abstract protected string GetReplacementNamespace { get; }
		abstract protected void LoadTypeMap();
		abstract protected void LoadMemberMap();

		private const int bufferSize = 4096;

		/// <summary>
		/// At each position the alternatives are tried in order: a double-quoted literal, a using
		/// directive, or a provider type optionally prefixed by its namespace and followed by one
		/// member; the whitespace or non-word characters around them belong to the match and are
		/// copied back by Command.
		/// </summary>
		private const string Odbc_members =
			"(?<string>\"[^\\n\"]*\")|" + // test for string
			"(\\s(?<using>(Microsoft.Data.Odbc)|(System.Data.Odbc))[\\s;])|" + // test for using 
			"(\\W((?<namespace>(Microsoft.Data.Odbc)|(System.Data.Odbc))\\s*\\.\\s*){0,1}" + // test for namespace
			"(?<typename>Odbc[a-zA-Z]+)" + // test for odbc type
			"(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)";// test for odbc member

		private const string OleDb_members =
			"(?<string>\"[^\\n\"]*\")|" + // test for string
			"(\\s(?<using>System.Data.OleDb)[\\s;])|" + // test for using 
			"(\\W((?<namespace>System.Data.OleDb)\\s*\\.\\s*){0,1}" + // test for namespace
			"(?<typename>OleDb[a-zA-Z]+)" + // test for oledb type
			"(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)";// test for oledb member

		private const string OracleClient_members =
			"(?<string>\"[^\\n\"]*\")|" + // test for string
			"(\\s(?<using>System.Data.OracleClient)[\\s;])|" + // test for using 
			"(\\W((?<namespace>System.Data.OracleClient)\\s*\\.\\s*){0,1}" + // test for namespace
			"(?<typename>Oracle[a-zA-Z]+)" + // test for oracle type
			"(\\s*\\.\\s*\\[?(?<member>[A-Z]\\w+)\\]?){0,1}\\W)";// test for oracle member

		/// <summary>
		/// Oracle patterns require the using or Imports keyword before the namespace, and they also
		/// match the Types namespace, which Command removes rather than renaming.
		/// </summary>
		private const string OracleAdo_members =
			"(?<string>\"[^\\n\"]*\")|" + // test for string
			"((using|[Ii]mports)\\s+(?<using>(Oracle.DataAccess.Client)|(Oracle.DataAccess.Types))[\\s;])|" + // test for using 
			"(\\W((?<namespace>Oracle.DataAccess.Client)\\s*\\.\\s*){0,1}" + // test for namespace
			"(?<typename>Oracle[a-zA-Z]+)" + // test for oracle type
			"(\\s*\\.\\s*\\[?(?<member>[A-Z]\\w+)\\]?){0,1}\\W)";// test for oracle member

		private const string OracleManaged_members =
			"(?<string>\"[^\\n\"]*\")|" + // test for string
			"((using|[Ii]mports)\\s+(?<using>(Oracle.ManagedDataAccess.Client)|(Oracle.ManagedDataAccess.Types))[\\s;])|" + // test for using 
			"(\\W((?<namespace>Oracle.ManagedDataAccess.Client)\\s*\\.\\s*){0,1}" + // test for namespace
			"(?<typename>Oracle[a-zA-Z]+)" + // test for oracle type
			"(\\s*\\.\\s*\\[?(?<member>[A-Z]\\w+)\\]?){0,1}\\W)";// test for oracle member

		private const string SqlClient_members =
			"(?<string>\"[^\\n\"]*\")|" + // test for string
			"(\\s(?<using>System.Data.SqlClient)[\\s;])|" + // test for using 
			"(\\W((?<namespace>System.Data.SqlClient)\\s*\\.\\s*){0,1}" + // test for namespace
			"(?<typename>Sql[a-zA-Z]+)" + // test for sqlclient type
			"(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)";// test for sqlclient member

		private const string DB2Client_members =
			"(?<string>\"[^\\n\"]*\")|" + // test for string
			"(\\s(?<using>IBM.Data.DB2)[\\s;])|" + // test for using 
			"(\\W((?<namespace>IBM.Data.DB2)\\s*\\.\\s*){0,1}" + // test for namespace
			"(?<typename>DB2[a-zA-Z]+)" + // test for DB2client type
			"(\\s*\\.\\s*\\[?(?<member>[A-Z][a-zA-Z0-9]+)\\]?){0,1}\\W)";// test for DB2client member

		#region Converter keys

		/// <summary>
		/// Keyed by the exact matched name; names without an entry pass through unchanged.
		/// </summary>
		protected SortedList typeMap = new SortedList();
		protected SortedList memberMap = new SortedList();

		#endregion

		#region Get converter map

		public bool ConvertFile(string path)
		{
			// reading file
			Encoding fileEncoding;
			string oldFileContent = ReadFile(path, out fileEncoding);

			// remembering original file content
			string fileContent = oldFileContent;

			// Passes run in this fixed order, so a name produced by an earlier pass can be matched
			// again by a later pattern.
			if ((addinPanel & WizardFlags.Connection2) != 0)
			{
				Regex regExp = new Regex(Odbc_members);
				fileContent = regExp.Replace(fileContent, new MatchEvaluator(Command));
			}

			if ((addinPanel & WizardFlags.Tables) != 0)
			{
				Regex regExp = new Regex(OleDb_members);
				fileContent = regExp.Replace(fileContent, new MatchEvaluator(Command));
			}

			if ((addinPanel & WizardFlags.Columns) != 0)
			{
				Regex regExp = new Regex(OracleClient_members);
				fileContent = regExp.Replace(fileContent, new MatchEvaluator(Command));
			}

			if ((addinPanel & WizardFlags.Keys) != 0)
			{
				Regex regExp = new Regex(OracleAdo_members);
				fileContent = regExp.Replace(fileContent, new MatchEvaluator(Command));
			}

			if ((addinPanel & WizardFlags.Preview) != 0) // OracleManaged
			{
				Regex regExp = new Regex(OracleManaged_members);
				fileContent = regExp.Replace(fileContent, new MatchEvaluator(Command));
			}

			if ((addinPanel & WizardFlags.Update) != 0)
			{
				Regex regExp = new Regex(SqlClient_members);
				fileContent = regExp.Replace(fileContent, new MatchEvaluator(Command));
			}

			if ((addinPanel & WizardFlags.Advanced) != 0)
			{
				Regex regExp = new Regex(DB2Client_members);
				fileContent = regExp.Replace(fileContent, new MatchEvaluator(Command));
			}

			// if content was changed - then save it
			bool result = string.Compare(oldFileContent, fileContent) != 0;
			// When no replacement changed the text, the file is not written and false is returned.
			if (result)
				WriteFile(path, fileContent, fileEncoding);
			return result;
		}

		private string ReadFile(string path, out Encoding fileEncoding)
		{
			// Encoding.Default is used only when no byte-order mark is detected.
			using (StreamReader sr = new StreamReader(File.OpenRead(path), System.Text.Encoding.Default, true))
			{
				sr.BaseStream.Seek(0, SeekOrigin.Begin);
				StringBuilder sb = new StringBuilder(bufferSize);

				int len;
				char[] buffer = new char[bufferSize];
				do
				{
					len = sr.Read(buffer, 0, buffer.Length);
					sb.Append(buffer, 0, len);
				} while (len != 0);

				// Read after the content, because the reader settles on its encoding only once
				// data has been read.
				fileEncoding = sr.CurrentEncoding;
				sr.DiscardBufferedData();
				sr.Close();

				return sb.ToString();
			}
		}
		private void WriteFile(string path, string content, Encoding fileEncoding)
		{
			// Passing false overwrites the file, in the encoding it was read with.
			using (StreamWriter streamWriter = new StreamWriter(path, false, fileEncoding, bufferSize))
			{
				streamWriter.Write(content);
				streamWriter.Close();
			}
		}

		private string Command(Match m)
		{
			Capture capture;
			StringBuilder sb = new StringBuilder(256);
			// Quoted text is returned as matched, so provider names inside string literals are
			// never rewritten.
			if (m.Groups["string"].Success)
				return m.Value;
			else if (m.Groups["using"].Success)
			{
				// Capture offsets are absolute in the input; for the Oracle Types namespaces the
				// whole match, including the using or Imports keyword and the delimiter, is
				// replaced by nothing.
				capture = m.Groups["using"].Captures[0];

				// do not convert Oracle unmanaged types to managed
				if ((addinPanel & WizardFlags.Keys) != 0 && capture.Value == "Oracle.DataAccess.Types" ||
					(addinPanel & WizardFlags.Preview) != 0 && capture.Value == "Oracle.ManagedDataAccess.Types")
					return "";

				// Subtracting m.Index gives an offset inside m.Value: the text before the
				// namespace is kept, the namespace is swapped, and the rest is copied.
				int n = capture.Index - m.Index;
				sb.Append(m.Value.Substring(0, n));
				sb.Append(GetReplacementNamespace);
				n += capture.Length;
				sb.Append(m.Value.Substring(n, m.Length - n));
			}
			else if (m.Groups["namespace"].Success)
			{
				// A namespace match always includes a type name and may include a member; each
				// piece is replaced in turn, and the text between them is copied.
				capture = m.Groups["namespace"].Captures[0];
				int n = capture.Index - m.Index;
				sb.Append(m.Value.Substring(0, n));
				sb.Append(GetReplacementNamespace);
				n += capture.Length;

				capture = m.Groups["typename"].Captures[0];
				sb.Append(m.Value.Substring(n, capture.Index - m.Index - n));
				sb.Append(TypeValue(capture.Value));
				n = capture.Index - m.Index + capture.Length;

				if (m.Groups["member"].Success)
				{
					capture = m.Groups["member"].Captures[0];
					sb.Append(m.Value.Substring(n, capture.Index - m.Index - n));
					sb.Append(MemberValue(capture.Value));
					n = capture.Index - m.Index + capture.Length;
				}
				sb.Append(m.Value.Substring(n, m.Length - n));
			}
			else if (m.Groups["typename"].Success)
			{
				// For the match " OdbcConnection " the type starts at offset 1: " " is copied, the
				// name is mapped, n becomes 15 and the trailing " " is copied.
				capture = m.Groups["typename"].Captures[0];
				int n = capture.Index - m.Index;
				sb.Append(m.Value.Substring(0, n));
				sb.Append(TypeValue(capture.Value));
				n = capture.Index - m.Index + capture.Length;

				if (m.Groups["member"].Success)
				{
					capture = m.Groups["member"].Captures[0];
					sb.Append(m.Value.Substring(n, capture.Index - m.Index - n));
					sb.Append(MemberValue(capture.Value));
					n = capture.Index - m.Index + capture.Length;
				}
				sb.Append(m.Value.Substring(n, m.Length - n));
			}

			return sb.ToString();
		}

		private string TypeValue(string str)
		{
			// IndexOfKey returns a negative index when the key is absent, which keeps the original
			// name.
			int index = typeMap.IndexOfKey(str);
			if (index >= 0)
				return (string)typeMap.GetByIndex(index);
			else
				return str;
		}

		private string MemberValue(string str)
		{
			// Same lookup as TypeValue, against memberMap.
			int index = memberMap.IndexOfKey(str);
			if (index >= 0)
				return (string)memberMap.GetByIndex(index);
			else
				return str;
		}

		#endregion
	}
}
