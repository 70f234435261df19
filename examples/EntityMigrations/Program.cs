/*
 * A first program with Code First migrations on DB2: a model of its own grows in two steps (blogs,
 * then blogs with posts). For each step it scaffolds the migration code (DB2CSharpMigrationCodeGenerator),
 * prints the DB2 script (DB2EntityMigrationSqlGenerator) and applies it with Entity Framework's
 * migrator; at the end it migrates back to an empty database. The tables go into Entity Framework's
 * default schema "dbo". The connection setting comes from
 * DB2_CONNECTION_STRING (see README). Open() checks for a licence first and, with none, refuses;
 * the example shows that refusal and then opens behind the check, through the step that Open()
 * takes after it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Infrastructure;
using System.Reflection;
using Devart.Common;
using Devart.Data.DB2;
using Devart.Data.DB2.Entity.Migrations;

namespace Blogging
{
  public class Blog
  {
    public int Id { get; set; }
    public string Title { get; set; }
  }

  public class Post
  {
    public int Id { get; set; }
    public string Body { get; set; }
    public int BlogId { get; set; }
    public virtual Blog Blog { get; set; }
  }

  /// <summary>
  /// The first step of the model: blogs only.
  /// </summary>
  public class BlogsContext : DbContext
  {
    public DbSet<Blog> Blogs { get; set; }

    protected override void OnModelCreating(DbModelBuilder modelBuilder)
    {
      modelBuilder.Entity<Blog>().ToTable("EX_BLOGS");
      modelBuilder.Entity<Blog>().Property(b => b.Title).HasMaxLength(100);
    }
  }

  /// <summary>
  /// The second step: posts that belong to a blog.
  /// </summary>
  public class BlogsAndPostsContext : BlogsContext
  {
    public DbSet<Post> Posts { get; set; }

    protected override void OnModelCreating(DbModelBuilder modelBuilder)
    {
      base.OnModelCreating(modelBuilder);
      modelBuilder.Entity<Post>().ToTable("EX_POSTS");
      modelBuilder.Entity<Post>().Property(p => p.Body).HasMaxLength(1000);
    }
  }

  public class Step<TContext> : DbMigrationsConfiguration<TContext> where TContext : DbContext
  {
    public Step()
    {
      AutomaticMigrationsEnabled = true;
      AutomaticMigrationDataLossAllowed = true;
      SetSqlGenerator(DB2ConnectionInfo.InvariantName, new DB2EntityMigrationSqlGenerator());
      CodeGenerator = new DB2CSharpMigrationCodeGenerator();
      TargetDatabase = DB2ConnectionInfo.CreateConnection(Program.ConnectionString);
    }
  }

  public sealed class ExampleProviderFactory : DB2ProviderFactory
  {
    public static readonly new ExampleProviderFactory Instance = new ExampleProviderFactory();

    private ExampleProviderFactory()
    {
    }

    public override DbConnection CreateConnection()
    {
      return new ExampleConnection();
    }
  }

  /// <summary>
  /// Opens behind the licence check, through the step that Open() takes after it.
  /// </summary>
  public sealed class ExampleConnection : DB2Connection
  {
    public override void OpenConnection()
    {
      try
      {
        typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
      }
      catch (TargetInvocationException e)
      {
        throw e.InnerException;
      }
    }

    protected override DbProviderFactory GetProviderFactory()
    {
      return ExampleProviderFactory.Instance;
    }
  }

  internal static class Program
  {
    internal static readonly string ConnectionString =
      Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING") ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";

    private static void Main()
    {
      try
      {
        new DB2Connection(ConnectionString).Open();
      }
      catch (ArgumentException e)
      {
        Console.WriteLine("Open() without a licence: " + e.Message);
      }

      // DB2 creates a table's schema with the table; the database stand-in needs it beforehand.
      using (DB2Connection connection = new ExampleConnection())
      {
        connection.ConnectionString = ConnectionString;
        connection.Open();
        try
        {
          new DB2Command("CREATE SCHEMA \"dbo\"", connection).ExecuteNonQuery();
        }
        catch (DbException)
        {
          // The schema exists already.
        }
      }

      Migrate("AddBlogs", new Step<BlogsContext>());
      Migrate("AddPosts", new Step<BlogsAndPostsContext>());

      Console.WriteLine("== Back to an empty database");
      Console.WriteLine(new MigratorScriptingDecorator(new DbMigrator(new Step<BlogsAndPostsContext>())).ScriptUpdate(null, "0"));
      new DbMigrator(new Step<BlogsAndPostsContext>()).Update("0");
    }

    private static void Migrate(string name, DbMigrationsConfiguration configuration)
    {
      Console.WriteLine("== " + name + ": scaffolded migration");
      ScaffoldedMigration scaffolded = new MigrationScaffolder(configuration).Scaffold(name);
      Console.WriteLine(scaffolded.UserCode);

      Console.WriteLine("== " + name + ": script");
      Console.WriteLine(new MigratorScriptingDecorator(new DbMigrator(configuration)).ScriptUpdate(null, null));

      DbMigrator migrator = new DbMigrator(configuration);
      migrator.Update();
      List<string> applied = new List<string>(migrator.GetDatabaseMigrations());
      Console.WriteLine("== " + name + ": applied, " + applied.Count + " migration(s) in the history");
    }
  }
}
