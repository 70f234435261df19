/*
 * Static helpers for the DB2 provider that decide when identifiers need double quotes and add or
 * strip them, split schema-qualified names, copy, sort and filter DataTables, and classify DB2
 * type names. They also query a connection's catalog for schema, table and routine names. The
 * catalog helpers first turn the connection's ServerType string into a DB2ServerType with
 * ParseServerType, then choose among QSYS2, SYSIBM and SYSCAT queries by that value. Names read
 * back pass through QuoteIfNeed so they can be pasted into SQL. Server and database names come
 * from DB2DataSourceEnumerator, and server names are cached in a shared static list guarded by a
 * lock.
 */
namespace Devart.Data.DB2
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Globalization;

  public class DB2Utils
  {
    internal const string ProductName = "dotConnect for DB2";
    internal const string FullProductName = "Devart dotConnect for DB2";
    internal const string ProductGuid = "4A02248E-E2A5-4130-A843-2420DF04EBCD";
    internal const string NamespaceName = "Devart.Data.DB2";
    internal const string EmptyString = "";

    internal const string ScanningMessage = "Scanning the network...";

    public static bool NeedQuote(string name)
    {
      return NeedQuote(name, true);
    }

    /// <summary>
    /// Returns false for a name already wrapped in matching backticks or double quotes. Returns
    /// true for leading or trailing white space, for a keyword when checkKeywords is set, for any
    /// lower-case letter, for any character other than a letter, digit, underscore or dollar, and
    /// for a name made only of digits. For example, MyTable and EMP NAME need quotes, EMP_1 does
    /// not, and 123 does.
    /// </summary>
    public static bool NeedQuote(string name, bool checkKeywords)
    {
      if (name == null)
        throw new ArgumentNullException("name");

      int num1 = name.Length;
      if (num1 > 2)
      {
        char ch = name[0];
        if (ch == '`' && name[num1 - 1] == '`' || ch == '"' && name[num1 - 1] == '"')
          return false;
      }

      char ch1 = '`';
      char ch2 = '"';
      char ch3 = char.MinValue;
      string str = name.Trim();
      // A trimmed text that differs from the input means surrounding white space, which is kept
      // only inside quotes.
      if (str != name)
        return true;

      if (checkKeywords && Db2LexerTables.KeywordTokens[str.ToUpper()] != null)
        return true;
      
      num1 = str.Length;
      // The second and third tests catch two-character quoted names such as an empty pair of
      // double quotes, which the length check above lets through.
      if (num1 > 0 && (str[0] != ch1 || str[num1 - 1] != ch1) && (str[0] != ch2 || str[num1 - 1] != ch2))
      {
        // Unquoted DB2 identifiers are folded to upper case, so any lower-case character would be
        // lost without quotes.
        if (str.ToUpper() != str)
          return true;

        // The flag stays true only while every character seen so far is a digit.
        bool flag = true;

        for (int index = 0; index < num1; ++index)
        {
          ch3 = str[index];

          if (flag && !char.IsDigit(ch3))
            flag = false;

          if (!char.IsLetterOrDigit(ch3) && ch3 != '_' && ch3 != '$')
            return true;
        }

        if (flag)
          return true;
      }
      
      return false;
    }

    /// <summary>
    /// Only double quotes count, and there must be at least one character between them, so a bare
    /// pair "" is not reported as quoted.
    /// </summary>
    public static bool IsQuoted(string name)
    {
      if (name == null)
        return false;

      int num = name.Length;
      if (num > 2 && name[0] == '"' && name[num - 1] == '"')
        return true;

      return false;
    }

    public static string QuoteIfNeed(string name)
    {
      return QuoteIfNeed(name, true);
    }

    /// <summary>
    /// Wraps the name in double quotes without doubling any quotes inside it. Null and empty names
    /// come back unchanged.
    /// </summary>
    public static string QuoteIfNeed(string name, bool checkKeywords)
    {
      if (name != null && name.Length != 0 && NeedQuote(name, checkKeywords))
        return "\"" + name + "\"";

      return name;
    }

    /// <summary>
    /// Strips one matching pair of backticks or double quotes from the ends and leaves doubled
    /// quotes inside untouched. A lone quote character matches itself as both first and last, so it
    /// becomes an empty string.
    /// </summary>
    public static string UnQuoteName(string name)
    {
      if (name == null || name.Length == 0)
        return name;

      int num = name.Length - 1;

      if (name[0] == '`' && name[num] == '`')
      {
        name = name.Remove(num, 1);
        if (name.Length > 0)
          name = name.Remove(0, 1);
        return name;
      }

      if (name[0] == '"' && name[num] == '"')
      {
        name = name.Remove(num, 1);
        if (name.Length > 0)
          name = name.Remove(0, 1);
        return name;
      }

      return name;
    }

    internal static string ProductFeedbackPage
    {
      get
      {
        return "https://www.vendor-feedback.example/dotconnect/db2//feedback.html?pn=" + "dotConnect+for+DB2" + "&pv=" + "4.1.10.0" + "&pe=" + "Professional" + "&pt=" + "yes" + "&pp=" + "NET2" + "&s=" + "2";
      }
    }

    /// <summary>
    /// Reads three numbers, stepping the position past one separator character between them, and
    /// pads each to at least two digits, so 9, 7 and 2 give 09.07.02.
    /// </summary>
    internal static string FormatVersion(string version)
    {
      if (version == null)
        throw new ArgumentNullException("version");
      int currentPos = 0;
      int num1 = Devart.Common.Utils.TryParseInt(version, ref currentPos);
      ++currentPos;
      int num2 = Devart.Common.Utils.TryParseInt(version, ref currentPos);
      ++currentPos;
      int num3 = Devart.Common.Utils.TryParseInt(version, ref currentPos);
      return num1.ToString("00") + "." + num2.ToString("00") + "." + num3.ToString("00");
    }

    /// <summary>
    /// Returns a new table with the same schema, holding copies of the rows in the order given by
    /// the DataView sort expression. The source table itself is not reordered.
    /// </summary>
    internal static DataTable SortDataTable(DataTable table, string sort)
    {
      DataView dataView = new DataView(table);
      dataView.Sort = sort;
      DataTable dataTable = table.Clone();
      DataRow[] dataRowArray = new DataRow[dataView.Count];

      for (int index = 0; index < dataView.Count; ++index)
        dataRowArray[index] = dataView[index].Row;

      CopyRows(dataTable, dataRowArray);

      return dataTable;
    }

    /// <summary>
    /// Copies the column's settings into a new column that belongs to no table, so it can be added
    /// to another table.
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
        Unique = column.Unique,
      };
    }

    /// <summary>
    /// Values move by ItemArray, so the target needs the source rows' column count and compatible
    /// types. Each copy is added as a new row.
    /// </summary>
    internal static void CopyRows(DataTable table, ICollection rows)
    {
      foreach (DataRow dataRow1 in rows)
      {
        DataRow dataRow2 = table.NewRow();
        dataRow2.ItemArray = dataRow1.ItemArray;
        table.Rows.Add(dataRow2);
      }
    }

    /// <summary>
    /// Replaces the caller's table reference with a filtered copy. A null filter leaves the
    /// reference untouched, and the original table is not modified.
    /// </summary>
    internal static void FilterTable(ref DataTable table, string filter)
    {
      if (filter == null)
        return;

      DataView dataView = new DataView(table);
      dataView.RowFilter = filter;
      table = table.Clone();
      DataRow[] dataRowArray = new DataRow[dataView.Count];

      for (int index = 0; index < dataView.Count; ++index)
        dataRowArray[index] = dataView[index].Row;

      CopyRows(table, dataRowArray);
    }

    /// <summary>
    /// Doubles embedded quotes before wrapping, so a"b becomes "a""b". UnescapeQuotedValue reverses
    /// this.
    /// </summary>
    internal static string EscapeAndQuote(string value)
    {
      string str = value.Replace("\"", "\"\"");
      return "\"" + str + "\"";
    }

    internal string UnescapeQuotedValue(string value)
    {
      if (string.IsNullOrEmpty(value))
        return value;

      // The empty pair is tested separately because IsQuoted rejects it. For example, "a""b"
      // becomes a"b and "" becomes an empty string.
      if (IsQuoted(value) || value == "\"\"")
      {
        value = value.Substring(1, value.Length - 2);
        value = value.Replace("\"\"", "\"");
        return value;
      }
      
      return value;
    }

    internal static Hashtable CreateCaseInsensitiveHashtable()
    {
      return Devart.Common.Utils.CreateHashtable(true);
    }

    internal static SortedList CreateCaseInsensitiveSortedList()
    {
      return new SortedList(StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Upper-cases the name invariantly, so letter case in the type name does not matter. GRAPHIC
    /// is also listed by IsFixedWidthType.
    /// </summary>
    internal static bool IsLobType(string typeName)
    {
      switch (typeName.ToUpper(CultureInfo.InvariantCulture))
      {
        case "LONG VARCHAR FOR BIT DATA":
        case "LONG VARCHAR":
        case "LONG VARGRAPHIC":
        case "LONG VARBINARY":
        case "BLOB":
        case "DBCLOB":
        case "CLOB":
        case "VARGRAPHIC":
        case "GRAPHIC":
        case "XML":
          return true;
        default:
          return false;
      }
    }

    internal static bool IsFixedWidthType(string typeName)
    {
      switch (typeName.ToUpper(CultureInfo.InvariantCulture))
      {
        case "GRAPHIC":
        case "CHAR":
        case "BINARY":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Shared cache of server names filled by GetDataSourceNames. Its SyncRoot also serializes the
    /// fill.
    /// </summary>
    private static ArrayList dataSourceNames = new ArrayList();
    /// <summary>
    /// Set after any call to GetDataSourceNames, including one whose enumeration found no servers.
    /// </summary>
    private static bool dataSourcesObtained = false;

    /// <summary>
    /// Enumerates servers only while the cache is empty, so an empty result is retried on the next
    /// call. Blank names become localhost, and duplicates are dropped before sorting. The cached
    /// list itself is returned, so changes a caller makes are seen by later callers.
    /// </summary>
    internal static ArrayList GetDataSourceNames()
    {
      lock (dataSourceNames.SyncRoot)
      {
        if (dataSourceNames.Count == 0)
        {
          DataTable dataSources = ((DbDataSourceEnumerator) DB2DataSourceEnumerator.Instance).GetDataSources();
          ArrayList arrayList = new ArrayList(dataSources.Rows.Count);

          foreach (DataRow dataRow in dataSources.Rows)
          {
            string str = dataRow["ServerName"] as string;
            
            if (Devart.Common.Utils.IsEmpty(str))
              str = "localhost";

            if (!arrayList.Contains(str))
              arrayList.Add(str);
          }

          arrayList.Sort();
          // The sorted names are added to the cached list in place, so every caller locks the same
          // list.
          dataSourceNames.AddRange(arrayList);
        }
      }

      dataSourcesObtained = true;

      return dataSourceNames;
    }

    /// <summary>
    /// Not cached: each call enumerates again for the given server. It keeps only rows whose server
    /// name matches ignoring case, treating blank names on either side as localhost, then
    /// de-duplicates and sorts the database names.
    /// </summary>
    internal static List<string> GetDatabaseNames(string serverName)
    {
      if (Devart.Common.Utils.IsEmpty(serverName))
        serverName = "localhost";

      DataTable dataSources1 = DB2DataSourceEnumerator.Instance.GetDataSources(serverName, null, null);
      List<string> availableDatabases = new List<string>();

      foreach (DataRow dataRow in dataSources1.Rows)
      {
        string str = dataRow["ServerName"] as string;
        
        if (Devart.Common.Utils.IsEmpty(str))
          str = "localhost";

        if (string.Equals(str, serverName, StringComparison.CurrentCultureIgnoreCase))
        {
          string DatabaseName = dataRow["DatabaseName"] as string;

          if (!availableDatabases.Contains(DatabaseName))
            availableDatabases.Add(DatabaseName);
        }
      }

      availableDatabases.Sort();

      return availableDatabases;
    }

    internal static bool DataSourcesObtained
    {
      get { return dataSourcesObtained; }
    }

    /// <summary>
    /// DB2ServerType.c reads QSYS2.SYSSCHEMAS, and DB2ServerType.Read reads creators from
    /// SYSIBM.SYSTABLES. Every other value, including Default for an empty ServerType, reads
    /// SYSCAT.SCHEMATA. The first and last queries exclude names starting with SYS.
    /// </summary>
    internal static List<string> GetSchemaNames(DB2Connection connection)
    {
      List<string> availableSchemas = new List<string>();
      DB2ServerType serverVersion1 = ParseServerType(connection.ServerType);

      using (IDbCommand con = connection.CreateCommand())
      {
        string cText;

        if (serverVersion1 == DB2ServerType.c)
          cText = "SELECT SCHEMA_NAME FROM QSYS2.SYSSCHEMAS WHERE SCHEMA_CREATOR IS NOT NULL AND SCHEMA_NAME NOT LIKE 'SYS%' ORDER BY 1";
        else if (serverVersion1 == DB2ServerType.Read)
          cText = "SELECT DISTINCT CREATOR FROM SYSIBM.SYSTABLES ORDER BY 1";
        else
          cText = "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE DEFINERTYPE = 'U' AND SCHEMANAME NOT LIKE 'SYS%' ORDER BY 1";
        
        con.CommandText = cText;

        using (IDataReader dataReader = con.ExecuteReader())
        {
          // Trailing blanks are trimmed from each name, since catalog values can come back padded.
          while (dataReader.Read())
            availableSchemas.Add(dataReader.GetString(0).TrimEnd());
        }
      }

      return availableSchemas;
    }

    /// <summary>
    /// Convert.ToString turns a null or DBNull result into an empty string, so an unset schema
    /// yields an empty string rather than an exception.
    /// </summary>
    internal static string GetCurrentSchema(DB2Connection connection)
    {
      using (IDbCommand dbCommand = connection.CreateCommand())
      {
        dbCommand.CommandText = "SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1";
        return Convert.ToString(dbCommand.ExecuteScalar()).TrimEnd();
      }
    }

    /// <summary>
    /// Clears the list first, so a null connection leaves it empty. The connection must be a
    /// DB2Connection. With allSchemas, each entry is schema.table with both parts quoted as needed;
    /// for example, SALES and Orders give SALES."Orders" if SALES is not a keyword. Otherwise only
    /// the names of tables and views in the current schema are added.
    /// </summary>
    internal static void FillTableNames(
      IDbConnection connection,
      IList list,
      bool allSchemas)
    {
      list.Clear();
      if (connection != null)
      {
        DB2ServerType serverVersion1 = ParseServerType(((DB2Connection) connection).ServerType);
        
        string cText;

        if (serverVersion1 == DB2ServerType.c)
        {
          if (allSchemas)
            cText = "SELECT TABLE_SCHEMA, TABLE_NAME \r\n          FROM QSYS2.SYSTABLES\r\n          WHERE (TABLE_TYPE = 'T' OR TABLE_TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')\r\n          ORDER BY TABLE_SCHEMA, TABLE_NAME";
          else
            cText = "SELECT TABLE_SCHEMA, TABLE_NAME \r\n          FROM QSYS2.SYSTABLES\r\n          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')\r\n          ORDER BY TABLE_NAME";
        }
        else if (serverVersion1 == DB2ServerType.Read)
        {
          if (allSchemas)
            cText = "SELECT CREATOR, NAME\r\n          FROM SYSIBM.SYSTABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')\r\n          ORDER BY CREATOR, NAME";
          else
            cText = "SELECT CREATOR, NAME\r\n          FROM SYSIBM.SYSTABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA\r\n          ORDER BY NAME";
        }
        else if (allSchemas)
          cText = "SELECT TABSCHEMA, TABNAME \r\n          FROM SYSCAT.TABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n          ORDER BY TABSCHEMA, TABNAME";
        else
          cText = "SELECT TABSCHEMA, TABNAME\r\n          FROM SYSCAT.TABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA\r\n          ORDER BY TABNAME";

        using (DB2Command command = new DB2Command(cText, (DB2Connection) connection))
        using (DB2DataReader dataReader = command.ExecuteReader())
        {
          while (dataReader.Read())
          {
            // Only the schema column is trimmed of spaces; the object name is used as read.
            string index = dataReader.GetString(0).Trim(' ');
            string str = dataReader.GetString(1);
            if (allSchemas)
              list.Add(DB2Utils.QuoteIfNeed(index) + "." + DB2Utils.QuoteIfNeed(str));
            else
              list.Add(DB2Utils.QuoteIfNeed(str));
          }
        }
      }
    }

    /// <summary>
    /// Follows the same flow as FillTableNames but for functions and procedures. Each resulting
    /// text is added only once, since several catalog rows may produce the same string.
    /// </summary>
    internal static void FillRoutineNames(
      IDbConnection connection,
      IList list,
      bool allSchemas)
    {
      list.Clear();
      if (connection != null)
      {
        DB2ServerType serverVersion1 = ParseServerType(((DB2Connection) connection).ServerType);

        string cText;

        if (serverVersion1 == DB2ServerType.c)
        {
          if (allSchemas)
            cText = "SELECT\r\n                  SPECIFIC_SCHEMA,\r\n                  SPECIFIC_NAME\r\n                  FROM QSYS2.SYSROUTINES\r\n                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND SPECIFIC_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')\r\n                  ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME";
          else
            cText = "SELECT\r\n                  SPECIFIC_SCHEMA,\r\n                  SPECIFIC_NAME\r\n                  FROM QSYS2.SYSROUTINES\r\n                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND SPECIFIC_SCHEMA = CURRENT SCHEMA\r\n                  ORDER BY SPECIFIC_NAME";
        }
        else if (serverVersion1 == DB2ServerType.Read)
        {
          if (allSchemas)
            cText = "SELECT\r\n                  SCHEMA,\r\n                  ENAME\r\n                  FROM SYSIBM.SYSROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))\r\n                  AND SCHEMA NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')\r\n                  ORDER BY SCHEMA, NAME";
          else
            cText = "SELECT\r\n                  SCHEMA,\r\n                  ENAME\r\n                  FROM SYSIBM.SYSROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))\r\n                  AND SCHEMA = CURRENT SCHEMA\r\n                  ORDER BY NAME";
        }
        else if (allSchemas)
          cText = "SELECT\r\n                  ROUTINESCHEMA,\r\n                  ROUTINENAME\r\n                  FROM SYSCAT.ROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND ROUTINESCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n                  ORDER BY ROUTINESCHEMA, ROUTINENAME, ROUTINEID";
        else
          cText = "SELECT\r\n                  ROUTINESCHEMA,\r\n                  ROUTINENAME\r\n                  FROM SYSCAT.ROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND ROUTINESCHEMA = CURRENT SCHEMA\r\n                  ORDER BY ROUTINENAME, ROUTINEID";

        using (DB2Command command = new DB2Command(cText, (DB2Connection) connection))
        using (DB2DataReader dataReader = command.ExecuteReader())
        {
          while (dataReader.Read())
          {
            string index = dataReader.GetString(0).Trim(' ');
            string str1 = dataReader.GetString(1);
            string str2;
            if (allSchemas)
              str2 = DB2Utils.QuoteIfNeed(index) + "." + DB2Utils.QuoteIfNeed(str1);
            else
              str2 = DB2Utils.QuoteIfNeed(str1);
            if (!list.Contains(str2))
              list.Add(str2);
          }
        }
      }
    }

    /// <summary>
    /// Scans for the first dot outside double quotes or backticks. ch1 holds the scan state:
    /// char.MinValue outside quotes, the open quote character inside one, and 's' once the
    /// separator is found, which ends the loop with index one past the dot. Both parts are then
    /// unquoted, and an empty or missing schema falls back to defaultSchema. For example,
    /// "MY.SCH".T1 gives MY.SCH and T1, while EMP gives defaultSchema and EMP.
    /// </summary>
    internal static void SplitQualifiedName(
      string name,
      string defaultSchema,
      out string schema,
      out string objectName)
    {
      if (name == null || name.Length == 0)
        throw new ArgumentException("name");

      int length = name.Length;
      char ch1 = char.MinValue;
      int index = 0;
      while (index < length && ch1 != 's')
      {
        char ch2 = name[index];
        switch (ch2)
        {
          case '"':
            ch1 = ch1 == '"' ? char.MinValue : '"';
            break;
          case '.':
            if (ch1 == char.MinValue)
            {
              ch1 = 's';
              break;
            }
            break;
          default:
            if (ch2 == '`')
            {
              ch1 = ch1 == '`' ? char.MinValue : '`';
              break;
            }
            break;
        }
        ++index;
      }

      if (ch1 == 's')
      {
        // index - 1 leaves out the dot. Everything after it, including further dots, becomes the
        // object name, so A.B.C gives schema A and object B.C.
        schema = name.Substring(0, index - 1);
        objectName = name.Substring(index, name.Length - index);
      }
      else
      {
        schema = null;
        objectName = name;
      }

      schema = DB2Utils.UnQuoteName(schema);
      objectName = DB2Utils.UnQuoteName(objectName);

      if (schema == null || schema.Length == 0)
        schema = defaultSchema;
    }

    /// <summary>
    /// Matching ignores case: DB2 maps to DB2ServerType.Read, AS to DB2ServerType.c, null or empty
    /// to Default, and any other text to Admin. The catalog methods treat Default and Admin alike
    /// and use the SYSCAT queries for both.
    /// </summary>
    internal static DB2ServerType ParseServerType(string serverType)
    {
      if (string.IsNullOrEmpty(serverType))
        return DB2ServerType.Default;
      
      switch (serverType.ToUpperInvariant())
      {
        case "DB2":
          return DB2ServerType.Read;
        case "AS":
          return DB2ServerType.c;
        default:
          return DB2ServerType.Admin;
      }
    }
  }
}
