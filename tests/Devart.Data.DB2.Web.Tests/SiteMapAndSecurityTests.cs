/*
 * Exercises the DB2 site map, extended membership and role, and data source providers against a
 * live database through the test provider subclasses. WebTestDb.Config prepares the provider
 * tables once and gives each call a fresh application name, so rows written by one test are not
 * seen by another. The site map test writes its rows with its own connection before the provider
 * is initialized. The security test drops the WebSecurity tables so that initialization creates
 * them again.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Web;
using System.Web.UI;
using Devart.Common.Web;
using Devart.Data.DB2.Web.Providers;
using Xunit;

namespace Devart.Data.DB2.Web.Tests
{
  public class SiteMapTests
  {
    /// <summary>
    /// Writes one site map row under the given application; a null parentId marks the root, and
    /// roles may be null or empty.
    /// </summary>
    private static void Insert(DB2Connection connection, string app, int id, string title, string url, string roles, int? parentId)
    {
      // The root row leaves ParentId out, so no untyped null is sent.
      if (parentId.HasValue)
        WebTestDb.Execute(connection, "INSERT INTO aspnet_SiteMap (Id, ApplicationName, Title, Url, Roles, ParentId) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
          id, app, title, url, roles, parentId.Value);
      else
        WebTestDb.Execute(connection, "INSERT INTO aspnet_SiteMap (Id, ApplicationName, Title, Url) VALUES (@p0, @p1, @p2, @p3)", id, app, title, url);
    }

    [Fact]
    public void SiteMapIsBuiltFromTheTable()
    {
      NameValueCollection config = WebTestDb.Config();
      string app = config["applicationName"];
      using (DB2Connection connection = WebTestDb.OpenConnection())
      {
        // Rows go in child first (Team before its parent About, and About after Home), so the
        // assertions show the tree is built from ParentId and not from insertion order.
        Insert(connection, app, 3, "Team", "/about/team.aspx", "", 2);
        Insert(connection, app, 1, "Home", "/default.aspx", null, null);
        Insert(connection, app, 2, "About", "/about.aspx", "Admins; Editors", 1);
      }
      TestSiteMapProvider p = new TestSiteMapProvider();
      p.Initialize("db2sitemap", config);
      // Mono's SiteMapProvider checks node access against the current request, as a host has one.
      HttpContext.Current = new HttpContext(new HttpRequest("default.aspx", "http://localhost/default.aspx", ""), new HttpResponse(new System.IO.StringWriter()));

      try
      {
        SiteMapNode root = p.RootNode;
        Assert.Equal("Home", root.Title);
        // Home has one child, About; Team hangs under About, not under the root.
        SiteMapNode about = Assert.Single(root.ChildNodes.Cast());
        // The stored "Admins; Editors" comes back split on the semicolon with the space trimmed,
        // in stored order.
        Assert.Equal(new[] { "Admins", "Editors" }, about.Roles);
        // Nodes are keyed by their Id as text, so key "3" finds Team, whose parent is About.
        Assert.Equal("About", p.FindSiteMapNodeFromKey("3").ParentNode.Title);
      }
      finally
      {
        // Cleared so that the request set above doesn't reach later tests.
        HttpContext.Current = null;
      }
    }
  }

  internal static class NodeCollectionExtensions
  {
    /// <summary>
    /// Yields the nodes of the non-generic collection as typed SiteMapNodes, so Assert.Single can
    /// take them.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<SiteMapNode> Cast(this SiteMapNodeCollection nodes)
    {
      foreach (SiteMapNode node in nodes)
        yield return node;
    }
  }

  public class ExtendedSecurityTests
  {
    [Fact]
    public void AccountsTokensOAuthAndRolesWorkAfterInitialization()
    {
      // Dropping the tables lets the later initialization with autoCreateTables true create them
      // fresh, so rows from earlier runs can't collide with "fay"; a DROP of a missing table fails
      // quietly.
      using (DB2Connection connection = WebTestDb.OpenConnection())
        foreach (string table in new[] { "webpages_UsersInRoles", "webpages_Roles", "webpages_OAuthMembership", "webpages_Membership", "WebUsers" })
          WebTestDb.TryExecute(connection, "DROP TABLE " + table);

      TestExtendedMembershipProvider m = new TestExtendedMembershipProvider();
      m.Initialize("db2ext", WebTestDb.Config());
      TestExtendedRoleProvider r = new TestExtendedRoleProvider();
      r.Initialize("db2extroles", WebTestDb.Config());
      // Until WebSecurity initializes the provider, its lookups throw InvalidOperationException.
      Assert.Throws<InvalidOperationException>(() => m.GetUserId("fay"));

      // No Current Schema: the tables are looked up in the user id's schema, where they are made.
      string connectionString = WebTestDb.ConnectionString;
      WebSecurity.InitializeMembershipProvider(connectionString, m, "WebUsers", "UserId", "UserName", true);
      WebSecurity.InitializeRoleProvider(connectionString, r, "WebUsers", "UserId", "UserName", true);
      // A second initialization of the same provider is refused.
      Assert.Throws<InvalidOperationException>(() =>
        WebSecurity.InitializeMembershipProvider(connectionString, m, "WebUsers", "UserId", "UserName", true));

      // With confirmation required, the account starts unconfirmed and the returned token is what
      // ConfirmAccount takes; until then ValidateUser fails even with the right password.
      string confirmation = m.CreateUserAndAccount("fay", "pw-1", true, null);
      Assert.False(m.ValidateUser("fay", "pw-1"));
      Assert.True(m.ConfirmAccount(confirmation));
      // User names match regardless of case, so "FAY" finds "fay".
      Assert.True(m.ValidateUser("FAY", "pw-1"));
      Assert.False(m.ValidateUser("fay", "pw-2"));

      // The reset token, valid for 60 minutes, maps back to the user and works once: after a
      // successful reset the same token is refused.
      string reset = m.GeneratePasswordResetToken("fay", 60);
      Assert.Equal(m.GetUserId("fay"), m.GetUserIdFromPasswordResetToken(reset));
      Assert.True(m.ResetPasswordWithToken(reset, "pw-2"));
      Assert.True(m.ValidateUser("fay", "pw-2"));
      Assert.False(m.ResetPasswordWithToken(reset, "pw-3"));

      // An OAuth login (provider name and that provider's user id) is tied to an existing user;
      // after deletion the lookup gives -1 instead of throwing.
      m.CreateOrUpdateOAuthAccount("google", "g-17", "fay");
      Assert.Equal("fay", m.GetUserNameFromId(m.GetUserIdFromOAuth("google", "g-17")));
      m.DeleteOAuthAccount("google", "g-17");
      Assert.Equal(-1, m.GetUserIdFromOAuth("google", "g-17"));

      r.CreateRole("Members");
      r.AddUsersToRoles(new[] { "fay" }, new[] { "Members" });
      // Role names match regardless of case, so "members" finds the "Members" role.
      Assert.True(r.IsUserInRole("fay", "members"));
      Assert.Equal(new[] { "fay" }, r.GetUsersInRole("Members"));
    }
  }

  public class DataSourceTests
  {
    /// <summary>
    /// Mono's SqlDataSourceView rejects a page window (start row or maximum rows) before the
    /// view's OnSelecting runs, so on Mono the Auto mode is taken through its sort and count: the
    /// requested sort replaces the query's ORDER BY and the total counts every row.
    /// </summary>
    [Fact]
    public void AutoModeSortsOnTheServerAndCountsAllRows()
    {
      // Called directly because this test never goes through Config.
      WebTestDb.EnsureReady();
      using (DB2Connection connection = WebTestDb.OpenConnection())
      {
        WebTestDb.TryExecute(connection, "DROP TABLE web_items");
        WebTestDb.Execute(connection, "CREATE TABLE web_items (id INTEGER NOT NULL, name VARCHAR(20))");
        // Seven rows, ids 1 to 7 named item1 to item7, so name order and descending id order start
        // with different rows (item1 against id 7).
        for (int i = 1; i <= 7; i++)
          WebTestDb.Execute(connection, "INSERT INTO web_items (id, name) VALUES (@p0, @p1)", i, "item" + i);
      }

      DB2DataSource source = new TestDataSource(WebTestDb.ConnectionString, "SELECT id, name FROM web_items ORDER BY name");
      source.DataPagingMode = DataPagingMode.Auto;
      // The sort "id DESC" is requested with no page window; because of RetrieveTotalRowCount, the
      // select also fills TotalRowCount.
      DataSourceSelectArguments arguments = new DataSourceSelectArguments("id DESC");
      arguments.RetrieveTotalRowCount = true;
      DataView rows = (DataView)source.Select(arguments);

      Assert.Equal(7, arguments.TotalRowCount);
      Assert.Equal(7, rows.Count);
      // Reads the underlying table, not the view, so a first row of id 7 shows the rows arrived
      // sorted from the server rather than being sorted by the DataView.
      Assert.Equal(7, Convert.ToInt32(rows.Table.Rows[0]["id"]));
    }
  }
}
