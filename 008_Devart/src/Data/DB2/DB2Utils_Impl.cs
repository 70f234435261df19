/*
 * Collects helpers for a DB2 data provider: quoting and unquoting identifiers, splitting qualified
 * names, copying, sorting and filtering DataTables, classifying DB2 type names, and catalog
 * lookups for data sources, databases, schemas, tables and routines. Each catalog method passes
 * the connection's ServerType through ParseServerType, picks one of three catalog query families
 * from the result, and runs the SQL through commands on that connection. Table and routine names
 * read back are formatted by QuoteIfNeed, which relies on NeedQuote and the keyword table built in
 * KeywordTokens' static constructor. Data source names are enumerated once and cached in a static
 * list locked on its SyncRoot.
 */
using Devart.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
#pragma warning disable 1591

namespace Devart.Data.DB2
{
  public class DB2Utils
  {
    internal static string ProductFeedbackPage
    {
      get
      {
        return "https://www.product-feedback.example/dotconnect/db2//feedback.html?pn=dotConnect+for+DB2&pv=4.1.10.0&pe=Professional&pt=yes&pp=NET2&s=2";
      }
    }

    internal const string ProductShortName = "dotConnect for DB2";
    internal const string ProductFullName = "Devart dotConnect for DB2";
    internal const string ProductGuid = "4A02248E-E2A5-4130-A843-2420DF04EBCD";
    internal const string ProviderName = "Devart.Data.DB2";
    internal const string EmptyString = "";
    internal const string ScanningMessage = "Scanning the network...";

    /// <summary>
    /// Shared cache filled by GetDataSourceNames; its SyncRoot serves as the lock for every fill.
    /// </summary>
    static ArrayList dataSourceNames = new ArrayList();
    /// <summary>
    /// Set after any call to GetDataSourceNames, even one that found no sources, and exposed
    /// through DataSourcesObtained.
    /// </summary>
    static bool dataSourcesObtained = false;

    /// <summary>
    /// Reads three numeric fields and formats each as at least two digits. Each i++ skips exactly
    /// one separator character after a field. If Utils.TryParseInt reads 9, 7 and 4 from the input,
    /// the result is "09.07.04"; a field of 100 or more keeps all its digits.
    /// </summary>
    internal static string NormalizeVersion(string version)
    {
      if (version == null)
        throw new ArgumentNullException("version");

      int i = 0;
      int major = Utils.TryParseInt(version, ref i);
      i++;
      int minor = Utils.TryParseInt(version, ref i);
      i++;
      int release = Utils.TryParseInt(version, ref i);

      return
        major.ToString("00") + "." +
        minor.ToString("00") + "." +
        release.ToString("00");
    }

    /// <summary>
    /// Returns a new table with tbl's schema and copies of its rows in the order given by the
    /// DataView sort expression; tbl itself is left unchanged.
    /// </summary>
    internal static DataTable SortedCopy(DataTable tbl, string sort)
    {
      DataView dv = new DataView(tbl);
      dv.Sort = sort;
      // Clone copies only the schema, so the result starts empty and CopyRows fills it.
      DataTable res = tbl.Clone();
      // Rows are collected into an array first so the view is fully read before any row is copied.
      DataRow[] rows = new DataRow[dv.Count];
      for (int i = 0; i < dv.Count; i++)
        rows[i] = dv[i].Row;
      CopyRows(res, rows);
      return res;
    }

    /// <summary>
    /// Builds a detached column that copies the listed settings of col; the new column belongs to
    /// no table until the caller adds it.
    /// </summary>
    internal static DataColumn CloneColumn(DataColumn col)
    {
      DataColumn column = new DataColumn();
      column.AllowDBNull = col.AllowDBNull;
      column.AutoIncrement = col.AutoIncrement;
      column.AutoIncrementSeed = col.AutoIncrementSeed;
      column.AutoIncrementStep = col.AutoIncrementStep;
      column.Caption = col.Caption;
      column.ColumnMapping = col.ColumnMapping;
      column.ColumnName = col.ColumnName;
      column.DataType = col.DataType;
      column.DateTimeMode = col.DateTimeMode;
      column.DefaultValue = col.DefaultValue;
      column.Expression = col.Expression;
      column.MaxLength = col.MaxLength;
      column.Namespace = col.Namespace;
      column.Prefix = col.Prefix;
      column.ReadOnly = col.ReadOnly;
      column.Unique = col.Unique;
      return column;
    }

