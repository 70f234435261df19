/*
 * The target connection of migrations, from a connection string and from a config name.
 */
using System.Data.Entity.Infrastructure;
using Devart.Data.DB2.Tests;
using Xunit;

namespace Devart.Data.DB2.Entity.Migrations.Tests
{
  public class ConnectionInfoTests
  {
    [Fact]
    public void ConnectionInfoNamesTheTargetConnection()
    {
      DbContextInfo byString = new DbContextInfo(typeof(BlogContext), DB2ConnectionInfo.CreateConnection(TestDb.ConnectionString));
      Assert.Equal(TestDb.ConnectionString, byString.ConnectionString);
      Assert.Equal("Devart.Data.DB2", byString.ConnectionProviderName);
      Assert.Equal(DbConnectionStringOrigin.DbContextInfo, byString.ConnectionStringOrigin);

      // The provider of a named connection comes from its entry in App.config.
      DbContextInfo byName = new DbContextInfo(typeof(BlogContext), DB2ConnectionInfo.GetConnection("MigrationsDb"));
      Assert.Equal("MigrationsDb", byName.ConnectionStringName);
      Assert.Equal("Devart.Data.DB2", byName.ConnectionProviderName);
      Assert.Contains("Database=db2test", byName.ConnectionString);
    }
  }
}
