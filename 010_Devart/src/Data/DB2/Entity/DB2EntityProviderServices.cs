/*
 * Connects Entity Framework's DbProviderServices to DB2. Command definitions are built by
 * converting the tree with Db2CommandTreeHandler and translating it with DB2CommandTreeTranslator
 * for the manifest's server version. Manifest tokens are the version DisplayName read from a
 * DB2Connection, and GetDbProviderManifest maps them back to a version. Database create, delete
 * and exists operations, and their script forms, delegate to DB2DatabaseCreator with a manifest
 * taken from the connection or from the token.
 */
using System;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.DB2.Entity.Configuration;

namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// Represents a set of methods for creating instances of the provider's implementation of the data source classes.
  /// </summary>
  public sealed class DB2EntityProviderServices : DbEntityProviderServices
  {
    /// <summary>
    ///  Returns the default sharable Ado.Net.DB2EntityProviderServices instance for the provider.
    /// </summary>
    public static readonly DB2EntityProviderServices Instance = new DB2EntityProviderServices();

    static DB2EntityProviderServices()
    {
      // Reading the instance makes DB2EntityProviderConfig's type initialization run when this
      // type is initialized; the local is not otherwise used.
      DB2EntityProviderConfig providerConfig = DB2EntityProviderConfig.Instance;
    }

    /// <summary>
    /// Initializes new instance of the DbProviderServices class.
    /// </summary>
    public DB2EntityProviderServices()
    {
    }

    #region DB2EntityProviderServices memеbers
    /// <summary>
    /// Creates a command definition object for a command tree using the provided provider manifest.
    /// </summary>
    /// <param name="providerManifest">The provider manifest for the underlying store.</param>
    /// <param name="commandTree">The command tree</param>
    /// <returns>The command definition</returns>
    /// <exception cref="ArgumentException">Unexpected type of providerManifest argument</exception>
    protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
    {
      if (providerManifest == null)
        throw new ArgumentNullException("DbProviderManifest");

      // Only a DB2ProviderServices manifest is accepted, since CreateCommand casts to it and reads
      // its server version.
      if (!(providerManifest is DB2ProviderServices))
        throw new ArgumentException(string.Format("DbProviderManifest argument: Waiting for DB2EntityProviderManifest, but {0} found.", providerManifest.GetType().FullName));

      // The translated BatchCommand serves as the prototype that CreateCommandDefinition wraps.
      DbCommand prototype = CreateCommand((ProviderManifest)providerManifest, commandTree);

      return CreateCommandDefinition(prototype);
    }

    private DbCommand CreateCommand(ProviderManifest manifest, DbCommandTree commandTree)
    {
      DB2ProviderServices myManifest = (DB2ProviderServices)manifest;
      Db2CommandTreeHandler commandTreeAdapter = new Db2CommandTreeHandler(myManifest);

      DB2CommandTreeTranslator generator = new DB2CommandTreeTranslator(commandTreeAdapter.Convert(commandTree), myManifest.GetServerVersion());
      return generator.Translate();
    }

    protected override string GetDbProviderManifestToken(DbConnection connection)
    {
      // The connection is cast to DB2Connection, so other connection types throw
      // InvalidCastException; the returned name is the token later passed to
      // GetDbProviderManifest.
      return DB2Provider.Instance.GetVersion((DB2Connection)connection).DisplayName;
    }

    protected override DbProviderManifest GetDbProviderManifest(string versionHint)
    {
      return new DB2ProviderServices(DB2Provider.Instance.GetVersionFromToken(versionHint));
    }

    protected override void DbCreateDatabase(System.Data.Common.DbConnection connection, Nullable<int> commandTimeout,
      StoreItemCollection storeItemCollection)
    {
      // GetManifest(connection) obtains the token through GetDbProviderManifestToken on this same
      // connection, then builds the manifest from it.
      DB2DatabaseCreator utility = new DB2DatabaseCreator(storeItemCollection, connection, commandTimeout, GetManifest(connection));
      utility.CreateDatabase();
    }

    protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
    {
      // Script generation works from the token alone and needs no connection.
      DB2DatabaseCreator utility = new DB2DatabaseCreator(storeItemCollection, GetManifest(providerManifestToken));
      return utility.CreateDatabase_Script();
    }

    protected override void DbDeleteDatabase(System.Data.Common.DbConnection connection, Nullable<int> commandTimeout,
      StoreItemCollection storeItemCollection)
    {
      DB2DatabaseCreator utility = new DB2DatabaseCreator(storeItemCollection, connection, commandTimeout, GetManifest(connection));
      utility.DeleteDatabase();
    }

    protected override bool DbDatabaseExists(System.Data.Common.DbConnection connection, Nullable<int> commandTimeout,
      StoreItemCollection storeItemCollection)
    {
      DB2DatabaseCreator utility = new DB2DatabaseCreator(storeItemCollection, connection, commandTimeout, GetManifest(connection));
      return utility.DatabaseExists();
    }

    public string DeleteDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
    {
      DB2DatabaseCreator utility = new DB2DatabaseCreator(storeItemCollection, GetManifest(providerManifestToken));
      return utility.DeleteDatabase_Script();
    }
    #endregion
  }
}
