/*
 * Entity Framework's SQL generator entry point for DB2: each call loads the provider manifest for
 * the token, builds a fresh DB2StatementGenerator seeded with the time kept from the previous
 * call, and stores that generator's LastRunTime afterwards.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.DB2.Entity.Migrations
{
  public class DB2EntityMigrationSqlGenerator : MigrationSqlGenerator
  {
    /// <summary>
    /// Starts at MinValue, so the first call always counts as more than eight seconds since the
    /// last one.
    /// </summary>
    private System.DateTime _lastCallUTC;

    public DB2EntityMigrationSqlGenerator()
    {
      _lastCallUTC = System.DateTime.MinValue;
    }

    public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
    {
      object connection = null;
      DB2ProviderManifest initializer = CreateInitializer(providerManifestToken);
      DB2StatementGenerator helper = CreateSqlGeneratorHelper(connection);
      IEnumerable<MigrationStatement> statements = helper.Generate(migrationOperations, initializer);
      // The helper builds its statement list eagerly, so LastRunTime is already final when read
      // here.
      _lastCallUTC = helper.LastRunTime;
      return statements;
    }

    private DB2ProviderManifest CreateInitializer(string providerManifestToken)
    {
      return ProviderManifestLoader.Instance.GetManifest(providerManifestToken);
    }

    private DB2StatementGenerator CreateSqlGeneratorHelper(object connection)
    {
      return new DB2StatementGenerator(_lastCallUTC);
    }
  }
}
