/*
 * Migration code scaffolded by the C# and Visual Basic generators.
 */
using System;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Model;
using System.Data.Metadata.Edm;
using Devart.Data.DB2.Entity.Configuration;
using Xunit;

namespace Devart.Data.DB2.Entity.Migrations.Tests
{
  public class CodeGeneratorTests
  {
    /// <summary>
    /// With the "dbo" schema left out (IgnoreDboSchemaName) the scaffolded code names the tables
    /// without it; a time column without a precision takes its type's. Each generator writes its
    /// own language.
    /// </summary>
    [Fact]
    public void GeneratorsScaffoldWithoutDboPrefix()
    {
      DB2EntityProviderConfig.Instance.Workarounds.IgnoreDboSchemaName = true;
      try
      {
        Scaffold();
      }
      finally
      {
        DB2EntityProviderConfig.Instance.Workarounds.IgnoreDboSchemaName = false;
      }
    }

    private static void Scaffold()
    {
      foreach ((MigrationCodeGenerator generator, string precision) in new (MigrationCodeGenerator, string)[] {
        (new DB2CSharpMigrationCodeGenerator(), "precision: 3"), (new DB2VisualBasicMigrationCodeGenerator(), "precision := 3") })
      {
        CreateTableOperation create = new CreateTableOperation("dbo.Blogs");
        create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Id", IsNullable = false });
        // A column diffed from the model carries the store type's precision in its type usage.
        TypeUsage timestamp = TypeUsage.CreateDateTimeTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.DateTime), 3);
        create.Columns.Add(new ColumnModel(PrimitiveTypeKind.DateTime, timestamp) { Name = "Created" });
        AddForeignKeyOperation foreignKey = new AddForeignKeyOperation { DependentTable = "dbo.Posts", PrincipalTable = "dbo.Blogs" };
        foreignKey.DependentColumns.Add("BlogId");
        foreignKey.PrincipalColumns.Add("Id");

        ScaffoldedMigration migration = generator.Generate("201301010000000_Init",
          new MigrationOperation[] { create, new AddColumnOperation("dbo.Posts", new ColumnModel(PrimitiveTypeKind.Time) { Name = "At" }), foreignKey },
          "source", "target", "Blogging.Migrations", "Init");

        Assert.Contains("CreateTable(", migration.UserCode);
        Assert.Contains("\"Blogs\",", migration.UserCode);
        Assert.Contains("Created = c.DateTime(" + precision + ")", migration.UserCode);
        Assert.Contains("AddColumn(\"Posts\", \"At\"", migration.UserCode);
        Assert.Contains("AddForeignKey(\"Posts\", \"BlogId\", \"Blogs\", \"Id\")", migration.UserCode);
        Assert.DoesNotContain("dbo.", migration.UserCode);
      }
    }
  }
}
