/*
 * Exposes the shared role store over DB2 in three forms. The three-argument generic takes any key
 * type, the two-argument one fixes keys to string and declares the string-keyed role interfaces,
 * and the plain class uses the default user and role types.
 */
using Devart.Common.Web.Identity;
using Microsoft.AspNet.Identity;

namespace Devart.Data.DB2.Web.Identity
{
  public class DB2RoleStore<TIdentityUser, TIdentityRole, TKey> : RoleStore<TIdentityUser, TIdentityRole, TKey>
    where TIdentityUser : IdentityUser<TKey>, new()
    where TIdentityRole : IdentityRole<TKey>, new()
  {
    public DB2RoleStore()
      : this(new DB2DataSource())
    {

    }

    public DB2RoleStore(DB2DataSource dataSource)
      : base(dataSource)
    {

    }
  }

  public class DB2RoleStore<TIdentityUser, TIdentityRole> : DB2RoleStore<TIdentityUser, TIdentityRole, string>, IRoleStore<TIdentityRole>, IQueryableRoleStore<TIdentityRole>, IQueryableRoleStore<TIdentityRole, string>, IRoleStore<TIdentityRole, string>
    where TIdentityUser : IdentityUser<string>, new()
    where TIdentityRole : IdentityRole<string>, new()
  {
    /// <summary>
    /// Chains implicitly to the generic base's parameterless constructor, which creates a default
    /// DB2DataSource.
    /// </summary>
    public DB2RoleStore()
    {

    }

    public DB2RoleStore(DB2DataSource dataSource)
      : base(dataSource)
    {

    }
  }

  public class DB2RoleStore : DB2RoleStore<IdentityUser, IdentityRole>
  {
    public DB2RoleStore()
    {

    }

    public DB2RoleStore(DB2DataSource dataSource)
      : base(dataSource)
    {

    }
  }
}
