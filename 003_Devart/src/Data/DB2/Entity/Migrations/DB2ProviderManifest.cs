/*
 * The DB2 provider manifest of migrations: the EF provider's manifest (DB2ProviderServices) for a
 * manifest token, with the token kept and its store type names open to migrations;
 * ProviderManifestLoader makes one per token.
 */
using System.Collections.Generic;
using System.Data.Metadata.Edm;
using Devart.Common.Entity.Migrations;
using Devart.Data.DB2.Entity.Configuration;

namespace Devart.Data.DB2.Entity.Migrations
{
  internal class DB2ProviderManifest : DB2ProviderServices, global::Devart.Common.Entity.Migrations.ProviderInfo
  {
    private readonly string token;

    internal DB2ProviderManifest(string token)
      : base(DB2Provider.Instance.GetVersionFromToken(token))
    {
      this.token = token;
    }

    public string Token
    {
      get { return token; }
    }

    /// <summary>
    /// The store type of a model type, written with its facets; a store type named by the migration
    /// replaces the manifest's choice. For integer types isIdentity adds the identity clause.
    /// </summary>
    internal string GetStoreTypeText(TypeUsage edmType, bool isIdentity, string storeType)
    {
      return GetStoreTypeName(GetStoreType(edmType), isIdentity, storeType);
    }
  }

  /// <summary>
  /// GetManifest() gives the manifest of a token; manifests are kept per token, since reading one
  /// parses the manifest document.
  /// </summary>
  internal class ProviderManifestLoader
  {
    internal static readonly ProviderManifestLoader Instance = new ProviderManifestLoader();

    private readonly Dictionary<string, DB2ProviderManifest> manifests = new Dictionary<string, DB2ProviderManifest>();

    /// <summary>
    /// Reads the provider's configuration (the app.config section) before the first manifest, as
    /// the EF provider's services do, so that generation follows it.
    /// </summary>
    private ProviderManifestLoader()
    {
      DB2EntityProviderConfig config = DB2EntityProviderConfig.Instance;
    }

    internal DB2ProviderManifest GetManifest(string token)
    {
      lock (manifests)
      {
        DB2ProviderManifest manifest;
        if (!manifests.TryGetValue(token ?? string.Empty, out manifest))
        {
          manifest = new DB2ProviderManifest(token);
          manifests[token] = manifest;
        }
        return manifest;
      }
    }
  }
}
