/*
 * Reads a DB2 server version from a connection, opening it only when it is closed and closing it
 * again afterwards. The version string goes through the overridable ParseServerVersion. A null
 * string yields the default Version 999.0, and an unparseable one raises
 * InvalidOperationException. A failed open is rethrown unless database dropping is configured for
 * whole-database deletion, in which case the default version is returned.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Data;
  using System.Data.Common;

  internal abstract class ServerVersionResolver
  {
    protected ServerVersionResolver()
    {
    }

    protected Version GetServerVersion(DbConnection connection)
    {
      return this.DoGetStoreVersion(connection);
    }

    private Version DoGetStoreVersion(DbConnection connection)
    {
      // Remembers whether the connection started out closed, so that only a connection opened here
      // is closed in the finally block.
      bool closedConnection = connection.State == ConnectionState.Closed;
      if (closedConnection)
      {
        try
        {
          connection.Open();
        }
        catch
        {
          if (ProviderRegistry.GetDatabaseCreatorOptions().DatabaseDropping.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Database)
          {
            return DefaultServerVersion();
          }
          throw;
        }
      }

      string serverVersion = null;
      try
      {
        serverVersion = connection.ServerVersion;
      }
      finally
      {
        if (closedConnection)
        {
          connection.Close();
        }
      }

      Version version = ParseServerVersion(serverVersion);
      if (version == null)
      {
        throw UnexpectedServerVersionError(serverVersion);
      }
      return version;
    }

    protected virtual Version ParseServerVersion(string serverVersion)
    {
      // Version.TryParse needs at least major.minor. For example, "11.5" parses to 11.5, while
      // "11" or any text that isn't a version returns null, and the caller then throws.
      if (serverVersion == null)
        return DefaultServerVersion();
      else if (Version.TryParse(serverVersion, out Version version))
        return version;
      else
        return null;
    }

    protected static Version DefaultServerVersion()
    {
      return new Version(999, 0);
    }

    protected static Exception UnexpectedServerVersionError(string serverVersion)
    {
      return new InvalidOperationException(string.Format("Unexpected server version '{0}'. Could not determine storage version; a valid storage connection is required.", serverVersion));
    }

    protected static Exception UnexpectedManifestTokenError(string providerManifestToken)
    {
      return new InvalidOperationException(string.Format("Unexpected provider manifest token '{0}'. Could not determine storage version; a valid version hint is required.", providerManifestToken));
    }
  }
}
