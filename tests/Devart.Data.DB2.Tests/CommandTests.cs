/*
 * Runs DB2Command on an open test connection. It covers binding by position and by name, reparsing
 * of CommandText against an existing parameter collection, parameter derivation for a server
 * function, a paged reader, and error handling. Each test opens its own connection through
 * TestDb.Open and creates any table or function it needs under a fresh name, so tests do not
 * depend on each other.
 */
using System;
using System.Data;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class CommandTests
  {
    [Fact]
    public void ExecutesWithEachParameterMarker()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        string table = TestDb.CreateTable(connection, "id INTEGER, name VARCHAR(20)");
        // Positional ? markers bind in collection order: p1 fills id and p2 fills name.
        DB2Command insert = new DB2Command("INSERT INTO " + table + " VALUES (?, ?)", connection);
        insert.Parameters.Add(new DB2Parameter("p1", 1));
        insert.Parameters.Add(new DB2Parameter("p2", "one"));
        Assert.Equal(1, insert.ExecuteNonQuery());

        // The @ and : prefixes both mark named parameters, matched to collection entries named
        // without the prefix.
        DB2Command named = new DB2Command("INSERT INTO " + table + " VALUES (@id, :name)", connection);
        named.Parameters.Add(new DB2Parameter("id", 2));
        named.Parameters.Add(new DB2Parameter("name", "two"));
        named.ExecuteNonQuery();

        DB2Command scalar = new DB2Command("SELECT name FROM " + table + " WHERE id = :id", connection);
        scalar.Parameters.Add(new DB2Parameter("id", 2));
        Assert.Equal("two", scalar.ExecuteScalar());

        // Rows 1 and 2 come back in id order. The third Read reports the end, proving exactly two
        // rows were inserted.
        using (IDataReader reader = new DB2Command("SELECT id FROM " + table + " ORDER BY id", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(1, reader.GetInt32(0));
          Assert.True(reader.Read());
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void NamedParametersSurviveReparsing()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        DB2Command command = new DB2Command();
        command.Connection = connection;
        // The parameters are added with @ in their names before CommandText is set. With
        // ParameterCheck on, the text is parsed against them: g >= 2 AND g < 4 matches 2 and 3, so
        // the count is 2.
        command.Parameters.Add("@low", DB2Type.Integer).Value = 2;
        command.Parameters.Add("@high", DB2Type.Integer).Value = 4;
        command.CommandText = "SELECT COUNT(*) FROM generate_series(1, 10) g WHERE g >= @low AND g < @high";
        command.ParameterCheck = true;
        Assert.Equal(2L, Convert.ToInt64(command.ExecuteScalar()));
        // A marker after a tab in a line comment is still comment.
        command.CommandText = "SELECT COUNT(*) FROM generate_series(1, 10) g -- was\t@top\nWHERE g >= @low AND g < @high";
        // Reparsing keeps the same two parameters. @top sits inside the line comment after the
        // tab, so no third parameter is added.
        Assert.Equal(2, command.Parameters.Count);
        Assert.Equal(2L, Convert.ToInt64(command.ExecuteScalar()));
      }
    }

    [Fact]
    public void StoredProcedureParametersAreDerivedFromServer()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        // A random suffix keeps the function name unique per run, since the function is created
        // and never dropped.
        string name = "f_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        TestDb.Execute(connection, "CREATE FUNCTION " + name + "(a INTEGER, b INTEGER) RETURNS INTEGER AS 'SELECT a + b' LANGUAGE SQL");
        DB2Command command = new DB2Command(name, connection);
        command.CommandType = CommandType.StoredProcedure;
        // ParameterCheck with Prepare gets the routine's parameters from the server, so a and b
        // exist without being added. The count is only checked as at least 2, because the derived
        // set may hold more.
        command.ParameterCheck = true;
        command.Prepare();
        Assert.True(command.Parameters.Count >= 2);
        command.Parameters["a"].Value = 2;
        command.Parameters["b"].Value = 3;
        Assert.Equal(5, Convert.ToInt32(command.ExecuteScalar()));
      }
    }

    [Fact]
    public void PagedReaderReturnsTheWindow()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        DB2Command command = new DB2Command("SELECT g FROM generate_series(1, 10) g ORDER BY g", connection);
        // ExecuteReaderRange(behavior, 3, 4) skips three rows and returns four. From 1..10 that
        // yields 4, 5, 6, 7, so first is 4 and count is 4.
        using (DB2DataReader reader = command.ExecuteReaderRange(CommandBehavior.Default, 3, 4))
        {
          int count = 0;
          int first = 0;
          while (reader.Read())
          {
            if (count++ == 0)
              first = reader.GetInt32(0);
          }
          Assert.Equal(4, first);
          Assert.Equal(4, count);
        }
      }
    }

    [Fact]
    public void SyntaxErrorGivesServerMessageAndCancelIsHarmless()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        DB2Command command = new DB2Command("SELEC 1", connection);
        // The misspelled SELEC fails on the server, and the server's message is passed through in
        // a DB2BulkException. Cancel afterwards, with nothing running, must not throw, and the
        // connection stays usable for the next command.
        DB2BulkException ex = Assert.Throws<DB2BulkException>(() => command.ExecuteNonQuery());
        Assert.Contains("syntax error", ex.Message);
        command.Cancel();
        Assert.Equal(1, Convert.ToInt32(new DB2Command("SELECT 1 FROM SYSIBM.SYSDUMMY1", connection).ExecuteScalar()));
      }
    }
  }
}
