/*
 * Test helpers for the identity stores: connections whose Open begins behind the licence check
 * (through TestDb), a DB2DataSource that hands them out, and a fixture that runs
 * AspNetIdentity.sql in a schema of its own and drops it afterwards.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Devart.Data.DB2.Tests;

namespace Devart.Data.DB2.Web.Identity.Tests
{
  internal static class IdentityDb
  {
    /// <summary>
    /// An unopened connection whose Open begins behind the licence check, as TestDb.Open does.
    /// </summary>
    public static DbConnection CreateConnection()
    {
      return new PostCheckConnection();
    }

    private sealed class PostCheckConnection : DB2Connection
    {
      public override void OpenConnection()
      {
        TestDb.OpenBehindLicence(this);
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
      string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AspNetIdentity.sql"));
      string text = string.Join("\n", script.Split('\n').Where(line => !line.TrimStart().StartsWith("--")));
      using (DB2Connection connection = TestDb.Open())
      {
        TestDb.Execute(connection, "CREATE SCHEMA " + Name);
        TestDb.Execute(connection, "SET CURRENT SCHEMA " + Name);
        foreach (string statement in text.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
          TestDb.Execute(connection, statement);
      }
    }

    public string Name { get; }

    public void Dispose()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        foreach (string table in Tables)
          TestDb.Execute(connection, "DROP TABLE " + Name + ".\"" + table + "\"");
        TestDb.Execute(connection, "DROP SCHEMA " + Name + " RESTRICT");
      }
    }
  }
}
