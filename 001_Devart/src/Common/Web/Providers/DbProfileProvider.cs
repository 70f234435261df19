/*
 * ASP.NET profile provider over aspnet_Profile: one row per user holding every property. The names
 * column lists "name:S|B:start:length:" entries that point into the string column (S) or the binary
 * column (B); a length of -1 marks a null value. Reading and writing a profile updates the user's
 * last activity date. Subclasses supply parameter naming, typing and field reading.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web.Profile;

namespace Devart.Common.Web.Providers
{
  /// <summary>
  /// Profile provider base whose database work all runs through the commands field; a subclass
  /// supplies the users provider and the four callbacks that name, type and read parameters and
  /// fields.
  /// </summary>
  public abstract class DbProfileProvider : ProfileProvider
  {
    private readonly string defaultName;
    private readonly string defaultDescription;
    private readonly DbProviderFactory factory;
    /// <summary>
    /// Built once in the constructor with delegates bound to this instance's overridable members;
    /// the delegates only run when a command is created or a field is read, after construction has
    /// finished.
    /// </summary>
    private readonly DbProviderCommands commands;
    /// <summary>
    /// Cached users provider, shared by every operation and reset through the UsersProvider
    /// property when the application name changes.
    /// </summary>
    private DbUsersProvider usersProvider;
    private string connectionString;
    private string applicationName;

    protected DbProfileProvider(string name, string description, DbProviderFactory factory)
    {
      defaultName = name;
      defaultDescription = description;
      this.factory = factory;
      // The delegates wrap the abstract members, so each command reaches the subclass overrides
      // for placeholder text, parameter naming, parameter typing and field reading.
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
      // Name and description fall back to the constructor's defaults before base.Initialize
      // receives them.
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
      // Changing the name here makes the next UsersProvider access fetch a fresh users provider.
      set { applicationName = value; }
    }

    private DbUsersProvider UsersProvider
    {
      get
      {
        // Refetches whenever the cached provider's application name differs from this one's, so
        // user lookups match the application the profile queries filter on.
        if (usersProvider == null || usersProvider.ApplicationName != applicationName)
          usersProvider = GetUsersProvider();
        return usersProvider;
      }
    }

    #region Property values

    /// <summary>
    /// Every property gets a value; those stored for the user replace the defaults.
    /// </summary>
    public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
    {
      SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
      foreach (SettingsProperty property in collection)
      {
        // Rewrites the shared SettingsProperty itself: primitives and strings become String, every
        // other type Xml, and the change stays on the property for later reads and writes.
        if (property.SerializeAs == SettingsSerializeAs.ProviderSpecific)
          property.SerializeAs = property.PropertyType.IsPrimitive || property.PropertyType == typeof(string) ? SettingsSerializeAs.String : SettingsSerializeAs.Xml;
        // Every property starts with its default value; stored values overwrite it further down.
        values.Add(new SettingsPropertyValue(property));
      }

      string username = context["UserName"] as string;
      // With no user name or no properties, the defaults come back without opening a connection.
      if (string.IsNullOrEmpty(username) || values.Count == 0)
        return values;

      using (DbConnection connection = commands.OpenConnection(connectionString))
      {
        Guid userId = UsersProvider.GetUserId(connection, null, username);
        // An unknown user gets the defaults, and no activity date is written.
        if (userId == Guid.Empty)
          return values;

        string names = null, valuesString = null;
        byte[] valuesBinary = null;
        bool found = false;
        using (DbDataReader reader = commands.ExecuteReader(connection, null,
          "SELECT PropertyNames, PropertyValuesString, PropertyValuesBinary FROM aspnet_Profile WHERE UserId = {0}UserId",
          DbProviderCommands.P("UserId", DbType.Guid, userId)))
        {
          // Only the first row is used; the user's profile is expected to be a single row.
          if (reader.Read())
          {
            found = true;
            names = commands.ReadString(reader, 0);
            // Read rather than ReadString, so trailing spaces are kept; the character offsets in
            // the names column index into this exact text.
            valuesString = commands.Read(reader, 1, DbType.String) as string;
            valuesBinary = commands.ReadBytes(reader, 2);
          }
        }
        if (found)
        {
          // Null columns become empty so the bounds checks in ParseValues simply fail instead of
          // throwing.
          ParseValues(values, names, valuesString ?? "", valuesBinary ?? new byte[0]);
          // Activity is recorded only when a profile row exists, in UTC.
          UsersProvider.UpdateLastActivityDate(connection, null, userId, DateTime.UtcNow);
        }
      }
      return values;
    }

    /// <summary>
    /// Splits the names column on ':' and walks it in groups of four. Example:
    /// "Age:S:0:2:Theme:B:0:5:" splits into nine parts, the last one empty, so the loop stops after
    /// two groups; Age takes two characters of the string column from offset 0, and Theme takes
    /// five bytes of the binary column from offset 0.
    /// </summary>
    private static void ParseValues(SettingsPropertyValueCollection values, string names, string valuesString, byte[] valuesBinary)
    {
      if (string.IsNullOrEmpty(names))
        return;
      string[] parts = names.Split(':');
      for (int i = 0; i + 3 < parts.Length; i += 4)
      {
        SettingsPropertyValue value = values[parts[i]];
        // Stored names with no matching property in the collection are skipped.
        if (value == null)
          continue;
        // A non-numeric offset or length throws here and aborts the whole read.
        int start = int.Parse(parts[i + 2], CultureInfo.InvariantCulture);
        int length = int.Parse(parts[i + 3], CultureInfo.InvariantCulture);

        // -1 on a reference type stores null and marks it deserialized so the default is not
        // rebuilt. On a value type none of the branches match, because they need length >= 0, so
        // the default stays.
        if (length == -1 && !value.Property.PropertyType.IsValueType)
        {
          value.PropertyValue = null;
          value.IsDirty = false;
          value.Deserialized = true;
        }
        else if (parts[i + 1] == "S" && start >= 0 && length >= 0 && start + length <= valuesString.Length)
          value.SerializedValue = valuesString.Substring(start, length);
        else if (parts[i + 1] == "B" && start >= 0 && length >= 0 && start + length <= valuesBinary.Length)
        {
          // Copies just this property's slice of the shared binary column.
          byte[] bytes = new byte[length];
          Buffer.BlockCopy(valuesBinary, start, bytes, 0, length);
          value.SerializedValue = bytes;
        }
      }
    }

    /// <summary>
    /// Writes all property values of the user in one row when at least one of them has changed.
    /// Anonymous users save only the properties that allow anonymous use.
    /// </summary>
    public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
    {
      string username = context["UserName"] as string;
      object authenticated = context["IsAuthenticated"];
      // A missing or non-bool IsAuthenticated counts as anonymous.
      bool isAuthenticated = authenticated is bool && (bool)authenticated;
      if (string.IsNullOrEmpty(username) || collection.Count == 0)
        return;

      StringBuilder names = new StringBuilder();
      StringBuilder valuesString = new StringBuilder();
      // Binary values are appended here; the stream position at each write is the offset recorded
      // in the names column.
      MemoryStream valuesBinary = new MemoryStream();
      bool anyDirty = false;

      foreach (SettingsPropertyValue value in collection)
      {
        object allowAnonymous = value.Property.Attributes["AllowAnonymous"];
        // Anonymous users skip properties without a true AllowAnonymous attribute, and those
        // skipped properties count toward neither the row nor anyDirty.
        if (!isAuthenticated && !(allowAnonymous is bool && (bool)allowAnonymous))
          continue;
        if (value.IsDirty)
          anyDirty = true;
        // Unchanged properties still on their defaults are left out of the row, so a later read
        // gives them their defaults again.
        if (!value.IsDirty && value.UsingDefaultValue)
          continue;

        // A value never deserialized nor set is written as it was read, without building it.
        object serialized = !value.Deserialized && !value.IsDirty ? value.SerializedValue
          : value.PropertyValue == null ? null : value.SerializedValue;
        if (serialized == null)
          names.Append(value.Name).Append(":S:0:-1:");
        else if (serialized is byte[])
        {
          byte[] bytes = (byte[])serialized;
          // The offset is taken before writing. Example: a first binary value of 5 bytes gives
          // "X:B:0:5:", and a following 3-byte value gives "Y:B:5:3:".
          names.Append(value.Name).Append(":B:").Append(((int)valuesBinary.Position).ToString(CultureInfo.InvariantCulture))
            .Append(':').Append(bytes.Length.ToString(CultureInfo.InvariantCulture)).Append(':');
          valuesBinary.Write(bytes, 0, bytes.Length);
        }
        else
        {
          string text = Convert.ToString(serialized, CultureInfo.InvariantCulture);
          // Offsets count characters. Example: a first string "42" gives "Age:S:0:2:", and the
          // next string starts at offset 2.
          names.Append(value.Name).Append(":S:").Append(valuesString.Length.ToString(CultureInfo.InvariantCulture))
            .Append(':').Append(text.Length.ToString(CultureInfo.InvariantCulture)).Append(':');
          valuesString.Append(text);
        }
      }
      // Nothing is written unless some included property changed; when one has, every included
      // value goes into the new row so the row stays complete.
      if (!anyDirty)
        return;

      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        DateTime now = DateTime.UtcNow;
        // Creates the user row when it is missing, flagged anonymous for unauthenticated callers.
        Guid userId = UsersProvider.GetOrCreateUserId(connection, transaction, username, !isAuthenticated);
        DbProviderParameter id = DbProviderCommands.P("UserId", DbType.Guid, userId);
        // Delete then insert replace the whole row inside one transaction; if anything throws
        // before Commit, disposing the transaction without committing leaves the old row.
        commands.ExecuteNonQuery(connection, transaction, "DELETE FROM aspnet_Profile WHERE UserId = {0}UserId", id);
        commands.ExecuteNonQuery(connection, transaction,
          "INSERT INTO aspnet_Profile (UserId, PropertyNames, PropertyValuesString, PropertyValuesBinary, LastUpdatedDate) "
          + "VALUES ({0}UserId, {0}PropertyNames, {0}PropertyValuesString, {0}PropertyValuesBinary, {0}LastUpdatedDate)",
          id,
          DbProviderCommands.P("PropertyNames", DbType.String, names.ToString()),
          DbProviderCommands.P("PropertyValuesString", DbType.String, valuesString.ToString()),
          DbProviderCommands.P("PropertyValuesBinary", DbType.Binary, valuesBinary.ToArray()),
          DbProviderCommands.P("LastUpdatedDate", DbType.DateTime, now));
        // Activity date and LastUpdatedDate share the same instant.
        UsersProvider.UpdateLastActivityDate(connection, transaction, userId, now);
        transaction.Commit();
      }
    }

    #endregion

    #region Profile management

    public override int DeleteProfiles(ProfileInfoCollection profiles)
    {
      if (profiles == null)
        throw new ArgumentNullException("profiles");
      List<string> names = new List<string>();
      foreach (ProfileInfo profile in profiles)
        names.Add(profile.UserName);
      // Reduces profiles to user names and reuses the name-based overload.
      return DeleteProfiles(names.ToArray());
    }

    /// <summary>
    /// Returns the number of profile rows deleted; unknown user names are skipped, and all deletes
    /// share one transaction.
    /// </summary>
    public override int DeleteProfiles(string[] usernames)
    {
      if (usernames == null)
        throw new ArgumentNullException("usernames");
      int count = 0;
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        foreach (string username in usernames)
        {
          Guid userId = UsersProvider.GetUserId(connection, transaction, username);
          if (userId != Guid.Empty)
            count += commands.ExecuteNonQuery(connection, transaction, "DELETE FROM aspnet_Profile WHERE UserId = {0}UserId",
              DbProviderCommands.P("UserId", DbType.Guid, userId));
        }
        transaction.Commit();
      }
      return count;
    }

    public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return commands.ExecuteNonQuery(connection, null,
          "DELETE FROM aspnet_Profile WHERE UserId IN (SELECT u.UserId FROM aspnet_Users u WHERE " + UserCondition(authenticationOption, true) + ")",
          UserParameters(authenticationOption, userInactiveSinceDate, null));
    }

    public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return Convert.ToInt32(commands.ExecuteScalar(connection, null,
          "SELECT COUNT(*) FROM aspnet_Users u, aspnet_Profile p WHERE u.UserId = p.UserId AND " + UserCondition(authenticationOption, true),
          UserParameters(authenticationOption, userInactiveSinceDate, null)));
    }

    public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords)
    {
      // A null inactiveSince drops the activity filter, and a null pattern drops the name filter.
      return FindProfiles(authenticationOption, null, null, pageIndex, pageSize, out totalRecords);
    }

    public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
    {
      return FindProfiles(authenticationOption, userInactiveSinceDate, null, pageIndex, pageSize, out totalRecords);
    }

    public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      return FindProfiles(authenticationOption, null, usernameToMatch, pageIndex, pageSize, out totalRecords);
    }

    public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
    {
      return FindProfiles(authenticationOption, userInactiveSinceDate, usernameToMatch, pageIndex, pageSize, out totalRecords);
    }

    /// <summary>
    /// Reads the matching profiles in user name order and keeps the requested page; the size is
    /// the length of the stored names and values.
    /// </summary>
    private ProfileInfoCollection FindProfiles(ProfileAuthenticationOption option, DateTime? inactiveSince, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      if (pageIndex < 0)
        throw new ArgumentException("The pageIndex must be greater than or equal to zero.", "pageIndex");
      if (pageSize < 1)
        throw new ArgumentException("The pageSize must be greater than zero.", "pageSize");

      // The pattern is lowered and passed to LIKE unchanged, so the caller supplies any wildcards.
      string condition = UserCondition(option, inactiveSince.HasValue) + (usernameToMatch == null ? "" : " AND u.LoweredUserName LIKE {0}Pattern");
      DbProviderParameter[] parameters = UserParameters(option, inactiveSince ?? DateTime.MinValue, usernameToMatch);
      ProfileInfoCollection profiles = new ProfileInfoCollection();
      // Computed in long so that a large pageIndex times pageSize cannot overflow int. The bounds
      // are inclusive: pageIndex 2 with pageSize 10 keeps rows 20 to 29.
      long first = (long)pageIndex * pageSize, last = first + pageSize - 1;
      totalRecords = 0;

      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbDataReader reader = commands.ExecuteReader(connection, null,
        "SELECT u.UserName, u.IsAnonymous, u.LastActivityDate, p.LastUpdatedDate, p.PropertyNames, p.PropertyValuesString, p.PropertyValuesBinary "
        + "FROM aspnet_Users u, aspnet_Profile p WHERE u.UserId = p.UserId AND " + condition + " ORDER BY u.LoweredUserName", parameters))
      {
        // Every matching row is read so that totalRecords counts them all, but only rows inside
        // the page are turned into ProfileInfo.
        while (reader.Read())
        {
          if (totalRecords >= first && totalRecords <= last)
          {
            string names = commands.ReadString(reader, 4) ?? "";
            string text = commands.Read(reader, 5, DbType.String) as string ?? "";
            byte[] bytes = commands.ReadBytes(reader, 6) ?? new byte[0];
            // Dates are stored in UTC and returned in local time; the size adds the character
            // counts of both text columns to the byte count.
            profiles.Add(new ProfileInfo(commands.ReadString(reader, 0), commands.ReadBoolean(reader, 1),
              DateTime.SpecifyKind(commands.ReadDateTime(reader, 2), DateTimeKind.Utc).ToLocalTime(),
              DateTime.SpecifyKind(commands.ReadDateTime(reader, 3), DateTimeKind.Utc).ToLocalTime(),
              names.Length + text.Length + bytes.Length));
          }
          totalRecords++;
        }
      }
      return profiles;
    }

    private static string UserCondition(ProfileAuthenticationOption option, bool inactive)
    {
      string condition = "u.ApplicationName = {0}ApplicationName";
      // All filters on neither anonymous nor authenticated users.
      if (option != ProfileAuthenticationOption.All)
        condition += " AND u.IsAnonymous = {0}IsAnonymous";
      if (inactive)
        condition += " AND u.LastActivityDate <= {0}InactiveSince";
      return condition;
    }

    private DbProviderParameter[] UserParameters(ProfileAuthenticationOption option, DateTime inactiveSince, string usernameToMatch)
    {
      List<DbProviderParameter> parameters = new List<DbProviderParameter>();
      parameters.Add(DbProviderCommands.P("ApplicationName", DbType.String, applicationName));
      if (option != ProfileAuthenticationOption.All)
        parameters.Add(DbProviderCommands.P("IsAnonymous", DbType.Boolean, option == ProfileAuthenticationOption.Anonymous));
      // DateTime.MinValue means no inactivity date; the date sent to the server is converted to
      // UTC.
      if (inactiveSince != DateTime.MinValue)
        parameters.Add(DbProviderCommands.P("InactiveSince", DbType.DateTime, inactiveSince.ToUniversalTime()));
      if (usernameToMatch != null)
        parameters.Add(DbProviderCommands.P("Pattern", DbType.String, usernameToMatch.ToLowerInvariant()));
      return parameters.ToArray();
    }

    #endregion
  }
}
