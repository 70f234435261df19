/*
 * ASP.NET role provider over aspnet_Roles and aspnet_UsersInRoles. Roles belong to an application
 * and compare case-insensitively; adding a user to a role creates the shared aspnet_Users row when
 * the user has none yet. Subclasses supply parameter naming, typing and field reading.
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
  /// <summary>
  /// Role provider base built the same way as the profile provider: a subclass supplies the users
  /// provider and the callbacks that shape every command.
  /// </summary>
  public abstract class DbRoleProvider : RoleProvider
  {
    private readonly string defaultName;
    private readonly string defaultDescription;
    private readonly DbProviderFactory factory;
    /// <summary>
    /// Runs every query, with delegates bound in the constructor to this instance's overridable
    /// members.
    /// </summary>
    private readonly DbProviderCommands commands;
    /// <summary>
    /// Cached users provider, replaced when the application name changes.
    /// </summary>
    private DbUsersProvider usersProvider;
    private string connectionString;
    private string applicationName;

    protected DbRoleProvider(string name, string description, DbProviderFactory factory)
    {
      defaultName = name;
      defaultDescription = description;
      this.factory = factory;
      // The delegates only run when commands execute, by which time the subclass overrides are in
      // place.
      commands = new DbProviderCommands(CreateConnection, GetParameterPlaceHolder, FormatParameterName, ApplyParameterInfo, ReadField);
    }

    /// <summary>
    /// Creates the connections the provider opens: a connection of the factory given to the
    /// constructor.
    /// </summary>
    protected virtual DbConnection CreateConnection()
    {
      return factory.CreateConnection();
    }

    public abstract DbUsersProvider GetUsersProvider();

    protected abstract string GetParameterPlaceHolder();
    protected abstract string FormatParameterName(string name);
    protected abstract object ReadField(IDataReader reader, int i, DbType dbType);
    protected abstract void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value);

    public override void Initialize(string name, NameValueCollection config)
    {
      // Name and description fall back to the constructor's defaults.
      name = DbCorehelper.InitializeNameAndDescription(name, config, defaultName, defaultDescription);
      base.Initialize(name, config);

      applicationName = DbCorehelper.ExtractApplicationName(config);
      connectionString = DbCorehelper.ExtractConnectionString(config);
      // Called last, after the application name and connection string have been read from config.
      DbCorehelper.ProcessUnrecognizedAttribute(config);
    }

    public override string ApplicationName
    {
      get { return applicationName; }
      // The next UsersProvider access notices the change and fetches a matching users provider.
      set { applicationName = value; }
    }

    private DbUsersProvider UsersProvider
    {
      get
      {
        // Refetches whenever the cached provider's application name differs from this one's.
        if (usersProvider == null || usersProvider.ApplicationName != applicationName)
          usersProvider = GetUsersProvider();
        return usersProvider;
      }
    }

    /// <summary>
    /// Null throws ArgumentNullException; a blank name, one longer than 256 characters, or one
    /// containing a comma throws ArgumentException.
    /// </summary>
    private static void CheckName(string value, string paramName)
    {
      if (value == null)
        throw new ArgumentNullException(paramName);
      if (value.Trim().Length == 0 || value.Length > 256 || value.IndexOf(',') >= 0)
        throw new ArgumentException("The parameter '" + paramName + "' is invalid.", paramName);
    }

    /// <summary>
    /// Looks the role up by its lowered name within the application and returns Guid.Empty when no
    /// row matches; non-Guid values are trimmed before they are parsed.
    /// </summary>
    private Guid GetRoleId(DbConnection connection, DbTransaction transaction, string roleName)
    {
      object value = commands.ExecuteScalar(connection, transaction,
        "SELECT RoleId FROM aspnet_Roles WHERE ApplicationName = {0}ApplicationName AND LoweredRoleName = {0}LoweredRoleName",
        DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
        DbProviderCommands.P("LoweredRoleName", DbType.String, roleName.ToLowerInvariant()));
      return value == null ? Guid.Empty : (value is Guid ? (Guid)value : new Guid(Convert.ToString(value).Trim()));
    }

    public override void CreateRole(string roleName)
    {
      CheckName(roleName, "roleName");
      using (DbConnection connection = commands.OpenConnection(connectionString))
      {
        // The comparison uses lowered names, so an existing "Admin" blocks creating "admin".
        if (GetRoleId(connection, null, roleName) != Guid.Empty)
          throw new ProviderException("The role '" + roleName + "' already exists.");
        // Both the name as given and its lowered form are stored; lookups use the lowered form.
        commands.ExecuteNonQuery(connection, null,
          "INSERT INTO aspnet_Roles (RoleId, ApplicationName, RoleName, LoweredRoleName) VALUES ({0}RoleId, {0}ApplicationName, {0}RoleName, {0}LoweredRoleName)",
          DbProviderCommands.P("RoleId", DbType.Guid, Guid.NewGuid()),
          DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
          DbProviderCommands.P("RoleName", DbType.String, roleName),
          DbProviderCommands.P("LoweredRoleName", DbType.String, roleName.ToLowerInvariant()));
      }
    }

    /// <summary>
    /// With throwOnPopulatedRole a role that still has users is not deleted.
    /// </summary>
    public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
    {
      CheckName(roleName, "roleName");
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        Guid roleId = GetRoleId(connection, transaction, roleName);
        // A missing role returns false; the transaction is disposed without being committed.
        if (roleId == Guid.Empty)
          return false;
        DbProviderParameter id = DbProviderCommands.P("RoleId", DbType.Guid, roleId);
        // The membership count runs only when the flag is set; otherwise memberships are removed
        // along with the role.
        if (throwOnPopulatedRole && Convert.ToInt32(commands.ExecuteScalar(connection, transaction,
          "SELECT COUNT(*) FROM aspnet_UsersInRoles WHERE RoleId = {0}RoleId", id)) > 0)
          throw new ProviderException("This role cannot be deleted because there are users present in it.");

        // Memberships are deleted before the role row, inside the same transaction.
        commands.ExecuteNonQuery(connection, transaction, "DELETE FROM aspnet_UsersInRoles WHERE RoleId = {0}RoleId", id);
        commands.ExecuteNonQuery(connection, transaction, "DELETE FROM aspnet_Roles WHERE RoleId = {0}RoleId", id);
        transaction.Commit();
        return true;
      }
    }

    public override bool RoleExists(string roleName)
    {
      CheckName(roleName, "roleName");
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return GetRoleId(connection, null, roleName) != Guid.Empty;
    }

    public override string[] GetAllRoles()
    {
      // Role names come back trimmed by ReadString and sorted.
      return ReadNames("SELECT RoleName FROM aspnet_Roles WHERE ApplicationName = {0}ApplicationName ORDER BY RoleName",
        DbProviderCommands.P("ApplicationName", DbType.String, applicationName));
    }

    public override bool IsUserInRole(string username, string roleName)
    {
      CheckName(username, "username");
      CheckName(roleName, "roleName");
      // Matches case-insensitively and requires both the user and the role to belong to this
      // application.
      return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM aspnet_Users u, aspnet_UsersInRoles ur, aspnet_Roles r "
        + "WHERE u.UserId = ur.UserId AND r.RoleId = ur.RoleId AND u.ApplicationName = {0}ApplicationName AND r.ApplicationName = {0}ApplicationName "
        + "AND u.LoweredUserName = {0}LoweredUserName AND r.LoweredRoleName = {0}LoweredRoleName",
        DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
        DbProviderCommands.P("LoweredUserName", DbType.String, username.ToLowerInvariant()),
        DbProviderCommands.P("LoweredRoleName", DbType.String, roleName.ToLowerInvariant()))) > 0;
    }

    public override string[] GetRolesForUser(string username)
    {
      CheckName(username, "username");
      // An unknown user yields an empty array rather than an error.
      return ReadNames("SELECT r.RoleName FROM aspnet_Users u, aspnet_UsersInRoles ur, aspnet_Roles r "
        + "WHERE u.UserId = ur.UserId AND r.RoleId = ur.RoleId AND u.ApplicationName = {0}ApplicationName AND u.LoweredUserName = {0}LoweredUserName "
        + "ORDER BY r.RoleName",
        DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
        DbProviderCommands.P("LoweredUserName", DbType.String, username.ToLowerInvariant()));
    }

    public override string[] GetUsersInRole(string roleName)
    {
      // A null pattern lists every member of the role.
      return FindUsersInRole(roleName, null);
    }

    /// <summary>
    /// A null usernameToMatch lists every user of the role; otherwise it is a LIKE pattern.
    /// </summary>
    public override string[] FindUsersInRole(string roleName, string usernameToMatch)
    {
      CheckName(roleName, "roleName");
      // RoleExists opens its own connection before the query below opens another.
      if (!RoleExists(roleName))
        throw new ProviderException("The role '" + roleName + "' was not found.");
      List<DbProviderParameter> parameters = new List<DbProviderParameter>();
      parameters.Add(DbProviderCommands.P("ApplicationName", DbType.String, applicationName));
      parameters.Add(DbProviderCommands.P("LoweredRoleName", DbType.String, roleName.ToLowerInvariant()));
      if (usernameToMatch != null)
        parameters.Add(DbProviderCommands.P("Pattern", DbType.String, usernameToMatch.ToLowerInvariant()));
      // The LIKE clause is added only together with its Pattern parameter, keeping the SQL and the
      // parameter list in step.
      return ReadNames("SELECT u.UserName FROM aspnet_Users u, aspnet_UsersInRoles ur, aspnet_Roles r "
        + "WHERE u.UserId = ur.UserId AND r.RoleId = ur.RoleId AND r.ApplicationName = {0}ApplicationName AND r.LoweredRoleName = {0}LoweredRoleName "
        + (usernameToMatch == null ? "" : "AND u.LoweredUserName LIKE {0}Pattern ") + "ORDER BY u.UserName", parameters.ToArray());
    }

    /// <summary>
    /// All roles must exist and no user may already be in one of them; users without a row get one.
    /// </summary>
    public override void AddUsersToRoles(string[] usernames, string[] roleNames)
    {
      // The whole batch runs in one transaction: any exception skips Commit, so no membership or
      // user row created by this call remains.
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        foreach (string roleName in roleNames)
        {
          // Names are validated inside the loop, so a bad name later in the list still throws
          // after earlier inserts, which are then rolled back.
          CheckName(roleName, "roleNames");
          Guid roleId = GetRoleId(connection, transaction, roleName);
          if (roleId == Guid.Empty)
            throw new ProviderException("The role '" + roleName + "' was not found.");
          foreach (string username in usernames)
          {
            CheckName(username, "usernames");
            // Users created here are marked as not anonymous.
            Guid userId = UsersProvider.GetOrCreateUserId(connection, transaction, username, false);
            DbProviderParameter user = DbProviderCommands.P("UserId", DbType.Guid, userId);
            DbProviderParameter role = DbProviderCommands.P("RoleId", DbType.Guid, roleId);
            // An existing membership throws instead of inserting a second one.
            if (Convert.ToInt32(commands.ExecuteScalar(connection, transaction,
              "SELECT COUNT(*) FROM aspnet_UsersInRoles WHERE UserId = {0}UserId AND RoleId = {0}RoleId", user, role)) > 0)
              throw new ProviderException("The user '" + username + "' is already in role '" + roleName + "'.");
            commands.ExecuteNonQuery(connection, transaction, "INSERT INTO aspnet_UsersInRoles (UserId, RoleId) VALUES ({0}UserId, {0}RoleId)", user, role);
          }
        }
        transaction.Commit();
      }
    }

    /// <summary>
    /// Every user must be in every role named, otherwise nothing is removed.
    /// </summary>
    public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        foreach (string roleName in roleNames)
        {
          CheckName(roleName, "roleNames");
          Guid roleId = GetRoleId(connection, transaction, roleName);
          if (roleId == Guid.Empty)
            throw new ProviderException("The role '" + roleName + "' was not found.");
          foreach (string username in usernames)
          {
            CheckName(username, "usernames");
            Guid userId = UsersProvider.GetUserId(connection, transaction, username);
            // An unknown user or a delete touching no row throws. Example: with users a and b and
            // role r, where b is not in r, a's removal is rolled back too.
            if (userId == Guid.Empty || commands.ExecuteNonQuery(connection, transaction,
              "DELETE FROM aspnet_UsersInRoles WHERE UserId = {0}UserId AND RoleId = {0}RoleId",
              DbProviderCommands.P("UserId", DbType.Guid, userId), DbProviderCommands.P("RoleId", DbType.Guid, roleId)) == 0)
              throw new ProviderException("The user '" + username + "' is not in role '" + roleName + "'.");
          }
        }
        transaction.Commit();
      }
    }

    private object Scalar(string sql, params DbProviderParameter[] parameters)
    {
      // Opens a connection just for this one query.
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return commands.ExecuteScalar(connection, null, sql, parameters);
    }

    private string[] ReadNames(string sql, params DbProviderParameter[] parameters)
    {
      List<string> names = new List<string>();
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbDataReader reader = commands.ExecuteReader(connection, null, sql, parameters))
        while (reader.Read())
          names.Add(commands.ReadString(reader, 0));
      // Each name is trimmed by ReadString, and rows keep the query's order.
      return names.ToArray();
    }
  }
}
