using System;
using Devart.Common;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Tests
{
  /// <summary>
  /// The database the tests run against (the DB2 stand-in over PostgreSQL, see README), and the
  /// open that begins behind the licence check: DB2Connection.OpenConnection checks the licence and
  /// then opens through ConnectionOptions.OpenInternal; the tests start at that second step.
  /// </summary>
  internal static class TestDb
  {
    public static string ConnectionString =>
      Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
      ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";

    public static DB2Connection Open(string connectionString = null)
    {
      DB2Connection connection = new DB2Connection(connectionString ?? ConnectionString);
      OpenBehindLicence(connection);
      return connection;
    }

    public static void OpenBehindLicence(DB2Connection connection)
    {
      try
      {
        ((ConnectionOptions)connection).OpenInternal();
        connection.GetNativeConnection().FlushPendingMessages();
      }
      catch (DB2BulkException e)
      {
        connection.RaiseError(e);
        connection.ResetTransactionState();
        throw;
      }
    }

    public static void Execute(DB2Connection connection, string sql)
    {
      using (DB2Command command = new DB2Command(sql, connection))
        command.ExecuteNonQuery();
    }

    /// <summary>Creates a fresh table with the given body under a unique name and returns the name.</summary>
    public static string CreateTable(DB2Connection connection, string body)
    {
      string name = "t_" + Guid.NewGuid().ToString("N").Substring(0, 12);
      Execute(connection, "CREATE TABLE " + name + " (" + body + ")");
      return name;
    }
  }
}