    /// <summary>
    /// Each source row's values are copied through ItemArray into a new row made by dt, so dt must
    /// have columns that accept those values in the same order. The added rows are new rows in dt,
    /// not the source rows.
    /// </summary>
    internal static void CopyRows(DataTable dt, ICollection rows)
    {
      foreach (DataRow row in rows)
      {
        DataRow newRow = dt.NewRow();
        newRow.ItemArray = row.ItemArray;
        dt.Rows.Add(newRow);
      }
    }

    /// <summary>
    /// When filter is null, dt is left as it is. Otherwise dt is replaced by a new table holding
    /// copies of the rows that pass the filter, and the caller's original table is not changed. An
    /// empty filter string lets every row through.
    /// </summary>
    internal static void FilterTable(ref DataTable dt, string filter)
    {
      if (filter != null)
      {
        DataView dv = new DataView(dt);
        dv.RowFilter = filter;
        dt = dt.Clone();
        DataRow[] rows = new DataRow[dv.Count];
        for (int i = 0; i < dv.Count; i++)
          rows[i] = dv[i].Row;
        CopyRows(dt, rows);
      }
    }
    
    /// <summary>
    /// Strips one pair of surrounding double quotes and turns each doubled quote inside into a
    /// single quote, so "\"a\"\"b\"" becomes a"b. Because IsQuoted needs more than two characters,
    /// "\"\"" is returned unchanged.
    /// </summary>
    internal string UnescapeQuotedValue(string value)
    {
      if (String.IsNullOrEmpty(value))
        return value;

      if (IsQuoted(value))
      {
        value = value.Substring(1, value.Length - 2);
        value = value.Replace("\"\"", "\"");
        return value;
      }

      return value;
    }
    
    /// <summary>
    /// Doubles every embedded double quote and wraps the result in double quotes, so ab"c becomes
    /// "ab""c"; UnescapeQuotedValue reverses this.
    /// </summary>
    internal static string QuoteLiteral(string identifier)
    {
      string tmp = identifier.Replace("\"", "\"\"");
      return "\"" + tmp + "\"";
    }

    /// <summary>
    /// Same as the two-argument overload with the keyword check on.
    /// </summary>
    public static bool NeedQuote(string name)
    {
      return NeedQuote(name, true);
    }

    /// <summary>
    /// Decides whether an identifier must be wrapped in quotes. For example, "MyTable" needs quotes
    /// because its upper-case form differs, "123" needs them because it is all digits, "A-B" needs
    /// them for the hyphen, " A" needs them for the padding, and "KEY" needs them as a keyword when
    /// checkKeywords is true. "ORDERS" needs none, and neither does an empty string.
    /// </summary>
    public static bool NeedQuote(string name, bool checkKeywords)
    {
      if (name == null)
        throw new ArgumentNullException("name");
      int length = name.Length;
      // A name already wrapped in backticks or double quotes, with more than two characters, is
      // taken as quoted as it stands.
      if (length > 2 && ((name[0] == '`' && name[length - 1] == '`') ||
        (name[0] == '\"' && name[length - 1] == '\"')))
        return false;

      char EOF = '\0';
      char quote = '`';
      char dquote = '\"';
      char c = EOF;

      string s = name.Trim();
      // Leading or trailing whitespace can only survive inside quotes.
      if (s != name)
        return true;

      // Keywords holds upper-case keys, so the name is upper-cased for the lookup; the Hashtable
      // indexer gives null for a missing key.
      if (checkKeywords && (KeywordTokens.Keywords[s.ToUpper()] != null))
        return true;

      length = s.Length;

      if (length > 0)
        if ((s[0] != quote || s[length - 1] != quote) && (s[0] != dquote || s[length - 1] != dquote))
        {
          // Any lower-case letter forces quoting, so an unquoted name is kept only when it is
          // already upper case.
          if (s.ToUpper() != s)
            return true;

          bool allDigits = true;
          for (int i = 0; i < length; i++)
          {
            c = s[i];

            if (allDigits && !Char.IsDigit(c))
              allDigits = false;

            // Only letters, digits, '_' and '$' may appear unquoted; the first other character
            // ends the scan with true.
            if (!Char.IsLetterOrDigit(c) && c != '_' && c != '$')
              return true;
          }

          // A name made only of digits cannot be used unquoted even though each character passes
          // the check above.
          if (allDigits)
            return true;
        }

      return false;
    }

