// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// The client's catalog of data sources: this stand-in keeps no catalog file, so the data sources it
// knows are the server (host:port) and database pairs that connections of this process have opened.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace IBM.Data.DB2
{
  public sealed class DB2DataSourceEnumerator : DbDataSourceEnumerator
  {
    public static readonly DB2DataSourceEnumerator Instance = new DB2DataSourceEnumerator();

    private static readonly List<KeyValuePair<string, string>> known = new List<KeyValuePair<string, string>>();

    private DB2DataSourceEnumerator()
    {
    }

    internal static void Register(string server, string database)
    {
      lock (known)
      {
        KeyValuePair<string, string> entry = new KeyValuePair<string, string>(server ?? "", database ?? "");
        if (!known.Contains(entry))
          known.Add(entry);
      }
    }

    /// <summary>
    /// One row per data source, with the columns ServerName and DatabaseName.
    /// </summary>
    public override DataTable GetDataSources()
    {
      DataTable table = new DataTable("DataSources");
      table.Columns.Add("ServerName", typeof(string));
      table.Columns.Add("DatabaseName", typeof(string));
      lock (known)
      {
        foreach (KeyValuePair<string, string> entry in known)
          table.Rows.Add(entry.Key, entry.Value);
      }
      return table;
    }
  }
}
