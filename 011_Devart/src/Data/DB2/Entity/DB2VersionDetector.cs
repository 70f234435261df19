/*
 * Works out which DB2 server family and version a connection or a manifest token refers to, and
 * builds the matching version object. DetectServer reads the server type and version from a live
 * connection, opening and reclosing it if it was closed. It then maps the type to an iSeries, z/OS
 * or LUW description. UnexpectedServerVersionError does the same mapping from a name-and-version
 * token. Unsupported types raise NotSupportedException, and unreadable versions raise the
 * resolver's errors.
 */
using System;
using System.Data.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2VersionDetector : ServerVersionResolver
  {
    public static DB2VersionDetector Instance;

    private DB2VersionDetector()
    {
    }

    static DB2VersionDetector()
    {
      DB2VersionDetector.Instance = new DB2VersionDetector();
    }

    public Db2VersionInfo DetectServer(DbConnection connection)
    {
      DB2VersionDetector.ServerInfo info = this.GetServerInfo(connection);
      // "AS" maps to the iSeries manifest and "DB2" to the z/OS one. The two SQLDS types and any
      // type starting with "IDS" are refused, and every other type falls through to DB2 for LUW.
      switch (info.ServerType)
      {
        case "AS":
          return (Db2VersionInfo) new Db2ISeriesVersionManifest(info.ServerVersion);
        case "DB2":
          return (Db2VersionInfo) new Db2ZosVersionManifest(info.ServerVersion);
        case "SQLDS/VM":
        case "SQLDS/VSE":
          throw DB2VersionDetector.UnsupportedServerType(info.ServerType);
        default:
          if (info.ServerType.StartsWith("IDS"))
            throw DB2VersionDetector.UnsupportedServerType(info.ServerType);
          break;
      }
      return (Db2VersionInfo) new DB2LuwServer(info.ServerVersion);
    }

    private static Exception UnsupportedServerType(string serverType)
    {
      return new NotSupportedException(string.Format("Unsupported server type '{0}'.", (object) serverType));
    }

    public Db2VersionInfo UnexpectedServerVersionError(string manifestToken)
    {
      if (string.IsNullOrEmpty(manifestToken))
        throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);
      // The token is a server name with an optional version after one comma. For example, "DB2 for
      // LUW,9.7" gives a DB2LuwServer for 9.7. An empty token, three or more parts, an unparsed
      // version or an unknown name throws.
      string[] parts = manifestToken.Split(',');
      if (parts.Length != 1 && parts.Length != 2)
        throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);
      string serverName = parts[0];
      string versionText = (string) null;
      if (parts.Length == 2)
        versionText = parts[1];
      Version version = this.ParseServerVersion(versionText);
      if (version == (Version) null)
        throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);
      switch (serverName)
      {
        case "DB2 for LUW":
          return (Db2VersionInfo) new DB2LuwServer(version);
        case "DB2 for iSeries":
          return (Db2VersionInfo) new Db2ISeriesVersionManifest(version);
        case "DB2 for z/OS":
          return (Db2VersionInfo) new Db2ZosVersionManifest(version);
        default:
          throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);
      }
    }

    private DB2VersionDetector.ServerInfo GetServerInfo(DbConnection connection)
    {
      return this.ReadServerInfo(connection);
    }

    private DB2VersionDetector.ServerInfo ReadServerInfo(DbConnection connection)
    {
      DB2VersionDetector.ServerInfo info = new DB2VersionDetector.ServerInfo();
      // The original state is restored in the finally block even if reading fails, so a connection
      // the caller left closed stays closed.
      bool wasClosed = connection.State == System.Data.ConnectionState.Closed;
      if (wasClosed)
        connection.Open();
      string versionText = (string) null;
      info.ServerType = (string) null;
      try
      {
        DB2Connection db2Connection = this.GetDB2Connection(connection);
        versionText = ((DbConnection) db2Connection).ServerVersion;
        info.ServerType = db2Connection.ServerType;
      }
      finally
      {
        if (wasClosed)
          connection.Close();
      }
      // Parsing happens after the connection is back in its prior state, so a bad version string
      // throws without leaving the connection open.
      info.ServerVersion = this.ParseServerVersion(versionText);
      if (info.ServerVersion == (Version) null)
        throw ServerVersionResolver.UnexpectedServerVersionError(versionText);
      return info;
    }

    private DB2Connection GetDB2Connection(DbConnection connection)
    {
      // A wrapper is unwrapped to its inner DB2Connection. Any other connection must itself be a
      // DB2Connection, or the cast throws.
      DB2ConnectionWrapper wrapper = connection as DB2ConnectionWrapper;
      if (wrapper != null)
        return (DB2Connection) wrapper.InnerConnection;
      return (DB2Connection) connection;
    }

    private class ServerInfo
    {
      public string ServerType;
      public Version ServerVersion;
    }
  }
}