    /// <summary>
    /// Only double quotes count here, and the name must have more than two characters, so "\"\"" is
    /// not treated as quoted.
    /// </summary>
    public static bool IsQuoted(string identifier)
    {
      if (identifier == null)
        return false;
      int len = identifier.Length;
      if (len > 2 && (identifier[0] == '\"' && identifier[len - 1] == '\"'))
        return true;
      return false;
    }

    public static string QuoteIfNeed(string identifier)
    {
      return QuoteIfNeed(identifier, true);
    }

    /// <summary>
    /// Null or empty input is returned as is. Otherwise the name is wrapped in double quotes only
    /// when NeedQuote says so; embedded quotes are not doubled here, unlike in QuoteLiteral.
    /// </summary>
    public static string QuoteIfNeed(string identifier, bool checkKeywords)
    {
      if (identifier == null || identifier.Length == 0)
        return identifier;
      if (NeedQuote(identifier, checkKeywords))
        return "\"" + identifier + "\"";
      return identifier;
    }

    /// <summary>
    /// Removes one matching pair of backticks or double quotes without touching the characters
    /// between them. A single "`" or "\"" has first and last character equal and becomes an empty
    /// string.
    /// </summary>
    public static string UnQuoteName(string name)
    {
      if (name == null || name.Length == 0)
        return name;
      int last = name.Length - 1;
      if (name[0] == '`' && name[last] == '`')
      {
        name = last == 0 ? String.Empty : name.Substring(1, last - 1);
        return name;
      }
      else if (name[0] == '\"' && name[last] == '\"')
      {
        name = last == 0 ? String.Empty : name.Substring(1, last - 1);
        return name;
      }
      return name;
    }
    
    internal static Hashtable CreateCaseInsensitiveTable()
    {
      return Utils.CreateHashtable(true);
    }

