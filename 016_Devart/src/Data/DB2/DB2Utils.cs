/*
 * Gathers static helpers for DB2 object names and catalog browsing. NeedQuote sets the quoting
 * rules. QuoteIfNeed and the catalog listers apply them, and UnQuoteName and SplitQualifiedName
 * strip the delimiters again. ParseServerType turns a connection's server type text into a
 * ServerType, which picks the QSYS2, SYSIBM or SYSCAT catalog queries. Server names from the
 * network are cached in static state, while database names are fetched again on every call. The
 * DataTable helpers sort, filter and copy rows into fresh clones and leave the source table
 * unchanged.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Resources;
using System.Collections.Generic;

using Devart.Common;
using System.ComponentModel;
using System.Data;

namespace Devart.Data.DB2
{
  public class DB2Utils
  {
    internal const string ProductName = "dotConnect for DB2";
    internal const string FullProductName = "Devart dotConnect for DB2";
    internal const string ProductId = "4A02248E-E2A5-4130-A843-2420DF04EBCD";
    internal const string ProviderNamespace = "Devart.Data.DB2";
    internal const string NoText = "";
    internal const string ScanningMessage = "Scanning the network...";

    public static bool NeedQuote(string name)
    {
      return NeedQuote(name, true);
    }

    /// <summary>
    /// Decides whether a name must be wrapped in double quotes to be used as written. Names already
    /// delimited by backticks or double quotes never need more. Otherwise quotes are needed for any
    /// of these: surrounding blanks, an upper-case form found in Db2Tokens.KeywordMap (when
    /// checkKeywords is set), any lower-case letter, any character other than letters, digits, '_'
    /// and '$', or digits only. For example, MY_TABLE$ passes unquoted unless it is a keyword,
    /// while Users, MY-TABLE, 123 and ' A' all need quotes.
    /// </summary>
    public static bool NeedQuote(string name, bool checkKeywords)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      int length = name.Length;
      // Only names of three or more characters take this shortcut for text already wrapped in
      // backticks or double quotes.
      if (length > 2)
      {
        if ((name[0] == '`' && name[length - 1] == '`') ||
          (name[0] == '"' && name[length - 1] == '"'))
          return false;
      }

      char startAndEnd = '`';
      char startAndEndNew = '"';
      char c = '\0';

      // This is checked before the other rules, so a name with surrounding whitespace is quoted
      // even if the trimmed text would be valid.
      string benq = name.Trim();
      if (benq != name)
        return true;

      if (checkKeywords && Db2Tokens.KeywordMap[benq.ToUpper()] != null)
        return true;

      length = benq.Length;
      if (length > 0)
      {
        // Names delimited at both ends by the same backtick or double quote skip the character
        // rules and fall through to false.
        if (benq[0] != startAndEnd || benq[length - 1] != startAndEnd)
          if (benq[0] != startAndEndNew || benq[length - 1] != startAndEndNew)
          {
            // An unquoted identifier is matched in upper case, so any lower-case letter, as in
            // Users, forces quotes to keep the spelling.
            if (benq.ToUpper() != benq)
              return true;

            // bd stays true only while every character seen so far is a digit, and an all-digit
            // name such as 123 gets quoted.
            bool bd = true;
            for (int i = 0; i < length; i++)
            {
              c = benq[i];
              if (bd && !(Char.IsDigit(c)))
                bd = false;

              if (!Char.IsLetterOrDigit(c) && c != '_' && c != '$')
                return true;
            }

            if (bd)
              return true;
          }
      }
      return false;
    }

    /// <summary>
    /// Only double quotes count, and the text must be longer than two characters. A bare pair of
    /// quotes or a backtick-delimited name therefore returns false.
    /// </summary>
    public static bool IsQuoted(string name)
    {
      if (name == null)
        return false;

      int length = name.Length;
      if (length > 2 && name[0] == '"' && name[length - 1] == '"')
        return true;

      return false;
    }

    public static string QuoteIfNeed(string name)
    {
      return QuoteIfNeed(name, true);
    }

    /// <summary>
    /// Null and empty pass through unchanged. Unlike QuoteString, this does not double embedded
    /// double quotes when it wraps the name.
    /// </summary>
    public static string QuoteIfNeed(string name, bool checkKeywords)
    {
      if (name == null || name.Length == 0)
        return name;

      if (NeedQuote(name, checkKeywords))
        return "\"" + name + "\"";

      return name;

    }

    /// <summary>
    /// Removes one matching pair of backticks or double quotes from the ends and leaves doubled
    /// quotes inside as they are. Text without a matching pair comes back unchanged; for example,
    /// "My.Table" becomes My.Table.
    /// </summary>
    public static string UnQuoteName(string name)
    {
      if (name == null || name.Length == 0)
        return name;

      int length = name.Length - 1;
      if (name[0] == '`' && name[length] == '`')
      {
        name = name.Remove(length, 1);
        name = name.Remove(0, Math.Min(1, name.Length));
        return name;
      }

      if (name[0] == '"' && name[length] == '"')
      {
        name = name.Remove(length, 1);
        name = name.Remove(0, Math.Min(1, name.Length));
        return name;
      }

      return name;
    }


    internal static string ProductFeedbackPage
    {
      get
      {
        return @"http://www.vendor.example/dotconnect/db2/feedback.html?pn=dotConnect+for+DB2&pv=2.6.951.0&pe=Professional&pt=no&pp=NET2&s=2";
      }
    }

    /// <summary>
    /// Reads three integers with Utils.TryParseInt, moving iPos past one separator character
    /// between them, and pads each to at least two digits. Parts 9, 7 and 4 give 09.07.04, which
    /// sorts as text before 10.01.00 as long as every part stays below 100.
    /// </summary>
    internal static string NormalizeVersion(string version)
    {
      if (version == null)
        throw new ArgumentNullException("version");

      int iPos = 0;
      int major = Utils.TryParseInt(version, ref iPos);
      iPos++;
      int minor = Utils.TryParseInt(version, ref iPos);
      iPos++;
      int release = Utils.TryParseInt(version, ref iPos);
      return major.ToString("00") + "."
              + minor.ToString("00") + "."
              + release.ToString("00");
    }

    /// <summary>
    /// Returns a new table with the same schema, holding copies of the source rows in the view's
    /// sort order (for example "NAME ASC"). The source keeps its rows and order. Deleted rows are
    /// left out, because the view shows only current rows by default.
    /// </summary>
    internal static DataTable SortDataTable(DataTable table, string sortOrder)
    {
      DataView dv = new DataView(table);
      dv.Sort = sortOrder;

      DataTable tc = table.Clone();

      DataRow[] rows = new DataRow[dv.Count];
      for (int i = 0; i < dv.Count; i++)
        rows[i] = dv[i].Row;

      AddRows(tc, rows);
      return tc;
    }

    /// <summary>
    /// Builds a detached column with the same settings so it can be added to another table. Table
    /// membership, ordinal and data are not carried over.
    /// </summary>
    internal static DataColumn CloneColumnSchema(DataColumn column)
    {
      DataColumn newColumn = new DataColumn();
      newColumn.AllowDBNull = column.AllowDBNull;
      newColumn.AutoIncrement = column.AutoIncrement;
      newColumn.AutoIncrementSeed = column.AutoIncrementSeed;
      newColumn.AutoIncrementStep = column.AutoIncrementStep;
      newColumn.Caption = column.Caption;
      newColumn.ColumnMapping = column.ColumnMapping;
      newColumn.ColumnName = column.ColumnName;
      newColumn.DataType = column.DataType;
      newColumn.DateTimeMode = column.DateTimeMode;
      newColumn.DefaultValue = column.DefaultValue;
      newColumn.Expression = column.Expression;
      newColumn.MaxLength = column.MaxLength;
      newColumn.Namespace = column.Namespace;
      newColumn.Prefix = column.Prefix;
      newColumn.ReadOnly = column.ReadOnly;
      newColumn.Unique = column.Unique;
      return newColumn;
    }

    /// <summary>
    /// Copies each row by value through ItemArray, so the target's columns must match the source
    /// rows' columns in count and order. The new rows are in the Added state and stay independent
    /// of the source rows.
    /// </summary>
    internal static void AddRows(DataTable newDataTable, ICollection rows)
    {
      foreach (DataRow row in rows)
      {
        DataRow newRow = newDataTable.NewRow();
        newRow.ItemArray = row.ItemArray;
        newDataTable.Rows.Add(newRow);
      }
    }

    /// <summary>
    /// A null filter leaves the reference untouched. Otherwise the caller's variable is pointed at
    /// a new clone holding copies of the matching rows, so other references to the old table still
    /// see every row. For example, the filter "TYPE = 'T'" keeps only rows whose TYPE is T.
    /// </summary>
    internal static void FilterTable(ref DataTable table, string rowFilter)
    {
      if (rowFilter != null)
      {
        DataView dv = new DataView(table);
        dv.RowFilter = rowFilter;

        table = table.Clone();

        DataRow[] rows = new DataRow[dv.Count];
        for (int i = 0; i < dv.Count; i++)
          rows[i] = dv[i].Row;

        AddRows(table, rows);
      }
    }

    /// <summary>
    /// Doubles every embedded double quote before wrapping, so a"b becomes "a""b"; UnquoteValue
    /// reverses this.
    /// </summary>
    internal static string QuoteString(string name)
    {
      string b = name.Replace("\"", "\"\"");
      return "\"" + b + "\"";
    }

    /// <summary>
    /// Only strings that IsQuoted accepts are changed: the outer quotes go and each doubled pair
    /// collapses, so "a""b" returns a"b. Null, empty and undelimited strings are returned as given.
    /// </summary>
    internal string UnquoteValue(string s)
    {
      if (String.IsNullOrEmpty(s))
        return s;

      // if string starts with quote and ends with quote
      if (IsQuoted(s))
      {
        s = s.Substring(1, s.Length - 2);
        s = s.Replace("\"\"", "\"");
      }
      return s;
    }

    /// <summary>
    /// Holds the sorted, distinct server names filled by GetServerNames; its SyncRoot serializes
    /// the enumeration.
    /// </summary>
    private static ArrayList dataSources = new ArrayList();
    /// <summary>
    /// Becomes true once any GetServerNames call returns, even if no servers were found.
    /// </summary>
    private static bool dataSourcesObtained = false;

    internal static Hashtable CreateIgnoreCaseHashtable()
    {
      return Utils.CreateHashtable(true);
    }

    /// <summary>
    /// Keys compare case-insensitively under the invariant culture, so adding both abc and ABC
    /// throws ArgumentException as a duplicate.
    /// </summary>
    internal static SortedList CreateSortedList()
    {
      return new SortedList(StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Matches the whole type name case-insensitively, so a name with a length suffix such as
    /// CLOB(1M) does not match. GRAPHIC is also listed by IsFixedLengthType.
    /// </summary>
    internal static bool IsLongDataType(string type)
    {
      switch (type.ToUpper(CultureInfo.InvariantCulture))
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

    internal static bool IsFixedLengthType(string type)
    {
      switch (type.ToUpper(CultureInfo.InvariantCulture))
      {
        case "CHAR":
        case "BINARY":
        case "GRAPHIC":
          return true;
      }

      return false;
    }

    /// <summary>
    /// Enumerates data sources only while the cache is empty. An enumeration that finds nothing
    /// leaves it empty, so the next call scans again. Blank server names become localhost,
    /// duplicates are dropped and the list is sorted. Callers receive the cached list itself, not a
    /// copy.
    /// </summary>
    internal static ArrayList GetServerNames()
    {
      ArrayList serverNames;
      lock (dataSources.SyncRoot)
      {
        if (dataSources.Count == 0)
        {
          DataTable table = DB2DataSourceEnumerator.Instance.GetDataSources();

          serverNames = new ArrayList(table.Rows.Count);
          foreach (DataRow dr in table.Rows)
          {
            string serverName = dr["ServerName"] as string;
            if (Utils.IsEmpty(serverName))
              serverName = "localhost";
            if (!serverNames.Contains(serverName))
              serverNames.Add(serverName);
          }
          serverNames.Sort();
          dataSources.AddRange(serverNames);
        }
      }

      dataSourcesObtained = true;
      return dataSources;
    }

    /// <summary>
    /// Results are not cached. Each call asks the enumerator about one server and keeps rows whose
    /// server name (blank counts as localhost) equals serverName, ignoring case. It returns the
    /// distinct database names sorted.
    /// </summary>
    internal static List<string> GetDatabaseNames(string serverName)
    {
      if (Utils.IsEmpty(serverName))
        serverName = "localhost";

      DataTable table = DB2DataSourceEnumerator.Instance.GetDataSources(serverName, null, null);

      List<string> list = new List<string>();
      foreach (DataRow dr in table.Rows)
      {
        string sn = dr["ServerName"] as string;
        if (Utils.IsEmpty(sn))
          sn = "localhost";
        if (String.Equals(sn, serverName, StringComparison.CurrentCultureIgnoreCase))
        {
          string dbName = dr["DatabaseName"] as string;
          if (!list.Contains(dbName))
            list.Add(dbName);
        }
      }

      list.Sort();
      return list;
    }

    internal static bool DataSourcesObtained
    {
      get { return dataSourcesObtained; }
    }

    /// <summary>
    /// The catalog used depends on the server type: QSYS2.SYSSCHEMAS for As400, the distinct table
    /// creators in SYSIBM.SYSTABLES for OS390OrZOS, and user-defined SYSCAT.SCHEMATA rows
    /// otherwise. Names starting with SYS are excluded except on OS390OrZOS.
    /// </summary>
    internal static List<string> GetSchemaNames(DB2Connection connection)
    {
      List<string> result = new List<string>();
      ServerType dbType = ParseServerType(connection.ServerType);

      using (IDbCommand command = connection.CreateCommand())
      {
        if (dbType == ServerType.As400)
          command.CommandText = "SELECT SCHEMA_NAME FROM QSYS2.SYSSCHEMAS WHERE SCHEMA_CREATOR IS NOT NULL AND SCHEMA_NAME NOT LIKE 'SYS%' ORDER BY 1";
        else if (dbType == ServerType.OS390OrZOS)
          command.CommandText = "SELECT DISTINCT CREATOR FROM SYSIBM.SYSTABLES ORDER BY 1";
        else
          command.CommandText = "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE DEFINERTYPE = 'U' AND SCHEMANAME NOT LIKE 'SYS%' ORDER BY 1";
        using (IDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            // TrimEnd removes trailing blanks that padded catalog columns carry, so names compare
            // equal to their typed form.
            result.Add(reader.GetString(0).TrimEnd());
          }
        }
      }

      return result;
    }

    /// <summary>
    /// SYSIBM.SYSDUMMY1 supplies exactly one row, so ExecuteScalar yields the session's current
    /// schema, with trailing blanks then removed.
    /// </summary>
    internal static string GetCurrentSchema(DB2Connection connection)
    {
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandText = @"SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1";
        return Convert.ToString(command.ExecuteScalar()).TrimEnd();
      }
    }

    /// <summary>
    /// Clears list first, so a null connection leaves it empty; any other connection must be a
    /// DB2Connection or the cast throws. It lists tables and views (types T and V). With allSchemas
    /// it covers all non-system schemas and adds entries as schema.name, quoting each part if
    /// needed; otherwise it lists names alone from the current schema. For example, schema APP and
    /// table Users give APP."Users".
    /// </summary>
    internal static void FillTableNames(IDbConnection connection, IList list, bool allSchemas)
    {
      list.Clear();

      if (connection == null)
        return;

      string cmdText;

      ServerType dbType = ParseServerType(((DB2Connection)connection).ServerType);
      if (dbType == ServerType.As400)
      {
        if (allSchemas)
          cmdText =
            @"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE (TABLE_TYPE = 'T' OR TABLE_TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
          ORDER BY TABLE_SCHEMA, TABLE_NAME";
        else
          cmdText =
            @"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')
          ORDER BY TABLE_NAME";
      }
      else if (dbType == ServerType.OS390OrZOS)
      {
        if (allSchemas)
          cmdText =
            @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
          ORDER BY CREATOR, NAME";
        else
          cmdText =
            @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA
          ORDER BY NAME";
      }
      else if (allSchemas)
        cmdText =
          @"SELECT TABSCHEMA, TABNAME 
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
          ORDER BY TABSCHEMA, TABNAME";
      else
        cmdText =
          @"SELECT TABSCHEMA, TABNAME
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA
          ORDER BY TABNAME";

      using (DB2Command command = new DB2Command(cmdText, (DB2Connection)connection))
      using (DB2DataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          // Only the schema is trimmed of spaces; a name read with surrounding blanks would be
          // quoted by QuoteIfNeed.
          string schema = reader.GetString(0).Trim(' ');
          string name = reader.GetString(1);
          if (allSchemas)
            list.Add(QuoteIfNeed(schema) + "." + QuoteIfNeed(name));
          else
            list.Add(QuoteIfNeed(name));
        }
      }
    }

    /// <summary>
    /// Works like FillTableNames but lists functions and procedures from the routine catalog chosen
    /// by server type, limited by the catalog's type and origin codes.
    /// </summary>
    internal static void FillRoutineNames(IDbConnection connection, IList list, bool allSchemas)
    {
      list.Clear();

      if (connection == null)
        return;

      string cmdText;

      ServerType dbType = ParseServerType(((DB2Connection)connection).ServerType);
      if (dbType == ServerType.As400)
      {
        if (allSchemas)
          cmdText =
            @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
                  ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME";
        else
          cmdText =
            @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA = CURRENT SCHEMA
                  ORDER BY SPECIFIC_NAME";
      }
      else if (dbType == ServerType.OS390OrZOS)
      {
        if (allSchemas)
          cmdText =
            @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
                  ORDER BY SCHEMA, NAME";
        else
          cmdText =
            @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA = CURRENT SCHEMA
                  ORDER BY NAME";
      }
      else if (allSchemas)
        cmdText =
          @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
                  ORDER BY ROUTINESCHEMA, ROUTINENAME, ROUTINEID";
      else
        cmdText =
          @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA = CURRENT SCHEMA
                  ORDER BY ROUTINENAME, ROUTINEID";

      using (DB2Command command = new DB2Command(cmdText, (DB2Connection)connection))
      using (DB2DataReader reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          string schema = reader.GetString(0).Trim(' ');
          string name = reader.GetString(1);
          string qname;
          if (allSchemas)
            qname = QuoteIfNeed(schema) + "." + QuoteIfNeed(name);
          else
            qname = QuoteIfNeed(name);

          // Several rows can produce the same qualified text, such as routines sharing a name, and
          // each such text is added only once.
          if (!list.Contains(qname))
            list.Add(qname);
        }
      }
    }

    /// <summary>
    /// Splits at the first dot outside double quotes or backticks, then strips one pair of
    /// delimiters from each part; an empty or missing schema falls back to defaultSchemaName. For
    /// example, APP."My.Table" stops at the dot at index 3 and gives schema APP and object
    /// My.Table. "a.b" has no unquoted dot, so it gives the default schema and object a.b. A null
    /// or empty name throws ArgumentException.
    /// </summary>
    internal static void SplitQualifiedName(string name, string defaultSchemaName, out string schemaName, out string objectName)
    {
      if (name == null || name.Length == 0)
        throw new ArgumentException("name");

      int n = name.Length;

      // insideQuotes holds the open delimiter, '\0' outside any, or EndOfName once the separating
      // dot is found, which ends the loop.
      char insideQuotes = '\0';
      const char EndOfName = 's';
      int nameBeginPos;
      for (nameBeginPos = 0; nameBeginPos < n && insideQuotes != EndOfName; nameBeginPos++)
      {
        char cChar = name[nameBeginPos];
        switch (cChar)
        {
          case '\"': insideQuotes = (char)((insideQuotes == '\"') ? '\0' : '\"'); break;
          case '.':
            if (insideQuotes == '\0')
              insideQuotes = EndOfName;
            break;
          case '`': insideQuotes = (char)((insideQuotes == '`') ? '\0' : '`'); break;
        }
      }
      // The loop's last increment leaves nameBeginPos just past the dot, so the schema is the text
      // before it. The EndOfName state means a dot was found; a trailing dot gives an empty name.
      if (insideQuotes == EndOfName)
      {
        schemaName = name.Substring(0, nameBeginPos - 1);
        objectName = name.Substring(nameBeginPos, name.Length - nameBeginPos);
      }
      else
      {
        schemaName = null;
        objectName = name;
      }
      schemaName = UnQuoteName(schemaName);
      objectName = UnQuoteName(objectName);
      if (schemaName == null || schemaName.Length == 0)
        schemaName = defaultSchemaName;
    }


    /// <summary>
    /// Matching is case-insensitive: DB2 maps to OS390OrZOS, AS to As400, null or empty to Default
    /// and anything else to Other. The catalog queries above treat Default and Other alike and use
    /// SYSCAT.
    /// </summary>
    internal static ServerType ParseServerType(string serverType)
    {
      if (string.IsNullOrEmpty(serverType))
        return ServerType.Default;

      switch (serverType.ToUpperInvariant())
      {
        case "DB2":
          return ServerType.OS390OrZOS;
        case "AS":
          return ServerType.As400;
      }

      return ServerType.Other;
    }
  }
}
