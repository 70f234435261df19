/*
 * Checks the life cycle of DB2Connection. A plain Open without the licence step is refused.
 * TestDb.OpenBehindLicence opens through the pool, fires StateChange and allows switching
 * databases. Server failures are reported through DB2BulkException and the error handler. Tests
 * that need a failing connection build their own connection string from TestDb.ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Common;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class ConnectionTests
  {
    [Fact]
    public void OpenWithoutLicenceIsRefused()
    {
      using (DB2Connection connection = new DB2Connection(TestDb.ConnectionString))
      {
        // The refusal leaves the state Closed, so disposing at the end of the using block closes
        // nothing.
        Assert.Throws<ArgumentException>(() => connection.Open());
        Assert.Equal(ConnectionState.Closed, connection.State);
      }
    }

    [Fact]
    public void OpenCloseThroughPoolRaisesStateChangeAndChangesDatabase()
    {
      List<ConnectionState> states = new List<ConnectionState>();
      DB2Connection connection = new DB2Connection(TestDb.ConnectionString);
      // Only CurrentState is recorded, so one open and one close give exactly two entries.
      connection.StateChange += (s, e) => states.Add(e.CurrentState);
      TestDb.OpenBehindLicence(connection);
      Assert.Equal(ConnectionState.Open, connection.State);
      connection.ChangeDatabase("postgres");
      Assert.Equal("postgres", connection.Database);
      connection.Close();
      Assert.Equal(new[] { ConnectionState.Open, ConnectionState.Closed }, states.ToArray());
      // After the pool is cleared, the same connection object must still open again.
      DB2Connection.ClearPool();
      TestDb.OpenBehindLicence(connection);
      Assert.Equal(ConnectionState.Open, connection.State);
      connection.Close();
    }

    [Fact]
    public void FailedChangeDatabaseReportsTheClose()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        // A ChangeDatabase to a missing database throws and leaves the connection Closed, not open
        // on the old database.
        Assert.Throws<DB2BulkException>(() => connection.ChangeDatabase("no_such_db"));
        Assert.Equal(ConnectionState.Closed, connection.State);
      }
    }

    [Fact]
    public void InfoMessageReachesHandler()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        List<string> messages = new List<string>();
        connection.AddInfoMessageHandler((s, e) => messages.Add(e.Message));
        // Two RAISE NOTICE statements give two messages in order, with the % placeholder already
        // filled by 42.
        TestDb.Execute(connection, "DO $$ BEGIN RAISE NOTICE 'first note %', 42; RAISE NOTICE 'second note'; END $$");
        Assert.Equal(new[] { "first note 42", "second note" }, messages.ToArray());
      }
    }

    [Fact]
    public void BadPasswordAndClosedServerGiveProviderException()
    {
      DB2ConnectionStringBuilder builder = new DB2ConnectionStringBuilder(TestDb.ConnectionString);
      builder["Password"] = "wrong";
      Exception raised = null;
      DB2Connection connection = new DB2Connection(builder.ConnectionString);
      connection.AddErrorHandler((s, e) => raised = e.Exception);
      // The error handler receives the very exception object that is thrown, which Assert.Same
      // checks.
      DB2BulkException ex = Assert.Throws<DB2BulkException>(() => TestDb.OpenBehindLicence(connection));
      Assert.Contains("password", ex.Message);
      Assert.Same(ex, raised);

      builder = new DB2ConnectionStringBuilder(TestDb.ConnectionString);
      // Port 1 on the loopback address is expected to refuse the connection, giving the same
      // exception type as a wrong password.
      builder["Server"] = "127.0.0.1:1";
      Assert.Throws<DB2BulkException>(() => TestDb.Open(builder.ConnectionString));
    }
  }
}
