/*
 * Gathers DB2 helpers for identifier quoting, DataTable copying, type classification and catalog
 * lookups. NeedsQuoting decides when a name must be quoted, and QuoteIdentifier, GetTableNames and
 * GetRoutineNames build on it to return names ready for SQL; Unquote and SplitName go the other
 * way. ParseServerType maps a connection's server type to a dialect, which picks the system
 * catalog each lookup queries. GetServerNames keeps a process-wide cache of data-source server
 * names in static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.DB2.Devart.Data.Keywords
{
  internal class DataTypeHelper
  {
    internal const string ShortProductName = "dotConnect for DB2";
    internal const string ProductName = "Devart dotConnect for DB2";
    internal const string ProviderGuid = "4A02248E-E2A5-4130-A843-2420DF04EBCD";
    internal const string NamespaceRoot = "Devart.Data.DB2";
    internal const string EmptyString = "";
    internal const string ScanningMessage = "Scanning the network...";

    /// <summary>
    /// Backticks and double quotes are both accepted as quotes when reading names, but only double
    /// quotes are added when quoting.
    /// </summary>
    private const char BacktickQuoteChar = '`';
    private const char DoubleQuoteChar = '\"';

    /// <summary>
    /// Checks whether the name has to be quoted.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool NeedsQuotingDefault(string name)
    {
      return NeedsQuoting(name, true);
    }

    /// <summary>
    /// Checks whether the name has to be quoted.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="checkKeywords"></param>
    /// <returns></returns>
    public static bool NeedsQuoting(string name, bool checkKeywords)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      // A name longer than two characters that starts and ends with the same quote character
      // counts as already quoted and returns false. Shorter quoted forms fall through to the later
      // quote check.
      int len = name.Length;

      //quoted name
      if ((len > 2))
        if ((name[0] == BacktickQuoteChar && name[len - 1] == BacktickQuoteChar) ||
            (name[0] == DoubleQuoteChar && name[len - 1] == DoubleQuoteChar))
          return false;

      char ch = '\0';
      // Any leading or trailing white space forces quoting, so the later checks only see names
      // that are already trimmed. Keywords are looked up in upper case, so select and SELECT match
      // the same entry when checkKeywords is true.
      string trimmedName = name.Trim();

      // Trimmed names not allowed
      if (trimmedName != name)
        return true;

        //reserved word
        if (checkKeywords && KeywordTable.Keywords[trimmedName.ToUpper()] != null)
            return true;

      //regular name
      len = trimmedName.Length;
      // An empty name returns false. A name of one or two characters that starts and ends with the
      // same quote, such as two double quotes, skips the character checks and also returns false.
      if (len > 0)
      {
        if (trimmedName[0] != BacktickQuoteChar || trimmedName[len - 1] != BacktickQuoteChar)
          if (trimmedName[0] != DoubleQuoteChar || trimmedName[len - 1] != DoubleQuoteChar)
          {
            // Any lower-case letter forces quoting. For example, MyTable returns true, while
            // MY_TABLE returns false unless it is a keyword.
            if (trimmedName.ToUpper() != trimmedName) // lower-case letters need quoting
              return true;

            bool isNumber = true;

            for (int i = 0; i < len; i++)
            {
              ch = trimmedName[i];

              if (isNumber && !Char.IsDigit(ch))
                isNumber = false;

              // Only letters, digits, underscore and dollar are allowed unquoted; a space, dot or
              // hyphen forces quoting.
              if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '$')
                return true;
            }

            // A name made only of digits, such as 123, is quoted; a name that merely starts with a
            // digit, such as 1A, is not.
            if (isNumber)
              return true;
          }
      }

      return false;
    }

    public static bool IsQuoted(string Name)
    {
      if (Name == null)
        return false;
      int len = Name.Length;
      // Only double quotes count here, and the length must exceed two, so two double quotes alone
      // are not treated as quoted.
      return len > 2 && Name[0] == DoubleQuoteChar && Name[len - 1] == DoubleQuoteChar;
    }


    /// <summary>
    /// Quotes name if it is needed.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string QuoteIdentifier(string name)
    {
      return QuoteIfNeeded(name, true);
    }


    /// <summary>
    /// Quotes name if it is needed.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="checkKeywords"></param>
    /// <returns></returns>
    public static string QuoteIfNeeded(string name, bool checkKeywords)
    {
      // Null and empty names are returned unchanged rather than rejected.
      if (name == null || name.Length == 0)
        return name;

      // The name is wrapped in double quotes as it is; for example, my table becomes "my table".
      if (NeedsQuoting(name, checkKeywords))
        return DoubleQuoteChar + name + DoubleQuoteChar;

      return name;
    }

    /// <summary>
    /// Unquotes name.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string Unquote(string name)
    {
      if (name == null || name.Length == 0)
        return name;

      int len = name.Length - 1;

      // A single quote character of either kind unquotes to the empty string.
      if (len == 0 && (name[0] == BacktickQuoteChar || name[0] == DoubleQuoteChar))
        return EmptyString;

      // Only one outer pair of matching quotes is removed, and doubled quotes inside are left as
      // they are. Two double quotes become the empty string. A mismatched pair, such as a backtick
      // and a double quote, leaves the name unchanged.
      if (name[0] == BacktickQuoteChar && name[len] == BacktickQuoteChar)
      {
        name = name.Remove(len, 1);
        name = name.Remove(0, 1);

        return name;
      }

      if (name[0] == DoubleQuoteChar && name[len] == DoubleQuoteChar)
      {
        name = name.Remove(len, 1);
        name = name.Remove(0, 1);

        return name;
      }

      return name;
    }

    internal static string FeedbackUrl
    {
      get { return "https://www.vendor.example/dotconnect/db2//feedback.html?pn=dotConnect+for+DB2&pv=4.1.10.0&pe=Professional&pt=yes&pp=NET2&s=2"; }
    }

    internal static string FormatVersion(string version)
    {
      if (version == null)
        throw new ArgumentNullException("version");

      int pos = 0;
      // pos is passed by reference and stepped past one separator character between the three
      // reads. Assuming each read consumes one number, 9.7.2 gives 09.07.02. The "00" format pads
      // to at least two digits and leaves 123 as 123. A null version throws.
      int major = CommonUtils.ParseInt(version, ref pos);
      pos++;
      int minor = CommonUtils.ParseInt(version, ref pos);
      pos++;
      int build = CommonUtils.ParseInt(version, ref pos);
      return major.ToString("00") + "." + minor.ToString("00") + "." + build.ToString("00");
    }

    internal static DataTable SortTable(DataTable dataTable, string SortExpression)
    {
      // The source table is left unchanged; the view only supplies the sorted row order.
      DataView dvTemp = new DataView(dataTable);
      dvTemp.Sort = SortExpression;

      // Initializes reference table.
      DataTable tblNew = dataTable.Clone();

      // Clone copies the schema without rows, and the rows are then copied in view order. The
      // result is sorted and holds its own rows, separate from the source.
      DataRow[] arrRefRows = new DataRow[dvTemp.Count];

      // Table initialization.
      for (int i = 0; i < dvTemp.Count; i++)
        arrRefRows[i] = dvTemp[i].Row;

      CopyRows(tblNew, arrRefRows);

      return tblNew;
    }

    internal static DataColumn CloneColumn(DataColumn sourceColumn)
    {
      // The new column belongs to no table. Only the listed properties are copied; any others keep
      // their defaults.
      DataColumn column = new DataColumn();
      column.AllowDBNull = sourceColumn.AllowDBNull;
      column.AutoIncrement = sourceColumn.AutoIncrement;
      column.AutoIncrementSeed = sourceColumn.AutoIncrementSeed;
      column.AutoIncrementStep = sourceColumn.AutoIncrementStep;
      column.Caption = sourceColumn.Caption;
      column.ColumnMapping = sourceColumn.ColumnMapping;
      column.ColumnName = sourceColumn.ColumnName;
      column.DataType = sourceColumn.DataType;
      column.DateTimeMode = sourceColumn.DateTimeMode;
      column.DefaultValue = sourceColumn.DefaultValue;
      column.Expression = sourceColumn.Expression;
      column.MaxLength = sourceColumn.MaxLength;
      column.Namespace = sourceColumn.Namespace;
      column.Prefix = sourceColumn.Prefix;
      column.ReadOnly = sourceColumn.ReadOnly;
      column.Unique = sourceColumn.Unique;

      return column;
    }

    internal static void CopyRows(DataTable dataTable, ICollection rows)
    {
      foreach (DataRow sourceRow in rows)
      {
        // Each new row gets a copy of the source values and is added as new, so its state is Added
        // whatever the source row's state was.
        DataRow row = dataTable.NewRow();
        row.ItemArray = sourceRow.ItemArray;
        dataTable.Rows.Add(row);
      }
    }

    internal static void FilterTable(ref DataTable dataTable, string filterExpression)
    {
      // A null filter leaves the caller's table untouched. Otherwise the ref argument is replaced
      // by a new table holding only the matching rows, and the original table is not modified.
      if (filterExpression != null)
      {
        DataView dataView = new DataView(dataTable);
        dataView.RowFilter = filterExpression;

        dataTable = dataTable.Clone();

        DataRow[] refRows = new DataRow[dataView.Count];
        for (int i = 0; i < dataView.Count; i++)
        {
          refRows[i] = dataView[i].Row;
        }
        CopyRows(dataTable, refRows);
      }
    }


    internal static string QuoteString(string prmText)
    {
      // Embedded double quotes are doubled before wrapping; for example, a"b becomes "a""b".
      string res = prmText.Replace("\"", "\"\"");
      return "\"" + res + "\"";
    }

    internal string UnescapeDoubleQuoted(string name)
    {
      if (string.IsNullOrEmpty(name))
        return name;

      // IsQuoted requires more than two characters, so a bare pair of double quotes is returned
      // unchanged. For a quoted name the outer pair is dropped and doubled quotes collapse, so
      // "a""b" becomes a"b.
      if (IsQuoted(name))
      {
        name = name.Substring(1, name.Length - 2);
        name = name.Replace("\"\"", "\"");
        return name;
      }

      return name;
    }

    internal static Hashtable CreateHashtable()
    {
      return CommonUtils.CaseInsensitiveHashtable(true);
    }

    internal static SortedList CreateSortedList()
    {
      // Keys compare under the invariant culture ignoring case, so ORDERS and orders share one
      // entry.
      IComparer caseInsensitiveComparer = StringComparer.InvariantCultureIgnoreCase;
      return new System.Collections.SortedList(caseInsensitiveComparer);
    }

    internal static bool IsLargeObjectType(string typeName)
    {
      // Matching ignores case through invariant upper case, and a null typeName fails at ToUpper.
      // GRAPHIC is also listed in IsFixedLengthType, so it counts as both.
      string typeNameUpper = typeName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      switch (typeNameUpper)
      {
        case "BLOB":
        case "CLOB":
        case "XML":
        case "DBCLOB":
        case "GRAPHIC":
        case "VARGRAPHIC":
        case "LONG VARCHAR FOR BIT DATA":
        case "LONG VARCHAR":
        case "LONG VARGRAPHIC":
        case "LONG VARBINARY":
          return true;
        default:
          return false;
      }
    }

    internal static bool IsFixedLengthType(string typeName)
    {
      string typeNameUpper = typeName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      switch (typeNameUpper)
      {
        case "CHAR":
        case "BINARY":
        case "GRAPHIC":
          return true;
        default:
          return false;
      }
    }

    internal static ArrayList GetServerNames()
    {
      // The cache is filled under the lock on the first call, and later calls return it without
      // querying. If no data sources are found, the cache stays empty and the next call queries
      // again.
      lock (service.SyncRoot)
        if (service.Count == 0)
        {
          DataTable dataSources = DatabaseHelper.GetDataSources();
          ArrayList servers = new ArrayList(dataSources.Rows.Count);
          foreach (DataRow dataRow in dataSources.Rows)
          {
            string serverName = dataRow["ServerName"] as string;
            // Rows without a server name are listed as localhost, and duplicates are dropped
            // before sorting.
            if (CommonUtils.IsNullOrEmpty(serverName))
              serverName = "localhost";

            if (!servers.Contains(serverName))
              servers.Add(serverName);
          }
          servers.Sort();
          service = servers;
        }

      // The flag is set even when no servers were found, so IsServerListLoaded reports that a
      // lookup ran, not that any names exist.
      serverRegistred = true;
      // The cached list itself is returned, so any change a caller makes is seen by later calls.
      return service;
    }

    internal static List<string> GetDatabaseNames(string serverName)
    {
      // A null or empty server means localhost, matching how rows with no server name are labelled
      // below. Nothing is cached here.
      if (CommonUtils.IsNullOrEmpty(serverName))
        serverName = "localhost";
      DataTable dataSources = DatabaseHelper.GetDataSources(serverName, null, null);
      List<string> databases = new List<string>();
      foreach (DataRow dataRow in dataSources.Rows)
      {
        string server = dataRow["ServerName"] as string;
        if (CommonUtils.IsNullOrEmpty(server))
          server = "localhost";

        // Server names are compared ignoring case under the current culture. Only matching rows
        // contribute database names, which are deduplicated and then sorted.
        if (string.Equals(server, serverName, StringComparison.CurrentCultureIgnoreCase))
        {
          string db = dataRow["DatabaseName"] as string;
          if (!databases.Contains(db))
            databases.Add(db);
        }
      }
      databases.Sort();
      return databases;
    }

    internal static bool IsServerListLoaded
    {
      get
      {
        return serverRegistred;
      }
    }

    internal static List<string> GetSchemaNames(DB2Connection connection)
    {
      List<string> strs = new List<string>();
      List<string> result;

      // AS and DB2 each have their own catalog query, while Classic and an unknown or empty server
      // type both use SYSCAT.SCHEMATA. The AS and Classic queries drop schemas starting with SYS;
      // the DB2 query lists every table creator.
      SQLDialectType dialectType = ParseServerType(connection.ServerType);

      using (IDbCommand cmd = connection.CreateCommand())
      {
        if (dialectType == SQLDialectType.AS)
          cmd.CommandText = "SELECT SCHEMA_NAME " +
                             "FROM QSYS2.SYSSCHEMAS " +
                             "WHERE SCHEMA_CREATOR IS NOT NULL AND SCHEMA_NAME NOT LIKE 'SYS%' " +
                             "ORDER BY 1";
        else if (dialectType == SQLDialectType.DB2)
          cmd.CommandText = "SELECT DISTINCT CREATOR FROM SYSIBM.SYSTABLES ORDER BY 1";
        else
          cmd.CommandText = "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE DEFINERTYPE = 'U' AND SCHEMANAME NOT LIKE 'SYS%' ORDER BY 1";

        using (IDataReader reader = cmd.ExecuteReader())
        {
          // Trailing blanks are trimmed from each schema name; leading ones are kept.
          while (reader.Read())
            strs.Add(reader.GetString(0).TrimEnd());
        }

        result = strs;
      }
      return result;
    }

    internal static string GetCurrentSchema(DB2Connection connection)
    {
      using (IDbCommand cmd = connection.CreateCommand())
      {
        // SYSIBM.SYSDUMMY1 supplies the single row from which the special register is selected. A
        // null or DBNull result becomes an empty string through Convert.ToString before trimming.
        cmd.CommandText = "SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1";

        string s = Convert.ToString(cmd.ExecuteScalar());
        return s.TrimEnd();
      }
    }

    internal static void GetTableNames(IDbConnection connection, IList list, bool fullNames)
    {
      // The list is cleared first, so a null connection yields an empty list. A non-null
      // connection must be a DB2Connection or the cast throws.
      list.Clear();
      if (connection != null)
      {
        SQLDialectType dialectType = ParseServerType(((DB2Connection)connection).ServerType);
        string commandText;
        // With fullNames, tables and views from every schema except the listed system schemas are
        // returned, ordered by schema and name. Without it, only the current schema's tables and
        // views are returned, ordered by name.
        if (dialectType == SQLDialectType.AS)
        {
          if (fullNames)
            commandText = "SELECT TABLE_SCHEMA, TABLE_NAME \r\n" +
                          "          FROM QSYS2.SYSTABLES\r\n" +
                          "          WHERE (TABLE_TYPE = 'T' OR TABLE_TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')\r\n" +
                          "          ORDER BY TABLE_SCHEMA, TABLE_NAME";
          else
            commandText = "SELECT TABLE_SCHEMA, TABLE_NAME \r\n" +
                          "          FROM QSYS2.SYSTABLES\r\n" +
                          "          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')\r\n" +
                          "          ORDER BY TABLE_NAME";
        }
        else if (dialectType == SQLDialectType.DB2)
        {
          if (fullNames)
            commandText = "SELECT CREATOR, NAME\r\n" +
                          "          FROM SYSIBM.SYSTABLES\r\n" +
                          "          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n" +
                          "          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')\r\n" +
                          "          ORDER BY CREATOR, NAME";
          else
            commandText = "SELECT CREATOR, NAME\r\n" +
                          "          FROM SYSIBM.SYSTABLES\r\n" +
                          "          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA\r\n" +
                          "          ORDER BY NAME";
        }
        else
        {
          if (fullNames)
            commandText = "SELECT TABSCHEMA, TABNAME \r\n" +
                          "          FROM SYSCAT.TABLES\r\n" +
                          "          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n" +
                          "          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n" +
                          "          ORDER BY TABSCHEMA, TABNAME";
          else
            commandText = "SELECT TABSCHEMA, TABNAME\r\n" +
                          "          FROM SYSCAT.TABLES\r\n" +
                          "          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA\r\n" +
                          "          ORDER BY TABNAME";
        }

        DB2Command cmd = new DB2Command(commandText, (DB2Connection)connection);

        using (DB2DataReader reader = cmd.ExecuteDb2Reader())
          while (reader.Read())
          {
            // Only the schema is trimmed of spaces, and each part goes through QuoteIdentifier. A
            // blank-padded schema ADMIN and a table orders give ADMIN."orders", provided ADMIN is
            // not a keyword.
            string schema = reader.GetString(0).Trim(' ');
            string name = reader.GetString(1);
            if (fullNames)
              list.Add(QuoteIdentifier(schema) + "." + QuoteIdentifier(name));
            else
              list.Add(QuoteIdentifier(name));
          }
      }
    }

    internal static void GetRoutineNames(IDbConnection connection, IList list, bool fullNames)
    {
      list.Clear();
      if (connection != null)
      {
        SQLDialectType dialectType = ParseServerType(((DB2Connection)connection).ServerType);
        string commandText;
        if (dialectType == SQLDialectType.AS)
        {
          if (fullNames)
            commandText = @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
                  ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME";
          else
            commandText = @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA = CURRENT SCHEMA
                  ORDER BY SPECIFIC_NAME";
        }
        else if (dialectType == SQLDialectType.DB2)
        {
          if (fullNames)
            commandText = @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
                  ORDER BY SCHEMA, NAME";
          else
            commandText = @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA = CURRENT SCHEMA
                  ORDER BY NAME";
        }
        else
        {
          if (fullNames)
            commandText = @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
                  ORDER BY ROUTINESCHEMA, ROUTINENAME, ROUTINEID";
          else
            commandText = @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA = CURRENT SCHEMA
                  ORDER BY ROUTINENAME, ROUTINEID";
        }

        DB2Command cmd = new DB2Command(commandText, (DB2Connection)connection);

        using (DB2DataReader reader = cmd.ExecuteDb2Reader())
          while (reader.Read())
          {
            string schema = reader.GetString(0).Trim(' ');
            string name = reader.GetString(1);
            string fullName;
            if (fullNames)
              fullName = QuoteIdentifier(schema) + "." + QuoteIdentifier(name);
            else
              fullName = QuoteIdentifier(name);

            // The same quoted name can come back more than once, for example several routines
            // sharing one ROUTINENAME in the Classic query, so duplicates are skipped. The
            // fullNames and current-schema choice works as in GetTableNames.
            if (!list.Contains(fullName))
              list.Add(fullName);
          }
      }
    }

    /// <summary>
    /// Devides fully named database object to its parts.
    /// If there is no schema quolifier then returns <c>defaultSchemaName</c> parameter as schema for the object
    /// </summary>

    internal static void SplitName(string name, string defaultSchemaName, out string schemaName, out string objectName)
    {
      // Null or empty input throws ArgumentException rather than returning empty parts.
      if (name == null || name.Length == 0)
        throw new ArgumentException("name");

      int len = name.Length;
      char quotingDelimiter = '\0';
      int i = 0;

      // The scan toggles a quote state on each quote character and stops just past the first dot
      // found outside quotes, marking it with the state 's'. Dots inside quotes stay part of a
      // name part.
      while (i < len && quotingDelimiter != 's')
      {
        char ch = name[i];

        switch (ch)
        {
          case '"':
            quotingDelimiter = quotingDelimiter == '"' ? '\0' : '"';
            break;
          case '`':
            quotingDelimiter = quotingDelimiter == '`' ? '\0' : '`';
            break;
          case '.':
            if (quotingDelimiter == '\0')
              quotingDelimiter = 's';
            break;
        }

        ++i;
      }

      // i below the length means such a dot was found with text after it. For "My.Sch".TBL the dot
      // at index 8 leaves i at 9, giving My.Sch and TBL after unquoting. A trailing dot, as in A.,
      // leaves i equal to the length, so the whole string becomes the object name.
      if (i != name.Length)
      {
        schemaName = name.Substring(0, i - 1);
        objectName = name.Substring(i, name.Length - i);
      }
      else
      {
        schemaName = null;
        objectName = name;
      }

      schemaName = Unquote(schemaName);
      objectName = Unquote(objectName);

      // A missing schema, or an empty one as in .TBL, falls back to defaultSchemaName, which may
      // itself be null.
      if (schemaName == null || schemaName.Length == 0)
        schemaName = defaultSchemaName;
    }

    internal static SQLDialectType ParseServerType(string serverType)
    {
      if (string.IsNullOrEmpty(serverType))
        return SQLDialectType.None;

      // Matching ignores case. Null or empty gives None, and any value other than DB2 or AS gives
      // Classic.
      switch (serverType.ToUpperInvariant())
      {
        case "DB2":
          return SQLDialectType.DB2;
        case "AS":
          return SQLDialectType.AS;
        default:
          return SQLDialectType.Classic;
      }
    }

    /// <summary>
    /// This process-wide cache of server names is filled by GetServerNames, which replaces the
    /// whole list rather than appending to it.
    /// </summary>
    private static ArrayList service = new ArrayList();
    /// <summary>
    /// Set by the first GetServerNames call and never reset.
    /// </summary>
    private static bool serverRegistred = false;
  }
}
