/*
 * The identity stores as an application uses them: UserManager and RoleManager over DB2UserStore
 * and DB2RoleStore, on the tables of AspNetIdentity.sql in a schema of the fixture's own.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Devart.Common.Web.Identity;
using Devart.Data.DB2.Tests;
using Microsoft.AspNet.Identity;
using Xunit;

namespace Devart.Data.DB2.Web.Identity.Tests
{
  /// <summary>
  /// One IdentitySchema is built for all tests of this class and disposed after them, so the tests
  /// share tables and keep apart only through NewName's unique names.
  /// </summary>
  public class IdentityStoreTests : IClassFixture<IdentitySchema>
  {
    private readonly IdentitySchema schema;

    public IdentityStoreTests(IdentitySchema schema)
    {
      this.schema = schema;
    }

    /// <summary>
    /// Each call makes a fresh data source and store on the fixture's schema; null means the test
    /// connection string, and lockout is set to follow five failures.
    /// </summary>
    private UserManager<IdentityUser> CreateUserManager(string nameOrConnectionString = null)
    {
      var source = new TestDataSource(nameOrConnectionString ?? TestDb.ConnectionString, schema.Name);
      return new UserManager<IdentityUser>(new DB2UserStore(source)) { MaxFailedAccessAttemptsBeforeLockout = 5 };
    }

    private RoleManager<IdentityRole> CreateRoleManager()
    {
      return new RoleManager<IdentityRole>(new DB2RoleStore(new TestDataSource(TestDb.ConnectionString, schema.Name)));
    }

    private static string NewName(string prefix)
    {
      // The prefix plus the first 10 hex digits of a new GUID, so "user" gives a 14-character name
      // that will not clash across tests.
      return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
    }

    [Fact]
    public async Task Users_are_created_found_updated_and_deleted()
    {
      UserManager<IdentityUser> manager = CreateUserManager();
      string name = NewName("user");
      var user = new IdentityUser(name) { Email = name + "@example.com", SecurityStamp = "stamp-1" };
      // user.Id is used for every later lookup, so it is already set when CreateAsync returns, and
      // the password is stored as a hash.
      Assert.True((await manager.CreateAsync(user, "secret1")).Succeeded);

      IdentityUser byId = await manager.FindByIdAsync(user.Id);
      Assert.Equal(name, byId.UserName);
      Assert.Equal("stamp-1", byId.SecurityStamp);
      Assert.True(await manager.CheckPasswordAsync(byId, "secret1"));
      // A freshly created user has every flag off and no lockout end.
      Assert.False(byId.EmailConfirmed || byId.PhoneNumberConfirmed || byId.TwoFactorEnabled || byId.LockoutEnabled);
      Assert.Null(byId.LockoutEndDateUtc);
      Assert.Equal(user.Id, (await manager.FindByNameAsync(name)).Id);
      Assert.Equal(user.Id, (await manager.FindByEmailAsync(name + "@example.com")).Id);

      // byId is changed and saved, and later compared with a fresh read into updated.
      byId.EmailConfirmed = true;
      byId.PhoneNumber = "555-0100";
      byId.PhoneNumberConfirmed = true;
      byId.SecurityStamp = "stamp-2";
      Assert.True((await manager.UpdateAsync(byId)).Succeeded);
      Assert.True((await manager.SetTwoFactorEnabledAsync(user.Id, true)).Succeeded);
      Assert.True((await manager.SetLockoutEnabledAsync(user.Id, true)).Succeeded);
      // An end date far in the future, so the lockout is still in force when it is checked further
      // down.
      DateTimeOffset end = new DateTimeOffset(2100, 1, 2, 3, 4, 5, TimeSpan.Zero);
      Assert.True((await manager.SetLockoutEndDateAsync(user.Id, end)).Succeeded);
      // One failure against a threshold of 5 only raises the count from 0 to 1; the threshold is
      // not reached.
      Assert.True((await manager.AccessFailedAsync(user.Id)).Succeeded);

      IdentityUser updated = await manager.FindByNameAsync(name);
      Assert.True(updated.EmailConfirmed && updated.PhoneNumberConfirmed && updated.TwoFactorEnabled && updated.LockoutEnabled);
      Assert.Equal("555-0100", updated.PhoneNumber);
      // The phone number is cleared by setting it to null.
      Assert.True((await manager.SetPhoneNumberAsync(user.Id, null)).Succeeded);
      // Read again because the updated object still holds the old phone number.
      Assert.Null((await manager.FindByIdAsync(user.Id)).PhoneNumber);
      Assert.Equal("stamp-2", updated.SecurityStamp);
      // UpdateAsync and the later setters leave the stored password hash unchanged.
      Assert.Equal(byId.PasswordHash, updated.PasswordHash);
      Assert.Equal(1, updated.AccessFailedCount);
      Assert.Equal(end, await manager.GetLockoutEndDateAsync(user.Id));
      // Locked out because lockout is enabled and the end date set above is in the future.
      Assert.True(await manager.IsLockedOutAsync(user.Id));

      Assert.True((await manager.DeleteAsync(updated)).Succeeded);
      // Finding a deleted user yields null, not an exception.
      Assert.Null(await manager.FindByIdAsync(user.Id));
    }

    [Fact]
    public async Task Roles_are_created_found_updated_deleted_and_given_to_users()
    {
      RoleManager<IdentityRole> roles = CreateRoleManager();
      UserManager<IdentityUser> users = CreateUserManager();
      // A second role, so that removing one membership can be checked against the one that is
      // kept.
      var role = new IdentityRole(NewName("role"));
      var other = new IdentityRole(NewName("role"));
      Assert.True((await roles.CreateAsync(role)).Succeeded);
      Assert.True((await roles.CreateAsync(other)).Succeeded);
      Assert.Equal(role.Name, (await roles.FindByIdAsync(role.Id)).Name);

      IdentityRole found = await roles.FindByNameAsync(role.Name);
      // The rename keeps the Id: the new name finds the same role and the old name finds nothing.
      found.Name = NewName("renamed");
      Assert.True((await roles.UpdateAsync(found)).Succeeded);
      Assert.Equal(role.Id, (await roles.FindByNameAsync(found.Name)).Id);
      Assert.Null(await roles.FindByNameAsync(role.Name));

      var user = new IdentityUser(NewName("user"));
      Assert.True((await users.CreateAsync(user)).Succeeded);
      Assert.Empty(await users.GetRolesAsync(user.Id));
      Assert.True((await users.AddToRoleAsync(user.Id, found.Name)).Succeeded);
      Assert.True((await users.AddToRoleAsync(user.Id, other.Name)).Succeeded);
      // No order is assumed from GetRolesAsync, so both sides are sorted before comparing.
      Assert.Equal(new[] { found.Name, other.Name }.OrderBy(n => n), (await users.GetRolesAsync(user.Id)).OrderBy(n => n));
      Assert.True(await users.IsInRoleAsync(user.Id, other.Name));
      Assert.True((await users.RemoveFromRoleAsync(user.Id, other.Name)).Succeeded);
      Assert.Equal(new[] { found.Name }, await users.GetRolesAsync(user.Id));

      // Deleting a role that a user still holds succeeds and also removes that membership.
      Assert.True((await roles.DeleteAsync(found)).Succeeded);
      Assert.Null(await roles.FindByIdAsync(role.Id));
      Assert.Empty(await users.GetRolesAsync(user.Id));
    }

    [Fact]
    public async Task Claims_and_logins_are_added_listed_and_removed()
    {
      UserManager<IdentityUser> manager = CreateUserManager();
      var user = new IdentityUser(NewName("user"));
      Assert.True((await manager.CreateAsync(user)).Succeeded);

      Assert.True((await manager.AddClaimAsync(user.Id, new Claim(ClaimTypes.Country, "NO"))).Succeeded);
      Assert.True((await manager.AddClaimAsync(user.Id, new Claim("level", "7"))).Succeeded);
      // Values are sorted before comparing, which puts "7" before "NO".
      Assert.Equal(new[] { "7", "NO" }, (await manager.GetClaimsAsync(user.Id)).Select(c => c.Value).OrderBy(v => v));
      // Removal matches a new Claim instance by type and value, not by reference.
      Assert.True((await manager.RemoveClaimAsync(user.Id, new Claim("level", "7"))).Succeeded);
      Claim claim = Assert.Single(await manager.GetClaimsAsync(user.Id));
      Assert.Equal(ClaimTypes.Country, claim.Type);

      var login = new UserLoginInfo("Provider", NewName("key"));
      Assert.True((await manager.AddLoginAsync(user.Id, login)).Succeeded);
      UserLoginInfo listed = Assert.Single(await manager.GetLoginsAsync(user.Id));
      Assert.Equal(login.ProviderKey, listed.ProviderKey);
      // FindAsync maps the login's provider and key back to its user.
      Assert.Equal(user.Id, (await manager.FindAsync(login)).Id);
      Assert.True((await manager.RemoveLoginAsync(user.Id, login)).Succeeded);
      Assert.Empty(await manager.GetLoginsAsync(user.Id));
      Assert.Null(await manager.FindAsync(login));
    }

    [Fact]
    public async Task Taken_user_names_emails_role_names_and_logins_are_refused()
    {
      UserManager<IdentityUser> manager = CreateUserManager();
      // The validator is replaced so that a second user with a taken email is refused.
      manager.UserValidator = new UserValidator<IdentityUser>(manager) { RequireUniqueEmail = true };
      RoleManager<IdentityRole> roles = CreateRoleManager();
      var first = new IdentityUser(NewName("user")) { Email = NewName("mail") + "@example.com" };
      Assert.True((await manager.CreateAsync(first)).Succeeded);

      // A user name that is already taken is refused even with a different email.
      Assert.False((await manager.CreateAsync(new IdentityUser(first.UserName) { Email = "other@example.com" })).Succeeded);
      var second = new IdentityUser(NewName("user")) { Email = first.Email };
      Assert.False((await manager.CreateAsync(second)).Succeeded);
      // The refused user was not written to the database.
      Assert.Null(await manager.FindByIdAsync(second.Id));

      var role = new IdentityRole(NewName("role"));
      Assert.True((await roles.CreateAsync(role)).Succeeded);
      var sameName = new IdentityRole(role.Name);
      Assert.False((await roles.CreateAsync(sameName)).Succeeded);
      Assert.Null(await roles.FindByIdAsync(sameName.Id));

      // second keeps its Id and now succeeds, which shows the refused attempt left no row behind.
      second.Email = NewName("mail") + "@example.com";
      Assert.True((await manager.CreateAsync(second)).Succeeded);
      var login = new UserLoginInfo("Provider", NewName("key"));
      Assert.True((await manager.AddLoginAsync(first.Id, login)).Succeeded);
      // A provider and key already linked to first cannot be linked to another user.
      Assert.False((await manager.AddLoginAsync(second.Id, login)).Succeeded);
      Assert.Empty(await manager.GetLoginsAsync(second.Id));
    }

    [Fact]
    public async Task Removing_a_claim_or_login_leaves_other_users_alone()
    {
      UserManager<IdentityUser> manager = CreateUserManager();
      var one = new IdentityUser(NewName("user"));
      var two = new IdentityUser(NewName("user"));
      Assert.True((await manager.CreateAsync(one)).Succeeded);
      Assert.True((await manager.CreateAsync(two)).Succeeded);
      // Both users get an equal claim, while their login keys differ by the user name appended to
      // them.
      var claim = new Claim("level", "7");
      var login = new UserLoginInfo("Provider", NewName("key"));
      foreach (IdentityUser user in new[] { one, two })
      {
        Assert.True((await manager.AddClaimAsync(user.Id, claim)).Succeeded);
        Assert.True((await manager.AddLoginAsync(user.Id, new UserLoginInfo(login.LoginProvider, login.ProviderKey + user.UserName))).Succeeded);
      }

      // The claim is removed for one user only.
      Assert.True((await manager.RemoveClaimAsync(one.Id, claim)).Succeeded);
      // This removes from two a login that belongs to one; it reports success, and both users
      // still hold exactly one login.
      Assert.True((await manager.RemoveLoginAsync(two.Id, new UserLoginInfo(login.LoginProvider, login.ProviderKey + one.UserName))).Succeeded);
      Assert.Empty(await manager.GetClaimsAsync(one.Id));
      Assert.Equal("7", Assert.Single(await manager.GetClaimsAsync(two.Id)).Value);
      Assert.Single(await manager.GetLoginsAsync(one.Id));
      Assert.Single(await manager.GetLoginsAsync(two.Id));
    }

    [Fact]
    public async Task A_connection_given_by_name_is_read_from_the_config_file()
    {
      // The "name=" form makes the data source read the DefaultConnection string from the config
      // file.
      UserManager<IdentityUser> manager = CreateUserManager("name=DefaultConnection");
      var user = new IdentityUser(NewName("user"));
      Assert.True((await manager.CreateAsync(user)).Succeeded);
      // A second manager on the test connection string reads the user back, so both strings reach
      // the same database.
      Assert.Equal(user.UserName, (await CreateUserManager().FindByIdAsync(user.Id)).UserName);
    }
  }
}
