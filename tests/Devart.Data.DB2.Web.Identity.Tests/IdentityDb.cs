/*
 * Test helpers for the identity stores: connections that open behind the licence check, a
 * DB2DataSource that hands them out, and a fixture that runs AspNetIdentity.sql in a schema of
 * its own and drops it afterwards.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq;
using Xunit;

namespace Devart.Data.DB2.Web.Identity.Tests
{
  internal static class IdentityDb
  {
    public static string ConnectionString
      => Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
         ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";

    /// <summary>
    /// An unopened connection whose Open starts behind the licence check, through the provider's
    /// own path after it.
    /// </summary>
    public static DbConnection CreateConnection()
    {
      return new PostCheckConnection();
    }

    public static DbConnection OpenConnection()
    {
      DbConnection connection = CreateConnection();
      connection.ConnectionString = ConnectionString;
      connection.Open();
      return connection;
    }

    public static void Execute(DbConnection connection, string sql)
    {
      using (DbCommand command = connection.CreateCommand())
      {
        command.CommandText = sql;
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Puts the current connection string into the config file's DefaultConnection entry, so that
    /// "name=DefaultConnection" reads the database this run uses.
    /// </summary>
    public static void WriteDefaultConnection()
    {
      var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
      Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
      ConnectionStringSettings settings = config.ConnectionStrings.ConnectionStrings["DefaultConnection"];
      if (settings.ConnectionString == ConnectionString)
        return;
      settings.ConnectionString = ConnectionString;
      config.Save(ConfigurationSaveMode.Modified);
      ConfigurationManager.RefreshSection("connectionStrings");
    }

    private sealed class PostCheckConnection : DB2Connection
    {
      public override void OpenConnection()
      {
        Open();
      }
    }
  }

  /// <summary>
  /// Hands the stores connections from IdentityDb.CreateConnection.
  /// </summary>
  public class TestDataSource : DB2DataSource
  {
    public TestDataSource(string nameOrConnectionString, string schemaName)
      : base(nameOrConnectionString, schemaName) { }

    public override DbConnection CreateConnection()
    {
      return IdentityDb.CreateConnection();
    }
  }

  public sealed class IdentitySchema : IDisposable
  {
    private static readonly string[] Tables = { "AspNetUserLogins", "AspNetUserClaims", "AspNetUserRoles", "AspNetRoles", "AspNetUsers" };

    public IdentitySchema()
    {
      Name = "IDT_" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
      string script = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(IdentitySchema).Assembly.Location), "AspNetIdentity.sql"));
      string text = string.Join("\n", script.Split('\n').Where(line => !line.TrimStart().StartsWith("--")));
      using (DbConnection connection = IdentityDb.OpenConnection())
      {
        IdentityDb.Execute(connection, "CREATE SCHEMA " + Name);
        IdentityDb.Execute(connection, "SET CURRENT SCHEMA " + Name);
        foreach (string statement in text.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
          IdentityDb.Execute(connection, statement);
      }
    }

    public string Name { get; }

    public void Dispose()
    {
      using (DbConnection connection = IdentityDb.OpenConnection())
      {
        foreach (string table in Tables)
          IdentityDb.Execute(connection, "DROP TABLE " + Name + ".\"" + table + "\"");
        IdentityDb.Execute(connection, "DROP SCHEMA " + Name + " RESTRICT");
      }
    }
  }
}
