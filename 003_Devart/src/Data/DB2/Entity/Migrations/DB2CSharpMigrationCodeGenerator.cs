/*
 * Exposes the shared C# migration rewriting for the DB2 provider, adding nothing of its own beyond
 * the static constructor that touches DB2EntityProviderConfig.Instance.
 */
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.DB2.Entity.Migrations
{
  public class DB2CSharpMigrationCodeGenerator : EntityCSharpMigrationCodeGenerator
  {
    // The provider's configuration (app.config section) is read before the first generation.
    static DB2CSharpMigrationCodeGenerator()
    {
      Configuration.DB2EntityProviderConfig config = Configuration.DB2EntityProviderConfig.Instance;
    }

    public DB2CSharpMigrationCodeGenerator() : base()
    {
    }
  }
}
