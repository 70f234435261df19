using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using Devart.Data.DB2;
using Devart.Data.DB2.Entity;
using Devart.Data.DB2.Entity.Configuration;
using Devart.Data.DB2.Tests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class OptionsTests
  {
    /// <summary>
    /// UseDB2 with a connection string or with a connection: the context is DB2, hands out the
    /// DB2 connection and resolves the provider's services (the type mapper reads the server
    /// version over the open connection).
    /// </summary>
    [Fact]
    public void UseDB2RegistersTheProviderServices()
    {
      DbContextOptionsBuilder builder = new DbContextOptionsBuilder();
      builder.UseDB2(TestDb.ConnectionString);
      using (DbContext context = new DbContext(builder.Options))
      {
        Assert.True(context.Database.IsDB2());
        Assert.Equal(TestDb.ConnectionString, context.Database.GetDB2Connection().ConnectionString);
      }
      using (DB2Connection connection = TestDb.Open())
      {
        builder = new DbContextOptionsBuilder();
        builder.UseDB2(connection);
        using (DbContext context = new DbContext(builder.Options))
        {
          Assert.Same(connection, context.Database.GetDB2Connection());
          Assert.IsType<DB2TypeMapper>(context.GetService<IRelationalTypeMapper>());
        }
      }
    }

    /// <summary>
    /// What the program hands in stays its own: its open connection stays open after a context
    /// over it is disposed and the connection's wrapper is collected, and its DB2Parameter goes out
    /// as it is on a command of the context's connection and its clone, with ParametersAsLiterals
    /// off or on; a raw SQL's string constant keeps a parameter name, and a float finds its REAL.
    /// </summary>
    [Fact]
    public void UseDB2LeavesTheProgramsConnectionAndParametersAlone()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        // A thread of its own, so that no stack slot of this one keeps the wrapper alive.
        Thread thread = new Thread(() =>
        {
          DbContextOptionsBuilder builder = new DbContextOptionsBuilder();
          builder.UseDB2(connection);
          using (DbContext context = new DbContext(builder.Options))
            Assert.Equal(ConnectionState.Open, context.GetService<IRelationalConnection>().DbConnection.State);
        });
        thread.Start();
        thread.Join();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.Equal(1, new DB2Command("SELECT 1 FROM SYSIBM.SYSDUMMY1", connection).ExecuteScalar());
      }
      using (Db2Context db = new Db2Context())
      {
        try
        {
          foreach (bool literals in new[] { false, true })
          {
            DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = literals;
            using (DbCommand command = db.Get<IRelationalConnection>().DbConnection.CreateCommand())
            {
              command.CommandText = "SELECT CAST(@name AS varchar(10)) FROM SYSIBM.SYSDUMMY1";
              command.Parameters.Add(new DB2Parameter("@name", "pie"));
              Assert.Equal("pie", command.ExecuteScalar());
              using (DbCommand clone = (DbCommand)((ICloneable)command).Clone())
                Assert.Equal("pie", clone.ExecuteScalar());
            }
            RawSqlCommand raw = db.Get<IRawSqlCommandBuilder>().Build("SELECT 'tag @p0' || CAST({0} AS varchar(5)) FROM SYSIBM.SYSDUMMY1 WHERE CAST(1.1 AS real) = {1}", new object[] { 66, 1.1f });
            Assert.Equal("tag @p066", raw.RelationalCommand.ExecuteScalar(db.Get<IRelationalConnection>(), raw.ParameterValues));
          }
        }
        finally
        {
          DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = false;
        }
      }
    }
  }
}
