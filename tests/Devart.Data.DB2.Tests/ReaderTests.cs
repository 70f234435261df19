using System;
using System.Data;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class ReaderTests
  {
    [Fact]
    public void GettersTypedGettersAndSchemaTable()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        string table = TestDb.CreateTable(connection, "id INTEGER PRIMARY KEY, name VARCHAR(30), amount DECIMAL(10,2), created TIMESTAMP");
        TestDb.Execute(connection, "INSERT INTO " + table + " VALUES (7, 'seven', 12.50, TIMESTAMP '2024-03-01 10:20:30')");
        DB2Command command = new DB2Command("SELECT id, name, amount, created FROM " + table, connection);
        using (DB2DataReader reader = command.ExecuteReaderWithBehavior(CommandBehavior.KeyInfo))
        {
          Assert.True(reader.Read());
          Assert.Equal(7, reader.GetInt32(0));
          Assert.Equal("seven", reader.GetString(reader.GetOrdinal("name")));
          Assert.Equal(12.50m, reader.GetDecimal(2));
          Assert.Equal(new DateTime(2024, 3, 1, 10, 20, 30), reader.GetDateTime(3));
          Assert.Equal(new DateTime(2024, 3, 1, 10, 20, 30), reader.GetDB2TimeStamp2(3).GetDateTime());
          Assert.False(reader.GetDB2TimeStamp2(3).IsNull);

          DataTable schema = reader.GetSchemaTable();
          Assert.Equal("name", schema.Rows[1]["ColumnName"]);
          Assert.Equal(table, schema.Rows[0]["BaseTableName"]);
          Assert.True((bool)schema.Rows[0]["IsKey"]);
          Assert.Equal(typeof(decimal), schema.Rows[2]["DataType"]);
        }
      }
    }
  }
}
