/*
 * The server-version registry of the entity provider: Db2ServerVersions builds the version object of
 * an edition from its product name, and DB2Provider finds it from an open connection (server type and
 * server version) or from a provider manifest token such as "DB2 for LUW, 9.7".
 */
using System;
using System.Data.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2ServerVersions
  {
    internal static readonly Db2ServerVersions Default = new Db2ServerVersions();

    private Db2ServerVersions()
    {
    }

    /// <summary>
    /// A product name without a version stands for the newest server of that edition.
    /// </summary>
    internal Db2VersionInfo Create(string productName)
    {
      return Create(productName, new Version(VersionInfo.UnknownMajorVersion, 0));
    }

    /// <summary>
    /// The product name is matched without case; an unknown name yields null.
    /// </summary>
    internal Db2VersionInfo Create(string productName, Version version)
    {
      if (string.Equals(productName, "DB2 for LUW", StringComparison.OrdinalIgnoreCase))
        return new Db2LuwVersion(version);
      if (string.Equals(productName, "DB2 for iSeries", StringComparison.OrdinalIgnoreCase))
        return new Db2ISeriesVersion(version);
      if (string.Equals(productName, DB2ZosManifest.ZosProductName, StringComparison.OrdinalIgnoreCase))
        return new DB2ZosManifest(version);
      return null;
    }
  }

  /// <summary>
  /// Resolves the server version object used for provider manifest tokens.
  /// </summary>
  internal class DB2Provider : ServerVersionResolver
  {
    internal static readonly DB2Provider Instance = new DB2Provider();

    private DB2Provider()
    {
    }

    /// <summary>
    /// Opens the connection when it is closed, reads its server version and type and closes it again.
    /// </summary>
    internal Db2VersionInfo GetVersion(DB2Connection connection)
    {
      Version version = GetServerVersion(connection);
      string serverType = null;
      if (connection.State == System.Data.ConnectionState.Open)
        serverType = connection.GetServerType();
      else
      {
        connection.Open();
        try
        {
          serverType = connection.GetServerType();
        }
        finally
        {
          connection.Close();
        }
      }
      return CreateForServerType(serverType, version);
    }

    /// <summary>
    /// Server type "DB2" is z/OS and "AS" is iSeries, ignoring case; any other value is LUW.
    /// </summary>
    private static Db2VersionInfo CreateForServerType(string serverType, Version version)
    {
      switch ((serverType ?? string.Empty).ToUpperInvariant())
      {
        case "DB2":
          return new DB2ZosManifest(version);
        case "AS":
          return new Db2ISeriesVersion(version);
        default:
          return new Db2LuwVersion(version);
      }
    }

    /// <summary>
    /// Reads a token of the form "product, version" or "product"; anything else throws.
    /// </summary>
    internal Db2VersionInfo GetVersionFromToken(string providerManifestToken)
    {
      if (string.IsNullOrEmpty(providerManifestToken))
        throw UnexpectedManifestTokenError(providerManifestToken);
      string productName = providerManifestToken;
      Version version = FallbackVersion();
      int comma = providerManifestToken.IndexOf(',');
      if (comma >= 0)
      {
        productName = providerManifestToken.Substring(0, comma).Trim();
        if (!Version.TryParse(providerManifestToken.Substring(comma + 1).Trim(), out version))
          throw UnexpectedManifestTokenError(providerManifestToken);
      }
      Db2VersionInfo result = Db2ServerVersions.Default.Create(productName.Trim(), version);
      if (result == null)
        throw UnexpectedManifestTokenError(providerManifestToken);
      return result;
    }
  }
}
