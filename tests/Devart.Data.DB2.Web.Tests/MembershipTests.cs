/*
 * Exercises the web membership and role providers against the database, with settings built by
 * WebTestDb.Config from name and value pairs. Create configures a membership provider in the given
 * password format, with password retrieval on only for formats other than Hashed, lockout after
 * two failed attempts, and passwords of at least six characters containing one non-alphanumeric
 * character. The tests cover creating users, duplicate checks, validation, password and question
 * changes, lockout, paging and deletion; validation and reset in both formats; refused
 * configurations; and role membership.
 */
using System.Configuration.Provider;
using System.Web.Security;
using Devart.Data.DB2.Web.Providers;
using Xunit;

namespace Devart.Data.DB2.Web.Tests
{
  public class MembershipTests
  {
    private static TestMembershipProvider Create(string format)
    {
      TestMembershipProvider provider = new TestMembershipProvider();
      // Retrieval is turned off for Hashed because that combination is refused, as
      // InvalidConfigurationIsRejected shows.
      provider.Initialize("db2", WebTestDb.Config("passwordFormat", format, "enablePasswordRetrieval", (format != "Hashed").ToString(),
        "maxInvalidPasswordAttempts", "2", "minRequiredPasswordLength", "6", "minRequiredNonalphanumericCharacters", "1"));
      return provider;
    }

    [Fact]
    public void UsersAreCreatedFoundChangedLockedPagedAndDeleted()
    {
      TestMembershipProvider p = Create("Clear");
      MembershipCreateStatus status;
      p.CreateUser("alice", "secret#1", "alice@example.org", "pet?", "cat", true, null, out status);
      Assert.Equal(MembershipCreateStatus.Success, status);
      // The duplicate check ignores case: "ALICE" collides with "alice", and null is returned.
      Assert.Null(p.CreateUser("ALICE", "secret#1", "a2@example.org", "pet?", "cat", true, null, out status));
      Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
      // "short" has 5 characters, below the minimum of 6.
      Assert.Null(p.CreateUser("bob", "short", "bob@example.org", "pet?", "cat", true, null, out status));
      Assert.Equal(MembershipCreateStatus.InvalidPassword, status);
      // Email uniqueness also ignores case.
      Assert.Null(p.CreateUser("bob", "secret#1", "Alice@Example.org", "pet?", "cat", true, null, out status));
      Assert.Equal(MembershipCreateStatus.DuplicateEmail, status);

      Assert.True(p.ValidateUser("alice", "secret#1"));
      Assert.Equal("alice", p.GetUserNameByEmail("ALICE@example.org"));
      Assert.True(p.ChangePassword("alice", "secret#1", "secret#2"));
      Assert.True(p.ChangePasswordQuestionAndAnswer("alice", "secret#2", "car?", "Volvo"));
      // The answer matches regardless of case ("Volvo" is stored and "volvo" is accepted), while
      // the replaced answer "cat" throws.
      Assert.Equal("secret#2", p.GetPassword("alice", "volvo"));
      Assert.Throws<MembershipPasswordException>(() => p.GetPassword("alice", "cat"));

      // Two failures lock the user out until UnlockUser.
      Assert.False(p.ValidateUser("alice", "wrong#1"));
      Assert.False(p.ValidateUser("alice", "wrong#2"));
      Assert.True(p.GetUser("alice", false).IsLockedOut);
      // While locked out, even the correct password is refused.
      Assert.False(p.ValidateUser("alice", "secret#2"));
      Assert.True(p.UnlockUser("alice"));
      Assert.True(p.ValidateUser("alice", "secret#2"));

      p.CreateUser("carol", "secret#1", "carol@example.org", "q", "a", true, null, out status);
      p.CreateUser("dave", "secret#1", "dave@example.org", "q", "a", true, null, out status);
      int total;
      // Page index 1 of size 2 over alice, carol and dave returns only dave, while total still
      // counts all three users.
      MembershipUserCollection page = p.GetAllUsers(1, 2, out total);
      Assert.Equal(3, total);
      Assert.Equal(new[] { "dave" }, Names(page));
      // The name pattern uses the SQL LIKE wildcard '%'.
      Assert.Equal(new[] { "carol" }, Names(p.FindUsersByName("c%", 0, 10, out total)));

      Assert.True(p.DeleteUser("carol", true));
      Assert.Null(p.GetUser("carol", false));
      // Deleting a user that no longer exists returns false rather than throwing.
      Assert.False(p.DeleteUser("carol", true));
    }

