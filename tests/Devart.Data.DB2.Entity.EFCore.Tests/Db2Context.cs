using System;
using Devart.Data.DB2;
using Devart.Data.DB2.Tests;
using Microsoft.EntityFrameworkCore;
using Xunit;

// SettingsTests switches the one shared provider configuration: the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Devart.Data.DB2.Entity.Tests
{
  /// <summary>
  /// A context over a DB2 connection opened behind the licence check (TestDb); the provider's
  /// services are resolved from it as EF Core would.
  /// </summary>
  internal sealed class Db2Context : IDisposable
  {
    public Db2Context()
    {
      Connection = TestDb.Open();
      DbContextOptionsBuilder builder = new DbContextOptionsBuilder();
      builder.UseDB2(Connection);
      Context = new DbContext(builder.Options);
    }

    public DB2Connection Connection { get; }

    public DbContext Context { get; }

    public T Get<T>() => Context.GetService<T>();

    public void Dispose()
    {
      Context.Dispose();
      Connection.Dispose();
    }
  }
}
