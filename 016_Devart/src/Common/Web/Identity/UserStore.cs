/*
 * Persists ASP.NET Identity users in a relational database by passing each store operation to one
 * of five table helpers, all produced by the data source's table factory. Create, update, delete
 * and the lookups go straight to the user table. Claims, external logins and role membership live
 * in their own tables and are linked through the user, the user's Id or role ids. The email,
 * phone, two-factor, lockout and password members only read or write properties on the in-memory
 * user, so those changes reach the database only when the caller later passes the user to
 * UpdateAsync. Each Task-returning method does all of its work synchronously before it returns its
 * task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Claims;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  // Summary:
  //     Generic implementation of Microsoft.AspNet.Identity.IUserStore`1 that uses
  //     ADO.NET to persist a user.
  //
  // Type parameters:
  //   TIdentityUser:
  //     The type that represents a user.
  //
  //   TIdentityRole:
  //     The type that represents a role.
  //    
  //   TKey:
  //     The type of the primary key for a role.
  public abstract class UserStore<TIdentityUser, TIdentityRole, TKey> : DbStore, IUserClaimStore<TIdentityUser, TKey>, IUserLoginStore<TIdentityUser, TKey>, IUserPasswordStore<TIdentityUser, TKey>, IUserRoleStore<TIdentityUser, TKey>, IUserEmailStore<TIdentityUser, TKey>, IUserPhoneNumberStore<TIdentityUser, TKey>, IUserTwoFactorStore <TIdentityUser, TKey>, IUserLockoutStore<TIdentityUser, TKey>, IQueryableUserStore<TIdentityUser, TKey>, IUserStore<TIdentityUser, TKey>, IDisposable
       where TIdentityUser : IdentityUser<TKey>, new()
       where TIdentityRole : IdentityRole<TKey>, new() 
  {
    /// <summary>
    /// The five table helpers are created once in the constructor and shared by every method that
    /// needs them. Dispose sets them to null, so any call that reaches a table after disposal fails
    /// with a NullReferenceException.
    /// </summary>
    UserTable<TIdentityUser, TKey> UserTable;
    RoleTable<TIdentityRole, TKey> RoleTable;
    UserClaimTable<TIdentityUser, TKey> UserClaimTable;
    UserLoginTable<TIdentityUser, TKey> UserLoginTable;
    UserRoleTable<TIdentityUser, TIdentityRole, TKey> UserRoleTable;

    // Summary:
    //     Constructor.
    //
    // Parameters:
    //   dataSource:
    //             A Devart.Data.DB2.DB2DataSource component.
    protected UserStore(DbDataSource dataSource)
      : base(dataSource)
    {
      // All five tables come from this single factory, which is created for the same user, role
      // and key types as the store.
      ITableFactory<TIdentityUser, TIdentityRole, TKey> tableFactory = DataSource.CreateTableFactory<TIdentityUser, TIdentityRole, TKey>();
      UserTable        = tableFactory.CreateUserTable();
      RoleTable        = tableFactory.CreateRoleTable();
      UserClaimTable   = tableFactory.CreateUserClaimsTable();
      UserLoginTable   = tableFactory.CreateUserLoginTable();
      UserRoleTable    = tableFactory.CreateUserRoleTable();
    }

    #region Microsoft.AspNet.Identity.IUserStore
    // Summary:
    //     Insert a new TUser in the user store
    //
    // Parameters:
    //   user:
    //     The user to create.
    //
    // Returns:
    //     The System.Threading.Tasks.Task object representing the asynchronous operation.
    public Task CreateAsync(TIdentityUser user)
    {
      // The row is inserted right away, before the task is returned, so a failing insert surfaces
      // as an exception from this call rather than through the task.
      Guard.ThrowIfNull(user, nameof(user));

      UserTable.Insert(user);

      return CompletedTask();
    }

    // Summary:
    //     Updates a TUser entity in the user store.
    //
    // Parameters:
    //   user:
    //     The user to update.
    //
    // Returns:
    //     The System.Threading.Tasks.Task object representing the asynchronous operation.
    public Task UpdateAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));

      // This is the call that saves the property changes made by the Set... methods below, since
      // those methods only touch the object.
      UserTable.Update(user);
     
      return CompletedTask();
    }

    // Summary:
    //     Deletes a TUser entity from the user store.
    //
    // Parameters:
    //   user:
    //     The user to delete.
    //
    // Returns:
    //     The System.Threading.Tasks.Task object representing the asynchronous operation.
    public Task DeleteAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));

      UserTable.Delete(user);

      return CompletedTask();
    }

    // Summary:
    //     Returns the TUser with the specified userId if it exists.
    //
    // Parameters:
    //   userId:
    //     The user's id to be retrieved.
    //
    // Returns:
    //     The System.Threading.Tasks.Task`1 that represents the asynchronous operation,
    //     containing the user matching the specified userId if it exists.
    public Task<TIdentityUser> FindByIdAsync(TKey userId)
    {
      // The lookup result is wrapped as it stands, so a miss yields whatever SelectByUserId
      // returns when no row matches; userId itself is not checked.
      TIdentityUser entity = UserTable.SelectByUserId(userId);

      return Task.FromResult<TIdentityUser>(entity);
    }

    // Summary:
    //     Returns the user with the specified user name if it exists.
    //
    // Parameters:
    //   userName:
    //     The user's name to be retrieved.
    //
    // Returns:
    //     The System.Threading.Tasks.Task`1 that represents the asynchronous operation,
    //     containing the user matching the specified userName if it exists.
    public Task<TIdentityUser> FindByNameAsync(string userName)
    {
      // Null, empty or whitespace-only names are guarded against before any query runs.
      Guard.ThrowIfNullOrWhiteSpace(userName, nameof(userName));

      TIdentityUser entity = UserTable.SelectByUserName(userName);
      
      return Task.FromResult<TIdentityUser>(entity);
    }
    #endregion Microsoft.AspNet.Identity.IUserStore
    #region Microsoft.AspNet.Identity.IUserClaimStore
    public Task AddClaimAsync(TIdentityUser user, Claim claim)
    {
      Guard.ThrowIfNull(user, nameof(user));
      Guard.ThrowIfNull(claim, nameof(claim));

      // Each call adds a claim for this user; nothing here checks whether an equal claim is
      // already stored.
      UserClaimTable.Insert(user, claim);
      
      return CompletedTask();
    }

    public Task RemoveClaimAsync(TIdentityUser user, Claim claim)
    {
      Guard.ThrowIfNull(user, nameof(user));
      Guard.ThrowIfNull(claim, nameof(claim));

      UserClaimTable.Delete(user, claim);

      return CompletedTask();
    }

    public Task<IList<Claim>> GetClaimsAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));

      // The list from the claim table is handed back directly as the IList result.
      List<Claim> list = UserClaimTable.SelectByUser(user);
      
      return Task.FromResult<IList<Claim>>(list);
    }
    #endregion Microsoft.AspNet.Identity.IUserClaimStore
    #region Microsoft.AspNet.Identity.IUserLoginStore
    public Task AddLoginAsync(TIdentityUser user, UserLoginInfo login)
    {
      Guard.ThrowIfNull(user, nameof(user));
      Guard.ThrowIfNull(login, nameof(login));

      UserLoginTable.Insert(user, login);
      
      return CompletedTask();
    }

    public Task RemoveLoginAsync(TIdentityUser user, UserLoginInfo login)
    {
      Guard.ThrowIfNull(user, nameof(user));
      Guard.ThrowIfNull(login, nameof(login));

      UserLoginTable.Delete(user, login);
      
      return CompletedTask();
    }

    public Task<TIdentityUser> FindAsync(UserLoginInfo login)
    {
      Guard.ThrowIfNull(login, nameof(login));

      TIdentityUser user = null;
      TKey userId;
      // This is a two-step lookup: the login table maps the login to a user id, and only on a hit
      // is the user row loaded. Otherwise the task carries null.
      if(UserLoginTable.TrySelectUserId(login, out userId))
        user = UserTable.SelectByUserId(userId);
      
      return Task.FromResult(user);
    }

    public Task<IList<UserLoginInfo>> GetLoginsAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));

      List<UserLoginInfo> list = UserLoginTable.SelectByUser(user);
      
      return Task.FromResult<IList<UserLoginInfo>>(list);
    }
    #endregion Microsoft.AspNet.Identity.IUserLoginStore
    #region Microsoft.AspNet.Identity.IUserPasswordStore
    public Task<bool> HasPasswordAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));

      // A null hash and an empty hash both count as having no password.
      bool hasPassword = !String.IsNullOrEmpty(user.PasswordHash);

      return Task.FromResult(hasPassword);
    }

    public Task<string> GetPasswordHashAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.PasswordHash);
    }

    public Task SetPasswordHashAsync(TIdentityUser user, string passwordHash)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      // Only the object changes here, and passing null clears the hash; UpdateAsync must run
      // afterwards to store it.
      user.PasswordHash = passwordHash;
      
      return CompletedTask();
    }
    #endregion Microsoft.AspNet.Identity.IUserPasswordStore
    #region Microsoft.AspNet.Identity.IUserRoleStore
    public Task AddToRoleAsync(TIdentityUser user, string roleName)
    {
      Guard.ThrowIfNull(user, nameof(user));
      Guard.ThrowIfNullOrWhiteSpace(roleName, nameof(roleName));

      // The role name is first resolved to a role row. An unknown name makes the method do
      // nothing, without an error.
      TIdentityRole role = RoleTable.SelectByRoleName(roleName);

      if (role != null)
        UserRoleTable.Insert(user, role);
      
      return CompletedTask();
    }

    public Task<IList<string>> GetRolesAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));

      List<string> roleNames = null;

      // Two queries run: the user's role ids, then their names. When the user has no roles, the
      // second query is skipped and an empty list is returned instead of null.
      List<TKey> roleIds = UserRoleTable.SelectRoleIdsByUserId(user.Id);
      if ((roleIds != null) && (roleIds.Count > 0))
        roleNames = RoleTable.SelectNamesById(roleIds);
      else
        roleNames = new List<string>(0);

      return Task.FromResult<IList<string>>(roleNames);
    }

    public Task<bool> IsInRoleAsync(TIdentityUser user, string roleName)
    {
      Guard.ThrowIfNull(user, nameof(user));
      Guard.ThrowIfNullOrWhiteSpace(roleName, nameof(roleName));

      bool isInRole = false;

      List<TKey> roleIds = UserRoleTable.SelectRoleIdsByUserId(user.Id);
      if ((roleIds != null) && (roleIds.Count > 0))
      {
        List<string> roleNames = RoleTable.SelectNamesById(roleIds);
        // Matching uses List<string>.Contains, which is ordinal and case-sensitive, so "Admin"
        // does not match a stored "admin".
        if ((roleNames != null) && (roleNames.Count > 0))
          isInRole = roleNames.Contains(roleName);
      }
      
      return Task.FromResult(isInRole);
    }

    public Task RemoveFromRoleAsync(TIdentityUser user, string roleName)
    {
      Guard.ThrowIfNull(user, nameof(user));
      Guard.ThrowIfNullOrWhiteSpace(roleName, nameof(roleName));
      
      // As in AddToRoleAsync, an unknown role name is silently ignored.
      TIdentityRole role = RoleTable.SelectByRoleName(roleName);

      if (role != null)
        UserRoleTable.Delete(user, role);
      
      return CompletedTask();
    }
    #endregion Microsoft.AspNet.Identity.IUserRoleStore
    #region Microsoft.AspNet.Identity.IUserEmailStore
    public Task<TIdentityUser> FindByEmailAsync(string email)
    {
      Guard.ThrowIfNullOrWhiteSpace(email, nameof(email));
      
      // Blank emails are guarded against before the user table is queried.
      TIdentityUser user = UserTable.SelectByEmail(email);
      
      return Task.FromResult(user);
    }

    public Task<string> GetEmailAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.Email);
    }

    public Task<bool> GetEmailConfirmedAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.EmailConfirmed);
    }

    public Task SetEmailAsync(TIdentityUser user, string email)
    {
      Guard.ThrowIfNull(user, nameof(user));
      // Unlike SetPhoneNumberAsync, a blank value is refused here, so the email cannot be cleared
      // through this method.
      Guard.ThrowIfNullOrWhiteSpace(email, nameof(email));
      
      user.Email = email;
      
      return CompletedTask();
    }

    public Task SetEmailConfirmedAsync(TIdentityUser user, bool confirmed)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      user.EmailConfirmed = confirmed;
      
      return CompletedTask();
    }
    #endregion Microsoft.AspNet.Identity.IUserEmailStore
    #region Microsoft.AspNet.Identity.IUserPhoneNumberStore
    public Task<string> GetPhoneNumberAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.PhoneNumber);
    }

    public Task<bool> GetPhoneNumberConfirmedAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.PhoneNumberConfirmed);
    }

    public Task SetPhoneNumberAsync(TIdentityUser user, string phoneNumber)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      user.PhoneNumber = phoneNumber;
      
      return CompletedTask();
    }

    public Task SetPhoneNumberConfirmedAsync(TIdentityUser user, bool confirmed)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      user.PhoneNumberConfirmed = confirmed;
      
      return CompletedTask();
    }
    #endregion Microsoft.AspNet.Identity.IUserPhoneNumberStore
    #region Microsoft.AspNet.Identity.IUserTwoFactorStore
    public Task<bool> GetTwoFactorEnabledAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.TwoFactorEnabled);
    }

    public Task SetTwoFactorEnabledAsync(TIdentityUser user, bool enabled)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      user.TwoFactorEnabled = enabled;
      
      return CompletedTask();
    }
    #endregion Microsoft.AspNet.Identity.IUserTwoFactorStore
    #region Microsoft.AspNet.Identity.IUserLockoutStore
    public Task<int> GetAccessFailedCountAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.AccessFailedCount);
    }

    public Task<bool> GetLockoutEnabledAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      return Task.FromResult(user.LockoutEnabled);
    }

    public Task<DateTimeOffset> GetLockoutEndDateAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      DateTimeOffset lockoutEndDateUtc;
      // The stored value is treated as UTC. SpecifyKind stops the DateTimeOffset constructor from
      // applying the machine's local offset to a value whose Kind is Unspecified. A null end date
      // maps to the default DateTimeOffset, which equals DateTimeOffset.MinValue, the same value
      // SetLockoutEndDateAsync turns back into null.
      if (user.LockoutEndDateUtc != null)
        lockoutEndDateUtc = new DateTimeOffset(DateTime.SpecifyKind(user.LockoutEndDateUtc.Value, DateTimeKind.Utc));
      else
        lockoutEndDateUtc = new DateTimeOffset();

      return Task.FromResult(lockoutEndDateUtc);
    }

    public Task<int> IncrementAccessFailedCountAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      // The new count is returned to the caller, but like the other setters it is stored only by a
      // later UpdateAsync.
      user.AccessFailedCount = user.AccessFailedCount + 1;
      
      return Task.FromResult(user.AccessFailedCount);
    }

    public Task ResetAccessFailedCountAsync(TIdentityUser user)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      // Resetting writes 0 on the object only.
      user.AccessFailedCount = 0;
      
      return CompletedTask();
    }

    public Task SetLockoutEnabledAsync(TIdentityUser user, bool enabled)
    {
      Guard.ThrowIfNull(user, nameof(user));
      
      user.LockoutEnabled = enabled;
      
      return CompletedTask();
    }

    public Task SetLockoutEndDateAsync(TIdentityUser user, DateTimeOffset lockoutEnd)
    {
      Guard.ThrowIfNull(user, nameof(user));

      // MinValue means no lockout and is stored as null. Any other value is kept as its UTC clock
      // time with the offset dropped; for example, 10:00 at +02:00 becomes 08:00.
      if (lockoutEnd == DateTimeOffset.MinValue)
      {
        DateTime? nullableDateTime = new DateTime?();
        user.LockoutEndDateUtc = nullableDateTime;
      }
      else
        user.LockoutEndDateUtc = new DateTime?(lockoutEnd.UtcDateTime);
      
      return CompletedTask();
    }
    #endregion Microsoft.AspNet.Identity.IUserLockoutStore
    #region Microsoft.AspNet.Identity.IQueryableUserStore
    // Summary:
    //     Returns an System.Linq.IQueryable`1 collection of TUser representing the users
    //     registered in the database.
    public IQueryable<TIdentityUser> Users
    {
      get
      {
        // Every access loads all users into a list. Queries built on the result run in memory
        // through LINQ to Objects, not as SQL.
        List<TIdentityUser> collection = UserTable.SelectAll();
        
        return collection.AsQueryable();
      }
    }
    #endregion Microsoft.AspNet.Identity.IQueryableUserStore

    // Summary:
    //     Dispose the store.
    protected override void Dispose(bool disposing)
    {
      // Disposal only drops the references to the tables.
      UserTable       = null;
      RoleTable       = null;
      UserClaimTable  = null;
      UserLoginTable  = null;
      UserRoleTable   = null;
    }

    public TIdentityUser CreateIdentityUser()
    {
      // Builds a blank user through the new() constraint on TIdentityUser; nothing is stored.
      return new TIdentityUser();
    }
  }
}
