/*
 * Entity Framework's migrator applying a model to the database with the DB2 SQL generator.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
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
  }
}
