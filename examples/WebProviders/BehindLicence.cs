/*
 * The example's providers: the shipped DB2 providers, each opening its connections behind the
 * licence check (DB2Connection.Open checks for a licence first and, with none, refuses); the
 * connection goes on through the step that Open() takes after the check. App.config names these.
 */
using System.Data.Common;
using System.Reflection;
using Devart.Common;
using Devart.Data.DB2;
using Devart.Data.DB2.Web;
using Devart.Data.DB2.Web.Providers;

namespace WebProviders
{
  public sealed class ExampleConnection : DB2Connection
  {
    public ExampleConnection(string connectionString)
      : base(connectionString)
    {
    }

    public ExampleConnection()
    {
    }

    public override void OpenConnection()
    {
      typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
    }
  }

  public sealed class ExampleMembershipProvider : DB2MembershipProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new ExampleConnection();
    }
  }

  public sealed class ExampleRoleProvider : DB2RoleProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new ExampleConnection();
    }
  }

  public sealed class ExampleProfileProvider : DB2ProfileProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new ExampleConnection();
    }
  }

  public sealed class ExampleSessionStateStore : DB2SessionStateStore
  {
    protected override DbConnection CreateConnection()
    {
      return new ExampleConnection();
    }
  }

  /// <summary>
  /// Keeps the data source's own factory (its paging commands) and only hands out the example's
  /// connections.
  /// </summary>
  public sealed class ExampleDataSource : DB2DataSource
  {
    public ExampleDataSource(string connectionString, string selectCommand)
      : base(connectionString, selectCommand)
    {
    }

    protected override DbProviderFactory GetDbProviderFactory()
    {
      return new Factory(base.GetDbProviderFactory());
    }

    private sealed class Factory : DbProviderFactory
    {
      private readonly DbProviderFactory inner;

      public Factory(DbProviderFactory inner)
      {
        this.inner = inner;
      }

      public override DbConnection CreateConnection()
      {
        return new ExampleConnection();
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
