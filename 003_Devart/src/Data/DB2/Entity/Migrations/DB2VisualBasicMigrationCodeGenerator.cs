using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.DB2.Entity.Migrations
{
  public class DB2VisualBasicMigrationCodeGenerator : EntityVisualBasicMigrationCodeGenerator
  {
    public DB2VisualBasicMigrationCodeGenerator(): base()
    {
    }
  }
}
