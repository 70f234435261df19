/*
 * Shared relational connection for the providers. It records whether the user supplied their own
 * DbConnection, wraps external transactions in a ConnectionTransaction, and disposes the
 * connection wrapper only when it created that connection itself.
 */
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Common.Entity
{
  internal abstract class RelationalConnectionBase : RelationalConnection
  {
    public RelationalConnectionBase(RelationalConnectionDependencies dependencies)
      : base(dependencies)
    {
      // This runs inside the base constructor chain. The FindOptionsExtension override is
      // therefore called before any derived constructor body and must not depend on derived
      // fields.
      this.ApplyOptions(dependencies.ContextOptions);
    }

    private void ApplyOptions(IDbContextOptions options)
    {
      RelationalOptionsExtension extension = this.FindOptionsExtension(options);
      if (extension == null)
        return;
      this.ApplyOptionsExtension(extension);
    }

    protected abstract RelationalOptionsExtension FindOptionsExtension(IDbContextOptions options);

    protected virtual void ApplyOptionsExtension(RelationalOptionsExtension extension)
    {
      this.isExternalConnection = extension.Connection != null;
    }

    public override IDbContextTransaction UseTransaction(DbTransaction internalTransaction)
    {
      if (internalTransaction != null)
      {
        // DbConnection must be a ConnectionWrapper. The raw transaction is wrapped so the base
        // sees it together with that wrapper. A null argument is passed on unwrapped, which clears
        // the current transaction.
        ConnectionTransaction transaction = new ConnectionTransaction((ConnectionWrapper) this.DbConnection, internalTransaction);
        return base.UseTransaction((DbTransaction) transaction);
      }
      return base.UseTransaction((DbTransaction) null);
    }

    public override void Dispose()
    {
      // A caller-supplied connection is left for the caller to dispose.
      if (!this.isExternalConnection)
        ((ConnectionWrapper) this.DbConnection).Dispose();
      base.Dispose();
    }

    public override DbConnection DbConnection
    {
      get
      {
        return base.DbConnection;
      }
    }

    public override bool IsMultipleActiveResultSetsEnabled
    {
      get
      {
        return true;
      }
    }

    private bool isExternalConnection;
  }
}
