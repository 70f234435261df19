/*
 * Extends the relational options extension so that the service-provider hash also depends on the
 * connection. The hash is computed once and cached per instance.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Devart.Common.Entity
{
  public abstract class EntityOptionsExtension : RelationalOptionsExtension
  {
    protected EntityOptionsExtension()
    {
    }

    protected EntityOptionsExtension(EntityOptionsExtension copyFrom)
      : base((RelationalOptionsExtension) copyFrom)
    {
    }

    public override long GetServiceProviderHashCode()
    {
      if (!this.serviceProviderHashCode.HasValue)
      {
        int connectionHash = 0;
        // A supplied DbConnection takes precedence over the ConnectionString property, and with
        // neither the connection part is 0. Example: a base hash of 5 and a connection hash of 2
        // give 5*397 = 1985, then 1985 ^ 2 = 1987.
        if (this.Connection != null)
          connectionHash = this.Connection.ConnectionString.GetHashCode();
        else if (!string.IsNullOrEmpty(this.ConnectionString))
          connectionHash = this.ConnectionString.GetHashCode();
        this.serviceProviderHashCode = new long?(base.GetServiceProviderHashCode() * 397L ^ (long) connectionHash);
      }
      return this.serviceProviderHashCode.Value;
    }

    private long? serviceProviderHashCode;
  }
}
