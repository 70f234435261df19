/*
 * Loads rows into fresh tables with DB2Loader in two ways, value by value and from a data reader.
 * Each result is checked with a COUNT(*) query.
 */
using System;
using System.Data;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class LoaderTests
  {
    private static long Count(DB2Connection connection, string table)
      => Convert.ToInt64(new DB2Command("SELECT COUNT(*) FROM " + table, connection).ExecuteScalar());

    [Fact]
    public void LoadsRowByRowAndFromReaderInBatches()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        string table = TestDb.CreateTable(connection, "id INTEGER, name VARCHAR(20)");
        DB2Loader loader = new DB2Loader(table, connection);
        // CreateColumns is called before Open and the SetValue calls that use the column names id
        // and name. With BatchSize 50, the 300 rows make six batches of 50.
        loader.BatchSize = 50;
        loader.CreateColumns();
        Assert.Equal(2, loader.Columns.Count);
        loader.Open();
        for (int i = 0; i < 300; i++)
        {
          loader.SetValue("id", i);
          loader.SetValue("name", "row" + i);
          loader.NextRow();
        }
        // The count is read only after Close, once the loader is done.
        loader.Close();
        Assert.Equal(300, Count(connection, table));

        string copy = TestDb.CreateTable(connection, "id INTEGER, name VARCHAR(20)");
        DataTable source = new DataTable();
        new DB2DataAdapter("SELECT id, name FROM " + table, connection).Fill(source);
        DB2Loader fromReader = new DB2Loader(copy, connection);
        // The second load runs with UseTransaction set and reads the filled DataTable's reader to
        // its end, copying all 300 rows.
        fromReader.UseTransaction = true;
        fromReader.CreateColumns();
        fromReader.LoadTable(source.CreateDataReader());
        Assert.Equal(300, Count(connection, copy));
      }
    }
  }
}
