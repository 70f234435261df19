/*
 * The data source lists that DataTypeHelper reads: the client's data sources, all of them or those of
 * one server, as Db2DataSourceEnumerator gives them.
 */
using System.Data;

namespace Devart.Data.DB2.Devart.Data.Keywords
{
  internal static class DatabaseHelper
  {
    internal static DataTable GetDataSources()
    {
      return Db2DataSourceEnumerator.Instance.GetDataSources();
    }

    internal static DataTable GetDataSources(string serverName, string userId, string password)
    {
      return Db2DataSourceEnumerator.Instance.GetDatabases(serverName, userId, password);
    }
  }
}
