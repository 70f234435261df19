/*
 * Keeps the rows of aspnet_Users that the membership, role, profile and personalization providers
 * share: one row per user name and application, found by the lowered name. The owning provider
 * passes its open connection and transaction, so these statements join its work.
 */
using System;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;

namespace Devart.Common.Web.Providers
{
  public abstract class DbUsersProvider
  {
    private readonly ProviderBase owner;
    private readonly string applicationName;
    internal readonly DbProviderCommands Commands;

    protected DbUsersProvider(ProviderBase owner, DbProviderFactory provider, string applicationName)
    {
      this.owner = owner;
      this.applicationName = applicationName;
      Commands = new DbProviderCommands(provider.CreateConnection, GetParameterPlaceHolder, FormatParameterName, ApplyParameterInfo, ReadField);
    }

    public ProviderBase Owner
    {
      get { return owner; }
    }

    public string ApplicationName
    {
      get { return applicationName; }
    }

    /// <summary>
    /// Guid.Empty when the application has no user of that name; names compare case-insensitively.
    /// </summary>
    public Guid GetUserId(DbConnection connection, DbTransaction transaction, string userName)
    {
      object value = Commands.ExecuteScalar(connection, transaction,
        "SELECT UserId FROM aspnet_Users WHERE ApplicationName = {0}ApplicationName AND LoweredUserName = {0}LoweredUserName",
        DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
        DbProviderCommands.P("LoweredUserName", DbType.String, userName.ToLowerInvariant()));
      if (value == null)
        return Guid.Empty;
      return value is Guid ? (Guid)value : new Guid(Convert.ToString(value).Trim());
    }

    /// <summary>
    /// Inserts the user row with the given id (a new id when userId is Guid.Empty) and returns it.
    /// </summary>
    public Guid CreateUser(DbConnection connection, DbTransaction transaction, Guid userId, string userName, bool isAnonymous, DateTime lastActivityDate)
    {
      if (userId == Guid.Empty)
        userId = Guid.NewGuid();

      Commands.ExecuteNonQuery(connection, transaction,
        "INSERT INTO aspnet_Users (UserId, ApplicationName, UserName, LoweredUserName, IsAnonymous, LastActivityDate) "
        + "VALUES ({0}UserId, {0}ApplicationName, {0}UserName, {0}LoweredUserName, {0}IsAnonymous, {0}LastActivityDate)",
        DbProviderCommands.P("UserId", DbType.Guid, userId),
        DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
        DbProviderCommands.P("UserName", DbType.String, userName),
        DbProviderCommands.P("LoweredUserName", DbType.String, userName.ToLowerInvariant()),
        DbProviderCommands.P("IsAnonymous", DbType.Boolean, isAnonymous),
        DbProviderCommands.P("LastActivityDate", DbType.DateTime, lastActivityDate));
      return userId;
    }

    /// <summary>
    /// The existing user's id, or the id of a user row created for the name.
    /// </summary>
    public Guid GetOrCreateUserId(DbConnection connection, DbTransaction transaction, string userName, bool isAnonymous)
    {
      Guid userId = GetUserId(connection, transaction, userName);
      if (userId == Guid.Empty)
        userId = CreateUser(connection, transaction, Guid.Empty, userName, isAnonymous, DateTime.UtcNow);
      return userId;
    }

    public void UpdateLastActivityDate(DbConnection connection, DbTransaction transaction, Guid userId, DateTime lastActivityDate)
    {
      Commands.ExecuteNonQuery(connection, transaction,
        "UPDATE aspnet_Users SET LastActivityDate = {0}LastActivityDate WHERE UserId = {0}UserId",
        DbProviderCommands.P("LastActivityDate", DbType.DateTime, lastActivityDate),
        DbProviderCommands.P("UserId", DbType.Guid, userId));
    }

    /// <summary>
    /// Removes the user's roles, profile and personalization and then the user row itself.
    /// </summary>
    public int DeleteUser(DbConnection connection, DbTransaction transaction, Guid userId)
    {
      foreach (string table in new string[] { "aspnet_UsersInRoles", "aspnet_Profile", "aspnet_PersonalizationPerUser", "aspnet_Membership" })
        Commands.ExecuteNonQuery(connection, transaction, "DELETE FROM " + table + " WHERE UserId = {0}UserId",
          DbProviderCommands.P("UserId", DbType.Guid, userId));

      return Commands.ExecuteNonQuery(connection, transaction, "DELETE FROM aspnet_Users WHERE UserId = {0}UserId",
        DbProviderCommands.P("UserId", DbType.Guid, userId));
    }

    protected abstract string GetParameterPlaceHolder();
    protected abstract string FormatParameterName(string name);
    protected abstract object ReadField(IDataReader reader, int i, DbType dbType);
    protected abstract void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value);
  }
}
