/*
 * Lists the DB2 data sources known to the client: one row for each catalogued database, with the
 * server it is on. DB2Utils builds its server and database name lists from these rows. The rows
 * come from the IBM client's own enumerator.
 */
using System.Data;
using System.Data.Common;

namespace Devart.Data.DB2
{
  internal sealed class Db2DataSourceEnumerator : DbDataSourceEnumerator
  {
    public static readonly Db2DataSourceEnumerator Instance = new Db2DataSourceEnumerator();

    private Db2DataSourceEnumerator()
    {
    }

    /// <summary>
    /// The client's data sources; the columns ServerName and DatabaseName name each one.
    /// </summary>
    public override DataTable GetDataSources()
    {
      return IBM.Data.DB2.DB2DataSourceEnumerator.Instance.GetDataSources();
    }

    /// <summary>
    /// The data sources of one server, read from the same catalog; a blank server name stands for
    /// the local one. The user and password are not needed to read the client's catalog.
    /// </summary>
    public DataTable GetDatabases(string serverName, string userId, string password)
    {
      DataTable table = GetDataSources();
      DataTable result = table.Clone();
      bool local = string.IsNullOrEmpty(serverName) || string.Equals(serverName, "localhost", System.StringComparison.OrdinalIgnoreCase);
      foreach (DataRow row in table.Rows)
      {
        string server = table.Columns.Contains("ServerName") ? row["ServerName"] as string : null;
        bool rowLocal = string.IsNullOrEmpty(server) || string.Equals(server, "localhost", System.StringComparison.OrdinalIgnoreCase);
        if (local ? rowLocal : string.Equals(server, serverName, System.StringComparison.OrdinalIgnoreCase))
          result.ImportRow(row);
      }
      return result;
    }
  }
}
