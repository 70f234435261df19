/*
 * Plays the host's part for the DB2 ASP.NET providers: the providers are registered in App.config
 * (membership, roles, profile, session state) and reached through ASP.NET's own entry points, the
 * way a web application would reach them. Creates a user and a role, stores a profile and a
 * session item, and reads a table sorted on the server through DB2DataSource. Open() checks for a
 * licence first and, with none, refuses; the example shows that refusal and then goes on behind
 * the check (BehindLicence.cs).
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using Devart.Common.Web;
using Devart.Data.DB2;
using Devart.Data.DB2.Web;

namespace WebProviders
{
  internal static class Program
  {
    private static int Main()
    {
      string connectionString = UseConnectionFromEnvironment();
      CreateTables(connectionString);

      // Membership: a new user, the duplicate check, and a login.
      if (Membership.GetUser("demo") != null)
        Membership.DeleteUser("demo", true);
      MembershipCreateStatus status;
      Membership.CreateUser("demo", "demo#pass1", "demo@example.org", null, null, true, out status);
      Console.WriteLine("create demo: " + status);
      Membership.CreateUser("Demo", "demo#pass1", "other@example.org", null, null, true, out status);
      Console.WriteLine("create Demo again: " + status);
      Console.WriteLine("login demo: " + Membership.ValidateUser("demo", "demo#pass1"));

      // Roles.
      if (!Roles.RoleExists("Editors"))
        Roles.CreateRole("Editors");
      Roles.AddUserToRole("demo", "Editors");
      Console.WriteLine("demo is editor: " + Roles.IsUserInRole("demo", "Editors"));

      // Profile properties declared in App.config.
      ProfileBase profile = ProfileBase.Create("demo", true);
      profile["FavoriteColor"] = "green";
      profile["Visits"] = 3;
      profile.Save();
      ProfileBase again = ProfileBase.Create("demo", true);
      Console.WriteLine("profile: " + again["FavoriteColor"] + ", visits " + again["Visits"]);

      // Session state through the custom provider named in App.config.
      SessionStateSection section = (SessionStateSection)WebConfigurationManager.GetSection("system.web/sessionState");
      ProviderSettings settings = section.Providers[section.CustomProvider];
      SessionStateStoreProviderBase store = (SessionStateStoreProviderBase)Activator.CreateInstance(Type.GetType(settings.Type, true));
      store.Initialize(settings.Name, settings.Parameters);
      string sessionId = Guid.NewGuid().ToString("N");
      SessionStateStoreData data = store.CreateNewStoreData(null, (int)section.Timeout.TotalMinutes);
      data.Items["cart"] = "2 books";
      store.SetAndReleaseItemExclusive(null, sessionId, data, null, true);
      bool locked;
      TimeSpan lockAge;
      object lockId;
      SessionStateActions actions;
      Console.WriteLine("session cart: " + store.GetItem(null, sessionId, out locked, out lockAge, out lockId, out actions).Items["cart"]);

      // The data source sorts on the server and counts every row.
      DB2DataSource source = new ExampleDataSource(connectionString, "SELECT id, name FROM web_example_items");
      source.DataPagingMode = DataPagingMode.Auto;
      DataSourceSelectArguments arguments = new DataSourceSelectArguments("id DESC");
      arguments.RetrieveTotalRowCount = true;
      DataView rows = (DataView)source.Select(arguments);
      Console.WriteLine("items: " + arguments.TotalRowCount + ", first " + rows.Table.Rows[0]["name"]);
      return 0;
    }

    /// <summary>
    /// DB2_CONNECTION_STRING, when set, replaces the configured connection string before any
    /// provider reads it.
    /// </summary>
    private static string UseConnectionFromEnvironment()
    {
      string value = Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING");
      Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
      if (!string.IsNullOrEmpty(value) && config.ConnectionStrings.ConnectionStrings["DB2Web"].ConnectionString != value)
      {
        config.ConnectionStrings.ConnectionStrings["DB2Web"].ConnectionString = value;
        config.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("connectionStrings");
      }
      return config.ConnectionStrings.ConnectionStrings["DB2Web"].ConnectionString;
    }

    /// <summary>
    /// Runs the shipped table script once (aspnet_Users missing) and fills a small table.
    /// </summary>
    private static void CreateTables(string connectionString)
    {
      try
      {
        new DB2Connection(connectionString).Open();
      }
      catch (ArgumentException e)
      {
        Console.WriteLine("Open() refused: " + e.Message);
      }
      using (DB2Connection connection = new ExampleConnection(connectionString))
      {
        connection.Open();
        if (!TryExecute(connection, "SELECT COUNT(*) FROM aspnet_Users"))
        {
          string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallWebTables.sql"));
          foreach (string statement in Regex.Replace(script, "--.*", "").Split(';'))
            if (statement.Trim().Length > 0)
              Execute(connection, statement);
        }
        if (!TryExecute(connection, "SELECT COUNT(*) FROM web_example_items"))
        {
          Execute(connection, "CREATE TABLE web_example_items (id INTEGER NOT NULL, name VARCHAR(20))");
          for (int i = 1; i <= 12; i++)
            Execute(connection, "INSERT INTO web_example_items (id, name) VALUES (@id, @name)", i, "item " + i);
        }
      }
    }

    private static void Execute(DB2Connection connection, string sql, params object[] values)
    {
      using (DB2Command command = new DB2Command(sql, connection))
      {
        string[] names = { "@id", "@name" };
        for (int i = 0; i < values.Length; i++)
        {
          System.Data.Common.DbParameter parameter = command.CreateParameter();
          parameter.ParameterName = names[i];
          parameter.Value = values[i];
          command.Parameters.Add(parameter);
        }
        command.ExecuteNonQuery();
      }
    }

    private static bool TryExecute(DB2Connection connection, string sql)
    {
      try
      {
        Execute(connection, sql);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