    [Theory]
    [InlineData("Clear")]
    [InlineData("Hashed")]
    public void PasswordFormatsValidateAndReset(string format)
    {
      TestMembershipProvider p = Create(format);
      MembershipCreateStatus status;
      p.CreateUser("erin", "secret#1", "erin@example.org", "q", "answer", true, null, out status);
      Assert.Equal(MembershipCreateStatus.Success, status);
      Assert.True(p.ValidateUser("erin", "secret#1"));
      Assert.False(p.ValidateUser("erin", "secret#9"));

      // The answer matches regardless of case; the generated password replaces the old one.
      string newPassword = p.ResetPassword("erin", "ANSWER");
      Assert.True(p.ValidateUser("erin", newPassword));
      Assert.False(p.ValidateUser("erin", "secret#1"));
    }

    [Fact]
    public void InvalidConfigurationIsRejected()
    {
      Assert.Throws<ProviderException>(() => new TestMembershipProvider().Initialize("db2",
        WebTestDb.Config("passwordFormat", "Hashed", "enablePasswordRetrieval", "true")));
      // A misspelt attribute name is refused rather than ignored.
      Assert.Throws<ProviderException>(() => new TestMembershipProvider().Initialize("db2", WebTestDb.Config("passwordFormats", "Clear")));
      // A connection string name that is not configured is refused as well.
      Assert.Throws<ProviderException>(() => new TestRoleProvider().Initialize("db2", WebTestDb.Config("connectionStringName", "NoSuchName")));
    }

    private static string[] Names(MembershipUserCollection users)
    {
      System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
      foreach (MembershipUser user in users)
        names.Add(user.UserName);
      return names.ToArray();
    }
  }

  public class RoleTests
  {
    [Fact]
    public void UsersAreAddedToRolesFoundAndRemoved()
    {
      TestRoleProvider p = new TestRoleProvider();
      p.Initialize("db2roles", WebTestDb.Config());
      p.CreateRole("Admins");
      p.CreateRole("Editors");
      // Role names collide regardless of case.
      Assert.Throws<ProviderException>(() => p.CreateRole("admins"));

      p.AddUsersToRoles(new[] { "ann", "ben" }, new[] { "Admins" });
      p.AddUsersToRoles(new[] { "ann" }, new[] { "Editors" });
      // Both the user name and the role name are matched regardless of case.
      Assert.True(p.IsUserInRole("ANN", "editors"));
      Assert.False(p.IsUserInRole("ben", "Editors"));
      Assert.Equal(new[] { "Admins", "Editors" }, p.GetRolesForUser("ann"));
      Assert.Equal(new[] { "ann", "ben" }, p.GetUsersInRole("Admins"));
      Assert.Equal(new[] { "ben" }, p.FindUsersInRole("Admins", "b%"));
      // Adding a user to a role they already hold throws.
      Assert.Throws<ProviderException>(() => p.AddUsersToRoles(new[] { "ben" }, new[] { "Admins" }));

      p.RemoveUsersFromRoles(new[] { "ann" }, new[] { "Admins" });
      Assert.Equal(new[] { "ben" }, p.GetUsersInRole("Admins"));
      // With throwOnPopulatedRole set, a role that still has members cannot be deleted; with it
      // cleared, the delete succeeds.
      Assert.Throws<ProviderException>(() => p.DeleteRole("Admins", true));
      Assert.True(p.DeleteRole("Admins", false));
      Assert.Equal(new[] { "Editors" }, p.GetAllRoles());
    }
  }
}
