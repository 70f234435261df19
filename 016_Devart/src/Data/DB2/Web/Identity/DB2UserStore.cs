/*
 * Exposes the shared user store, covering users, claims, logins, passwords, roles, e-mail and
 * phone numbers, over DB2. The three-argument generic takes any key type, the two-argument one
 * fixes keys to string, and the plain class uses the default user and role types. Parameterless
 * constructors build a default DB2DataSource.
 */
using Devart.Common.Web.Identity;
using Microsoft.AspNet.Identity;

namespace Devart.Data.DB2.Web.Identity
{
  public class DB2UserStore<TIdentityUser, TIdentityRole, TKey> : UserStore<TIdentityUser, TIdentityRole, TKey>
    where TIdentityUser : IdentityUser<TKey>, new()
    where TIdentityRole : IdentityRole<TKey>, new()
  {
    public DB2UserStore()
      : this(new DB2DataSource())
    {

    }

    public DB2UserStore(DB2DataSource dataSource)
      : base(dataSource)
    {

    }
  }

  /// <summary>
  /// Declaring the single-parameter interface forms lets code that expects string-keyed stores,
  /// such as UserManager&lt;TUser&gt;, accept this class.
  /// </summary>
  public class DB2UserStore<TIdentityUser, TIdentityRole> : DB2UserStore<TIdentityUser, TIdentityRole, string>, IUserStore<TIdentityUser>, IUserClaimStore<TIdentityUser>, IUserClaimStore<TIdentityUser, string>, IUserLoginStore<TIdentityUser>, IUserLoginStore<TIdentityUser, string>, IUserPasswordStore<TIdentityUser>, IUserPasswordStore<TIdentityUser, string>, IUserRoleStore<TIdentityUser>, IUserRoleStore<TIdentityUser, string>, IUserEmailStore<TIdentityUser>, IUserEmailStore<TIdentityUser, string>, IUserPhoneNumberStore<TIdentityUser>, IUserPhoneNumberStore<TIdentityUser, string>, IQueryableUserStore<TIdentityUser>, IQueryableUserStore<TIdentityUser, string>, IUserStore<TIdentityUser, string>
    where TIdentityUser : IdentityUser<string>, new()
    where TIdentityRole : IdentityRole<string>, new()
  {
    public DB2UserStore()
      : this(new DB2DataSource())
    {

    }

    public DB2UserStore(DB2DataSource dataSource)
      : base(dataSource)
    {

    }
  }

  public class DB2UserStore : DB2UserStore<IdentityUser, IdentityRole>
  {
    /// <summary>
    /// Chains implicitly to the base's parameterless constructor, which creates the default
    /// DB2DataSource.
    /// </summary>
    public DB2UserStore()
    {

    }

    public DB2UserStore(DB2DataSource dataSource)
      : base(dataSource)
    {

    }
  }
}
