/*
 * Drives the DB2 profile provider and session state store through the test subclasses against the
 * live database. Each provider is initialized from WebTestDb.Config, so every test works under an
 * application name of its own. The profile tests round-trip values through GetPropertyValues and
 * SetPropertyValues. The session test walks one session through creation, exclusive locking,
 * release and removal, then checks that an already expired session is dropped.
 */
using System;
using System.Configuration;
using System.Web.Profile;
using System.Web.SessionState;
using Devart.Data.DB2.Web.Providers;
using Xunit;

namespace Devart.Data.DB2.Web.Tests
{
  public class ProfileTests
  {
    private static SettingsProperty Property(string name, Type type, SettingsSerializeAs serializeAs, object defaultValue)
    {
      // The property has no provider and is not read-only; it doesn't throw when a stored value
      // can't be read back, but it does throw when a value can't be written.
      return new SettingsProperty(name, type, null, false, defaultValue, serializeAs, new SettingsAttributeDictionary(), false, true);
    }

    [Fact]
    public void ProfileValuesAreStoredReadAndDeleted()
    {
      TestProfileProvider p = new TestProfileProvider();
      p.Initialize("db2profile", WebTestDb.Config());
      SettingsPropertyCollection properties = new SettingsPropertyCollection();
      properties.Add(Property("Nick", typeof(string), SettingsSerializeAs.String, ""));
      properties.Add(Property("Visits", typeof(int), SettingsSerializeAs.Binary, 0));
      properties.Add(Property("Motto", typeof(string), SettingsSerializeAs.String, "none"));
      // The provider takes the user from these two context keys; being authenticated is what puts
      // zoe under Authenticated and not under Anonymous.
      SettingsContext context = new SettingsContext();
      context["UserName"] = "zoe";
      context["IsAuthenticated"] = true;

      SettingsPropertyValueCollection values = p.GetPropertyValues(context, properties);
      values["Nick"].PropertyValue = "Z";
      values["Visits"].PropertyValue = 3;
      // A null is stored as null: it reads back as null, not as the default "none".
      values["Motto"].PropertyValue = null;
      p.SetPropertyValues(context, values);

      SettingsPropertyValueCollection read = p.GetPropertyValues(context, properties);
      Assert.Equal("Z", read["Nick"].PropertyValue);
      // Visits is serialized as binary and comes back as the boxed int 3.
      Assert.Equal(3, read["Visits"].PropertyValue);
      Assert.Null(read["Motto"].PropertyValue);

      int total;
      // Only zoe exists under this test's application name, so a page from index 0 with size 10
      // holds exactly one profile.
      Assert.Equal("zoe", ((ProfileInfo)Assert.Single(p.GetAllProfiles(ProfileAuthenticationOption.Authenticated, 0, 10, out total))).UserName);
      Assert.Empty(p.GetAllProfiles(ProfileAuthenticationOption.Anonymous, 0, 10, out total));
      // DeleteProfiles returns how many profiles were removed; afterwards Nick falls back to its
      // default "".
      Assert.Equal(1, p.DeleteProfiles(new[] { "zoe" }));
      Assert.Equal("", p.GetPropertyValues(context, properties)["Nick"].PropertyValue);
    }

    [Fact]
    public void ValuesNeverReadAreSavedAsStored()
    {
      TestProfileProvider p = new TestProfileProvider();
      p.Initialize("db2profile", WebTestDb.Config());
      SettingsPropertyCollection properties = new SettingsPropertyCollection();
      properties.Add(Property("Nick", typeof(string), SettingsSerializeAs.String, ""));
      properties.Add(Property("Photo", typeof(byte[]), SettingsSerializeAs.Binary, ""));
      SettingsContext context = new SettingsContext();
      context["UserName"] = "amy";
      context["IsAuthenticated"] = true;

      SettingsPropertyValueCollection values = p.GetPropertyValues(context, properties);
      values["Nick"].PropertyValue = "A";
      p.SetPropertyValues(context, values);
      values = p.GetPropertyValues(context, properties);
      values["Photo"].PropertyValue = new byte[] { 1, 2 };
      p.SetPropertyValues(context, values);
      values = p.GetPropertyValues(context, properties);
      values["Nick"].PropertyValue = "B";
      p.SetPropertyValues(context, values);

      SettingsPropertyValueCollection read = p.GetPropertyValues(context, properties);
      Assert.Equal("B", read["Nick"].PropertyValue);
      Assert.Equal(new byte[] { 1, 2 }, read["Photo"].PropertyValue);
      p.DeleteProfiles(new[] { "amy" });
    }
  }

  public class SessionStateTests
  {
    [Fact]
    public void SessionsAreStoredLockedReadReleasedAndExpired()
    {
      TestSessionStateStore s = new TestSessionStateStore();
      s.Initialize("db2session", WebTestDb.Config());
      // A random session id, so that reruns never meet rows from earlier runs.
      string id = Guid.NewGuid().ToString("N");
      bool locked;
      TimeSpan lockAge;
      object lockId;
      SessionStateActions actions;

      // New session data with a 20-minute timeout, saved as a new item with no lock to release.
      SessionStateStoreData data = s.CreateNewStoreData(null, 20);
      data.Items["cart"] = "3 apples";
      s.SetAndReleaseItemExclusive(null, id, data, null, true);

      SessionStateStoreData own = s.GetItemExclusive(null, id, out locked, out lockAge, out lockId, out actions);
      Assert.Equal("3 apples", own.Items["cart"]);
      // Here locked false means the caller got the lock, and lockId now names it.
      Assert.False(locked);
      // While the exclusive lock is held, a plain read returns null and reports locked true.
      Assert.Null(s.GetItem(null, id, out locked, out lockAge, out _, out actions));
      Assert.True(locked);

      own.Items["cart"] = "4 apples";
      // Saving with the held lockId stores the change and releases the lock, so the next plain
      // read sees the new value unlocked.
      s.SetAndReleaseItemExclusive(null, id, own, lockId, false);
      Assert.Equal("4 apples", s.GetItem(null, id, out locked, out lockAge, out lockId, out actions).Items["cart"]);
      Assert.False(locked);

      s.GetItemExclusive(null, id, out locked, out lockAge, out lockId, out actions);
      s.ReleaseItemExclusive(null, id, lockId);
      // This succeeds only because ReleaseItemExclusive freed the lock taken just before.
      Assert.NotNull(s.GetItemExclusive(null, id, out locked, out lockAge, out lockId, out actions));
      // Removing with the current lockId deletes the session; a later read finds nothing and
      // reports no lock.
      s.RemoveItem(null, id, lockId, own);
      Assert.Null(s.GetItem(null, id, out locked, out lockAge, out lockId, out actions));
      Assert.False(locked);

      // A session whose timeout has passed is gone on the next read.
      string expired = Guid.NewGuid().ToString("N");
      // A timeout of -1 minutes puts the expiry in the past as soon as the session is saved.
      s.SetAndReleaseItemExclusive(null, expired, s.CreateNewStoreData(null, -1), null, true);
      Assert.Null(s.GetItem(null, expired, out locked, out lockAge, out lockId, out actions));
      Assert.False(locked);
    }
  }
}
