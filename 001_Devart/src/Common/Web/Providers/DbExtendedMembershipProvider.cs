/*
 * Extended (simple) membership provider: accounts live in webpages_Membership and OAuth logins in
 * webpages_OAuthMembership, both keyed by the integer id of the application's own user table,
 * whose name and columns WebSecurity.InitializeDatabaseConnection sets. Passwords are salted
 * PBKDF2 hashes; accounts can wait for confirmation and passwords can be reset with a token.
 * Until it is initialized, the standard membership calls go to the provider it replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Web.Security;

namespace Devart.Common.Web.Providers
{
  /// <summary>
  /// Account and OAuth operations first check InitializeCalled, then open their own
  /// DbDatabaseManager from the subclass. They turn the user name into the integer id of the user
  /// table and run SQL against the membership tables, with each parameter written as {0}Name in the
  /// text and passed under the same name. Private overloads that take a manager let one operation
  /// make several calls over a single connection, and the using block disposes that manager when
  /// the operation ends. Configuration supplies only the name, description, application name and
  /// connection string. The user table, its id and name columns, and InitializeCalled must be set
  /// afterwards, before any account call works. The subclass supplies the manager, the schema
  /// column that holds column names, the CLR-to-DbType mapping and the CREATE statements.
  /// </summary>
  public abstract class DbExtendedMembershipProvider : MembershipProvider
  {
    /// <summary>
    /// Fallback name, used by Initialize when the configured name is empty.
    /// </summary>
    private readonly string defaultName;
    /// <summary>
    /// Fallback description, written into config by Initialize when the configured one is empty.
    /// </summary>
    private readonly string defaultDescription;
    /// <summary>
    /// May be null; the overrides then throw from VerifyInitialized before initialization instead
    /// of delegating.
    /// </summary>
    private readonly MembershipProvider previousProvider;
    /// <summary>
    /// Always holds a resolved connection string rather than a name, because the ConnectionString
    /// setter resolves the value before storing it.
    /// </summary>
    protected string connectionString;
    private string applicationName;

    protected DbExtendedMembershipProvider(string name, string description, MembershipProvider previousProvider)
    {
      defaultName = name;
      defaultDescription = description;
      this.previousProvider = previousProvider;
    }

    #region Settings

    /// <summary>
    /// Order matters. InitializeNameAndDescription throws on a null config and fills in the
    /// description before base.Initialize reads it. Each helper removes the attribute it consumed,
    /// so ProcessUnrecognizedAttribute must run last and sees only unknown keys.
    /// </summary>
    public override void Initialize(string name, NameValueCollection config)
    {
      name = DbCorehelper.InitializeNameAndDescription(name, config, defaultName, defaultDescription);
      base.Initialize(name, config);

      applicationName = DbCorehelper.ExtractApplicationName(config);
      // Unlike ExtractConnectionString, the name is optional here (default null), so the provider
      // can be configured without one and given a connection string later through the property.
      string connectionName = DbCorehelper.GetStringValue(config, "connectionStringName", null);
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
      // A value that names an entry in the connectionStrings section becomes that entry's
      // connection string. Any other value, including one that is already a connection string, is
      // stored unchanged.
      set { connectionString = DbCorehelper.ResolveConnectionString(value); }
    }

    /// <summary>
    /// This and the two column names go into the SQL text as written, not as parameters, so each
    /// must be an identifier the database accepts.
    /// </summary>
    public string UserTableName { get; set; }
    public string UserIdColumn { get; set; }
    public string UserNameColumn { get; set; }
    /// <summary>
    /// Gates every account and OAuth call through VerifyInitialized, and decides whether the
    /// membership overrides delegate to previousProvider.
    /// </summary>
    public bool InitializeCalled { get; internal set; }
    public bool Initialized { get; internal set; }

    public override string ApplicationName
    {
      get { return applicationName; }
      set { applicationName = value; }
    }

    /// <summary>
    /// These are fixed answers, not configuration. With the attempt limit and window at
    /// int.MaxValue, the failure count kept by CheckPassword reaches no limit through these
    /// properties.
    /// </summary>
    public override bool EnablePasswordRetrieval { get { return false; } }
    public override bool EnablePasswordReset { get { return false; } }
    public override bool RequiresQuestionAndAnswer { get { return false; } }
    public override bool RequiresUniqueEmail { get { return false; } }
    public override int MaxInvalidPasswordAttempts { get { return int.MaxValue; } }
    public override int PasswordAttemptWindow { get { return int.MaxValue; } }
    public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
    /// <summary>
    /// With zero lengths and an empty pattern, the only password rule enforced in this class is
    /// that a new password is not empty.
    /// </summary>
    public override int MinRequiredPasswordLength { get { return 0; } }
    public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
    public override string PasswordStrengthRegularExpression { get { return string.Empty; } }

    /// <summary>
    /// Checks the flag only. The user table, column names and connection string are not validated
    /// here.
    /// </summary>
    private void VerifyInitialized()
    {
      if (!InitializeCalled)
        throw new InvalidOperationException("You must call the \"WebSecurity.InitializeDatabaseConnection\" method before you call any other method of the \"WebSecurity\" class.");
    }

    #endregion

    #region Tables

    /// <summary>
    /// Creates the user table when it is missing, then the membership tables.
    /// </summary>
    public void CreateUsersTables()
    {
      // This manager is disposed before CreateMemvershipTables opens its own, and that second
      // manager then finds the user table just created.
      using (DbDatabaseManager manager = CreateDatabaseManager())
        manager.CreateTableIfNeeded(UserTableName, UserTableSql);
      CreateMemvershipTables();
    }

    /// <summary>
    /// The application's user table must exist with the id and name columns; the membership and
    /// OAuth tables are created when missing.
    /// </summary>
    public void CreateMemvershipTables()
    {
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // Unlike the membership tables, the user table is never created here, so a missing one
        // throws.
        if (!manager.CheckTableExist(UserTableName))
          throw new ProviderException("The user table '" + UserTableName + "' was not found.");
        // GetColumns gives one row per column, and ColumnName selects the field holding each
        // column's name. An empty result skips the column check rather than failing it.
        DataTable columns = manager.GetColumns(UserTableName);
        if (columns.Rows.Count > 0)
        {
          // Each required column is matched case-insensitively against every row; for example,
          // UserIdColumn "UserId" matches a row holding "USERID".
          foreach (string column in new string[] { UserIdColumn, UserNameColumn })
          {
            bool found = false;
            foreach (DataRow row in columns.Rows)
              found |= string.Equals(Convert.ToString(row[ColumnName]), column, StringComparison.OrdinalIgnoreCase);
            if (!found)
              throw new ProviderException("The column '" + column + "' was not found in the user table '" + UserTableName + "'.");
          }
        }
        manager.CreateTableIfNeeded("webpages_Membership", MembershipTableSql);
        manager.CreateTableIfNeeded("webpages_OAuthMembership", OAuthMembershipTableSql);
      }
    }

    #endregion

    #region Accounts

    /// <summary>
    /// -1 when the user table has no such user; names compare case-insensitively.
    /// </summary>
    public virtual int GetUserId(string userName)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
        return GetUserId(manager, userName);
    }

    private int GetUserId(DbDatabaseManager manager, string userName)
    {
      // Both sides are lowercased, so "Alice" and "ALICE" find the same row. A null name searches
      // for the empty string.
      object value = manager.ExecuteScalar("SELECT " + UserIdColumn + " FROM " + UserTableName + " WHERE LOWER(" + UserNameColumn + ") = {0}UserName",
        DbProviderCommands.P("UserName", DbType.String, (userName ?? "").ToLowerInvariant()));
      // -1 is the not-found marker checked by every caller. Convert.ToInt32 accepts whatever
      // numeric type the provider returns.
      return value == null ? -1 : Convert.ToInt32(value);
    }

    public virtual string GetUserNameFromId(int userId)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        object value = manager.ExecuteScalar("SELECT " + UserNameColumn + " FROM " + UserTableName + " WHERE " + UserIdColumn + " = {0}UserId",
          DbProviderCommands.P("UserId", DbType.Int32, userId));
        // TrimEnd removes trailing spaces that a fixed-width character column can pad the stored
        // name with.
        return value == null ? null : Convert.ToString(value).TrimEnd();
      }
    }

    /// <summary>
    /// Inserts the user row with the extra column values, then creates the account. Returns the
    /// confirmation token when confirmation is required, otherwise null.
    /// </summary>
    public virtual string CreateUserAndAccount(string userName, string password, bool requireConfirmation, IDictionary<string, object> values)
    {
      VerifyInitialized();
      // An empty name fails before any database access.
      if (string.IsNullOrEmpty(userName))
        throw new MembershipCreateUserException(MembershipCreateStatus.InvalidUserName);

      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // The lookup is case-insensitive, so "Bob" is refused when "bob" already exists.
        if (GetUserId(manager, userName) != -1)
          throw new MembershipCreateUserException(MembershipCreateStatus.DuplicateUserName);

        // The column list and the placeholder list grow in step. For values {Email, Age} they
        // become "UserName, Email, Age" and "{0}p0, {0}p1, {0}p2", with parameters p0 to p2 added
        // in that order.
        string columns = UserNameColumn, parameters = "{0}p0";
        List<DbProviderParameter> list = new List<DbProviderParameter>();
        list.Add(DbProviderCommands.P("p0", DbType.String, userName));
        if (values != null)
        {
          foreach (KeyValuePair<string, object> pair in values)
          {
            // A value keyed by the user name column is skipped, so the userName argument is what
            // gets stored and the column is not listed twice.
            if (string.Equals(pair.Key, UserNameColumn, StringComparison.OrdinalIgnoreCase))
              continue;
            // Names come from list.Count, so they stay consecutive even when an entry is skipped.
            string parameterName = "p" + list.Count;
            columns += ", " + pair.Key;
            parameters += ", {0}" + parameterName;
            // A null value is sent as DbType.Object; for any other value, the subclass maps its
            // CLR type to a DbType.
            list.Add(DbProviderCommands.P(parameterName, pair.Value == null ? DbType.Object : GetColumnType(pair.Value.GetType()), pair.Value));
          }
        }
        // Anything other than exactly one inserted row is reported as ProviderError, and no
        // account is created.
        if (manager.ExecuteNonQuery("INSERT INTO " + UserTableName + " (" + columns + ") VALUES (" + parameters + ")", list.ToArray()) != 1)
          throw new MembershipCreateUserException(MembershipCreateStatus.ProviderError);

        // Runs on the same manager, so the GetUserId inside it finds the row just inserted.
        return CreateAccount(manager, userName, password, requireConfirmation);
      }
    }

    /// <summary>
    /// Creates the account of an existing user; returns the confirmation token when confirmation
    /// is required, otherwise null.
    /// </summary>
    public virtual string CreateAccount(string userName, string password, bool requireConfirmationToken)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
        return CreateAccount(manager, userName, password, requireConfirmationToken);
    }

    private string CreateAccount(DbDatabaseManager manager, string userName, string password, bool requireConfirmationToken)
    {
      // The password is checked first, so an empty one fails even for an unknown user.
      if (string.IsNullOrEmpty(password))
        throw new MembershipCreateUserException(MembershipCreateStatus.InvalidPassword);
      int userId = GetUserId(manager, userName);
      if (userId == -1)
        throw new MembershipCreateUserException(MembershipCreateStatus.InvalidUserName);
      // Only one account per user is allowed: an existing membership row is reported as
      // DuplicateUserName.
      if (manager.ExecuteScalar("SELECT UserId FROM webpages_Membership WHERE UserId = {0}UserId", DbProviderCommands.P("UserId", DbType.Int32, userId)) != null)
        throw new MembershipCreateUserException(MembershipCreateStatus.DuplicateUserName);

      // Without confirmation the token is null and IsConfirmed is stored as true, so the account
      // can sign in at once.
      string token = requireConfirmationToken ? GenerateToken() : null;
      DateTime now = DateTime.UtcNow;
      // PasswordSalt is written empty because the salt is embedded in the value HashPassword
      // returns. The failure count starts at 0, and both dates share one UTC time.
      manager.ExecuteNonQuery("INSERT INTO webpages_Membership (UserId, CreateDate, ConfirmationToken, IsConfirmed, Password, PasswordChangedDate, "
        + "PasswordSalt, PswdFailuresSinceLastSuccess) VALUES ({0}UserId, {0}CreateDate, {0}ConfirmationToken, {0}IsConfirmed, {0}Password, "
        + "{0}PasswordChangedDate, {0}PasswordSalt, {0}Failures)",
        DbProviderCommands.P("UserId", DbType.Int32, userId),
        DbProviderCommands.P("CreateDate", DbType.DateTime, now),
        DbProviderCommands.P("ConfirmationToken", DbType.String, token),
        DbProviderCommands.P("IsConfirmed", DbType.Boolean, !requireConfirmationToken),
        DbProviderCommands.P("Password", DbType.String, HashPassword(password)),
        DbProviderCommands.P("PasswordChangedDate", DbType.DateTime, now),
        DbProviderCommands.P("PasswordSalt", DbType.String, string.Empty),
        DbProviderCommands.P("Failures", DbType.Int32, 0));
      return token;
    }

    public virtual bool ConfirmAccount(string accountConfirmationToken)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // The token alone selects the account; no user name is involved.
        object userId = manager.ExecuteScalar("SELECT UserId FROM webpages_Membership WHERE ConfirmationToken = {0}Token",
          DbProviderCommands.P("Token", DbType.String, accountConfirmationToken));
        return userId != null && Confirm(manager, Convert.ToInt32(userId));
      }
    }

    public virtual bool ConfirmAccount(string userName, string accountConfirmationToken)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // An unknown user gives id -1, which matches no row, so the method returns false.
        int userId = GetUserId(manager, userName);
        object token = manager.ExecuteScalar("SELECT ConfirmationToken FROM webpages_Membership WHERE UserId = {0}UserId",
          DbProviderCommands.P("UserId", DbType.Int32, userId));
        // The stored token is trimmed, then compared exactly and case-sensitively, before the
        // account is confirmed.
        return token != null && Convert.ToString(token).TrimEnd() == accountConfirmationToken && Confirm(manager, userId);
      }
    }

    private static bool Confirm(DbDatabaseManager manager, int userId)
    {
      // Returns true when the UPDATE reports at least one affected row.
      return manager.ExecuteNonQuery("UPDATE webpages_Membership SET IsConfirmed = {0}IsConfirmed WHERE UserId = {0}UserId",
        DbProviderCommands.P("IsConfirmed", DbType.Boolean, true),
        DbProviderCommands.P("UserId", DbType.Int32, userId)) > 0;
    }

    public virtual bool IsConfirmed(string userName)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        object value = manager.ExecuteScalar("SELECT IsConfirmed FROM webpages_Membership WHERE UserId = {0}UserId",
          DbProviderCommands.P("UserId", DbType.Int32, GetUserId(manager, userName)));
        // An account that does not exist, including one for an unknown user (id -1), reads as not
        // confirmed.
        return value != null && Convert.ToBoolean(value);
      }
    }

    /// <summary>
    /// Removes the account but keeps the user row.
    /// </summary>
    public virtual bool DeleteAccount(string userName)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        int userId = GetUserId(manager, userName);
        // The && skips the DELETE for an unknown user. OAuth links for the user are left in place.
        return userId != -1 && manager.ExecuteNonQuery("DELETE FROM webpages_Membership WHERE UserId = {0}UserId",
          DbProviderCommands.P("UserId", DbType.Int32, userId)) > 0;
      }
    }

    /// <summary>
    /// An unexpired token is reused; otherwise a new one is stored with its expiry time. Only
    /// confirmed accounts get a token.
    /// </summary>
    public virtual string GeneratePasswordResetToken(string userName, int tokenExpirationInMinutesFromNow)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        int userId = GetUserId(manager, userName);
        DbProviderParameter id = DbProviderCommands.P("UserId", DbType.Int32, userId);
        string token = null;
        bool confirmed = false;
        DateTime expires = DateTime.MinValue;
        bool found = false;
        using (DbDataReader reader = manager.ExecuteReader(
          "SELECT PasswordVerificationToken, PswdVerificationTokenExpDate, IsConfirmed FROM webpages_Membership WHERE UserId = {0}UserId", id))
        {
          if (reader.Read())
          {
            found = true;
            token = manager.Commands.ReadString(reader, 0);
            expires = manager.Commands.ReadDateTime(reader, 1);
            confirmed = manager.Commands.ReadBoolean(reader, 2);
          }
        }
        // An unknown user (id -1) reads no row and ends in the same exception as an unconfirmed
        // account.
        if (!found || !confirmed)
          throw new InvalidOperationException("No account exists for \"" + userName + "\".");
        // Example: a token expiring at 10:30 UTC, requested at 10:00, is returned unchanged and
        // its expiry is not extended. At 10:31 a new token replaces it.
        if (!string.IsNullOrEmpty(token) && expires > DateTime.UtcNow)
          return token;

        token = GenerateToken();
        // The expiry is now plus the given minutes in UTC, the same clock
        // GetUserIdFromPasswordResetToken compares against.
        manager.ExecuteNonQuery("UPDATE webpages_Membership SET PasswordVerificationToken = {0}Token, PswdVerificationTokenExpDate = {0}Expires WHERE UserId = {0}UserId",
          DbProviderCommands.P("Token", DbType.String, token),
          DbProviderCommands.P("Expires", DbType.DateTime, DateTime.UtcNow.AddMinutes(tokenExpirationInMinutesFromNow)),
          id);
        return token;
      }
    }

    /// <summary>
    /// -1 when no account has that unexpired token.
    /// </summary>
    public virtual int GetUserIdFromPasswordResetToken(string token)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
        return GetUserIdFromPasswordResetToken(manager, token);
    }

    private static int GetUserIdFromPasswordResetToken(DbDatabaseManager manager, string token)
    {
      // Expiry is checked in the query itself, and the comparison is strict: a token expiring at
      // 10:30 still works at 10:29 but not at 10:30.
      object value = manager.ExecuteScalar("SELECT UserId FROM webpages_Membership WHERE PasswordVerificationToken = {0}Token AND PswdVerificationTokenExpDate > {0}Now",
        DbProviderCommands.P("Token", DbType.String, token),
        DbProviderCommands.P("Now", DbType.DateTime, DateTime.UtcNow));
      return value == null ? -1 : Convert.ToInt32(value);
    }

    /// <summary>
    /// Sets the new password and clears the token, which can then not be used again.
    /// </summary>
    public virtual bool ResetPasswordWithToken(string token, string newPassword)
    {
      VerifyInitialized();
      if (string.IsNullOrEmpty(newPassword))
        throw new ArgumentException("The new password must not be empty.", "newPassword");
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        // An unknown or expired token returns false without touching any row.
        int userId = GetUserIdFromPasswordResetToken(manager, token);
        if (userId == -1)
          return false;
        SetPassword(manager, userId, newPassword);
        // The token is cleared after the password is set, so a second use of the token finds no
        // row and returns false.
        manager.ExecuteNonQuery("UPDATE webpages_Membership SET PasswordVerificationToken = NULL, PswdVerificationTokenExpDate = NULL WHERE UserId = {0}UserId",
          DbProviderCommands.P("UserId", DbType.Int32, userId));
        return true;
      }
    }

    private static void SetPassword(DbDatabaseManager manager, int userId, string newPassword)
    {
      // Every password change also stamps PasswordChangedDate and resets to zero the failure count
      // that CheckPassword keeps.
      manager.ExecuteNonQuery("UPDATE webpages_Membership SET Password = {0}Password, PasswordChangedDate = {0}Now, PswdFailuresSinceLastSuccess = {0}Failures WHERE UserId = {0}UserId",
        DbProviderCommands.P("Password", DbType.String, HashPassword(newPassword)),
        DbProviderCommands.P("Now", DbType.DateTime, DateTime.UtcNow),
        DbProviderCommands.P("Failures", DbType.Int32, 0),
        DbProviderCommands.P("UserId", DbType.Int32, userId));
    }

    #endregion

    #region OAuth accounts

    /// <summary>
    /// Links the provider's user id to the local user, replacing an earlier link of that id.
    /// </summary>
    public virtual void CreateOrUpdateOAuthAccount(string provider, string providerUserId, string userName)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        int userId = GetUserId(manager, userName);
        // An unknown local user throws rather than creating a link to id -1.
        if (userId == -1)
          throw new MembershipCreateUserException(MembershipCreateStatus.InvalidUserName);
        // Deleting before inserting makes this an upsert: a provider and providerUserId pair that
        // pointed at another user now points at this one.
        DeleteOAuthAccount(manager, provider, providerUserId);
        manager.ExecuteNonQuery("INSERT INTO webpages_OAuthMembership (Provider, ProviderUserId, UserId) VALUES ({0}Provider, {0}ProviderUserId, {0}UserId)",
          DbProviderCommands.P("Provider", DbType.String, provider),
          DbProviderCommands.P("ProviderUserId", DbType.String, providerUserId),
          DbProviderCommands.P("UserId", DbType.Int32, userId));
      }
    }

    /// <summary>
    /// -1 when the provider's user id is not linked.
    /// </summary>
    public virtual int GetUserIdFromOAuth(string provider, string providerUserId)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        object value = manager.ExecuteScalar("SELECT UserId FROM webpages_OAuthMembership WHERE Provider = {0}Provider AND ProviderUserId = {0}ProviderUserId",
          DbProviderCommands.P("Provider", DbType.String, provider),
          DbProviderCommands.P("ProviderUserId", DbType.String, providerUserId));
        return value == null ? -1 : Convert.ToInt32(value);
      }
    }

    public virtual void DeleteOAuthAccount(string provider, string providerUserId)
    {
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
        DeleteOAuthAccount(manager, provider, providerUserId);
    }

    private static void DeleteOAuthAccount(DbDatabaseManager manager, string provider, string providerUserId)
    {
      // Deleting a link that does not exist affects no rows and raises no error.
      manager.ExecuteNonQuery("DELETE FROM webpages_OAuthMembership WHERE Provider = {0}Provider AND ProviderUserId = {0}ProviderUserId",
        DbProviderCommands.P("Provider", DbType.String, provider),
        DbProviderCommands.P("ProviderUserId", DbType.String, providerUserId));
    }

    #endregion

    #region MembershipProvider

    /// <summary>
    /// Only confirmed accounts validate; a wrong password counts a failure and a right one clears
    /// the count.
    /// </summary>
    public override bool ValidateUser(string username, string password)
    {
      // Before initialization a configured previous provider answers; without one,
      // VerifyInitialized throws.
      if (!InitializeCalled && previousProvider != null)
        return previousProvider.ValidateUser(username, password);
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        int userId = GetUserId(manager, username);
        if (userId == -1)
          return false;
        // confirmedOnly is true, so an unconfirmed account fails validation even with the right
        // password.
        return CheckPassword(manager, userId, password, true);
      }
    }

    private static bool CheckPassword(DbDatabaseManager manager, int userId, string password, bool confirmedOnly)
    {
      string hash = null;
      bool confirmed = false;
      DbProviderParameter id = DbProviderCommands.P("UserId", DbType.Int32, userId);
      // The hash and the flag are read, and the reader is disposed, before any UPDATE runs on the
      // same connection.
      using (DbDataReader reader = manager.ExecuteReader("SELECT Password, IsConfirmed FROM webpages_Membership WHERE UserId = {0}UserId", id))
      {
        if (!reader.Read())
          return false;
        hash = manager.Commands.ReadString(reader, 0);
        confirmed = manager.Commands.ReadBoolean(reader, 1);
      }
      // An unconfirmed account returns here before the password is checked, so no failure is
      // counted.
      if (confirmedOnly && !confirmed)
        return false;

      // A success resets the count to zero, and a failure adds one and stamps
      // LastPasswordFailureDate. For example, two wrong tries and then a right one move the count
      // 0, 1, 2, 0.
      if (VerifyHashedPassword(hash, password))
      {
        manager.ExecuteNonQuery("UPDATE webpages_Membership SET PswdFailuresSinceLastSuccess = {0}Failures WHERE UserId = {0}UserId",
          DbProviderCommands.P("Failures", DbType.Int32, 0), id);
        return true;
      }
      manager.ExecuteNonQuery("UPDATE webpages_Membership SET PswdFailuresSinceLastSuccess = PswdFailuresSinceLastSuccess + 1, "
        + "LastPasswordFailureDate = {0}Now WHERE UserId = {0}UserId",
        DbProviderCommands.P("Now", DbType.DateTime, DateTime.UtcNow), id);
      return false;
    }

    public override bool ChangePassword(string username, string oldPassword, string newPassword)
    {
      if (!InitializeCalled && previousProvider != null)
        return previousProvider.ChangePassword(username, oldPassword, newPassword);
      VerifyInitialized();
      if (string.IsNullOrEmpty(newPassword))
        throw new ArgumentException("The new password must not be empty.", "newPassword");
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        int userId = GetUserId(manager, username);
        // confirmedOnly is false, so unconfirmed accounts can change their password. A wrong old
        // password still counts as a failure.
        if (userId == -1 || !CheckPassword(manager, userId, oldPassword, false))
          return false;
        SetPassword(manager, userId, newPassword);
        return true;
      }
    }

    /// <summary>
    /// Removes the user row together with its account and OAuth links.
    /// </summary>
    public override bool DeleteUser(string username, bool deleteAllRelatedData)
    {
      if (!InitializeCalled && previousProvider != null)
        return previousProvider.DeleteUser(username, deleteAllRelatedData);
      VerifyInitialized();
      using (DbDatabaseManager manager = CreateDatabaseManager())
      {
        int userId = GetUserId(manager, username);
        if (userId == -1)
          return false;
        DbProviderParameter id = DbProviderCommands.P("UserId", DbType.Int32, userId);
        // Without deleteAllRelatedData only the user row is deleted; with it, the account and the
        // OAuth links are deleted first.
        if (deleteAllRelatedData)
        {
          manager.ExecuteNonQuery("DELETE FROM webpages_Membership WHERE UserId = {0}UserId", id);
          manager.ExecuteNonQuery("DELETE FROM webpages_OAuthMembership WHERE UserId = {0}UserId", id);
        }
        return manager.ExecuteNonQuery("DELETE FROM " + UserTableName + " WHERE " + UserIdColumn + " = {0}UserId", id) > 0;
      }
    }

    /// <summary>
    /// Any user of the user table is found, with or without an account.
    /// </summary>
    public override MembershipUser GetUser(string username, bool userIsOnline)
    {
      if (!InitializeCalled && previousProvider != null)
        return previousProvider.GetUser(username, userIsOnline);
      // GetUserId and GetUserNameFromId each open their own manager. Reading the name back gives
      // the returned user the stored spelling, trimmed, rather than the one asked for.
      int userId = GetUserId(username);
      if (userId == -1)
        return null;
      // Only the name and id are real. Email, question and comment are null, approved is true,
      // locked out is false, and every date is DateTime.MinValue.
      return new MembershipUser(Name, GetUserNameFromId(userId), userId, null, null, null, true, false,
        DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
    }

    public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
    {
      if (!InitializeCalled && previousProvider != null)
        return previousProvider.GetUser(providerUserKey, userIsOnline);
      VerifyInitialized();
      // The key must convert to an int. The user is then rebuilt through the name lookup.
      string userName = GetUserNameFromId(Convert.ToInt32(providerUserKey));
      return userName == null ? null : GetUser(userName, userIsOnline);
    }

    public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer,
      bool isApproved, object providerUserKey, out MembershipCreateStatus status)
    {
      if (!InitializeCalled && previousProvider != null)
        return previousProvider.CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, providerUserKey, out status);
      // Once initialized, accounts can be created only through CreateUserAndAccount or
      // CreateAccount.
      throw new NotSupportedException();
    }

    /// <summary>
    /// These throw in every state, even before initialization, because they do not delegate to
    /// previousProvider.
    /// </summary>
    public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
    public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
    public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
    public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
    public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
    public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
    public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
    public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }

    #endregion

    #region Hashing

    /// <summary>
    /// A zero version byte, a 16-byte salt and a 32-byte PBKDF2 subkey (1000 iterations), in base64.
    /// </summary>
    private static string HashPassword(string password)
    {
      // Given a salt size, Rfc2898DeriveBytes draws a random 16-byte salt. result[0] stays 0 as
      // the version marker, bytes 1 to 16 hold the salt and bytes 17 to 48 the subkey, which is 49
      // bytes, or 68 base64 characters.
      using (Rfc2898DeriveBytes bytes = new Rfc2898DeriveBytes(password, 16, 1000))
      {
        byte[] result = new byte[49];
        Buffer.BlockCopy(bytes.Salt, 0, result, 1, 16);
        Buffer.BlockCopy(bytes.GetBytes(32), 0, result, 17, 32);
        return Convert.ToBase64String(result);
      }
    }

    private static bool VerifyHashedPassword(string hashedPassword, string password)
    {
      if (string.IsNullOrEmpty(hashedPassword) || password == null)
        return false;
      // A stored value that is not valid base64 makes FromBase64String throw instead of returning
      // false.
      byte[] stored = Convert.FromBase64String(hashedPassword);
      // Anything not in the 49-byte, version-0 layout written by HashPassword is rejected.
      if (stored.Length != 49 || stored[0] != 0)
        return false;
      byte[] salt = new byte[16];
      Buffer.BlockCopy(stored, 1, salt, 0, 16);
      using (Rfc2898DeriveBytes bytes = new Rfc2898DeriveBytes(password, salt, 1000))
      {
        byte[] subkey = bytes.GetBytes(32);
        // All 32 bytes are compared and their differences ORed together, so the loop runs the same
        // number of steps wherever the first mismatch occurs.
        int diff = 0;
        for (int i = 0; i < 32; i++)
          diff |= subkey[i] ^ stored[17 + i];
        return diff == 0;
      }
    }

    private static string GenerateToken()
    {
      // The 16 random bytes become 32 lowercase hex characters: BitConverter writes dash-separated
      // uppercase pairs, the dashes are removed and the letters lowered.
      byte[] buffer = new byte[16];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        rng.GetBytes(buffer);
      return BitConverter.ToString(buffer).Replace("-", "").ToLowerInvariant();
    }

    #endregion

    #region Virtual \abstract members

    /// <summary>
    /// The field of the GetColumns result that CreateMemvershipTables reads as each column's name.
    /// </summary>
    protected abstract string ColumnName { get; }
    /// <summary>
    /// Called once per public operation; the caller disposes the result, which closes its
    /// connection.
    /// </summary>
    protected abstract DbDatabaseManager CreateDatabaseManager();
    /// <summary>
    /// Maps the CLR type of each non-null extra value in CreateUserAndAccount to the DbType of its
    /// parameter.
    /// </summary>
    protected abstract DbType GetColumnType(Type type);
    /// <summary>
    /// CREATE statements that CreateTableIfNeeded runs only when the matching table is not found.
    /// </summary>
    protected abstract string UserTableSql { get; }
    protected abstract string MembershipTableSql { get; }
    protected abstract string OAuthMembershipTableSql { get; }

    #endregion
  }
}
