/*
 * Entity Framework's migrator applying a model to the database with the DB2 SQL generator.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Metadata.Edm;
using Devart.Data.DB2.Entity.Configuration;
using Devart.Data.DB2.Tests;
using Xunit;

namespace Devart.Data.DB2.Entity.Migrations.Tests
{
  public class Blog
  {
    public int Id { get; set; }
    public string Title { get; set; }
    public virtual ICollection<Post> Posts { get; set; }
  }

  public class Post
  {
    public int Id { get; set; }
    public string Body { get; set; }
    public int BlogId { get; set; }
    public virtual Blog Blog { get; set; }
  }

  public class BlogContext : DbContext
  {
    public DbSet<Blog> Blogs { get; set; }
    public DbSet<Post> Posts { get; set; }

    protected override void OnModelCreating(DbModelBuilder modelBuilder)
    {
      modelBuilder.Entity<Blog>().ToTable("MIG_BLOGS");
      modelBuilder.Entity<Blog>().Property(b => b.Title).HasMaxLength(100);
      modelBuilder.Entity<Post>().ToTable("MIG_POSTS");
      modelBuilder.Entity<Post>().Property(p => p.Body).HasMaxLength(1000);
    }
  }

  public class BlogMigrations : DbMigrationsConfiguration<BlogContext>
  {
    public BlogMigrations()
    {
      AutomaticMigrationsEnabled = true;
      AutomaticMigrationDataLossAllowed = true;
      SetSqlGenerator(DB2ConnectionInfo.InvariantName, new DB2EntityMigrationSqlGenerator());
      TargetDatabase = DB2ConnectionInfo.CreateConnection(TestDb.ConnectionString);
    }
  }

  public class MigratorTests
  {
    [Fact]
    public void MigratorCreatesTablesAndHistory()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        // The model's tables are in the "dbo" schema (Entity Framework's default).
        TestDb.Execute(connection, "CREATE SCHEMA IF NOT EXISTS \"dbo\"");
        foreach (string table in new[] { "MIG_POSTS", "MIG_BLOGS", "__MigrationHistory" })
          TestDb.Execute(connection, "DROP TABLE IF EXISTS \"dbo\".\"" + table + "\"");

        DbMigrator migrator = new DbMigrator(new BlogMigrations());
        migrator.Update();

        TestDb.Execute(connection, "INSERT INTO \"dbo\".\"MIG_BLOGS\" (\"Title\") VALUES ('first')");
        Assert.Single(migrator.GetDatabaseMigrations());

        // Back to an empty database: the tables are dropped and the history row deleted.
        migrator.Update("0");
        Assert.Empty(migrator.GetDatabaseMigrations());
      }
    }

    /// <summary>
    /// The statements of a Guid and a Unicode string column (CHAR(16) FOR BIT DATA, VARGRAPHIC,
    /// as the history table's strings are by default), a column change (with its REORG), a
    /// dropped primary key and a renamed table run on the database.
    /// </summary>
    [Fact]
    public void AlterRenameAndDropKeyStatementsRun()
    {
      CreateTableOperation create = new CreateTableOperation("MIG_CRATES");
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Int32) { Name = "Id", IsNullable = false, IsIdentity = true });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.Guid) { Name = "Tag", IsNullable = false });
      create.Columns.Add(new ColumnModel(PrimitiveTypeKind.String) { Name = "Label", MaxLength = 20 });
      create.PrimaryKey = new AddPrimaryKeyOperation { Table = "MIG_CRATES" };
      create.PrimaryKey.Columns.Add("Id");
      DB2EntityProviderCodeFirstConfig codeFirst = DB2EntityProviderConfig.Instance.CodeFirstOptions;
      codeFirst.UseNonUnicodeStrings = false;
      try
      {
        using (DB2Connection connection = TestDb.Open())
        {
          foreach (string table in new[] { "MIG_CRATES", "MIG_BOXES" })
            TestDb.Execute(connection, "DROP TABLE IF EXISTS \"" + table + "\"");
          foreach (MigrationStatement statement in new DB2EntityMigrationSqlGenerator().Generate(new MigrationOperation[] {
            create,
            new AlterColumnOperation("MIG_CRATES", new ColumnModel(PrimitiveTypeKind.String) { Name = "Label", MaxLength = 40 }, false),
            new DropPrimaryKeyOperation { Table = "MIG_CRATES" },
            new RenameTableOperation("MIG_CRATES", "MIG_BOXES") }, "DB2 for LUW, 9.7"))
            TestDb.Execute(connection, statement.Sql);
          // The same key twice (the key is gone) and a label of the new length.
          DB2Command insert = new DB2Command("INSERT INTO \"MIG_BOXES\" (\"Id\", \"Tag\", \"Label\") VALUES (1, ?, ?)", connection);
          insert.Parameters.Add(new DB2Parameter { Value = Guid.NewGuid().ToByteArray() });
          insert.Parameters.Add(new DB2Parameter { Value = new string('x', 40) });
          insert.ExecuteNonQuery();
          insert.ExecuteNonQuery();
          Assert.Equal(2, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM \"MIG_BOXES\"", connection).ExecuteScalar()));
          TestDb.Execute(connection, "DROP TABLE \"MIG_BOXES\"");
        }
      }
      finally
      {
        codeFirst.UseNonUnicodeStrings = true;
      }
    }
  }
}
