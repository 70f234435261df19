/*
 * DB2 connection for EF Core. It creates a DB2ConnectionWrapper over the configured connection
 * string and picks the DB2 options extension out of the context options for the shared base.
 */
using System.Data.Common;
using System.Linq;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.DB2.Entity
{
  internal class DB2RelationalConnection : RelationalConnectionBase
  {
    public DB2RelationalConnection(RelationalConnectionDependencies dependencies)
      : base(dependencies)
    {
    }

    protected override DbConnection CreateDbConnection()
    {
      return (DbConnection) new DB2ConnectionWrapper(this.ConnectionString);
    }

    protected override RelationalOptionsExtension FindOptionsExtension(IDbContextOptions options)
    {
      // Returns null when no DB2OptionsExtension is present. In that case the base skips
      // ApplyOptionsExtension, and the connection stays marked as internally owned.
      return Enumerable.FirstOrDefault<DB2OptionsExtension>(Enumerable.OfType<DB2OptionsExtension>((System.Collections.IEnumerable) options.Extensions));
    }

    protected override bool SupportsAmbientTransactions
    {
      get
      {
        return true;
      }
    }
  }
}
