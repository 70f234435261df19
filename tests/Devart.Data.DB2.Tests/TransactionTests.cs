using System;
using System.Data;
using System.Transactions;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class TransactionTests
  {
    private static long Count(DB2Connection connection, string table)
      => Convert.ToInt64(new DB2Command("SELECT COUNT(*) FROM " + table, connection).ExecuteScalar());

    [Fact]
    public void CommitRollbackAndSavepoints()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        string table = TestDb.CreateTable(connection, "id INTEGER");
        DB2Transaction transaction = connection.BeginDB2Transaction();
        TestDb.Execute(connection, "INSERT INTO " + table + " VALUES (1)");
        transaction.Save("s1");
        TestDb.Execute(connection, "INSERT INTO " + table + " VALUES (2)");
        transaction.RollbackToSavepoint("s1");
        transaction.Save("s2");
        transaction.Release("s2");
        transaction.Commit();
        Assert.Equal(1, Count(connection, table));

        transaction = connection.BeginDB2Transaction();
        TestDb.Execute(connection, "INSERT INTO " + table + " VALUES (3)");
        transaction.Rollback();
        Assert.Equal(1, Count(connection, table));
      }
    }

    [Fact]
    public void EnlistsInTransactionScope()
    {
      string table;
      using (DB2Connection connection = TestDb.Open())
        table = TestDb.CreateTable(connection, "id INTEGER");
      using (new TransactionScope())
      {
        // Unpooled, so no other test picks the session up while the scope still holds it.
        using (DB2Connection connection = TestDb.Open(TestDb.ConnectionString + ";Pooling=false"))
        {
          connection.EnlistTransaction(Transaction.Current);
          TestDb.Execute(connection, "INSERT INTO " + table + " VALUES (1)");
        }
      }
      using (DB2Connection connection = TestDb.Open())
        Assert.Equal(0, Count(connection, table));
    }
  }
}
