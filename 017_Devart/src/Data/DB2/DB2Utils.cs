/*
 * Static helpers for DB2 identifiers, catalog listings and DataTable copies. The identifier
 * helpers decide from a name's case, its characters and the Db2Keywords table whether to wrap it
 * in double quotes, and they strip one pair of backticks or double quotes again;
 * SplitQualifiedName relies on UnQuoteName for each part. The catalog helpers turn the
 * connection's server type into a kind through ParseServerType and pick a QSYS2, SYSIBM or SYSCAT
 * query to match; the two Fill methods pass each name through QuoteIfNeed. Server names are
 * enumerated once and cached under a lock, while database names are fetched again on every call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Runtime.InteropServices;

using Devart.Common;
using Devart.Data.DB2;

namespace Devart.Data.DB2
{
  public class DB2Utils
  {
    internal const string ProductName = "dotConnect for DB2";
    internal const string ProductFullName = "Devart dotConnect for DB2";
    internal const string ProviderGuid = @"4A02248E-E2A5-4130-A843-2420DF04EBCD";

    internal const string ProviderNamespace = "Devart.Data.DB2";
    internal const string EmptyValue = "";

    internal const string ScanningMessage = "Scanning the network...";

    #region Private fields;

    /// <summary>
    /// Server-name cache, filled by the first GetServerNames call that finds any server and guarded
    /// by a lock on its SyncRoot. It is returned to callers directly, so changes they make to it
    /// show up in later calls.
    /// </summary>
    static ArrayList FSqlServers = new ArrayList();
    static bool FDataSourcesObtained = false;

    #endregion

    public static bool NeedQuote(string name)
    {
      return NeedQuote(name, true);
    }

    /// <summary>
    /// The checks run in this order. A name of more than two characters wrapped in backticks or
    /// double quotes needs no quotes. Leading or trailing whitespace, a keyword, a name that
    /// upper-casing changes, a character other than a letter, digit, _ or $, or a name made only of
    /// digits each need quotes. Examples: "ORDER" gives true, "Orders" gives true, "MY_TAB$1" gives
    /// false, "123" gives true and "" gives false.
    /// </summary>
    public static bool NeedQuote(string name, bool checkKeywords)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      int len = name.Length;
      if (len > 2)
        if ((name[0] == '`' && name[len - 1] == '`') || (name[0] == '"' && name[len - 1] == '"'))
          return false;
      char quoteChar = '`';
      char quoteChar2 = '"';
      char ch = '\0';

      string val = name.Trim();
      if (val != name)
        return true;
      // Keywords holds upper-case keys and matches them case-sensitively, so the name is
      // upper-cased before the lookup. With checkKeywords false, a keyword such as FROM can pass
      // unquoted.
      if (checkKeywords && Db2Keywords.Keywords[val.ToUpper()] != null)
        return true;

      len = val.Length;
      if (len > 0)
      {
        // After trimming, even a one- or two-character value such as " or "" counts as already
        // wrapped.
        if (val[0] == quoteChar && val[len - 1] == quoteChar)
          return false;
        if (val[0] == quoteChar2 && val[len - 1] == quoteChar2)
          return false;

        if (val.ToUpper() != val)
          return true;

        bool numbersOnly = true;
        for (int i = 0; i < len; i++)
        {
          ch = val[i];

          if (numbersOnly && !Char.IsDigit(ch))
            numbersOnly = false;

          if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '$')
            return true;
        }
        if (numbersOnly)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Recognises only double quotes and requires more than two characters, so "" and a name
    /// wrapped in backticks both count as unquoted.
    /// </summary>
    public static bool IsQuoted(string name)
    {
      if (name == null)
        return false;

      int len = name.Length;
      if (len > 2 && name[0] == '"' && name[len - 1] == '"')
        return true;
      return false;
    }

    public static string QuoteIfNeed(string name)
    {
      return QuoteIfNeed(name, true);
    }

    public static string QuoteIfNeed(string name, bool checkKeywords)
    {
      if (name == null || name.Length == 0)
        return name;

      if (NeedQuote(name, checkKeywords))
        return "\"" + name + "\"";
      else
        return name;
    }

    /// <summary>
    /// Removes one matching pair of backticks or double quotes from the ends and leaves the inner
    /// text, including doubled quotes, as it is. A name whose two ends differ, such as "ABC`, comes
    /// back unchanged.
    /// </summary>
    public static string UnQuoteName(string name)
    {
      if (name == null || name.Length == 0)
        return name;

      int len = name.Length - 1;

      // handle backticks
      if (name[0] == '`' && name[len] == '`')
      {
        name = name.Remove(len, 1);
        // Math.Min covers a lone quote character. For "`" the first Remove leaves an empty string,
        // and Remove(0, 0) then returns "" instead of throwing.
        name = name.Remove(0, Math.Min(1, name.Length));
        return name;
      }

      // handle double quotes
      if (name[0] == '"' && name[len] == '"')
      {
        name = name.Remove(len, 1);
        name = name.Remove(0, Math.Min(1, name.Length));
      }

      return name;
    }

    internal static string ProductFeedbackPage => "https://www.dbtools.example/dotconnect/db2//feedback.html?pn=dotConnect+for+DB2&pv=4.1.10.0&pe=Professional&pt=no&pp=NET2&s=2";

    /// <summary>
    /// Reads three numbers through one shared index, moving the index one character further after
    /// the first and second reads. Each number is formatted to at least two digits, so 9, 7 and 5
    /// become 09.07.05, while 123 stays 123.
    /// </summary>
    internal static string FormatVersion(string version)
    {
      if (version == null)
        throw new ArgumentNullException("version");

      int i = 0;
      Int32 major = CommonUtils.ParseNumber(version, ref i);
      i++;
      Int32 minor = CommonUtils.ParseNumber(version, ref i);
      i++;
      Int32 build = CommonUtils.ParseNumber(version, ref i);
      return $"{major:00}.{minor:00}.{build:00}";
    }

    /// <summary>
    /// Sorts a copy and leaves the original alone. The DataView applies the sort expression (for
    /// example "NAME ASC"), and its rows, read in view order, are copied by value into an empty
    /// clone of the table's schema.
    /// </summary>
    internal static DataTable SortDataTable(DataTable table, string sort)
    {
      DataView defView = new DataView(table);
      defView.Sort = sort;

      DataTable table1 = table.Clone();
      DataRow[] rows = new DataRow[defView.Count];
      for (int i = 0; i < defView.Count; i++)
        rows[i] = defView[i].Row;

      CopyRows(table1, rows);

      return table1;
    }

    /// <summary>
    /// Builds a new column that belongs to no table, so it can be added to another table, since a
    /// DataColumn can sit in only one table at a time. Properties not set here keep their defaults.
    /// </summary>
    internal static DataColumn CloneColumn(DataColumn column)
    {
      return new DataColumn()
      {
        AllowDBNull = column.AllowDBNull,
        AutoIncrement = column.AutoIncrement,
        AutoIncrementSeed = column.AutoIncrementSeed,
        AutoIncrementStep = column.AutoIncrementStep,
        Caption = column.Caption,
        ColumnMapping = column.ColumnMapping,
        ColumnName = column.ColumnName,
        DataType = column.DataType,
        DateTimeMode = column.DateTimeMode,
        DefaultValue = column.DefaultValue,
        Expression = column.Expression,
        MaxLength = column.MaxLength,
        Namespace = column.Namespace,
        Prefix = column.Prefix,
        ReadOnly = column.ReadOnly,
        Unique = column.Unique
      };
    }

    /// <summary>
    /// Copies each row's values through ItemArray, so table1 needs the same columns in the same
    /// order, as a Clone of the source has. The new rows are in the Added state.
    /// </summary>
    internal static void CopyRows(DataTable table1, ICollection rows)
    {
      foreach (DataRow row in rows)
      {
        DataRow row1 = table1.NewRow();
        row1.ItemArray = row.ItemArray;
        table1.Rows.Add(row1);
      }
    }

    /// <summary>
    /// A null filter leaves the caller's table as it was. Any other filter, for example "TYPE =
    /// 'T'", replaces the reference with a new table holding copies of the matching rows. An empty
    /// filter keeps every row, since DataView treats it as no filter.
    /// </summary>
    internal static void FilterTable(ref DataTable table, string filter)
    {
      if (filter != null)
      {
        DataView view = new DataView(table);
        view.RowFilter = filter;

        table = table.Clone();
        DataRow[] viewRows = new DataRow[view.Count];
        for (int i = 0; i < view.Count; i++)
          viewRows[i] = view[i].Row;
        CopyRows(table, viewRows);
      }
    }

    internal static string QuoteLiteral(string str)
    {
      string result = str.Replace("\"", "\"\"");
      return "\"" + result + "\"";
    }

    /// <summary>
    /// Reverses QuoteLiteral only for text that IsQuoted accepts, so "ab""c" gives ab"c. The
    /// two-character "" and unquoted text come back unchanged.
    /// </summary>
    internal string UnquoteLiteral(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;

      if (IsQuoted(text))
      {
        text = text.Substring(1, text.Length - 2);
        text = text.Replace("\"\"", "\"");
        return text;
      }
      else
        return text;
    }

    internal static Hashtable CreateNameTable()
    {
      return CommonUtils.CreateHashtable(true);
    }

    /// <summary>
    /// Keys compare case-insensitively under the invariant culture, so "orders" and "ORDERS" are
    /// one key, and adding both throws.
    /// </summary>
    internal static SortedList CreateSortedNameList()
    {
      return new SortedList(StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Matches the whole type name after invariant upper-casing, so "clob" counts as a LOB type but
    /// "CLOB(1M)" does not. A null option throws.
    /// </summary>
    internal static bool IsLobType(string option)
    {
      switch (option.ToUpper(CultureInfo.InvariantCulture))
      {
        case "BLOB":
        case "CLOB":
        case "DBCLOB":
        case "GRAPHIC":
        case "VARGRAPHIC":
        case "LONG VARCHAR FOR BIT DATA":
        case "LONG VARCHAR":
        case "LONG VARGRAPHIC":
        case "LONG VARBINARY":
        case "XML":
          return true;
        default:
          return false;
      }
    }

    internal static bool IsFixedLengthType(string option)
    {
      string optionUp = option.ToUpper(CultureInfo.InvariantCulture);
      if (optionUp == "CHAR" || optionUp == "BINARY" || optionUp == "GRAPHIC")
        return true;
      return false;
    }

    /// <summary>
    /// The lock makes concurrent first calls enumerate only once. Rows without a ServerName count
    /// as localhost, repeated names are dropped, and the list is sorted with ArrayList's default
    /// comparer. An enumeration that finds nothing leaves the cache empty, so the next call scans
    /// again.
    /// </summary>
    internal static ArrayList GetServerNames()
    {
      lock (FSqlServers.SyncRoot)
      {
        if (FSqlServers.Count == 0)
        {
          DataTable dataTable = Db2DataSourceEnumerator.Instance.GetDataSources();

          ArrayList sorted = new ArrayList(dataTable.Rows.Count);
          foreach (DataRow dr in dataTable.Rows)
          {
            string instanceName = dr["ServerName"] as string;
            if (CommonUtils.IsNullOrEmpty(instanceName))
              instanceName = "localhost";
            if (!sorted.Contains(instanceName))
              sorted.Add(instanceName);
          }
          sorted.Sort();
          // The names are added to the cached list only once the list is complete, so a failed
          // enumeration leaves the cache empty and the next call tries again.
          FSqlServers.AddRange(sorted);
        }
      }
      // Set after the lock even when no servers were found, so it reports that a lookup finished
      // rather than that any server was found; an exception from the enumerator skips it.
      FDataSourcesObtained = true;
      return FSqlServers;
    }

    /// <summary>
    /// Not cached, so each call asks the enumerator again. A blank serverName and a blank
    /// ServerName cell both become localhost, so they match each other, and the match ignores case.
    /// Only rows for the requested server contribute; each database name is kept once, and the list
    /// is sorted.
    /// </summary>
    internal static List<string> GetDatabaseNames(string serverName)
    {
      if (CommonUtils.IsNullOrEmpty(serverName))
        serverName = "localhost";

      DataTable dataTable = Db2DataSourceEnumerator.Instance.GetDatabases(serverName, null, null);

      List<string> databaseNames = new List<string>();
      foreach (DataRow dr in dataTable.Rows)
      {
        string instanceName = dr["ServerName"] as string;
        if (CommonUtils.IsNullOrEmpty(instanceName))
          instanceName = "localhost";
        if (String.Equals(instanceName, serverName, StringComparison.CurrentCultureIgnoreCase))
        {
          string databaseName = dr["DatabaseName"] as string;
          if (!databaseNames.Contains(databaseName))
            databaseNames.Add(databaseName);
        }
      }
      databaseNames.Sort();
      return databaseNames;
    }

    internal static bool DataSourcesObtained => FDataSourcesObtained;

    /// <summary>
    /// The names the design-time code gives GetServerNames, SortDataTable and CreateNameTable.
    /// </summary>
    internal static ArrayList GetDataSourceNames() => GetServerNames();

    internal static DataTable SortedCopy(DataTable table, string sort) => SortDataTable(table, sort);

    internal static Hashtable CreateCaseInsensitiveTable() => CreateNameTable();

    /// <summary>
    /// Runs one catalog query chosen by server kind: QSYS2.SYSSCHEMAS for iSeries, the creators in
    /// SYSIBM.SYSTABLES for zOS, and SYSCAT.SCHEMATA for LUW and Automatic. The iSeries and LUW
    /// queries skip names starting with SYS.
    /// </summary>
    internal static List<string> GetSchemaNames(DB2Connection connection)
    {
      List<string> schemaNames = new List<string>();

      ServerKind variant = DB2Utils.ParseServerType(connection.GetServerType());

      using (IDbCommand cmd = connection.CreateCommand())
      {
        if (variant == ServerKind.iSeries)
          cmd.CommandText = "SELECT SCHEMA_NAME FROM QSYS2.SYSSCHEMAS WHERE SCHEMA_CREATOR IS NOT NULL AND SCHEMA_NAME NOT LIKE 'SYS%' ORDER BY 1";
        else if (variant == ServerKind.zOS)
          cmd.CommandText = "SELECT DISTINCT CREATOR FROM SYSIBM.SYSTABLES ORDER BY 1";
        else
          cmd.CommandText = "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE DEFINERTYPE = 'U' AND SCHEMANAME NOT LIKE 'SYS%' ORDER BY 1";
        using (IDataReader reader = cmd.ExecuteReader())
        {
          // Trailing blanks are trimmed from each value, so padded catalog values come out as
          // plain names.
          while (reader.Read())
            schemaNames.Add(reader.GetString(0).TrimEnd());
        }
      }
      return schemaNames;
    }

    /// <summary>
    /// Reads the CURRENT SCHEMA register through the one-row SYSIBM.SYSDUMMY1 table. A null result
    /// becomes "" through Convert.ToString.
    /// </summary>
    internal static string GetCurrentSchema(DB2Connection connection)
    {
      using (IDbCommand cmd = connection.CreateCommand())
      {
        cmd.CommandText = "SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1";
        return Convert.ToString(cmd.ExecuteScalar()).TrimEnd();
      }
    }

    /// <summary>
    /// Refills values using one of six queries, chosen by server kind and displayFullNames. With
    /// full names, every non-system schema is read and each entry is schema.name, with each part
    /// quoted as needed; without them, only the current schema is read and entries are bare names.
    /// </summary>
    internal static void FillTableNames(IDbConnection connection, IList values, bool displayFullNames)
    {
      values.Clear();

      if (connection != null)
      {
        // Any IDbConnection that is not a DB2Connection throws InvalidCastException here.
        ServerKind variant = ParseServerType(((DB2Connection)connection).GetServerType());

        string sql;
        if (variant == ServerKind.iSeries)
        {
          if (displayFullNames)
            sql =
@"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE (TABLE_TYPE = 'T' OR TABLE_TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
          ORDER BY TABLE_SCHEMA, TABLE_NAME";
          else
            sql =
@"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')
          ORDER BY TABLE_NAME";
        }
        else
        {
          if (variant == ServerKind.zOS)
          {
            if (displayFullNames)
              sql =
  @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
          ORDER BY CREATOR, NAME";
            else
              sql =
  @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA
          ORDER BY NAME";
          }
          else
          {
            if (displayFullNames)
              sql =
  @"SELECT TABSCHEMA, TABNAME 
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
          ORDER BY TABSCHEMA, TABNAME";
            else
              sql =
  @"SELECT TABSCHEMA, TABNAME
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA
          ORDER BY TABNAME";
          }
        }
        using (DB2Command command = new DB2Command(sql, (DB2Connection)connection))
        using (DB2DataReader reader = command.ExecuteDb2Reader())
        {
          while (reader.Read())
          {
            // Only the schema is stripped of blanks before quoting, so the schema "SALES " and the
            // name Orders give SALES."Orders".
            string schema = reader.GetString(0).Trim(new char[] { ' ' });
            string name = reader.GetString(1);
            if (displayFullNames)
              values.Add(QuoteIfNeed(schema) + "." + QuoteIfNeed(name));
            else
              values.Add(QuoteIfNeed(name));
          }
        }
      }
    }

    /// <summary>
    /// Follows the same flow as FillTableNames for functions and procedures, with the routine type
    /// and origin filters written for each catalog.
    /// </summary>
    internal static void FillRoutineNames(IDbConnection connection, IList values, bool displayFullNames)
    {
      values.Clear();

      if (connection != null)
      {
        ServerKind variant = ParseServerType(((DB2Connection)connection).GetServerType());

        string sql;
        if (variant == ServerKind.iSeries)
        {
          if (displayFullNames)
            sql =
@"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
                  ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME";
          else
            sql =
@"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA = CURRENT SCHEMA
                  ORDER BY SPECIFIC_NAME";
        }
        else
        {
          if (variant == ServerKind.zOS)
          {
            if (displayFullNames)
              sql =
  @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
                  ORDER BY SCHEMA, NAME";
            else
              sql =
  @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA = CURRENT SCHEMA
                  ORDER BY NAME";
          }
          else
          {
            if (displayFullNames)
              sql =
  @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
                  ORDER BY ROUTINESCHEMA, ROUTINENAME, ROUTINEID";
            else
              sql =
  @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA = CURRENT SCHEMA
                  ORDER BY ROUTINENAME, ROUTINEID";
          }
        }
        using (DB2Command command = new DB2Command(sql, (DB2Connection)connection))
        using (DB2DataReader reader = command.ExecuteDb2Reader())
        {
          while (reader.Read())
          {
            string schema = reader.GetString(0).Trim(new char[] { ' ' });
            string name = reader.GetString(1);
            string text;
            if (displayFullNames)
              text = QuoteIfNeed(schema) + "." + QuoteIfNeed(name);
            else
              text = QuoteIfNeed(name);
            // Several catalog rows can yield the same text, for example overloaded routines that
            // share a name, so only the first is kept. Each Contains check scans the whole list.
            if (!values.Contains(text))
              values.Add(text);
          }
        }
      }
    }

    /// <summary>
    /// Splits at the first dot outside double quotes and backticks, unquotes both parts, and uses
    /// defaultSchema when the schema part is missing or empty, as with T1 or .T1. For
    /// "MY.SCHEMA".T1 the inner dot is skipped and the split comes at index 11, giving MY.SCHEMA
    /// and T1. A.B.C gives A and B.C. A null or empty input throws.
    /// </summary>
    internal static void SplitQualifiedName(string packageName, string defaultSchema, out string schemaName, out string name)
    {
      if (packageName == null || packageName.Length == 0)
        throw new ArgumentException("name");

      int len = packageName.Length;
      char quoteChar = '\0';
      int i = 0;

      // quoteChar holds the scanner state: '\0' outside quotes, '"' or '`' inside them, and 's'
      // once a splitting dot is found. The 's' state ends the loop with i just past that dot.
      while (i < len && quoteChar != 's')
      {
        char chr = packageName[i];

        switch (chr)
        {
          case '"':
            if (quoteChar == '"')
              quoteChar = '\0';
            else
              quoteChar = '"';
            break;
          case '.':
            if (quoteChar == '\0')
              quoteChar = 's';
            break;
          case '`':
            if (quoteChar == '`')
              quoteChar = '\0';
            else
              quoteChar = '`';
            break;
        }
        i++;
      }

      if (quoteChar == 's')
      {
        schemaName = packageName.Substring(0, i - 1);
        name = packageName.Substring(i, len - i);
      }
      else
      {
        schemaName = null;
        name = packageName;
      }

      schemaName = DB2Utils.UnQuoteName(schemaName);
      name = DB2Utils.UnQuoteName(name);

      if (schemaName == null || schemaName.Length == 0)
        schemaName = defaultSchema;
    }

    /// <summary>
    /// Matches case-insensitively: null or empty gives Automatic, "DB2" gives zOS, "AS" gives
    /// iSeries, and anything else gives LUW. The catalog helpers test only for iSeries and zOS, so
    /// Automatic gets the LUW queries.
    /// </summary>
    internal static ServerKind ParseServerType(string variant)
    {
      if (string.IsNullOrEmpty(variant))
        return ServerKind.Automatic;
      switch (variant.ToUpperInvariant())
      {
        case "DB2":
          return ServerKind.zOS;
        case "AS":
          return ServerKind.iSeries;
        default:
          return ServerKind.LUW;
      }
    }
  }
}
