/*
 * Determines the server version by reading DbConnection.ServerVersion, opening the connection for
 * the read if it was closed and closing it again afterwards. ParseVersion, which subclasses can
 * override, parses the string. A null string yields the fixed version 999.0, and an unparsable one
 * ends in an InvalidOperationException.
 */
using System.Data.Common;

namespace Devart.Common.Entity
{
    internal abstract class ServerVersionResolver
    {
        protected ServerVersionResolver()
        { }

        protected System.Version GetServerVersion(DbConnection connection)
        {
            return GetStorageVersionFromServerVersion(connection);
        }

        private System.Version GetStorageVersionFromServerVersion(DbConnection connection)
        {
            // Remembered so that only a connection opened here is closed again; an already open
            // connection is left open.
            bool isCloseConnection = connection.State == System.Data.ConnectionState.Closed;
            if (isCloseConnection)
                try
                {
                    connection.Open();
                }
                catch
                {
                    // When opening fails and the delete-database behaviour is set to Database, the
                    // fixed fallback version is returned instead of rethrowing.
                    if (EntityProviderConfig.DatabaseScriptOptions.Schema.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Database)
                        return FallbackVersion();

                    throw;
                }

            string serverVersion = null;
            try
            {
                serverVersion = connection.ServerVersion;
            }
            finally
            {
                // Runs even if reading ServerVersion throws, so the connection opened above is not
                // left open.
                if (isCloseConnection)
                    connection.Close();
            }

            System.Version version = ParseVersion(serverVersion);
            if (version == null)
            {
                // cant get version, unexpected serverVersion
                throw UnexpectedServerVersionError(serverVersion);
            }

            return version;
        }

        protected virtual System.Version ParseVersion(string serverVersion)
        {
            if (serverVersion == null)
                return FallbackVersion();

            System.Version result;
            // System.Version.TryParse needs two to four numeric parts: "10.5" gives 10.5, while
            // "10" or plain text fails and returns null, which the caller turns into an error.
            if (System.Version.TryParse(serverVersion, out result))
                return result;

            return null;
        }

        protected static System.Version FallbackVersion()
        {
            return new System.Version(999, 0);
        }

        protected static System.Exception UnexpectedServerVersionError(string serverVersion)
        {
            return new System.InvalidOperationException(
                string.Format(
                    "Unexpected server version '{0}'. Could not determine storage version; a valid storage connection is required.",
                    serverVersion));
        }

        protected static System.Exception UnexpectedManifestTokenError(string providerManifestToken)
        {
            return new System.InvalidOperationException(string.Format(
                    "Unexpected provider manifest token '{0}'. Could not determine storage version; a valid version hint is required.",
                    providerManifestToken));
        }
    }
}