    internal static SortedList CreateSortedList()
    {
      return new SortedList(StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// The comparison is case-insensitive through the invariant culture; a null type name throws
    /// when ToUpper is called.
    /// </summary>
    internal static bool IsLobType(string typename)
    {
      switch (typename.ToUpper(CultureInfo.InvariantCulture))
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

    /// <summary>
    /// GRAPHIC is listed here and also in IsLobType, so both return true for it.
    /// </summary>
    internal static bool IsFixedLengthType(string typeName)
    {
      switch (typeName.ToUpper(CultureInfo.InvariantCulture))
      {
        case "CHAR":
        case "BINARY":
        case "GRAPHIC":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// On the first call, enumerates data sources and stores their distinct, sorted server names,
    /// with a blank server name recorded as "localhost". Later calls return the cached list. If the
    /// enumeration finds no rows the cache stays empty, so the next call enumerates again. The
    /// shared list itself is returned, not a copy.
    /// </summary>
    internal static ArrayList GetDataSourceNames()
    {
      lock (dataSourceNames.SyncRoot)
      {
        if (dataSourceNames.Count == 0)
        {
          DataTable ds = DB2DataSourceEnumerator.Instance.GetDataSources();
          ArrayList names = new ArrayList(ds.Rows.Count);
          foreach (DataRow dr in ds.Rows)
          {
            string name = dr["ServerName"] as string;

            if (Utils.IsEmpty(name))
            {
              name = "localhost";
            }

            // Several rows can name the same server, and blank names all map to "localhost", so
            // each name is kept once.
            if (!names.Contains(name))
              names.Add(name);
          }
          names.Sort();
          // The sorted names are added to the cached list in place, so every caller locks the same
          // list.
          dataSourceNames.AddRange(names);
        }
      }

      dataSourcesObtained = true;

      return dataSourceNames;
    }

    /// <summary>
    /// Not cached: each call enumerates databases for the server, treating blank server names on
    /// both sides as "localhost". Rows are kept only when their server name matches
    /// case-insensitively under the current culture. The database names are de-duplicated and
    /// sorted.
    /// </summary>
    internal static List<string> GetDatabaseNames(string serverName)
    {
      if (Utils.IsEmpty(serverName))
      {
        serverName = "localhost";
      }

      DataTable ds = DB2DataSourceEnumerator.Instance.GetDataSources(serverName, null, null);
      List<string> databases = new List<string>();

      foreach (DataRow dr in ds.Rows)
      {
        string srvName = dr["ServerName"] as string;

        if (Utils.IsEmpty(srvName))
        {
          srvName = "localhost";
        }

        if (string.Equals(srvName, serverName, StringComparison.CurrentCultureIgnoreCase))
        {
          string name = dr["DatabaseName"] as string;

          if (!databases.Contains(name))
            databases.Add(name);
        }
      }

      databases.Sort();
      return databases;
    }

    internal static bool DataSourcesObtained
    {
      get { return dataSourcesObtained; }
    }

    /// <summary>
    /// Picks the schema catalog query by server type: ParseServerType's Execute result reads QSYS2,
    /// Prepare reads SYSIBM, and every other result, including Init for an empty ServerType, reads
    /// SYSCAT. Each value has trailing spaces removed.
    /// </summary>
    internal static List<string> GetSchemaNames(DB2Connection connection)
    {
      List<string> schemas = new List<string>();

      DB2Phase serverType = DB2Utils.ParseServerType(connection.ServerType);
      using (IDbCommand cmd = connection.CreateCommand())
      {
        if (serverType == DB2Phase.Execute)
          cmd.CommandText = "SELECT SCHEMA_NAME FROM QSYS2.SYSSCHEMAS WHERE SCHEMA_CREATOR IS NOT NULL AND SCHEMA_NAME NOT LIKE 'SYS%' ORDER BY 1";
        else if (serverType == DB2Phase.Prepare)
          cmd.CommandText = "SELECT DISTINCT CREATOR FROM SYSIBM.SYSTABLES ORDER BY 1";
        else
          cmd.CommandText = "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE DEFINERTYPE = 'U' AND SCHEMANAME NOT LIKE 'SYS%' ORDER BY 1";

#pragma warning disable DA0072
        using (IDataReader dr = cmd.ExecuteReader())
#pragma warning restore DA0072
        {
          while (dr.Read())
            schemas.Add(dr.GetString(0).TrimEnd());
        }
      }

      return schemas;
    }

    /// <summary>
    /// Convert.ToString turns a null result into an empty string, so the method returns "" rather
    /// than null when no value comes back.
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
    /// Clears tables and, when a connection is given, fills it with table and view names from the
    /// catalog that matches the server type. With qualified set, every non-system schema is listed
    /// as owner.name; otherwise only the current schema is read and bare names are listed. The
    /// connection must be a DB2Connection, since it is cast.
    /// </summary>
    internal static void FillTableNames(IDbConnection connection, IList tables, bool qualified)
    {
      tables.Clear();

      if (connection != null)
      {
        string sql;

        DB2Phase serverType = DB2Utils.ParseServerType(((DB2Connection)connection).ServerType);
        if (serverType == DB2Phase.Execute)
        {
          if (qualified)
            sql = @"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE (TABLE_TYPE = 'T' OR TABLE_TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
          ORDER BY TABLE_SCHEMA, TABLE_NAME";
          else
            sql = @"SELECT TABLE_SCHEMA, TABLE_NAME 
          FROM QSYS2.SYSTABLES
          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')
          ORDER BY TABLE_NAME";
        }
        else if (serverType == DB2Phase.Prepare)
        {
          if (qualified)
            sql = @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
          ORDER BY CREATOR, NAME";
          else
            sql = @"SELECT CREATOR, NAME
          FROM SYSIBM.SYSTABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA
          ORDER BY NAME";
        }
        else
        {
          if (qualified)
            sql = @"SELECT TABSCHEMA, TABNAME 
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') 
          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
          ORDER BY TABSCHEMA, TABNAME";
          else
            sql = @"SELECT TABSCHEMA, TABNAME
          FROM SYSCAT.TABLES
          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA
          ORDER BY TABNAME";
        }

        using (DB2Command command = new DB2Command(sql, (DB2Connection)connection))
        using (DB2DataReader dr = command.ExecuteReader())
        {
          while (dr.Read())
          {
            // The schema column is trimmed because NeedQuote would otherwise see padding and quote
            // the owner.
            string owner = dr.GetString(0).Trim(' ');
            string name = dr.GetString(1);
            if (qualified)
              tables.Add(DB2Utils.QuoteIfNeed(owner) + "." + DB2Utils.QuoteIfNeed(name));
            else
              tables.Add(DB2Utils.QuoteIfNeed(name));
          }
        }
      }
    }
    
    /// <summary>
    /// Works like FillTableNames, but for functions and procedures, each catalog with its own
    /// filter on routine kind and origin.
    /// </summary>
    internal static void FillRoutineNames(IDbConnection connection, IList procs, bool qualified)
    {
      procs.Clear();

      if (connection != null)
      {
        string sql;

        DB2Phase serverType = DB2Utils.ParseServerType(((DB2Connection)connection).ServerType);
        if (serverType == DB2Phase.Execute)
        {
          if (qualified)
            sql = @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')
                  ORDER BY SPECIFIC_SCHEMA, SPECIFIC_NAME";
          else
            sql = @"SELECT
                  SPECIFIC_SCHEMA,
                  SPECIFIC_NAME
                  FROM QSYS2.SYSROUTINES
                  WHERE ((ROUTINE_TYPE = 'FUNCTION' AND FUNCTION_TYPE <> 'C' AND FUNCTION_ORIGIN = 'E') OR (ROUTINE_TYPE = 'PROCEDURE' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND SPECIFIC_SCHEMA = CURRENT SCHEMA
                  ORDER BY SPECIFIC_NAME";
        }
        else if (serverType == DB2Phase.Prepare)
        {
          if (qualified)
            sql = @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')
                  ORDER BY SCHEMA, NAME";
          else
            sql = @"SELECT
                  SCHEMA,
                  ENAME
                  FROM SYSIBM.SYSROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND ORIGIN IN ('E', 'Q')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'N')))
                  AND SCHEMA = CURRENT SCHEMA
                  ORDER BY NAME";
        }
        else
        {
          if (qualified)
            sql = @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')
                  ORDER BY ROUTINESCHEMA, ROUTINENAME, ROUTINEID";
          else
            sql = @"SELECT
                  ROUTINESCHEMA,
                  ROUTINENAME
                  FROM SYSCAT.ROUTINES
                  WHERE ((ROUTINETYPE = 'F' AND FUNCTIONTYPE <> 'C' AND FUNCTIONTYPE <> 'R' AND ORIGIN IN ('E', 'Q', 'U')) OR (ROUTINETYPE = 'P' AND ORIGIN IN ('E', 'Q', 'U')))
                  AND ROUTINESCHEMA = CURRENT SCHEMA
                  ORDER BY ROUTINENAME, ROUTINEID";
        }

        using (DB2Command command = new DB2Command(sql, (DB2Connection)connection))
        using (DB2DataReader dr = command.ExecuteReader())
        {
          while (dr.Read())
          {
            string owner = dr.GetString(0).Trim(' ');
            string name = dr.GetString(1);
            string fullName;
            if (qualified)
              fullName = DB2Utils.QuoteIfNeed(owner) + "." + DB2Utils.QuoteIfNeed(name);
            else
              fullName = DB2Utils.QuoteIfNeed(name);

            // Rows that produce the same formatted name are added only once, so procs holds
            // distinct entries.
            if (!procs.Contains(fullName))
              procs.Add(fullName);
          }
        }
      }
    }

    /// <summary>
    /// Splits at the first '.' that is outside quotes, then unquotes both parts and falls back to
    /// defaultOwner when no owner remains. The variable c records the state: '\0' means outside
    /// quotes, a quote character means inside that quote, and 's' means the separator was found.
    /// For "\"my.schema\".T1", the dot inside the quotes is skipped, the dot at index 11 stops the
    /// loop with i = 12, and the result is owner my.schema and objname T1.
    /// </summary>
    internal static void SplitQualifiedName(string name, string defaultOwner, out string owner, out string objname)
    {
      if (name == null || name.Length == 0)
        throw new ArgumentException("name");

      int len = name.Length;
      char c;
      int i;
      for (i = 0, c = '\0'; i < len && c != 's'; i++)
      {
        switch (name[i])
        {
          case '`':
            c = c == '`' ? '\0' : '`';
            break;
          case '\"':
            c = c == '\"' ? '\0' : '\"';
            break;
          case '.':
            if (c == '\0')
              c = 's';
            break;
          default:
            break;
        }
      }

      if (c == 's')
      {
        // When the loop stops, i is one past the dot, so i - 1 is where the dot sits.
        owner = name.Substring(0, i - 1);
        objname = name.Substring(i, name.Length - i);
      }
      else
      {
        owner = null;
        objname = name;
      }

      owner = DB2Utils.UnQuoteName(owner);
      objname = DB2Utils.UnQuoteName(objname);

      // This also covers a name such as ".T", where the owner part is empty.
      if (owner == null || owner.Length == 0)
        owner = defaultOwner;
    }

    /// <summary>
    /// Maps the connection's ServerType string, ignoring case: "DB2" gives Prepare, "AS" gives
    /// Execute, null or empty gives Init, and any other text gives Complete. The catalog methods
    /// above branch only on Execute and Prepare.
    /// </summary>
    static internal DB2Phase ParseServerType(string serverType)
    {
      if (String.IsNullOrEmpty(serverType))
        return DB2Phase.Init;

      switch (serverType.ToUpperInvariant())
      {
        case "DB2":
          return DB2Phase.Prepare;
        case "AS":
          return DB2Phase.Execute;
      }
      return DB2Phase.Complete;
    }
  }

  /// <summary>
  /// Holds the quote-token and keyword tables with their numeric token ids. NeedQuote reads
  /// Keywords to decide whether a name clashes with a keyword.
  /// </summary>
  internal class KeywordTokens
  {
    public static Hashtable QuoteTokens;
    public static Hashtable Keywords;
    public static char[] QuoteChars = { '\"' };
    public static char[] TrimQuoteChars = { '\"' };
    public const int BeginToken = 3001;
    public const int DeclareToken = 3002;
    public const int ProcedureToken = 3003;
    public const int FunctionToken = 3005;
    public const int TriggerToken = 3006;
    public const int CascadeToken = 3007;
    public const int ConstraintToken = 3008;
    public const int ForeignToken = 3009;
    public const int KeyToken = 3010;
    public const int ReferencesToken = 3011;
    public const int OffsetToken = 3014;
    public const int ForToken = 3015;
    public const int LockToken = 3016;
    public const int LimitToken = 3017;
    public const int IntersectToken = 3018;
    public const int ExceptToken = 3019;
    public const int EndToken = 3020;
    public const int TypeToken = 3021;
    public const int AscToken = 3022;
    public const int DescToken = 3023;

    /// <summary>
    /// Fills both tables once, before their first use. Keys in Keywords are upper case, and
    /// NeedQuote upper-cases names to match them.
    /// </summary>
    static KeywordTokens()
    {
      QuoteTokens = new Hashtable(Devart.Common.i.a);
      Keywords = new Hashtable(Devart.Common.i.b);
      QuoteTokens.Add("\"", 10002);

      Keywords.Add("BEGIN", BeginToken);
      Keywords.Add("DECLARE", DeclareToken);
      Keywords.Add("PROCEDURE", ProcedureToken);
      Keywords.Add("FUNCTION", FunctionToken);
      Keywords.Add("TRIGGER", TriggerToken);
      Keywords.Add("CASCADE", CascadeToken);
      Keywords.Add("CONSTRAINT", ConstraintToken);
      Keywords.Add("FOREIGN", ForeignToken);
      Keywords.Add("KEY", KeyToken);
      Keywords.Add("REFERENCES", ReferencesToken);
      Keywords.Add("OFFSET", OffsetToken);
      Keywords.Add("FOR", ForToken);
      Keywords.Add("LOCK", LockToken);
      Keywords.Add("LIMIT", LimitToken);
      Keywords.Add("EXCEPT", ExceptToken);
      Keywords.Add("INTERSECT", IntersectToken);
      Keywords.Add("END", EndToken);
      Keywords.Add("TYPE", TypeToken);
      Keywords.Add("ASC", AscToken);
      Keywords.Add("DESC", DescToken);
    }
  }
}
