/*
 * Supplies the DB2 specifics to the shared singleton options: where to find the options extension
 * and how to detect the server behind it.
 */
using System.Data.Common;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Devart.Data.DB2.Entity
{
  internal class DB2SingletonOptions : SingletonOptionsBase
  {
    public DB2SingletonOptions()
    {
    }

    protected override RelationalOptionsExtension FindOptionsExtension(IDbContextOptions contextOptions)
    {
      // Never returns null; when the options hold no DB2 extension, a new DB2OptionsExtension is
      // used in its place.
      return (RelationalOptionsExtension) contextOptions.FindExtension<DB2OptionsExtension>() ?? (RelationalOptionsExtension) new DB2OptionsExtension();
    }

    protected override ProviderVersionBase CreateServerVersion(RelationalOptionsExtension extension)
    {
      // An existing connection is used as given, unwrapped from an IDB2ConnectionAdapter if
      // needed. Otherwise a temporary DB2Connection is built from the connection string and
      // disposed once detection ends.
      if (extension.Connection != null)
      {
        IDB2ConnectionAdapter adapter = extension.Connection as IDB2ConnectionAdapter;
        DB2Connection connection = adapter != null ? adapter.Connection : (DB2Connection) extension.Connection;
        return (ProviderVersionBase) DB2VersionDetector.Instance.DetectServer((DbConnection) connection);
      }
      using (DB2Connection newConnection = new DB2Connection(extension.ConnectionString))
        return (ProviderVersionBase) DB2VersionDetector.Instance.DetectServer((DbConnection) newConnection);
    }
  }
}
