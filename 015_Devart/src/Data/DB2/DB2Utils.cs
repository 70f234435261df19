/*
 * Static helpers shared by the DB2 provider and its design tools: quoting and unquoting
 * identifiers, splitting qualified names, making sorted or filtered DataTable copies, classifying
 * type names, and running catalog queries. The catalog methods pick their SQL by the server kind
 * that ParseServerType derives from DB2Connection.ServerType, with separate branches for AS, for
 * DB2 and for everything else. Each name they return passes through QuoteIfNeed, and so through
 * NeedQuote. Server names from the data-source enumerator are cached in a static list guarded by
 * its SyncRoot, and a flag records that a lookup has run.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Collections;
namespace Devart.Data.DB2
{
    public class DB2Utils
    {
        /// <summary>
        /// Process-wide cache, filled by the first GetDataSourceNames call that finds it empty;
        /// every caller receives this same list instance.
        /// </summary>
        private static ArrayList dataSourceNames = new ArrayList();
        /// <summary>
        /// Set by GetDataSourceNames after each call and exposed through DataSourcesObtained.
        /// </summary>
        private static bool dataSourcesObtained = false;
        internal const string ProductName = "dotConnect for DB2";
        internal const string ProductDisplayName = "Devart dotConnect for DB2";
        internal const string ProductGuid = "4A02248E-E2A5-4130-A843-2420DF04EBCD";
        internal const string ProviderNamespace = "Devart.Data.DB2";
        internal const string EmptyString = "";
        internal const string ScanningMessage = "Scanning the network...";
        /// <summary>
        /// Same as the two-argument overload with the Keywords.b check turned on.
        /// </summary>
        public static bool NeedQuote(string name)
        {
            return NeedQuote(name, true);
        }

        /// <summary>
        /// Decides whether an identifier needs double quotes. A name longer than 2 characters that
        /// already starts and ends with a backtick or a double quote returns false. Otherwise it
        /// returns true for leading or trailing whitespace, a non-null Keywords.b entry for the
        /// upper-cased name, any character that upper-casing changes, any character other than a
        /// letter, a digit, '_' or '$', or a name made only of digits. Examples: EMP_NO gives
        /// false, Emp gives true, 123 gives true, " A" gives true.
        /// </summary>
        public static bool NeedQuote(string name, bool checkKeywords)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            int nameLength = name.Length;
            if (nameLength > 2)
            {
                if ((name[0] == '`' && name[nameLength - 1] == '`') || (name[0] == '"' && name[nameLength - 1] == '"'))
                    return false;
            }

            char quote1 = '`';
            char quote2 = '"';

            char ch = '\0';
            string nameArg = name.Trim();
            // Trim changed the string, so whitespace sits at an end and the name must be quoted.
            if (nameArg != name)
                return true;
            if (checkKeywords && Keywords.b[nameArg.ToUpper()] != null)
                return true;

            nameLength = nameArg.Length;
            if (nameLength > 0)
            {
                // A quote-delimited name only reaches this point with length 1 or 2, because
                // longer ones returned above. Such a name skips the character checks and yields
                // false unless the Keywords.b check already returned true.
                if (nameArg[0] != quote1 || nameArg[nameLength - 1] != quote1)
                {
                    if (nameArg[0] != quote2 || nameArg[nameLength - 1] != quote2)
                    {
                        // Upper-casing changes the string only if it holds lowercase letters, so
                        // names not already in upper case are quoted to keep their exact spelling.
                        if (nameArg.ToUpper() != nameArg)
                            return true;

                        // Tracks whether every character is a digit; a purely numeric name such as
                        // 123 is quoted after the loop.
                        bool nameIsNumber = true;
                        for (int index = 0; index < nameLength; index++)
                        {
                            ch = nameArg[index];
                            if (nameIsNumber && !char.IsDigit(ch))
                                nameIsNumber = false;
                            if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '$')
                                return true;
                        }
                        if (nameIsNumber)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only double quotes count here, and only when the length is above 2. A backtick-quoted
        /// name and the bare pair "" both return false.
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

        /// <summary>
        /// Null or empty input is returned unchanged; otherwise the name is wrapped in double
        /// quotes when NeedQuote says so, e.g. Emp becomes "Emp" and EMP stays EMP.
        /// </summary>
        public static string QuoteIfNeed(string name, bool checkKeywords)
        {
            if (name == null || name.Length == 0)
                return name;

            if (NeedQuote(name, checkKeywords))
                return @"""" + name + @"""";
            return name;
        }

        /// <summary>
        /// Strips one matching pair of backticks or double quotes from the ends and leaves inner
        /// characters as they are. A lone quote character gives an empty string, and so does the
        /// two-character "". Examples: "Emp" gives Emp and `x` gives x; a name without matching end
        /// quotes is returned unchanged.
        /// </summary>
        public static string UnQuoteName(string name)
        {
            if (name == null || name.Length == 0)
                return name;
            int nameLength = name.Length - 1;
            if (nameLength == 0 && (name[0] == '`' || name[0] == '"'))
                return string.Empty;
            if (name[0] == '`' && name[nameLength] == '`')
            {
                name = name.Remove(nameLength, 1);
                name = name.Remove(0, 1);
                return name;
            }
            if (name[0] == '"' && name[nameLength] == '"')
            {
                name = name.Remove(nameLength, 1);
                name = name.Remove(0, 1);
                return name;
            }

            return name;
        }

        internal static string ProductFeedbackPage
        {
            get
            {
                return "https://www.vendor.example/dotconnect/db2//feedback.html?pn=dotConnect+for+DB2&pv=4.1.10.0&pe=Professional&pt=yes&pp=NET2&s=2";
            }
        }

        /// <summary>
        /// Reads the major, minor and patch numbers with the shared TryParseInt, which advances
        /// offset through the ref argument. Between the numbers, offset is stepped by one to pass a
        /// separator. Each part is formatted with at least two digits, so parts 9, 7 and 2 give
        /// "09.07.02". Null input throws ArgumentNullException.
        /// </summary>
        internal static string FormatVersion(string version)
        {
            if (version == null)
                throw new System.ArgumentNullException("version");

            int offset = 0;
            int major = Devart.Common.Utils.TryParseInt(version, ref offset);
            offset++;
            int minor = Devart.Common.Utils.TryParseInt(version, ref offset);
            offset++;
            int patch = Devart.Common.Utils.TryParseInt(version, ref offset);

            return major.ToString("00") + "." + minor.ToString("00") + "." + patch.ToString("00");
        }

        /// <summary>
        /// Returns a new table with the original's columns, because Clone copies structure but not
        /// rows. The new table holds copies of the rows in the order set by the DataView sort
        /// expression, and the original table and its rows are left as they were.
        /// </summary>
        internal static DataTable SortTable(DataTable originalTable, string stringArg)
        {
            DataView dataView = new DataView(originalTable);
            dataView.Sort = stringArg;
            DataTable dataTable = originalTable.Clone();
            DataRow[] dataRowArray = new DataRow[dataView.Count];
            for (int index = 0; index < dataView.Count; index++)
                dataRowArray[index] = dataView[index].Row;
            CopyRows(dataTable, (ICollection)dataRowArray);
            return dataTable;
        }

        /// <summary>
        /// Builds a column that belongs to no table, so it can be added to another one. Only the
        /// properties listed here are copied.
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
        /// Copies values through ItemArray into new rows of the target, so the source rows stay
        /// untouched and the new rows are in the Added state. The target's columns must accept the
        /// source values in the same positions.
        /// </summary>
        internal static void CopyRows(DataTable table, ICollection rows)
        {
            foreach (DataRow sourceRow in rows)
            {
                DataRow destinationRow = table.NewRow();
                destinationRow.ItemArray = sourceRow.ItemArray;
                table.Rows.Add(destinationRow);
            }
        }

        /// <summary>
        /// Replaces the caller's reference with a filtered copy that has the same schema. A null
        /// filter leaves the reference unchanged. An empty filter still produces a copy, and that
        /// copy holds every row.
        /// </summary>
        internal static void FilterTable(ref DataTable table, string stringArg)
        {
            if (stringArg == null)
                return;
            DataView dataView = new DataView(table);
            dataView.RowFilter = stringArg;
            table = table.Clone();
            DataRow[] dataRowArray = new DataRow[dataView.Count];
            for (int index = 0; index < dataView.Count; index++)
                dataRowArray[index] = dataView[index].Row;
            CopyRows(table, (ICollection)dataRowArray);
        }

        /// <summary>
        /// Doubles each embedded double quote and then wraps the string, so a"b becomes "a""b".
        /// Null input throws NullReferenceException when Replace is called.
        /// </summary>
        internal static string QuoteString(string stringArg)
        {
            string stringValue = stringArg.Replace("\"", "\"\"");
            return "\"" + stringValue + "\"";
        }

        /// <summary>
        /// Reverses QuoteString for strings that IsQuoted accepts: it drops the outer quotes and
        /// collapses each "" pair into one quote, so "a""b" gives a"b. The bare pair "" is returned
        /// unchanged, because IsQuoted requires a length above 2.
        /// </summary>
        internal string UnquoteString(string stringArg)
        {
            if (string.IsNullOrEmpty(stringArg))
                return stringArg;
            if (IsQuoted(stringArg))
            {
                stringArg = stringArg.Substring(1, stringArg.Length - 2);
                stringArg = stringArg.Replace("\"\"", "\"");
                return stringArg;
            }
            return stringArg;
        }

        internal static Hashtable CreateHashtable()
        {
            return Devart.Common.Utils.CreateHashtable(true);
        }

        /// <summary>
        /// Keys compare case-insensitively under the invariant culture, so "emp" and "EMP" map to
        /// the same entry.
        /// </summary>
        internal static SortedList CreateSortedList()
        {
            return new SortedList((IComparer)StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Case-insensitive match against a fixed list of type names, with no trimming. GRAPHIC
        /// appears both here and in IsFixedLengthType, so it returns true from both. Null input
        /// throws.
        /// </summary>
        internal static bool IsLongDataType(string stringArg)
        {
            switch (stringArg.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "LONG VARCHAR":
                    return true;
                case "LONG VARCHAR FOR BIT DATA":
                    return true;
                case "BLOB":
                    return true;
                case "CLOB":
                    return true;
                case "DBCLOB":
                    return true;
                case "LONG VARGRAPHIC":
                    return true;
                case "GRAPHIC":
                    return true;
                case "VARGRAPHIC":
                    return true;
                case "LONG VARBINARY":
                    return true;
                case "XML":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Case-insensitive match, so "char" and "CHAR" both return true; any name not listed
        /// returns false.
        /// </summary>
        internal static bool IsFixedLengthType(string stringArg)
        {
            switch (stringArg.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "CHAR":
                    return true;
                case "BINARY":
                    return true;
                case "GRAPHIC":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Fills the shared cache under a lock, but only while it is empty. The data comes from the
        /// enumerator's server names: empty names become "localhost", duplicates are dropped with a
        /// case-sensitive Contains, and the list is sorted. If the enumerator returns no rows, the
        /// cache stays empty and the next call queries again. The flag is set and the list returned
        /// outside the lock, even when nothing was found.
        /// </summary>
        internal static ArrayList GetDataSourceNames()
        {
            lock (dataSourceNames.SyncRoot)
            {
                if (dataSourceNames.Count == 0)
                {
                    DataTable table = ((DbDataSourceEnumerator)DB2DataSourceEnumerator.Instance).GetDataSources();
                    ArrayList arrayList = new ArrayList(table.Rows.Count);
                    foreach (DataRow dataRow in table.Rows)
                    {
                        string serverName = dataRow["ServerName"] as string;
                        if (Devart.Common.Utils.IsEmpty(serverName))
                            serverName = "localhost";
                        if (!arrayList.Contains(serverName))
                            arrayList.Add(serverName);
                    }
                    arrayList.Sort();
                    dataSourceNames.AddRange(arrayList);
                }
            }
            dataSourcesObtained = true;
            return dataSourceNames;
        }

        /// <summary>
        /// Asks the enumerator about one server (defaulting to "localhost") and keeps database
        /// names only from rows whose server name matches it, ignoring case. Rows with an empty
        /// server name count as "localhost". The result is deduplicated and sorted, and it is built
        /// fresh on each call without caching.
        /// </summary>
        internal static List<string> GetDatabaseNames(string stringArg)
        {
            if (Devart.Common.Utils.IsEmpty(stringArg))
                stringArg = "localhost";
            DataTable table = DB2DataSourceEnumerator.Instance.GetDataSources(stringArg, (string)null, (string)null);
            List<string> list = new List<string>();
            foreach (DataRow dataRow in table.Rows)
            {
                string serverName = dataRow["ServerName"] as string;
                if (Devart.Common.Utils.IsEmpty(serverName))
                    serverName = "localhost";
                if (string.Equals(serverName, stringArg, StringComparison.CurrentCultureIgnoreCase))
                {
                    string databaseName = dataRow["DatabaseName"] as string;
                    if (!list.Contains(databaseName))
                        list.Add(databaseName);
                }
            }
            list.Sort();
            return list;
        }

        internal static bool DataSourcesObtained
        {
            get
            {
                return dataSourcesObtained;
            }
        }

        /// <summary>
        /// Picks SQL by server kind. AS reads QSYS2.SYSSCHEMAS, DB2 reads distinct creators from
        /// SYSIBM.SYSTABLES, and every other kind reads SYSCAT.SCHEMATA; that includes Unknown,
        /// which comes from an empty ServerType. Trailing blanks are trimmed from each returned
        /// value.
        /// </summary>
        internal static List<string> GetSchemaNames(DB2Connection connection)
        {
            List<string> list = new List<string>();
            DB2ServerType type = ParseServerType(connection.ServerType);
            using (IDbCommand command = connection.CreateCommand())
            {
                if (type == DB2ServerType.AS)
                    command.CommandText = "SELECT SCHEMA_NAME FROM QSYS2.SYSSCHEMAS WHERE SCHEMA_CREATOR IS NOT NULL AND SCHEMA_NAME NOT LIKE 'SYS%' ORDER BY 1";
                else if (type == DB2ServerType.DB2)
                    command.CommandText = "SELECT DISTINCT CREATOR FROM SYSIBM.SYSTABLES ORDER BY 1";
                else
                    command.CommandText = "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE DEFINERTYPE = 'U' AND SCHEMANAME NOT LIKE 'SYS%' ORDER BY 1";
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        list.Add(reader.GetString(0).TrimEnd());
                }
            }
            return list;
        }

        /// <summary>
        /// Reads the session's CURRENT SCHEMA register through the one-row SYSIBM.SYSDUMMY1 table.
        /// Convert.ToString turns a null or DBNull result into an empty string before trailing
        /// blanks are trimmed.
        /// </summary>
        internal static string GetCurrentSchema(DB2Connection connection)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1";
                return Convert.ToString(command.ExecuteScalar()).TrimEnd();
            }
        }

        /// <summary>
        /// Clears the list first, so a null connection leaves it empty. With isForMigration set,
        /// the list gets tables and views from all schemas outside the excluded system ones,
        /// written as schema.name with each part quoted if needed. Otherwise it gets only the
        /// current schema's names, unqualified. The connection must be a DB2Connection, because it
        /// is cast.
        /// </summary>
        internal static void FillTableNames(IDbConnection connection, IList tables, bool isForMigration)
        {
            tables.Clear();

            if (connection != null)
            {
                string commandText;
                // Uses the same three-way split as GetSchemaNames: AS, DB2, and a SYSCAT branch
                // shared by Luw and Unknown.
                DB2ServerType serverType = ParseServerType(((DB2Connection)connection).ServerType);
                if (serverType == DB2ServerType.AS)
                {
                    if (isForMigration)
                        commandText = "SELECT TABLE_SCHEMA, TABLE_NAME \r\n          FROM QSYS2.SYSTABLES\r\n          WHERE (TABLE_TYPE = 'T' OR TABLE_TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')\r\n          ORDER BY TABLE_SCHEMA, TABLE_NAME";
                    else
                        commandText = "SELECT TABLE_SCHEMA, TABLE_NAME \r\n          FROM QSYS2.SYSTABLES\r\n          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')\r\n          ORDER BY TABLE_NAME";
                }
                else if (serverType == DB2ServerType.DB2)
                {
                    if (isForMigration)
                        commandText = "SELECT CREATOR, NAME\r\n          FROM SYSIBM.SYSTABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')\r\n          ORDER BY CREATOR, NAME";
                    else
                        commandText = "SELECT CREATOR, NAME\r\n          FROM SYSIBM.SYSTABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA\r\n          ORDER BY NAME";
                }
                else
                    if (isForMigration)
                        commandText = "SELECT TABSCHEMA, TABNAME \r\n          FROM SYSCAT.TABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n          ORDER BY TABSCHEMA, TABNAME";
                    else
                        commandText = "SELECT TABSCHEMA, TABNAME\r\n          FROM SYSCAT.TABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA\r\n          ORDER BY TABNAME";
                using (var command = new DB2Command(commandText, (DB2Connection)connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Only the schema column is trimmed. Trailing spaces in a table name are
                        // kept, and they make QuoteIfNeed quote that name.
                        string schemaName = reader.GetString(0).Trim(' ');
                        string tableName = reader.GetString(1);
                        if (isForMigration)
                            tables.Add(QuoteIfNeed(schemaName) + "." + QuoteIfNeed(tableName));
                        else
                            tables.Add(QuoteIfNeed(tableName));
                    }
                }
            }
        }

        /// <summary>
        /// Follows the pattern of FillTableNames, but for functions and procedures. Here a name is
        /// added only if the list does not already hold it, so several catalog rows that yield the
        /// same quoted name produce one entry.
        /// </summary>
        internal static void FillRoutineNames(IDbConnection connection, IList routines, bool isForMigration)
        {
            routines.Clear();

            if (connection != null)
            {
                string commandText;
                DB2ServerType serverType = ParseServerType(((DB2Connection)connection).ServerType);
                if (serverType == DB2ServerType.AS)
                {
                    if (isForMigration)
                        commandText = "SELECT\r\n                  SPECIFIC_SCHEMA,\r\n                  SPECIFIC_NAME\r\n                  FROM QSYS2.SYSROUTINES\r\n                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND SPECIFIC_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')\r\n                  ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME";
                    else
                        commandText = "SELECT\r\n                  SPECIFIC_SCHEMA,\r\n                  SPECIFIC_NAME\r\n                  FROM QSYS2.SYSROUTINES\r\n                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND SPECIFIC_SCHEMA = CURRENT SCHEMA\r\n                  ORDER BY SPECIFIC_NAME";
                }
                else if (serverType == DB2ServerType.DB2)
                {
                    if (isForMigration)
                        commandText = "SELECT\r\n                  SCHEMA,\r\n                  ENAME\r\n                  FROM SYSIBM.SYSROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))\r\n                  AND SCHEMA NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')\r\n                  ORDER BY SCHEMA, NAME";
                    else
                        commandText = "SELECT\r\n                  SCHEMA,\r\n                  ENAME\r\n                  FROM SYSIBM.SYSROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))\r\n                  AND SCHEMA = CURRENT SCHEMA\r\n                  ORDER BY NAME";
                }
                else
                    if (isForMigration)
                        commandText = "SELECT\r\n                  ROUTINESCHEMA,\r\n                  ROUTINENAME\r\n                  FROM SYSCAT.ROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND ROUTINESCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n                  ORDER BY ROUTINESCHEMA, ROUTINENAME, ROUTINEID";
                    else
                        commandText = "SELECT\r\n                  ROUTINESCHEMA,\r\n                  ROUTINENAME\r\n                  FROM SYSCAT.ROUTINES\r\n                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))\r\n                  AND ROUTINESCHEMA = CURRENT SCHEMA\r\n                  ORDER BY ROUTINENAME, ROUTINEID";

                using (var command = new DB2Command(commandText, (DB2Connection)connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string schemaName = reader.GetString(0).Trim(' ');
                        string routineName = reader.GetString(1);
                        string nameArg;
                        if (isForMigration)
                            nameArg = QuoteIfNeed(schemaName) + "." + QuoteIfNeed(routineName);
                        else
                            nameArg = QuoteIfNeed(routineName);
                        if (!routines.Contains(nameArg))
                            routines.Add(nameArg);
                    }
                }
            }
        }

        /// <summary>
        /// Scans for the first dot outside backtick or double-quote pairs. The quote variable holds
        /// the scan state: '\0' outside quotes, the open quote character inside, and 's' once the
        /// split dot is found, which ends the loop with position just past the dot. Both parts are
        /// then unquoted, and an empty or missing schema falls back to defSchema. Example: "A.B".T
        /// gives schema A.B and name T; a plain T gives defSchema and T. Null or empty input throws
        /// ArgumentException.
        /// </summary>
        internal static void SplitQualifiedName(string fullName, string defSchema, out string schema, out string name)
        {
            if (fullName == null || fullName.Length == 0)
                throw new ArgumentException("name");

            int length = fullName.Length;
            char quote = '\0';
            int position = 0;
            for (; position < length && quote != 's'; position++)
            {
                char ch = fullName[position];
                switch (ch)
                {
                    case '.':
                        {
                            if (quote == '\0')
                                quote = 's';
                            break;
                        }
                    case '`':
                        {
                            quote = (quote == '`') ? '\0' : '`';
                            break;
                        }

                    case '"':
                        {
                            quote = (quote == '"') ? '\0' : '"';
                            break;
                        }
                }
            }

            // The 's' state means a dot was found; a trailing dot gives an empty name.
            if (quote == 's')
            {
                schema = fullName.Substring(0, position - 1);
                name = fullName.Substring(position, fullName.Length - position);
            }
            else
            {
                schema = null;
                name = fullName;
            }

            schema = UnQuoteName(schema);
            name = UnQuoteName(name);

            if (schema == null || schema.Length == 0)
                schema = defSchema;
        }

        /// <summary>
        /// Comparison ignores case: "db2" maps to DB2 and "as" to AS. Null or empty maps to
        /// Unknown, and any other text maps to Luw.
        /// </summary>
        internal static DB2ServerType ParseServerType(string stringArg)
        {
            if (string.IsNullOrEmpty(stringArg))
                return DB2ServerType.Unknown;
            switch (stringArg.ToUpperInvariant())
            {
                case "DB2":
                    return DB2ServerType.DB2;
                case "AS":
                    return DB2ServerType.AS;
                default:
                    return DB2ServerType.Luw;
            }
        }
    }
}
