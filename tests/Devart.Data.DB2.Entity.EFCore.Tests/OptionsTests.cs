using Devart.Data.DB2;
using Devart.Data.DB2.Entity;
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
  }
}
