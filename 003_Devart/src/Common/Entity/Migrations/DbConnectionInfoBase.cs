/*
 * Abstract base for Entity Framework connection descriptions that adds a way to ask for the
 * provider invariant name. Its constructors hand either a connection string with provider name, or
 * a configured connection name, straight to DbConnectionInfo.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data.Common;
using System.Data.Entity.Infrastructure;

namespace Devart.Common.Entity.Migrations
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class DbConnectionInfoBase : DbConnectionInfo
  {
    public abstract string GetInvariantName();

    protected DbConnectionInfoBase(string connectionString, string providerInvariantName)
      : base(connectionString, providerInvariantName)
    {
    }

    protected DbConnectionInfoBase(string connectionName)
      : base(connectionName)
    {
    }
  }
}
