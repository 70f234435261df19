/*
 * Test database of the web provider tests: registers the connection string (from
 * DB2_CONNECTION_STRING) under the name the providers are configured with, and creates the
 * provider tables once from the shipped script.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Devart.Data.DB2;
using Devart.Data.DB2.Tests;
using Xunit;

// The registered connection string lives in the process-wide configuration, which Mono may load
// again when threads first read it at the same time; the tests therefore run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Devart.Data.DB2.Web.Tests
{
  internal static class WebTestDb
  {
    public const string ConnectionName = "DB2Web";

    public static readonly string ConnectionString = Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
      ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";

    private static readonly object sync = new object();
    private static bool ready;

    /// <summary>
    /// Opens a connection for the tests' own statements, behind the licence check.
    /// </summary>
    public static DB2Connection OpenConnection()
    {
      return TestDb.Open(ConnectionString);
    }

    public static void EnsureReady()
    {
      lock (sync)
      {
        if (ready)
          return;
        RegisterConnectionString();
        string script = File.ReadAllText(Path.Combine(Path.GetDirectoryName(new Uri(typeof(WebTestDb).Assembly.CodeBase).LocalPath), "InstallWebTables.sql"));
        using (DB2Connection connection = OpenConnection())
        {
          foreach (Match m in Regex.Matches(script, @"CREATE TABLE (\w+)"))
            TryExecute(connection, "DROP TABLE " + m.Groups[1].Value);
          foreach (string statement in Regex.Replace(script, "--.*", "").Split(';'))
            if (statement.Trim().Length > 0)
              Execute(connection, statement);
        }
        ready = true;
      }
    }

    /// <summary>
    /// The providers resolve connectionStringName from the configuration, which is read-only at
    /// run time; the flag is "readOnly" on Mono and "_bReadOnly" on .NET Framework.
    /// </summary>
    private static void RegisterConnectionString()
    {
      // On Mono the first use of System.Web's configuration replaces the configuration system,
      // so it is brought up before the connection string is added.
      System.Web.Configuration.WebConfigurationManager.GetSection("system.web/membership");
      ConnectionStringSettingsCollection strings = ConfigurationManager.ConnectionStrings;
      if (strings[ConnectionName] != null)
        return;
      for (Type t = strings.GetType(); t != null; t = t.BaseType)
        foreach (string name in new[] { "readOnly", "_bReadOnly" })
        {
          FieldInfo field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
          if (field != null && field.FieldType == typeof(bool))
            field.SetValue(strings, false);
        }
      strings.Add(new ConnectionStringSettings(ConnectionName, ConnectionString, "Devart.Data.DB2"));
    }

    /// <summary>
    /// The values are bound to @p0, @p1 and so on; null is sent as DBNull.
    /// </summary>
    public static void Execute(DB2Connection connection, string sql, params object[] values)
    {
      using (DB2Command command = new DB2Command(sql, connection))
      {
        for (int i = 0; i < values.Length; i++)
        {
          System.Data.Common.DbParameter parameter = command.CreateParameter();
          parameter.ParameterName = "@p" + i;
          parameter.Value = values[i] ?? DBNull.Value;
          command.Parameters.Add(parameter);
        }
        command.ExecuteNonQuery();
      }
    }

    public static void TryExecute(DB2Connection connection, string sql)
    {
      try
      {
        Execute(connection, sql);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Provider attributes as the configuration file gives them, with the test connection and an
    /// application name of its own for each test.
    /// </summary>
    public static NameValueCollection Config(params string[] pairs)
    {
      EnsureReady();
      NameValueCollection config = new NameValueCollection();
      config["connectionStringName"] = ConnectionName;
      config["applicationName"] = "/test-" + Guid.NewGuid().ToString("N");
      for (int i = 0; i + 1 < pairs.Length; i += 2)
        config[pairs[i]] = pairs[i + 1];
      return config;
    }
  }
}
