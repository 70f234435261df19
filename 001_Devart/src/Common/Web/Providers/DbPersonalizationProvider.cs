/*
 * Web Parts personalization provider: shared page settings go to aspnet_PersonalizationAllUsers
 * (one blob per application and path), per-user settings to aspnet_PersonalizationPerUser (keyed
 * by the user id of aspnet_Users as well). Subclasses supply the connection, the blob parameter
 * type, the users provider, count reading and the parameter prefixes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Web.UI.WebControls.WebParts;

namespace Devart.Common.Web.Providers
{
  public abstract class DbPersonalizationProvider : PersonalizationProvider
  {
    private readonly DbProviderCommands commands;
    /// <summary>
    /// Created lazily by the UsersProvider property and replaced when the application name changes.
    /// </summary>
    private DbUsersProvider usersProvider;
    private string connectionString;
    private string applicationName;

    protected DbPersonalizationProvider()
    {
      // Each callback reads the virtual members only when it is invoked, so a subclass's overrides
      // of ParameterSqlPrefix and ParameterNamePrefix take effect. Parameters are set up through
      // ApplyParameter, and values are read back with GetValue whatever their DbType.
      commands = new DbProviderCommands(null, () => ParameterSqlPrefix, name => ParameterNamePrefix + name, ApplyParameter,
        (reader, i, dbType) => reader.GetValue(i));
    }

    /// <summary>
    /// A null config throws before the base class sees it, and an empty name falls back to a
    /// default. The application name and connection string are read from config, and the leftover
    /// attributes are processed last, after both values have been taken out.
    /// </summary>
    public override void Initialize(string name, NameValueCollection config)
    {
      if (config == null)
        throw new ArgumentNullException("config");
      if (string.IsNullOrEmpty(name))
        name = "DbPersonalizationProvider";
      base.Initialize(name, config);

      applicationName = DbCorehelper.ExtractApplicationName(config);
      connectionString = DbCorehelper.ExtractConnectionString(config);
      DbCorehelper.ProcessUnrecognizedAttribute(config);
    }

    public override string ApplicationName
    {
      get { return applicationName; }
      set { applicationName = value; }
    }

    /// <summary>
    /// A new users provider is created on first use, and again whenever ApplicationName has been
    /// changed since the current one was created. This keeps user id lookups in the same
    /// application as the personalization rows.
    /// </summary>
    private DbUsersProvider UsersProvider
    {
      get
      {
        if (usersProvider == null || usersProvider.ApplicationName != applicationName)
          usersProvider = CreateUsersProvider();
        return usersProvider;
      }
    }

    /// <summary>
    /// Binary values go to SetBlobType so a subclass can choose the large-object type of its
    /// provider. Every other DbType is set directly, and the value is assigned in both cases.
    /// </summary>
    private void ApplyParameter(DbParameter parameter, DbType dbType, object value)
    {
      if (dbType == DbType.Binary)
        SetBlobType(parameter);
      else
        parameter.DbType = dbType;
      parameter.Value = value;
    }

    /// <summary>
    /// Each public operation opens its own connection this way and disposes it with a using block.
    /// The connection string is assigned only here, not by CreateConnection.
    /// </summary>
    private DbConnection OpenConnection()
    {
      DbConnection connection = CreateConnection();
      connection.ConnectionString = connectionString;
      connection.Open();
      return connection;
    }

    private DbProviderParameter AppName()
    {
      return DbProviderCommands.P("ApplicationName", DbType.String, applicationName);
    }

    private static DbProviderParameter PathParameter(string path)
    {
      return DbProviderCommands.P("PagePath", DbType.String, path);
    }

    #region Blobs

    /// <summary>
    /// The shared blob is always read; the user's blob only when a user name is given.
    /// </summary>
    protected override void LoadPersonalizationBlobs(WebPartManager webPartManager, string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob)
    {
      // Both refs are cleared first, so an early return hands back null rather than whatever the
      // caller passed in.
      sharedDataBlob = null;
      userDataBlob = null;
      using (DbConnection connection = OpenConnection())
      {
        // The `as byte[]` cast gives null both when the path has no shared row and when the column
        // is DBNull.
        sharedDataBlob = commands.ExecuteScalar(connection, null,
          "SELECT PageSettings FROM aspnet_PersonalizationAllUsers WHERE ApplicationName = {0}ApplicationName AND PagePath = {0}PagePath",
          AppName(), PathParameter(path)) as byte[];
        if (string.IsNullOrEmpty(userName))
          return;

        // An unknown user gets no user blob and no activity update.
        Guid userId = UsersProvider.GetUserId(connection, null, userName);
        if (userId == Guid.Empty)
          return;
        userDataBlob = commands.ExecuteScalar(connection, null,
          "SELECT PageSettings FROM aspnet_PersonalizationPerUser WHERE ApplicationName = {0}ApplicationName AND PagePath = {0}PagePath AND UserId = {0}UserId",
          AppName(), PathParameter(path), UserIdParameter(userId)) as byte[];
        // Reading a user's settings counts as activity, so the user's last activity date moves to
        // now in UTC.
        UsersProvider.UpdateLastActivityDate(connection, null, userId, DateTime.UtcNow);
      }
    }

    /// <summary>
    /// A null or empty user name resets the shared blob, otherwise the user's blob.
    /// </summary>
    protected override void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName)
    {
      // No transaction is used here. For an unknown user, DeleteBlob returns 0 and deletes
      // nothing.
      using (DbConnection connection = OpenConnection())
        DeleteBlob(connection, null, path, userName);
    }

    protected override void SavePersonalizationBlob(WebPartManager webPartManager, string path, string userName, byte[] dataBlob)
    {
      using (DbConnection connection = OpenConnection())
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        // Saving is a delete followed by an insert on the same transaction. Nothing takes effect
        // unless the commit at the end is reached.
        DeleteBlob(connection, transaction, path, userName);
        // Both inserts use the same blob and timestamp parameters, and dates are stored in UTC.
        DbProviderParameter blob = DbProviderCommands.P("PageSettings", DbType.Binary, dataBlob);
        DbProviderParameter now = DbProviderCommands.P("LastUpdatedDate", DbType.DateTime, DateTime.UtcNow);
        if (string.IsNullOrEmpty(userName))
          commands.ExecuteNonQuery(connection, transaction,
            "INSERT INTO aspnet_PersonalizationAllUsers (ApplicationName, PagePath, PageSettings, LastUpdatedDate) "
            + "VALUES ({0}ApplicationName, {0}PagePath, {0}PageSettings, {0}LastUpdatedDate)",
            AppName(), PathParameter(path), blob, now);
        else
        {
          // The user row may be created here, so a per-user blob always has a UserId to reference.
          Guid userId = UsersProvider.GetOrCreateUserId(connection, transaction, userName, false);
          commands.ExecuteNonQuery(connection, transaction,
            "INSERT INTO aspnet_PersonalizationPerUser (ApplicationName, PagePath, UserId, PageSettings, LastUpdatedDate) "
            + "VALUES ({0}ApplicationName, {0}PagePath, {0}UserId, {0}PageSettings, {0}LastUpdatedDate)",
            AppName(), PathParameter(path), UserIdParameter(userId), blob, now);
          UsersProvider.UpdateLastActivityDate(connection, transaction, userId, DateTime.UtcNow);
        }
        // The commit runs only after the delete, the insert and any activity update have all
        // succeeded.
        transaction.Commit();
      }
    }

    /// <summary>
    /// Returns the number of rows deleted. A null or empty user name targets the shared row of the
    /// path, and an unknown user returns 0 without running a statement.
    /// </summary>
    private int DeleteBlob(DbConnection connection, DbTransaction transaction, string path, string userName)
    {
      if (string.IsNullOrEmpty(userName))
        return commands.ExecuteNonQuery(connection, transaction,
          "DELETE FROM aspnet_PersonalizationAllUsers WHERE ApplicationName = {0}ApplicationName AND PagePath = {0}PagePath",
          AppName(), PathParameter(path));

      Guid userId = UsersProvider.GetUserId(connection, transaction, userName);
      if (userId == Guid.Empty)
        return 0;
      return commands.ExecuteNonQuery(connection, transaction,
        "DELETE FROM aspnet_PersonalizationPerUser WHERE ApplicationName = {0}ApplicationName AND PagePath = {0}PagePath AND UserId = {0}UserId",
        AppName(), PathParameter(path), UserIdParameter(userId));
    }

    /// <summary>
    /// The users provider types the id, so it is sent the way aspnet_Users stores it.
    /// </summary>
    private DbProviderParameter UserIdParameter(Guid userId)
    {
      // The Guid goes out as its default string form, for example 36 characters with hyphens, as a
      // DbType.String parameter.
      return DbProviderCommands.P("UserId", DbType.String, userId.ToString());
    }

    #endregion

    #region State management

    /// <summary>
    /// The WHERE text from StateCondition refers to the aliases p and u, so user scope joins
    /// aspnet_Users to supply u. If the reader has no row the count is 0; otherwise GetCountValue
    /// is cast to int.
    /// </summary>
    public override int GetCountOfState(PersonalizationScope scope, PersonalizationStateQuery query)
    {
      List<DbProviderParameter> parameters;
      string where = StateCondition(scope, query, out parameters);
      string sql = scope == PersonalizationScope.Shared
        ? "SELECT COUNT(*) FROM aspnet_PersonalizationAllUsers p WHERE " + where
        : "SELECT COUNT(*) FROM aspnet_PersonalizationPerUser p, aspnet_Users u WHERE p.UserId = u.UserId AND " + where;
      using (DbConnection connection = OpenConnection())
      using (DbDataReader reader = commands.ExecuteReader(connection, null, sql, parameters.ToArray()))
        return reader.Read() ? (int)GetCountValue(reader, 0) : 0;
    }

    public override PersonalizationStateInfoCollection FindState(PersonalizationScope scope, PersonalizationStateQuery query, int pageIndex, int pageSize, out int totalRecords)
    {
      if (pageIndex < 0)
        throw new ArgumentException("The pageIndex must be greater than or equal to zero.", "pageIndex");
      if (pageSize < 1)
        throw new ArgumentException("The pageSize must be greater than zero.", "pageSize");

      List<DbProviderParameter> parameters;
      string where = StateCondition(scope, query, out parameters);
      PersonalizationStateInfoCollection result = new PersonalizationStateInfoCollection();
      // Both bounds are computed as long so pageIndex * pageSize cannot overflow int. For example,
      // pageIndex 2 and pageSize 10 give first 20 and last 29, so the zero-based rows 20 through
      // 29 are kept.
      long first = (long)pageIndex * pageSize, last = first + pageSize - 1;
      totalRecords = 0;

      using (DbConnection connection = OpenConnection())
      {
        if (scope == PersonalizationScope.Shared)
        {
          // The shared page is collected first, so this reader is disposed before the per-path
          // queries below run on the same connection.
          List<object[]> rows = new List<object[]>();
          using (DbDataReader reader = commands.ExecuteReader(connection, null,
            "SELECT p.PagePath, p.LastUpdatedDate, LENGTH(p.PageSettings) FROM aspnet_PersonalizationAllUsers p WHERE " + where + " ORDER BY p.PagePath",
            parameters.ToArray()))
          {
            // Every matching row is read so totalRecords ends up as the full count. Only rows
            // inside the page are kept.
            while (reader.Read())
            {
              if (totalRecords >= first && totalRecords <= last)
                rows.Add(new object[] { reader.GetString(0), reader.GetDateTime(1), Convert.ToInt32(reader.GetValue(2)) });
              totalRecords++;
            }
          }
          foreach (object[] row in rows)
          {
            // The user personalizations of the same path are counted and measured separately.
            int count = 0, size = 0;
            using (DbDataReader reader = commands.ExecuteReader(connection, null,
              "SELECT LENGTH(PageSettings) FROM aspnet_PersonalizationPerUser WHERE ApplicationName = {0}ApplicationName AND PagePath = {0}PagePath",
              AppName(), PathParameter((string)row[0])))
            {
              while (reader.Read())
              {
                count++;
                // Every per-user row counts toward the total, and a null PageSettings adds 0 to
                // the size.
                size += reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0));
              }
            }
            // The stored date is marked as UTC and then converted to local time before it is
            // reported.
            result.Add(new SharedPersonalizationStateInfo((string)row[0], DateTime.SpecifyKind((DateTime)row[1], DateTimeKind.Utc).ToLocalTime(), (int)row[2], count, size));
          }
        }
        else
        {
          using (DbDataReader reader = commands.ExecuteReader(connection, null,
            "SELECT p.PagePath, p.LastUpdatedDate, LENGTH(p.PageSettings), u.UserName, u.LastActivityDate FROM aspnet_PersonalizationPerUser p, aspnet_Users u "
            + "WHERE p.UserId = u.UserId AND " + where + " ORDER BY p.PagePath, u.UserName", parameters.ToArray()))
          {
            while (reader.Read())
            {
              if (totalRecords >= first && totalRecords <= last)
                result.Add(new UserPersonalizationStateInfo(reader.GetString(0), DateTime.SpecifyKind(reader.GetDateTime(1), DateTimeKind.Utc).ToLocalTime(),
                  reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader.GetValue(2)), reader.GetString(3).TrimEnd(),
                  DateTime.SpecifyKind(reader.GetDateTime(4), DateTimeKind.Utc).ToLocalTime()));
              totalRecords++;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Path and user name are LIKE patterns; the inactivity date limits user scope rows.
    /// </summary>
    private string StateCondition(PersonalizationScope scope, PersonalizationStateQuery query, out List<DbProviderParameter> parameters)
    {
      // The application filter is always the first condition and the first parameter. Later
      // conditions are appended with AND.
      parameters = new List<DbProviderParameter>();
      parameters.Add(AppName());
      string where = "p.ApplicationName = {0}ApplicationName";
      // PathToMatch is passed through as a LIKE pattern, so any wildcards it contains apply.
      if (query != null && !string.IsNullOrEmpty(query.PathToMatch))
      {
        where += " AND p.PagePath LIKE {0}PathToMatch";
        parameters.Add(DbProviderCommands.P("PathToMatch", DbType.String, query.PathToMatch));
      }
      // User-only conditions are added only in user scope, because only there do callers join the
      // alias u.
      if (scope == PersonalizationScope.User && query != null)
      {
        if (!string.IsNullOrEmpty(query.UsernameToMatch))
        {
          where += " AND u.LoweredUserName LIKE {0}UsernameToMatch";
          // The pattern is lowered with ToLowerInvariant to compare against LoweredUserName.
          parameters.Add(DbProviderCommands.P("UsernameToMatch", DbType.String, query.UsernameToMatch.ToLowerInvariant()));
        }
        // DateTime.MaxValue means no inactivity limit. Any other date is converted to UTC to match
        // the stored activity dates.
        if (query.UserInactiveSinceDate != DateTime.MaxValue)
        {
          where += " AND u.LastActivityDate <= {0}InactiveSince";
          parameters.Add(DbProviderCommands.P("InactiveSince", DbType.DateTime, query.UserInactiveSinceDate.ToUniversalTime()));
        }
      }
      return where;
    }

    /// <summary>
    /// Shared scope resets the given paths; user scope resets the given users, on the given paths
    /// only when paths are named.
    /// </summary>
    public override int ResetState(PersonalizationScope scope, string[] paths, string[] usernames)
    {
      // A null paths or usernames array counts as empty. The result is the sum of the rows
      // deleted, all within one transaction.
      int count = 0;
      using (DbConnection connection = OpenConnection())
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        if (scope == PersonalizationScope.Shared)
        {
          foreach (string path in paths ?? new string[0])
            count += DeleteBlob(connection, transaction, path, null);
        }
        else
        {
          foreach (string userName in usernames ?? new string[0])
          {
            Guid userId = UsersProvider.GetUserId(connection, transaction, userName);
            // Users with no id are skipped, so they add nothing to the count.
            if (userId == Guid.Empty)
              continue;
            // Without paths, every row of the user in this application is deleted. With paths,
            // DeleteBlob runs once per path and looks the user up again each time.
            if (paths == null || paths.Length == 0)
              count += commands.ExecuteNonQuery(connection, transaction,
                "DELETE FROM aspnet_PersonalizationPerUser WHERE ApplicationName = {0}ApplicationName AND UserId = {0}UserId",
                AppName(), UserIdParameter(userId));
            else
              foreach (string path in paths)
                count += DeleteBlob(connection, transaction, path, userName);
          }
        }
        transaction.Commit();
      }
      return count;
    }

    /// <summary>
    /// Removes the per-user settings of users inactive since the date, on one path or on all
    /// paths when path is null.
    /// </summary>
    public override int ResetUserState(string path, DateTime userInactiveSinceDate)
    {
      List<DbProviderParameter> parameters = new List<DbProviderParameter>();
      parameters.Add(AppName());
      parameters.Add(DbProviderCommands.P("InactiveSince", DbType.DateTime, userInactiveSinceDate.ToUniversalTime()));
      // The PagePath parameter is added only when the matching condition is appended to the SQL
      // below. A null path therefore removes the rows on every path.
      if (path != null)
        parameters.Add(PathParameter(path));
      using (DbConnection connection = OpenConnection())
        return commands.ExecuteNonQuery(connection, null,
          "DELETE FROM aspnet_PersonalizationPerUser WHERE ApplicationName = {0}ApplicationName AND UserId IN "
          + "(SELECT u.UserId FROM aspnet_Users u WHERE u.LastActivityDate <= {0}InactiveSince)"
          + (path != null ? " AND PagePath = {0}PagePath" : ""), parameters.ToArray());
    }

    #endregion

    #region Virtual \abstract methods

    /// <summary>
    /// Returns an unopened connection, which OpenConnection then configures and opens.
    /// </summary>
    protected abstract DbConnection CreateConnection();
    /// <summary>
    /// Called only for DbType.Binary parameters, such as PageSettings.
    /// </summary>
    protected abstract void SetBlobType(DbParameter parameter);
    /// <summary>
    /// Called again each time the application name differs from the current users provider's.
    /// </summary>
    public abstract DbUsersProvider CreateUsersProvider();

    /// <summary>
    /// By default any numeric count is converted to Int64. GetCountOfState then casts the result to
    /// int.
    /// </summary>
    protected virtual long GetCountValue(IDataReader reader, int index)
    {
      return Convert.ToInt64(reader.GetValue(index));
    }

    /// <summary>
    /// By default parameter names get no prefix.
    /// </summary>
    protected virtual string ParameterNamePrefix
    {
      get { return ""; }
    }

    /// <summary>
    /// By default ':' is the prefix the command SQL is given for its {0} placeholders.
    /// </summary>
    protected virtual string ParameterSqlPrefix
    {
      get { return ":"; }
    }

    #endregion
  }
}
