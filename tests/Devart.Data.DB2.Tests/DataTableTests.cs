/*
 * Exercises DB2DataTable in two uses: opening a query with paging and a total count, and writing
 * edited rows back through Update, including a joined query with one named updating table. It also
 * checks that DB2DataSet fills with DB2DataTable instances, and that Update without a select
 * command fails with the adapter's message.
 */
using System;
using System.Data;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class DataTableTests
  {
    [Fact]
    public void OpensPagesCountsAndWritesBack()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        string table = TestDb.CreateTable(connection, "id INTEGER PRIMARY KEY, name VARCHAR(20)");
        for (int i = 1; i <= 5; i++)
          TestDb.Execute(connection, "INSERT INTO " + table + " VALUES (" + i + ", 'n" + i + "')");

        DB2DataTable paged = new DB2DataTable("SELECT id, name FROM " + table + " ORDER BY id", connection);
        // StartRecord counts from zero. Skipping one row of ids 1..5 and taking two gives ids 2
        // and 3, while QueryRecordCount fills RecordCount with all 5 rows.
        paged.StartRecord = 1;
        paged.MaxRecords = 2;
        paged.QueryRecordCount = true;
        paged.Open();
        Assert.Equal(2, paged.Rows.Count);
        Assert.Equal(2, paged.Rows[0]["id"]);
        Assert.Equal(5, paged.RecordCount);
        paged.Close();

        DB2DataTable data = new DB2DataTable("SELECT id, name FROM " + table + " ORDER BY id", connection);
        // FetchAll loads all five rows, so the edits below can reach the last one.
        data.FetchAll = true;
        data.Open();
        Assert.Equal(5, data.Rows.Count);
        data.Rows[0]["name"] = "first";
        data.Rows[4].Delete();
        data.Rows.Add(6, "n6");
        // Update writes one change, one delete and one insert. The count stays 5 because id 5 goes
        // and id 6 comes.
        data.Update();
        Assert.Equal("first", new DB2Command("SELECT name FROM " + table + " WHERE id = 1", connection).ExecuteScalar());
        Assert.Equal(5L, Convert.ToInt64(new DB2Command("SELECT COUNT(*) FROM " + table, connection).ExecuteScalar()));
      }
    }

    [Fact]
    public void DataSetCreatesTablesOfItsOwnKind()
    {
      DB2DataSet data = new DB2DataSet();
      DB2DataAdapter adapter = new DB2DataAdapter("SELECT 1 AS one FROM SYSIBM.SYSDUMMY1", TestDb.Open());
      adapter.Fill(data);
      Assert.IsType<DB2DataTable>(data.Tables[0]);
    }

    [Fact]
    public void UpdateOfJoinWritesTheUpdatingTableAndFields()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        string orders = TestDb.CreateTable(connection, "id INTEGER PRIMARY KEY, name VARCHAR(20)");
        string notes = TestDb.CreateTable(connection, "order_id INTEGER, note VARCHAR(20)");
        TestDb.Execute(connection, "INSERT INTO " + orders + " VALUES (1, 'a'), (2, 'b')");
        TestDb.Execute(connection, "INSERT INTO " + notes + " VALUES (1, 'x'), (2, 'y')");
        DB2DataTable data = new DB2DataTable("SELECT o.id, o.name, n.note FROM " + orders + " o JOIN " + notes + " n ON n.order_id = o.id ORDER BY o.id", connection);
        // The join returns columns from two tables, so the target table, its key and the writable
        // fields are named explicitly. Only name in orders is written, and note is left alone.
        data.UpdatingTable = orders;
        data.UpdatingKeyFields = "id";
        data.UpdatingFields = "name";
        data.Open();
        data.Rows[1]["name"] = "changed";
        // Update returns the affected row count, here the one row with id 2.
        Assert.Equal(1, data.Update());
        Assert.Equal("changed", new DB2Command("SELECT name FROM " + orders + " WHERE id = 2", connection).ExecuteScalar());
      }
    }

    [Fact]
    public void UpdateWithUpdatingTableButNoSelectGivesTheAdaptersMessage()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        // No command text is set, so there is no select command. The test checks only that the
        // error message names SelectCommand.
        DB2DataTable data = new DB2DataTable();
        data.Connection = connection;
        data.UpdatingTable = TestDb.CreateTable(connection, "id INTEGER PRIMARY KEY");
        data.Columns.Add("id", typeof(int));
        data.Rows.Add(1);
        InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => data.Update());
        Assert.Contains("SelectCommand", ex.Message);
      }
    }
  }
}
