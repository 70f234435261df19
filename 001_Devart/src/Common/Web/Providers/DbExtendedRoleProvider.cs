/*
 * Extended (simple) role provider: roles in webpages_Roles and memberships in
 * webpages_UsersInRoles, linked to the integer ids of the application's own user table that
 * WebSecurity.InitializeDatabaseConnection names. Role and user names compare case-insensitively.
 * Until it is initialized, calls go to the provider it replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Web.Security;

namespace Devart.Common.Web.Providers
{
  public abstract class DbExtendedRoleProvider : RoleProvider
  {
    /// <summary>
    /// Both values are handed to DbCorehelper.InitializeNameAndDescription together with the name
    /// and config that Initialize receives.
    /// </summary>
    private readonly string defaultName;
    private readonly string defaultDescription;
    /// <summary>
    /// Calls are forwarded here while UsePrevious is true. It may be null, and then any call made
    /// before InitializeCalled is set throws instead.
    /// </summary>
    private readonly DbExtendedRoleProvider previousProvider;
    /// <summary>
    /// Holds the value the ConnectionString setter has already resolved. It is protected, so
    /// subclasses can read it directly.
    /// </summary>
    protected string connectionString;
    private string applicationName;

    /// <summary>
    /// Only stores the fallbacks and the provider to forward to. Nothing touches the database until
    /// a method runs.
    /// </summary>
    protected DbExtendedRoleProvider(string name, string description, DbExtendedRoleProvider previousProvider)
    {
      defaultName = name;
      defaultDescription = description;
      this.previousProvider = previousProvider;
    }

    /// <summary>
    /// The name and description are settled before base.Initialize runs. ApplicationName and the
    /// connection are read next, and ProcessUnrecognizedAttribute runs last, after every recognized
    /// key has been read.
    /// </summary>
    public override void Initialize(string name, NameValueCollection config)
    {
      name = DbCorehelper.InitializeNameAndDescription(name, config, defaultName, defaultDescription);
      base.Initialize(name, config);

      applicationName = DbCorehelper.ExtractApplicationName(config);
      string connectionName = DbCorehelper.GetStringValue(config, "connectionStringName", null);
      // Without a connectionStringName key the current ConnectionString is left as it was.
      if (connectionName != null)
        ConnectionString = connectionName;
      DbCorehelper.ProcessUnrecognizedAttribute(config);
    }

    /// <summary>
    /// Set to a connection string name from the configuration file or to a connection string.
    /// </summary>
    public string ConnectionString
    {
      get { return connectionString; }
      set { connectionString = DbCorehelper.ResolveConnectionString(value); }
    }

    /// <summary>
    /// These three names are joined into the SQL text as identifiers, not passed as parameters.
    /// They must be set before any query that joins the user table.
    /// </summary>
    public string UserTableName { get; set; }
    public string UserIdColumn { get; set; }
    public string UserNameColumn { get; set; }
    /// <summary>
    /// Once InitializeCalled is true, UsePrevious is false and every call runs against this
    /// provider's own tables. Initialized is not read in this class.
    /// </summary>
    public bool InitializeCalled { get; internal set; }
    public bool Initialized { get; internal set; }

    public override string ApplicationName
    {
      get { return applicationName; }
      set { applicationName = value; }
    }

    /// <summary>
    /// The roles table comes first, because the users-in-roles table refers to it.
    /// </summary>
    public void CreateRolesTables()
    {
      // One manager serves both statements and is disposed when the block ends.
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        manager.CreateTableIfNeeded("webpages_Roles", RoleTableSql);
        manager.CreateTableIfNeeded("webpages_UsersInRoles", UsersInRoleTableSql);
      }
    }

    /// <summary>
    /// There are three cases. After initialization it is false. Before initialization with a
    /// previous provider it is true. Before initialization without one it throws, so no role method
    /// runs on an unset connection.
    /// </summary>
    private bool UsePrevious
    {
      get
      {
        if (InitializeCalled)
          return false;
        if (previousProvider != null)
          return true;
        throw new InvalidOperationException("You must call the \"WebSecurity.InitializeDatabaseConnection\" method before you call any other method of the \"WebSecurity\" class.");
      }
    }

    /// <summary>
    /// Both sides are lowered, so "Admins" and "ADMINS" both match a stored "admins".
    /// </summary>
    private static int GetRoleId(DbDatabaseManager manager, string roleName)
    {
      object value = manager.ExecuteScalar("SELECT RoleId FROM webpages_Roles WHERE LOWER(RoleName) = {0}RoleName",
        DbProviderCommands.P("RoleName", DbType.String, roleName.ToLowerInvariant()));
      // The value -1 stands for "no such role". CreateRole, DeleteRole, RoleExists and GetRoleIds
      // all test for it.
      return value == null ? -1 : Convert.ToInt32(value);
    }

    /// <summary>
    /// Every name must be found; the first missing one throws.
    /// </summary>
    private List<int> GetUserIds(DbDatabaseManager manager, string[] usernames)
    {
      List<int> ids = new List<int>();
      foreach (string username in usernames)
      {
        // The configured column and table names are spliced in. Only the lowered user name is
        // passed as a parameter.
        object value = manager.ExecuteScalar("SELECT " + UserIdColumn + " FROM " + UserTableName + " WHERE LOWER(" + UserNameColumn + ") = {0}UserName",
          DbProviderCommands.P("UserName", DbType.String, username.ToLowerInvariant()));
        if (value == null)
          throw new ProviderException("User '" + username + "' was not found.");
        ids.Add(Convert.ToInt32(value));
      }
      return ids;
    }

    /// <summary>
    /// The ids come back in the order of roleNames, so ids[r] pairs with roleNames[r] in the error
    /// messages of the membership methods.
    /// </summary>
    private List<int> GetRoleIds(DbDatabaseManager manager, string[] roleNames)
    {
      List<int> ids = new List<int>();
      foreach (string roleName in roleNames)
      {
        int id = GetRoleId(manager, roleName);
        if (id == -1)
          throw new ProviderException("Role '" + roleName + "' was not found.");
        ids.Add(id);
      }
      return ids;
    }

    /// <summary>
    /// The name is stored with its case as given, but the existence check is lowered. So an
    /// existing "Admin" makes CreateRole("admin") throw.
    /// </summary>
    public override void CreateRole(string roleName)
    {
      if (UsePrevious) { previousProvider.CreateRole(roleName); return; }
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        if (GetRoleId(manager, roleName) != -1)
          throw new InvalidOperationException("Role '" + roleName + "' already exists.");
        manager.ExecuteNonQuery("INSERT INTO webpages_Roles (RoleName) VALUES ({0}RoleName)", DbProviderCommands.P("RoleName", DbType.String, roleName));
      }
    }

    /// <summary>
    /// With throwOnPopulatedRole a role that still has users throws; otherwise its memberships
    /// go with it.
    /// </summary>
    public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
    {
      if (UsePrevious) return previousProvider.DeleteRole(roleName, throwOnPopulatedRole);
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // An unknown role returns false rather than throwing.
        int roleId = GetRoleId(manager, roleName);
        if (roleId == -1)
          return false;
        DbProviderParameter id = DbProviderCommands.P("RoleId", DbType.Int32, roleId);
        // Memberships are counted only when throwOnPopulatedRole asks for it.
        if (throwOnPopulatedRole && Convert.ToInt32(manager.ExecuteScalar("SELECT COUNT(*) FROM webpages_UsersInRoles WHERE RoleId = {0}RoleId", id)) > 0)
          throw new InvalidOperationException("The role '" + roleName + "' cannot be deleted because there are users present in it.");
        // Membership rows are deleted before the role row, so no webpages_UsersInRoles row is left
        // pointing at a missing RoleId.
        manager.ExecuteNonQuery("DELETE FROM webpages_UsersInRoles WHERE RoleId = {0}RoleId", id);
        // The result is true only when the role row itself was deleted.
        return manager.ExecuteNonQuery("DELETE FROM webpages_Roles WHERE RoleId = {0}RoleId", id) > 0;
      }
    }

    public override bool RoleExists(string roleName)
    {
      if (UsePrevious) return previousProvider.RoleExists(roleName);
      using (DbDatabaseManager manager = CreateDatabaseManager())
        return GetRoleId(manager, roleName) != -1;
    }

    public override string[] GetAllRoles()
    {
      if (UsePrevious) return previousProvider.GetAllRoles();
      // The names come back sorted by their stored text. With no roles the result is an empty
      // array.
      return ReadNames("SELECT RoleName FROM webpages_Roles ORDER BY RoleName");
    }

    public override bool IsUserInRole(string username, string roleName)
    {
      if (UsePrevious) return previousProvider.IsUserInRole(username, roleName);
      // The three tables are joined on user id and role id. Any matching row means the user is in
      // the role.
      using (DbDatabaseManager manager = CreateDatabaseManager())
        return Convert.ToInt32(manager.ExecuteScalar("SELECT COUNT(*) FROM " + UserTableName + " u, webpages_UsersInRoles ur, webpages_Roles r "
          + "WHERE u." + UserIdColumn + " = ur.UserId AND r.RoleId = ur.RoleId AND LOWER(u." + UserNameColumn + ") = {0}UserName AND LOWER(r.RoleName) = {0}RoleName",
          DbProviderCommands.P("UserName", DbType.String, username.ToLowerInvariant()),
          DbProviderCommands.P("RoleName", DbType.String, roleName.ToLowerInvariant()))) > 0;
    }

    public override string[] GetRolesForUser(string username)
    {
      if (UsePrevious) return previousProvider.GetRolesForUser(username);
      // An unknown user or a user with no roles gives an empty array, not an error.
      return ReadNames("SELECT r.RoleName FROM " + UserTableName + " u, webpages_UsersInRoles ur, webpages_Roles r "
        + "WHERE u." + UserIdColumn + " = ur.UserId AND r.RoleId = ur.RoleId AND LOWER(u." + UserNameColumn + ") = {0}UserName ORDER BY r.RoleName",
        DbProviderCommands.P("UserName", DbType.String, username.ToLowerInvariant()));
    }

    public override string[] GetUsersInRole(string roleName)
    {
      if (UsePrevious) return previousProvider.GetUsersInRole(roleName);
      return ReadNames("SELECT u." + UserNameColumn + " FROM " + UserTableName + " u, webpages_UsersInRoles ur, webpages_Roles r "
        + "WHERE u." + UserIdColumn + " = ur.UserId AND r.RoleId = ur.RoleId AND LOWER(r.RoleName) = {0}RoleName ORDER BY u." + UserNameColumn,
        DbProviderCommands.P("RoleName", DbType.String, roleName.ToLowerInvariant()));
    }

    public override string[] FindUsersInRole(string roleName, string usernameToMatch)
    {
      if (UsePrevious) return previousProvider.FindUsersInRole(roleName, usernameToMatch);
      // usernameToMatch is lowered and used as the LIKE pattern unchanged, so any wildcards come
      // from the caller. A null becomes an empty pattern.
      return ReadNames("SELECT u." + UserNameColumn + " FROM " + UserTableName + " u, webpages_UsersInRoles ur, webpages_Roles r "
        + "WHERE u." + UserIdColumn + " = ur.UserId AND r.RoleId = ur.RoleId AND LOWER(r.RoleName) = {0}RoleName AND LOWER(u." + UserNameColumn + ") LIKE {0}Pattern "
        + "ORDER BY u." + UserNameColumn,
        DbProviderCommands.P("RoleName", DbType.String, roleName.ToLowerInvariant()),
        DbProviderCommands.P("Pattern", DbType.String, (usernameToMatch ?? "").ToLowerInvariant()));
    }

    /// <summary>
    /// All users and roles must exist, and no user may already be in one of the roles.
    /// </summary>
    public override void AddUsersToRoles(string[] usernames, string[] roleNames)
    {
      if (UsePrevious) { previousProvider.AddUsersToRoles(usernames, roleNames); return; }
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // All user and role lookups run before the loops. A missing name therefore throws before
        // any insert is made.
        List<int> userIds = GetUserIds(manager, usernames);
        List<int> roleIds = GetRoleIds(manager, roleNames);
        // Every user is paired with every role. For example, 2 users and 3 roles give 6 checks and
        // 6 inserts.
        for (int u = 0; u < userIds.Count; u++)
          for (int r = 0; r < roleIds.Count; r++)
          {
            DbProviderParameter user = DbProviderCommands.P("UserId", DbType.Int32, userIds[u]);
            DbProviderParameter role = DbProviderCommands.P("RoleId", DbType.Int32, roleIds[r]);
            // A pair that already exists throws when it is reached in the loop.
            if (Convert.ToInt32(manager.ExecuteScalar("SELECT COUNT(*) FROM webpages_UsersInRoles WHERE UserId = {0}UserId AND RoleId = {0}RoleId", user, role)) > 0)
              throw new InvalidOperationException("User '" + usernames[u] + "' is already in role '" + roleNames[r] + "'.");
            manager.ExecuteNonQuery("INSERT INTO webpages_UsersInRoles (RoleId, UserId) VALUES ({0}RoleId, {0}UserId)", role, user);
          }
      }
    }

    public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
    {
      if (UsePrevious) { previousProvider.RemoveUsersFromRoles(usernames, roleNames); return; }
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // The lookups run first here too. An unknown name throws before any delete.
        List<int> userIds = GetUserIds(manager, usernames);
        List<int> roleIds = GetRoleIds(manager, roleNames);
        for (int u = 0; u < userIds.Count; u++)
          for (int r = 0; r < roleIds.Count; r++)
            if (manager.ExecuteNonQuery("DELETE FROM webpages_UsersInRoles WHERE UserId = {0}UserId AND RoleId = {0}RoleId",
              DbProviderCommands.P("UserId", DbType.Int32, userIds[u]), DbProviderCommands.P("RoleId", DbType.Int32, roleIds[r])) == 0)
              throw new InvalidOperationException("User '" + usernames[u] + "' is not in role '" + roleNames[r] + "'.");
      }
    }

    /// <summary>
    /// The method opens its own manager, so callers need none. It reads column 0 of each row
    /// through manager.Commands.ReadString.
    /// </summary>
    private string[] ReadNames(string sql, params DbProviderParameter[] parameters)
    {
      List<string> names = new List<string>();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      using (DbDataReader reader = manager.ExecuteReader(sql, parameters))
        while (reader.Read())
          names.Add(manager.Commands.ReadString(reader, 0));
      return names.ToArray();
    }

    #region Virtual \abstract members

    protected abstract DbDatabaseManager CreateDatabaseManager();
    protected abstract string RoleTableSql { get; }
    protected abstract string UsersInRoleTableSql { get; }

    #endregion
  }
}
