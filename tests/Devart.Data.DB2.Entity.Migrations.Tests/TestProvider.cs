/*
 * The provider factory of the tests: Entity Framework's migrator makes its own connections from
 * the "Devart.Data.DB2" factory; these connections open behind the licence check.
 */
using System.Data.Common;
using Devart.Data.DB2.Tests;

namespace Devart.Data.DB2.Entity.Migrations.Tests
{
  public sealed class TestProviderFactory : DB2ProviderFactory
  {
    public static readonly new TestProviderFactory Instance = new TestProviderFactory();

    private TestProviderFactory()
    {
    }

    public override DbConnection CreateConnection()
    {
      return new TestConnection();
    }
  }

  public sealed class TestConnection : DB2Connection
  {
    public override void OpenConnection()
    {
      TestDb.OpenBehindLicence(this);
    }

    protected override DbProviderFactory GetProviderFactory()
    {
      return TestProviderFactory.Instance;
    }
  }
}
