/*
 * The providers of the tests: each opens its connections behind the licence check through the
 * creation point its base gives (CreateConnection, CreateDatabaseManager, the data source's
 * provider factory); everything else runs through the shipped providers.
 */
using System.Data.Common;
using Devart.Common.Web.Providers;
using Devart.Data.DB2.Tests;
using Devart.Data.DB2.Web.Providers;

namespace Devart.Data.DB2.Web.Tests
{
  /// <summary>
  /// A DB2 connection whose open step goes through TestDb.OpenBehindLicence instead of the base
  /// class's own open.
  /// </summary>
  public sealed class TestConnection : DB2Connection
  {
    public override void OpenConnection()
    {
      TestDb.OpenBehindLicence(this);
    }
  }

  public sealed class TestProviderFactory : DB2ProviderFactory
  {
    /// <summary>
    /// Hides the base factory's Instance with new, so code that asks TestProviderFactory for its
    /// Instance gets this factory; the private constructor keeps it the only one.
    /// </summary>
    public static readonly new TestProviderFactory Instance = new TestProviderFactory();

    private TestProviderFactory()
    {
    }

    /// <summary>
    /// Connections made through this factory are TestConnections; commands, parameters and adapters
    /// still come from DB2ProviderFactory.
    /// </summary>
    public override DbConnection CreateConnection()
    {
      return new TestConnection();
    }
  }

  public sealed class TestMembershipProvider : DB2MembershipProvider
  {
    /// <summary>
    /// Each provider below builds its connections through this override, so all of its database
    /// work opens behind the licence check.
    /// </summary>
    protected override DbConnection CreateConnection()
    {
      return new TestConnection();
    }
  }

  public sealed class TestRoleProvider : DB2RoleProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new TestConnection();
    }
  }

  public sealed class TestProfileProvider : DB2ProfileProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new TestConnection();
    }
  }

  public sealed class TestSessionStateStore : DB2SessionStateStore
  {
    protected override DbConnection CreateConnection()
    {
      return new TestConnection();
    }
  }

  public sealed class TestSiteMapProvider : DB2SiteMapProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new TestConnection();
    }
  }

  public sealed class TestDatabaseManager : DB2DatabaseManager
  {
    public TestDatabaseManager(string connectionString)
      : base(connectionString)
    {
    }

    /// <summary>
    /// The manager creates its connections from this factory, so they are TestConnections as well.
    /// </summary>
    protected override DbProviderFactory providerFactory
    {
      get { return TestProviderFactory.Instance; }
    }
  }

  public sealed class TestExtendedMembershipProvider : DB2ExtendedMembershipProvider
  {
    protected override DbDatabaseManager CreateDatabaseManager()
    {
      // Hands the provider's configured connection string to the manager; the extended role
      // provider does the same.
      return new TestDatabaseManager(connectionString);
    }
  }

  public sealed class TestExtendedRoleProvider : DB2ExtendedRoleProvider
  {
    protected override DbDatabaseManager CreateDatabaseManager()
    {
      return new TestDatabaseManager(connectionString);
    }
  }

  /// <summary>
  /// Keeps the data source's own factory (its paging commands) and only hands out test connections.
  /// </summary>
  public sealed class TestDataSource : DB2DataSource
  {
    public TestDataSource(string connectionString, string selectCommand)
      : base(connectionString, selectCommand)
    {
    }

    protected override DbProviderFactory GetDbProviderFactory()
    {
      // Asks the base for its factory on every call and wraps the result in a new Factory.
      return new Factory(base.GetDbProviderFactory());
    }

    private sealed class Factory : DbProviderFactory
    {
      private readonly DbProviderFactory inner;

      public Factory(DbProviderFactory inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// The only creator replaced; the four below forward unchanged to the wrapped factory.
      /// </summary>
      public override DbConnection CreateConnection()
      {
        return new TestConnection();
      }

      public override DbCommand CreateCommand()
      {
        return inner.CreateCommand();
      }

      public override DbParameter CreateParameter()
      {
        return inner.CreateParameter();
      }

      public override DbDataAdapter CreateDataAdapter()
      {
        return inner.CreateDataAdapter();
      }

      public override DbCommandBuilder CreateCommandBuilder()
      {
        return inner.CreateCommandBuilder();
      }
    }
  }
}
