namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// Abstraction layer for data sources.
  /// </summary>
  public interface ITableFactory<TIdentityUser, TIdentityRole, TKey>
    where TIdentityUser : IdentityUser<TKey>, new()
    where TIdentityRole : IdentityRole<TKey>, new()
  {
    /// <summary>
    /// Create AspNetUsers table
    /// </summary>
    UserTable<TIdentityUser, TKey> CreateUserTable();

    /// <summary>
    /// Create AspNetRoles table
    /// </summary>
    RoleTable<TIdentityRole, TKey> CreateRoleTable();

    /// <summary>
    /// Create AspNetUserClaims table
    /// </summary>
    UserClaimTable<TIdentityUser, TKey> CreateUserClaimsTable();

    /// <summary>
    /// Create AspNetUserLogins table
    /// </summary>
    UserLoginTable<TIdentityUser, TKey> CreateUserLoginTable();

    /// <summary>
    /// Create AspNetUserRoles table
    /// </summary>
    UserRoleTable<TIdentityUser, TIdentityRole, TKey> CreateUserRoleTable();
  }
}
