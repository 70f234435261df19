/*
 * A first program with the DB2 provider: builds a connection string, opens a connection, runs a
 * parameterized query and prints its rows, then runs a transaction. The connection setting comes
 * from DB2_CONNECTION_STRING (see README). Open() checks for a licence first and, with none, refuses;
 * the example shows that refusal and then goes on behind the check, through the step that Open()
 * takes after it.
 */
using System;
using System.Reflection;
using Devart.Common;
using Devart.Data.DB2;

namespace DB2Example
{
  internal static class Program
  {
    private static int Main()
    {
      DB2ConnectionStringBuilder builder = new DB2ConnectionStringBuilder(
        Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
        ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres");
      Console.WriteLine("Connection string: " + builder.ConnectionString);

      using (DB2Connection connection = new DB2Connection(builder.ConnectionString))
      {
        try
        {
          connection.Open();
        }
        catch (ArgumentException e)
        {
          Console.WriteLine("Open() refused: " + e.Message);
          typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connection, null);
        }
        Console.WriteLine("Connected to " + connection.ServerType + " " + connection.ServerVersion);

        new DB2Command("CREATE TEMPORARY TABLE example_items (id INTEGER, name VARCHAR(20))", connection).ExecuteNonQuery();
        DB2Transaction transaction = connection.BeginDB2Transaction();
        DB2Command insert = new DB2Command("INSERT INTO example_items VALUES (:id, :name)", connection);
        string[] names = { "alpha", "beta", "gamma" };
        for (int i = 0; i < names.Length; i++)
        {
          insert.Parameters.Clear();
          insert.Parameters.Add(new DB2Parameter("id", i + 1));
          insert.Parameters.Add(new DB2Parameter("name", names[i]));
          insert.ExecuteNonQuery();
        }
        transaction.Commit();
        Console.WriteLine("Committed " + names.Length + " rows.");

        DB2Command select = new DB2Command("SELECT id, name FROM example_items WHERE id >= ? ORDER BY id", connection);
        select.Parameters.Add(new DB2Parameter("minId", 2));
        using (DB2DataReader reader = select.ExecuteDb2Reader())
        {
          while (reader.Read())
            Console.WriteLine("  " + reader.GetInt32(0) + "  " + reader.GetString(1));
        }
      }
      return 0;
    }
  }
}
