/*
 * ASP.NET membership provider over aspnet_Users and aspnet_Membership. Passwords and password
 * answers are kept in the configured format (clear, salted hash or machine-key encryption); failed
 * password and answer attempts are counted within the attempt window and lock the user out when
 * they reach the limit. Subclasses supply parameter naming, typing and field reading.
 */
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Security;

namespace Devart.Common.Web.Providers
{
  public abstract class DbMembershipProvider : MembershipProvider
  {
    /// <summary>
    /// The column order is the one that ReadUser reads by index, from 0 for UserId to 11 for
    /// LastLockoutDate. Callers append " AND ..." conditions after the application filter. The join
    /// means only users with a membership row are returned.
    /// </summary>
    private const string SelectUserColumns = "SELECT u.UserId, u.UserName, m.Email, m.PasswordQuestion, m.UserComment, m.IsApproved, m.IsLockedOut, "
      + "m.CreateDate, m.LastLoginDate, u.LastActivityDate, m.LastPasswordChangedDate, m.LastLockoutDate "
      + "FROM aspnet_Users u, aspnet_Membership m WHERE u.UserId = m.UserId AND u.ApplicationName = {0}ApplicationName";

    // DB2 TIMESTAMP and PostgreSQL both hold this date; it stands for "never" in the date columns.
    private static readonly DateTime NeverDate = new DateTime(1754, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private readonly string defaultName;
    private readonly string defaultDescription;
    /// <summary>
    /// The factory is used only by CreateConnection.
    /// </summary>
    private readonly DbProviderFactory factory;
    /// <summary>
    /// Built once in the constructor. Every statement below runs through it.
    /// </summary>
    private readonly DbProviderCommands commands;
    /// <summary>
    /// A cached copy, replaced by the UsersProvider property when the application name changes.
    /// </summary>
    private DbUsersProvider usersProvider;

    /// <summary>
    /// Set from config in Initialize. It is passed to commands.OpenConnection on every call.
    /// </summary>
    private string connectionString;
    private string applicationName;
    private bool enablePasswordRetrieval;
    private bool enablePasswordReset;
    private bool requiresQuestionAndAnswer;
    private bool requiresUniqueEmail;
    private int maxInvalidPasswordAttempts;
    private int passwordAttemptWindow;
    private int minRequiredPasswordLength;
    private int minRequiredNonalphanumericCharacters;
    private string passwordStrengthRegularExpression;
    private MembershipPasswordFormat passwordFormat;
    private string hashAlgorithmType;

    /// <summary>
    /// Only delegates to the hook methods are created here. The abstract members run later, when
    /// commands uses them, so the subclass overrides are the ones called.
    /// </summary>
    protected DbMembershipProvider(string name, string description, DbProviderFactory factory)
    {
      defaultName = name;
      defaultDescription = description;
      this.factory = factory;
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

    /// <summary>
    /// Called again each time the cached users provider's ApplicationName no longer matches this
    /// provider's.
    /// </summary>
    public abstract DbUsersProvider GetUsersProvider();

    protected abstract string GetParameterPlaceHolder();
    protected abstract string FormatParameterName(string name);
    protected abstract object ReadField(IDataReader reader, int i, DbType dbType);
    protected abstract void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value);

    #region Initialization and settings

    /// <summary>
    /// The order of steps is name and base first, then all settings, then the cross-checks, then
    /// the connection string, and last the leftover attributes. The defaults are: retrieval off,
    /// reset on, question and answer required, unique email, 5 attempts, a 10-minute window, length
    /// 7 and 1 non-alphanumeric character.
    /// </summary>
    public override void Initialize(string name, NameValueCollection config)
    {
      name = DbCorehelper.InitializeNameAndDescription(name, config, defaultName, defaultDescription);
      base.Initialize(name, config);

      applicationName = DbCorehelper.ExtractApplicationName(config);
      enablePasswordRetrieval = DbCorehelper.GetBooleanValue(config, "enablePasswordRetrieval", false);
      enablePasswordReset = DbCorehelper.GetBooleanValue(config, "enablePasswordReset", true);
      requiresQuestionAndAnswer = DbCorehelper.GetBooleanValue(config, "requiresQuestionAndAnswer", true);
      requiresUniqueEmail = DbCorehelper.GetBooleanValue(config, "requiresUniqueEmail", true);
      maxInvalidPasswordAttempts = DbCorehelper.GetIntValue(config, "maxInvalidPasswordAttempts", 5, false, 0);
      passwordAttemptWindow = DbCorehelper.GetIntValue(config, "passwordAttemptWindow", 10, false, 0);
      minRequiredPasswordLength = DbCorehelper.GetIntValue(config, "minRequiredPasswordLength", 7, true, 128);
      minRequiredNonalphanumericCharacters = DbCorehelper.GetIntValue(config, "minRequiredNonalphanumericCharacters", 1, true, 128);
      passwordStrengthRegularExpression = DbCorehelper.GetStringValue(config, "passwordStrengthRegularExpression", "").Trim();
      hashAlgorithmType = DbCorehelper.GetStringValue(config, "hashAlgorithmType", "SHA1");

      // For example, a minimum length of 7 with 8 required non-alphanumerics throws here.
      if (minRequiredNonalphanumericCharacters > minRequiredPasswordLength)
        throw new ProviderException("The minRequiredNonalphanumericCharacters can not be greater than minRequiredPasswordLength.");
      if (passwordStrengthRegularExpression.Length > 0)
      {
        try
        {
          // The Regex is built only so that a bad pattern fails at startup with a
          // ProviderException. The object itself is discarded.
          new Regex(passwordStrengthRegularExpression);
        }
        catch (ArgumentException e)
        {
          throw new ProviderException(e.Message, e);
        }
      }

      string format = DbCorehelper.GetStringValue(config, "passwordFormat", "Hashed");
      // The match is exact and case-sensitive, so "hashed" throws.
      switch (format)
      {
        case "Clear": passwordFormat = MembershipPasswordFormat.Clear; break;
        case "Hashed": passwordFormat = MembershipPasswordFormat.Hashed; break;
        case "Encrypted": passwordFormat = MembershipPasswordFormat.Encrypted; break;
        default: throw new ProviderException("Password format specified is invalid.");
      }
      // A hash cannot be turned back into the password.
      if (passwordFormat == MembershipPasswordFormat.Hashed && enablePasswordRetrieval)
        throw new ProviderException("Configured settings are invalid: Hashed passwords cannot be retrieved. Either set the password format to different type, or set supportsPasswordRetrieval to false.");

      connectionString = DbCorehelper.ExtractConnectionString(config);
      DbCorehelper.ProcessUnrecognizedAttribute(config);
    }

    public override string ApplicationName
    {
      get { return applicationName; }
      set
      {
        // Null is accepted. A name of 257 characters throws.
        if (value != null && value.Length > 256)
          throw new ProviderException("The application name is too long.");
        applicationName = value;
      }
    }

    public override bool EnablePasswordRetrieval { get { return enablePasswordRetrieval; } }
    public override bool EnablePasswordReset { get { return enablePasswordReset; } }
    public override bool RequiresQuestionAndAnswer { get { return requiresQuestionAndAnswer; } }
    public override bool RequiresUniqueEmail { get { return requiresUniqueEmail; } }
    public override int MaxInvalidPasswordAttempts { get { return maxInvalidPasswordAttempts; } }
    public override int PasswordAttemptWindow { get { return passwordAttemptWindow; } }
    public override MembershipPasswordFormat PasswordFormat { get { return passwordFormat; } }
    public override int MinRequiredPasswordLength { get { return minRequiredPasswordLength; } }
    public override int MinRequiredNonAlphanumericCharacters { get { return minRequiredNonalphanumericCharacters; } }
    public override string PasswordStrengthRegularExpression { get { return passwordStrengthRegularExpression; } }

    /// <summary>
    /// Created again when the application name has changed since the last call.
    /// </summary>
    private DbUsersProvider UsersProvider
    {
      get
      {
        // A change to ApplicationName at run time makes the next access create a provider for the
        // new name.
        if (usersProvider == null || usersProvider.ApplicationName != applicationName)
          usersProvider = GetUsersProvider();
        return usersProvider;
      }
    }

    #endregion

    #region Users

    public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer,
      bool isApproved, object providerUserKey, out MembershipCreateStatus status)
    {
      // The length and comma checks see the untrimmed name, and the name is trimmed afterwards.
      // For example, " bob " passes and is stored as "bob".
      if (string.IsNullOrEmpty(username) || username.Trim().Length == 0 || username.Length > 256 || username.IndexOf(',') >= 0)
      {
        status = MembershipCreateStatus.InvalidUserName;
        return null;
      }
      username = username.Trim();
      // Runs with isNewUser true, so ValidatingPassword handlers see a new user.
      if (!IsValidPassword(username, password, true))
      {
        status = MembershipCreateStatus.InvalidPassword;
        return null;
      }
      if (passwordQuestion != null)
        passwordQuestion = passwordQuestion.Trim();
      if (passwordAnswer != null)
        passwordAnswer = passwordAnswer.Trim();
      // && binds tighter than ||. So a question over 256 characters fails even when a question is
      // not required.
      if (requiresQuestionAndAnswer && string.IsNullOrEmpty(passwordQuestion) || passwordQuestion != null && passwordQuestion.Length > 256)
      {
        status = MembershipCreateStatus.InvalidQuestion;
        return null;
      }
      if (requiresQuestionAndAnswer && string.IsNullOrEmpty(passwordAnswer) || passwordAnswer != null && passwordAnswer.Length > 128)
      {
        status = MembershipCreateStatus.InvalidAnswer;
        return null;
      }
      if (requiresUniqueEmail && string.IsNullOrEmpty(email) || email != null && email.Length > 256)
      {
        status = MembershipCreateStatus.InvalidEmail;
        return null;
      }
      // A key that is given must be a Guid. A null key lets CreateUser pick the id.
      if (providerUserKey != null && !(providerUserKey is Guid))
      {
        status = MembershipCreateStatus.InvalidProviderUserKey;
        return null;
      }

      // A salt is made even for Clear passwords. It is stored with the row and also used for the
      // answer.
      string salt = GenerateSalt();
      string encodedPassword = EncodePassword(password, passwordFormat, salt);
      // The answer is lowered before encoding, and CheckAnswer lowers in the same way, so answers
      // compare without regard to case.
      string encodedAnswer = string.IsNullOrEmpty(passwordAnswer) ? null : EncodePassword(passwordAnswer.ToLowerInvariant(), passwordFormat, salt);
      // One timestamp is used for every date written below and for the returned user.
      DateTime now = RoundedNow();

      // Each return before Commit disposes the transaction without committing it.
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        DbUsersProvider users = UsersProvider;
        // Guid.Empty means no aspnet_Users row has that name.
        Guid userId = users.GetUserId(connection, transaction, username);
        // A duplicate is reported only when the user row and a membership row both exist.
        if (userId != Guid.Empty && HasMembership(connection, transaction, userId))
        {
          status = MembershipCreateStatus.DuplicateUserName;
          return null;
        }
        // The email check runs inside the same transaction as the insert.
        if (requiresUniqueEmail && GetUserNameByEmail(connection, transaction, email) != null)
        {
          status = MembershipCreateStatus.DuplicateEmail;
          return null;
        }
        if (providerUserKey != null && userId != (Guid)providerUserKey)
        {
          // The check looks for any user row that already holds the supplied key.
          if (commands.ExecuteScalar(connection, transaction, "SELECT UserId FROM aspnet_Users WHERE UserId = {0}UserId",
            DbProviderCommands.P("UserId", DbType.Guid, providerUserKey)) != null)
          {
            status = MembershipCreateStatus.DuplicateProviderUserKey;
            return null;
          }
        }

        // A user row left by another provider (an anonymous profile, a role) is taken over.
        if (userId == Guid.Empty)
          userId = users.CreateUser(connection, transaction, providerUserKey != null ? (Guid)providerUserKey : Guid.Empty, username, false, now);

        // The new row starts with both counters at zero, both windows and the lockout date at
        // NeverDate, and IsLockedOut false. LastLoginDate is set to the creation time.
        commands.ExecuteNonQuery(connection, transaction,
          "INSERT INTO aspnet_Membership (UserId, Email, LoweredEmail, Password, PasswordFormat, PasswordSalt, PasswordQuestion, PasswordAnswer, "
          + "IsApproved, IsLockedOut, CreateDate, LastLoginDate, LastPasswordChangedDate, LastLockoutDate, FailedPswdAttemptCount, "
          + "FailedPswdAttemptWindowStart, FailedAnswerAttemptCount, FailedAnswerAttemptWindowStart, UserComment) VALUES ("
          + "{0}UserId, {0}Email, {0}LoweredEmail, {0}Password, {0}PasswordFormat, {0}PasswordSalt, {0}PasswordQuestion, {0}PasswordAnswer, "
          + "{0}IsApproved, {0}IsLockedOut, {0}CreateDate, {0}LastLoginDate, {0}LastPasswordChangedDate, {0}LastLockoutDate, {0}FailedPswdAttemptCount, "
          + "{0}FailedPswdAttemptWindowStart, {0}FailedAnswerAttemptCount, {0}FailedAnswerAttemptWindowStart, {0}UserComment)",
          DbProviderCommands.P("UserId", DbType.Guid, userId),
          DbProviderCommands.P("Email", DbType.String, email),
          DbProviderCommands.P("LoweredEmail", DbType.String, email == null ? null : email.ToLowerInvariant()),
          DbProviderCommands.P("Password", DbType.String, encodedPassword),
          DbProviderCommands.P("PasswordFormat", DbType.Int32, (int)passwordFormat),
          DbProviderCommands.P("PasswordSalt", DbType.String, salt),
          DbProviderCommands.P("PasswordQuestion", DbType.String, passwordQuestion),
          DbProviderCommands.P("PasswordAnswer", DbType.String, encodedAnswer),
          DbProviderCommands.P("IsApproved", DbType.Boolean, isApproved),
          DbProviderCommands.P("IsLockedOut", DbType.Boolean, false),
          DbProviderCommands.P("CreateDate", DbType.DateTime, now),
          DbProviderCommands.P("LastLoginDate", DbType.DateTime, now),
          DbProviderCommands.P("LastPasswordChangedDate", DbType.DateTime, now),
          DbProviderCommands.P("LastLockoutDate", DbType.DateTime, NeverDate),
          DbProviderCommands.P("FailedPswdAttemptCount", DbType.Int32, 0),
          DbProviderCommands.P("FailedPswdAttemptWindowStart", DbType.DateTime, NeverDate),
          DbProviderCommands.P("FailedAnswerAttemptCount", DbType.Int32, 0),
          DbProviderCommands.P("FailedAnswerAttemptWindowStart", DbType.DateTime, NeverDate),
          DbProviderCommands.P("UserComment", DbType.String, null));

        // The commit comes only after both the user row and the membership row are written.
        transaction.Commit();
        status = MembershipCreateStatus.Success;
        // The user is built from the values in hand, not read back. The comment is null and the
        // dates are converted to local time.
        return new MembershipUser(Name, username, userId, email, passwordQuestion, null, isApproved, false,
          ToLocal(now), ToLocal(now), ToLocal(now), ToLocal(now), ToLocal(NeverDate));
      }
    }

    public override MembershipUser GetUser(string username, bool userIsOnline)
    {
      if (string.IsNullOrEmpty(username))
        throw new ArgumentException("The parameter 'username' must not be empty.", "username");
      // The trimmed, lowered name is compared with the LoweredUserName column.
      return GetUser(SelectUserColumns + " AND u.LoweredUserName = {0}Key", DbProviderCommands.P("Key", DbType.String, username.Trim().ToLowerInvariant()), userIsOnline);
    }

    public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
    {
      if (providerUserKey == null)
        throw new ArgumentNullException("providerUserKey");
      if (!(providerUserKey is Guid))
        throw new ArgumentException("The provider user key supplied is invalid. It must be of type System.Guid.", "providerUserKey");
      // The key is bound as a Guid parameter against aspnet_Users.UserId.
      return GetUser(SelectUserColumns + " AND u.UserId = {0}Key", DbProviderCommands.P("Key", DbType.Guid, providerUserKey), userIsOnline);
    }

    /// <summary>
    /// With userIsOnline the user's last activity date is set to now before the row is returned.
    /// </summary>
    private MembershipUser GetUser(string sql, DbProviderParameter key, bool userIsOnline)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
      {
        MembershipUser user = null;
        // ApplicationName is the first parameter because SelectUserColumns always needs it. Only
        // the first row is read.
        using (DbDataReader reader = commands.ExecuteReader(connection, null, sql, DbProviderCommands.P("ApplicationName", DbType.String, applicationName), key))
        {
          if (reader.Read())
            user = ReadUser(reader);
        }
        // The activity date is written outside any transaction, after the reader is closed.
        if (user != null && userIsOnline)
        {
          DateTime now = RoundedNow();
          UsersProvider.UpdateLastActivityDate(connection, null, (Guid)user.ProviderUserKey, now);
          user.LastActivityDate = ToLocal(now);
        }
        return user;
      }
    }

    public override string GetUserNameByEmail(string email)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return GetUserNameByEmail(connection, null, email);
    }

    private string GetUserNameByEmail(DbConnection connection, DbTransaction transaction, string email)
    {
      // A null email is matched with IS NULL, because "= NULL" would match no row in SQL.
      string sql = "SELECT u.UserName FROM aspnet_Users u, aspnet_Membership m WHERE u.UserId = m.UserId AND u.ApplicationName = {0}ApplicationName AND "
        + (email == null ? "m.LoweredEmail IS NULL" : "m.LoweredEmail = {0}LoweredEmail");
      object value = email == null
        ? commands.ExecuteScalar(connection, transaction, sql, DbProviderCommands.P("ApplicationName", DbType.String, applicationName))
        : commands.ExecuteScalar(connection, transaction, sql, DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
            DbProviderCommands.P("LoweredEmail", DbType.String, email.ToLowerInvariant()));
      // Trailing spaces are removed from the returned name.
      return value == null ? null : Convert.ToString(value).TrimEnd();
    }

    public override void UpdateUser(MembershipUser user)
    {
      if (user == null)
        throw new ArgumentNullException("user");

      using (DbConnection connection = commands.OpenConnection(connectionString))
      {
        Guid userId = UsersProvider.GetUserId(connection, null, user.UserName);
        // The user needs both a user row and a membership row.
        if (userId == Guid.Empty || !HasMembership(connection, null, userId))
          throw new ProviderException("The user was not found.");
        if (requiresUniqueEmail)
        {
          string owner = GetUserNameByEmail(connection, null, user.Email);
          // The owner's name is compared without regard to case, so a user may keep their own
          // email.
          if (owner != null && !string.Equals(owner, user.UserName, StringComparison.OrdinalIgnoreCase))
            throw new ProviderException("The E-mail supplied is invalid.");
        }

        // Only email, comment, approval and last login change. Password, question and lockout
        // state stay as they were. The dates are converted to UTC before storing.
        commands.ExecuteNonQuery(connection, null,
          "UPDATE aspnet_Membership SET Email = {0}Email, LoweredEmail = {0}LoweredEmail, UserComment = {0}UserComment, IsApproved = {0}IsApproved, "
          + "LastLoginDate = {0}LastLoginDate WHERE UserId = {0}UserId",
          DbProviderCommands.P("Email", DbType.String, user.Email),
          DbProviderCommands.P("LoweredEmail", DbType.String, user.Email == null ? null : user.Email.ToLowerInvariant()),
          DbProviderCommands.P("UserComment", DbType.String, user.Comment),
          DbProviderCommands.P("IsApproved", DbType.Boolean, user.IsApproved),
          DbProviderCommands.P("LastLoginDate", DbType.DateTime, user.LastLoginDate.ToUniversalTime()),
          DbProviderCommands.P("UserId", DbType.Guid, userId));
        // The last activity date lives in aspnet_Users, so it goes through the users provider.
        UsersProvider.UpdateLastActivityDate(connection, null, userId, user.LastActivityDate.ToUniversalTime());
      }
    }

    /// <summary>
    /// Without deleteAllRelatedData only the membership row goes; the shared user row and the
    /// user's roles and profile stay.
    /// </summary>
    public override bool DeleteUser(string username, bool deleteAllRelatedData)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbTransaction transaction = connection.BeginTransaction())
      {
        Guid userId = UsersProvider.GetUserId(connection, transaction, username);
        // An unknown name returns false and leaves the transaction uncommitted.
        if (userId == Guid.Empty)
          return false;

        int count;
        if (deleteAllRelatedData)
          count = UsersProvider.DeleteUser(connection, transaction, userId);
        else
          count = commands.ExecuteNonQuery(connection, transaction, "DELETE FROM aspnet_Membership WHERE UserId = {0}UserId",
            DbProviderCommands.P("UserId", DbType.Guid, userId));
        transaction.Commit();
        return count > 0;
      }
    }

    public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
    {
      // A null condition adds no filter, so every membership user of the application is counted
      // and paged.
      return FindUsers(null, null, pageIndex, pageSize, out totalRecords);
    }

    public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      // usernameToMatch must not be null, since it is lowered directly. Any wildcards come from
      // the caller.
      return FindUsers("u.LoweredUserName LIKE {0}Pattern", usernameToMatch.ToLowerInvariant(), pageIndex, pageSize, out totalRecords);
    }

    public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      if (emailToMatch == null)
        return FindUsers("m.LoweredEmail IS NULL", null, pageIndex, pageSize, out totalRecords);
      return FindUsers("m.LoweredEmail LIKE {0}Pattern", emailToMatch.ToLowerInvariant(), pageIndex, pageSize, out totalRecords);
    }

    /// <summary>
    /// Counts the matching users, then reads them in user name order and keeps the rows of the
    /// requested page only.
    /// </summary>
    private MembershipUserCollection FindUsers(string condition, string pattern, int pageIndex, int pageSize, out int totalRecords)
    {
      if (pageIndex < 0)
        throw new ArgumentException("The pageIndex must be greater than or equal to zero.", "pageIndex");
      if (pageSize < 1)
        throw new ArgumentException("The pageSize must be greater than zero.", "pageSize");
      // The calculation is done in long so that it cannot overflow. For example, pageIndex 2 and
      // pageSize 10 give 2*10+10-1 = 29, so rows 20 to 29 are kept.
      long upperBound = (long)pageIndex * pageSize + pageSize - 1;
      if (upperBound > int.MaxValue)
        throw new ArgumentException("The combination of pageIndex and pageSize cannot exceed the maximum value of System.Int32.", "pageIndex and pageSize");

      string where = condition == null ? "" : " AND " + condition;
      DbProviderParameter appName = DbProviderCommands.P("ApplicationName", DbType.String, applicationName);
      DbProviderParameter patternParameter = DbProviderCommands.P("Pattern", DbType.String, pattern);
      // The pattern parameter is added only when the condition uses it. The same array serves both
      // the count and the select.
      DbProviderParameter[] parameters = condition != null && pattern != null ? new[] { appName, patternParameter } : new[] { appName };
      MembershipUserCollection users = new MembershipUserCollection();

      using (DbConnection connection = commands.OpenConnection(connectionString))
      {
        // totalRecords counts every match, not only the rows of this page.
        totalRecords = Convert.ToInt32(commands.ExecuteScalar(connection, null,
          "SELECT COUNT(*) FROM aspnet_Users u, aspnet_Membership m WHERE u.UserId = m.UserId AND u.ApplicationName = {0}ApplicationName" + where, parameters));

        long first = (long)pageIndex * pageSize;
        using (DbDataReader reader = commands.ExecuteReader(connection, null, SelectUserColumns + where + " ORDER BY u.LoweredUserName", parameters))
        {
          // Reading stops after upperBound or at the end of the rows. Rows before first are read
          // and skipped.
          for (long row = 0; row <= upperBound && reader.Read(); row++)
            if (row >= first)
              users.Add(ReadUser(reader));
        }
      }
      return users;
    }

    public override int GetNumberOfUsersOnline()
    {
      // The window is Membership.UserIsOnlineTimeWindow minutes back from an unrounded UTC now. It
      // is compared with LastActivityDate, which is stored in UTC.
      DateTime since = DateTime.UtcNow.AddMinutes(-Membership.UserIsOnlineTimeWindow);
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return Convert.ToInt32(commands.ExecuteScalar(connection, null,
          "SELECT COUNT(*) FROM aspnet_Users u, aspnet_Membership m WHERE u.UserId = m.UserId AND u.ApplicationName = {0}ApplicationName AND u.LastActivityDate > {0}Since",
          DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
          DbProviderCommands.P("Since", DbType.DateTime, since)));
    }

    public override bool UnlockUser(string userName)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
      {
        Guid userId = UsersProvider.GetUserId(connection, null, userName);
        if (userId == Guid.Empty)
          return false;
        // Clears the lock and resets both counters and both windows to NeverDate. A user with no
        // membership row updates nothing and returns false.
        return commands.ExecuteNonQuery(connection, null,
          "UPDATE aspnet_Membership SET IsLockedOut = {0}IsLockedOut, LastLockoutDate = {0}Never, FailedPswdAttemptCount = 0, "
          + "FailedPswdAttemptWindowStart = {0}Never, FailedAnswerAttemptCount = 0, FailedAnswerAttemptWindowStart = {0}Never WHERE UserId = {0}UserId",
          DbProviderCommands.P("IsLockedOut", DbType.Boolean, false),
          DbProviderCommands.P("Never", DbType.DateTime, NeverDate),
          DbProviderCommands.P("UserId", DbType.Guid, userId)) > 0;
      }
    }

    #endregion

    #region Passwords

    public override bool ValidateUser(string username, string password)
    {
      // An empty name or password returns false without counting a failure.
      if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
        return false;
      // updateLastLogin is true, so a success also sets the login and activity dates.
      return CheckPassword(username.Trim(), password, true);
    }

    public override bool ChangePassword(string username, string oldPassword, string newPassword)
    {
      // A wrong old password is counted toward lockout by CheckPassword, but the last login date
      // is not updated.
      if (!CheckPassword(username, oldPassword, false))
        return false;
      // An invalid new password throws only after the old one has been accepted.
      if (!IsValidPassword(username, newPassword, false))
        throw new ArgumentException("The new password is invalid.", "newPassword");

      PasswordRecord record = GetPasswordRecord(username);
      // The stored format and salt are reused, so a user created as Clear stays Clear even when
      // the configuration is now Hashed.
      string encoded = EncodePassword(newPassword, (MembershipPasswordFormat)record.Format, record.Salt);
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return commands.ExecuteNonQuery(connection, null,
          "UPDATE aspnet_Membership SET Password = {0}Password, LastPasswordChangedDate = {0}Now WHERE UserId = {0}UserId",
          DbProviderCommands.P("Password", DbType.String, encoded),
          DbProviderCommands.P("Now", DbType.DateTime, RoundedNow()),
          DbProviderCommands.P("UserId", DbType.Guid, record.UserId)) > 0;
    }

    public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
    {
      if (!CheckPassword(username, password, false))
        return false;
      // The answer is trimmed, but the question is stored as given.
      if (newPasswordAnswer != null)
        newPasswordAnswer = newPasswordAnswer.Trim();
      if (requiresQuestionAndAnswer && (string.IsNullOrEmpty(newPasswordQuestion) || string.IsNullOrEmpty(newPasswordAnswer)))
        throw new ArgumentException("The password question and answer are required.");

      PasswordRecord record = GetPasswordRecord(username);
      // Like at creation, the answer is lowered and encoded with the user's stored format and
      // salt.
      string encodedAnswer = string.IsNullOrEmpty(newPasswordAnswer) ? null
        : EncodePassword(newPasswordAnswer.ToLowerInvariant(), (MembershipPasswordFormat)record.Format, record.Salt);
      using (DbConnection connection = commands.OpenConnection(connectionString))
        return commands.ExecuteNonQuery(connection, null,
          "UPDATE aspnet_Membership SET PasswordQuestion = {0}PasswordQuestion, PasswordAnswer = {0}PasswordAnswer WHERE UserId = {0}UserId",
          DbProviderCommands.P("PasswordQuestion", DbType.String, newPasswordQuestion),
          DbProviderCommands.P("PasswordAnswer", DbType.String, encodedAnswer),
          DbProviderCommands.P("UserId", DbType.Guid, record.UserId)) > 0;
    }

    public override string GetPassword(string username, string answer)
    {
      // The checks run in order: retrieval is enabled, the user exists, the password is not
      // hashed, the answer is correct (with lockout), and only then is the password decoded.
      if (!enablePasswordRetrieval)
        throw new NotSupportedException("This Membership Provider has not been configured to support password retrieval.");

      PasswordRecord record = GetPasswordRecord(username);
      if (record == null)
        throw new ProviderException("The user was not found.");
      if (record.Format == (int)MembershipPasswordFormat.Hashed)
        throw new ProviderException("Hashed passwords cannot be retrieved.");
      CheckAnswer(record, answer);
      return DecodePassword(record.Password, (MembershipPasswordFormat)record.Format);
    }

    public override string ResetPassword(string username, string answer)
    {
      if (!enablePasswordReset)
        throw new NotSupportedException("This provider is not configured to allow password resets.");

      PasswordRecord record = GetPasswordRecord(username);
      if (record == null)
        throw new ProviderException("The user was not found.");
      CheckAnswer(record, answer);

      // The length is at least 14. For example, a minimum of 7 gives 14, and a minimum of 20 gives
      // 20.
      string newPassword = Membership.GeneratePassword(Math.Max(14, minRequiredPasswordLength), minRequiredNonalphanumericCharacters);
      ValidatePasswordEventArgs args = new ValidatePasswordEventArgs(username, newPassword, false);
      OnValidatingPassword(args);
      if (args.Cancel)
        throw args.FailureInformation ?? new ProviderException("The custom password validation failed.");

      using (DbConnection connection = commands.OpenConnection(connectionString))
        commands.ExecuteNonQuery(connection, null,
          "UPDATE aspnet_Membership SET Password = {0}Password, LastPasswordChangedDate = {0}Now WHERE UserId = {0}UserId",
          DbProviderCommands.P("Password", DbType.String, EncodePassword(newPassword, (MembershipPasswordFormat)record.Format, record.Salt)),
          DbProviderCommands.P("Now", DbType.DateTime, RoundedNow()),
          DbProviderCommands.P("UserId", DbType.Guid, record.UserId));
      return newPassword;
    }

    /// <summary>
    /// A locked-out user fails; with requiresQuestionAndAnswer a wrong answer is counted and fails.
    /// </summary>
    private void CheckAnswer(PasswordRecord record, string answer)
    {
      // Being locked out throws even when question and answer are not required.
      if (record.IsLockedOut)
        throw new MembershipPasswordException("The supplied user is locked out.");
      if (!requiresQuestionAndAnswer)
        return;
      // The answer is trimmed and lowered exactly as it was when stored, so the encoded forms can
      // be compared.
      string encoded = string.IsNullOrEmpty(answer) ? null : EncodePassword(answer.Trim().ToLowerInvariant(), (MembershipPasswordFormat)record.Format, record.Salt);
      // A missing answer counts as a failure, just like a wrong one.
      if (encoded == null || !ComparePassword(encoded, record.Answer, (MembershipPasswordFormat)record.Format))
      {
        // The failure is recorded before the exception leaves.
        UpdateFailureCount(record, false);
        throw new MembershipPasswordException("The password-answer supplied is wrong.");
      }
    }

    /// <summary>
    /// A successful check clears the failure counters (and with updateLastLogin sets the login and
    /// activity dates); a failed one is counted toward the lockout.
    /// </summary>
    private bool CheckPassword(string username, string password, bool updateLastLogin)
    {
      PasswordRecord record = GetPasswordRecord(username);
      // An unknown or locked-out user fails without any failure being counted.
      if (record == null || record.IsLockedOut)
        return false;

      string encoded = EncodePassword(password, (MembershipPasswordFormat)record.Format, record.Salt);
      // A wrong password is counted even for an unapproved user.
      if (!ComparePassword(encoded, record.Password, (MembershipPasswordFormat)record.Format))
      {
        UpdateFailureCount(record, true);
        return false;
      }
      // A correct password of an unapproved user fails, and the counters are left as they are.
      if (!record.IsApproved)
        return false;

      DateTime now = RoundedNow();
      using (DbConnection connection = commands.OpenConnection(connectionString))
      {
        // The counters are reset only when one of them is nonzero, which saves a write after a
        // clean login.
        if (record.FailedPasswordCount > 0 || record.FailedAnswerCount > 0)
          commands.ExecuteNonQuery(connection, null,
            "UPDATE aspnet_Membership SET FailedPswdAttemptCount = 0, FailedPswdAttemptWindowStart = {0}Never, FailedAnswerAttemptCount = 0, "
            + "FailedAnswerAttemptWindowStart = {0}Never WHERE UserId = {0}UserId",
            DbProviderCommands.P("Never", DbType.DateTime, NeverDate),
            DbProviderCommands.P("UserId", DbType.Guid, record.UserId));
        if (updateLastLogin)
        {
          commands.ExecuteNonQuery(connection, null, "UPDATE aspnet_Membership SET LastLoginDate = {0}Now WHERE UserId = {0}UserId",
            DbProviderCommands.P("Now", DbType.DateTime, now),
            DbProviderCommands.P("UserId", DbType.Guid, record.UserId));
          UsersProvider.UpdateLastActivityDate(connection, null, record.UserId, now);
        }
      }
      return true;
    }

    /// <summary>
    /// A failure outside the attempt window starts a new window with a count of one; reaching
    /// maxInvalidPasswordAttempts within it locks the user out.
    /// </summary>
    private void UpdateFailureCount(PasswordRecord record, bool isPassword)
    {
      // For example, with a window of 10 and a maximum of 5: a count of 4, a window start of 12:00
      // and now 12:05 give a count of 5 and a lockout. At 12:11 the count restarts at 1 with the
      // window at 12:11.
      DateTime now = RoundedNow();
      // Works on the counts read earlier into record. They are not read again here.
      int count = isPassword ? record.FailedPasswordCount : record.FailedAnswerCount;
      DateTime windowStart = isPassword ? record.FailedPasswordWindowStart : record.FailedAnswerWindowStart;
      // A count of zero always starts a new window, whatever the stored window start is.
      if (count == 0 || now > windowStart.AddMinutes(passwordAttemptWindow))
      {
        count = 1;
        windowStart = now;
      }
      else
        count++;

      bool lockOut = count >= maxInvalidPasswordAttempts;
      // The prefix gives the column names FailedPswdAttemptCount and WindowStart, or
      // FailedAnswerAttemptCount and WindowStart.
      string prefix = isPassword ? "FailedPswdAttempt" : "FailedAnswerAttempt";
      using (DbConnection connection = commands.OpenConnection(connectionString))
        commands.ExecuteNonQuery(connection, null,
          "UPDATE aspnet_Membership SET " + prefix + "Count = {0}Count, " + prefix + "WindowStart = {0}WindowStart"
          + (lockOut ? ", IsLockedOut = {0}IsLockedOut, LastLockoutDate = {0}Now" : "") + " WHERE UserId = {0}UserId",
          lockOut
            ? new[] { DbProviderCommands.P("Count", DbType.Int32, count), DbProviderCommands.P("WindowStart", DbType.DateTime, windowStart),
                DbProviderCommands.P("IsLockedOut", DbType.Boolean, true), DbProviderCommands.P("Now", DbType.DateTime, now),
                DbProviderCommands.P("UserId", DbType.Guid, record.UserId) }
            : new[] { DbProviderCommands.P("Count", DbType.Int32, count), DbProviderCommands.P("WindowStart", DbType.DateTime, windowStart),
                DbProviderCommands.P("UserId", DbType.Guid, record.UserId) });
    }

    /// <summary>
    /// Checks length, non-alphanumeric count and the strength expression, then lets
    /// ValidatingPassword handlers cancel.
    /// </summary>
    private bool IsValidPassword(string username, string password, bool isNewUser)
    {
      // Passwords over 128 characters fail, like short ones.
      if (string.IsNullOrEmpty(password) || password.Length < minRequiredPasswordLength || password.Length > 128)
        return false;
      int nonAlphanumeric = 0;
      foreach (char c in password)
        if (!char.IsLetterOrDigit(c))
          nonAlphanumeric++;
      if (nonAlphanumeric < minRequiredNonalphanumericCharacters)
        return false;
      // Regex.IsMatch finds a match anywhere in the password unless the pattern anchors itself.
      if (passwordStrengthRegularExpression.Length > 0 && !Regex.IsMatch(password, passwordStrengthRegularExpression))
        return false;

      ValidatePasswordEventArgs args = new ValidatePasswordEventArgs(username, password, isNewUser);
      OnValidatingPassword(args);
      return !args.Cancel;
    }

    private static string GenerateSalt()
    {
      // The 16 random bytes become a 24-character Base64 string.
      byte[] buffer = new byte[16];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        rng.GetBytes(buffer);
      return Convert.ToBase64String(buffer);
    }

    /// <summary>
    /// Clear keeps the text; Hashed hashes the salt bytes followed by the UTF-16 password;
    /// Encrypted encrypts the same bytes with the machine key.
    /// </summary>
    private string EncodePassword(string password, MembershipPasswordFormat format, string salt)
    {
      if (format == MembershipPasswordFormat.Clear)
        return password;

      // The salt bytes come first, then the UTF-16 password bytes.
      byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
      byte[] saltBytes = Convert.FromBase64String(salt);
      byte[] all = new byte[saltBytes.Length + passwordBytes.Length];
      Buffer.BlockCopy(saltBytes, 0, all, 0, saltBytes.Length);
      Buffer.BlockCopy(passwordBytes, 0, all, saltBytes.Length, passwordBytes.Length);

      if (format == MembershipPasswordFormat.Encrypted)
        return Convert.ToBase64String(EncryptPassword(all));

      // HashAlgorithm.Create returns null for a name it does not know, and SHA1 is used then.
      using (HashAlgorithm algorithm = HashAlgorithm.Create(hashAlgorithmType) ?? SHA1.Create())
        return Convert.ToBase64String(algorithm.ComputeHash(all));
    }

    /// <summary>
    /// The 16 bytes that are skipped match the length of the salt that GenerateSalt makes.
    /// </summary>
    private string DecodePassword(string encoded, MembershipPasswordFormat format)
    {
      if (format == MembershipPasswordFormat.Clear)
        return encoded;
      byte[] all = DecryptPassword(Convert.FromBase64String(encoded));
      // The first 16 bytes are the salt.
      return Encoding.Unicode.GetString(all, 16, all.Length - 16);
    }

    /// <summary>
    /// Encryption uses a fresh IV, so encrypted values are compared after decryption.
    /// </summary>
    private bool ComparePassword(string encoded, string stored, MembershipPasswordFormat format)
    {
      // A null stored value, such as a user with no answer, never matches.
      if (stored == null)
        return false;
      if (format == MembershipPasswordFormat.Encrypted)
        return DecodePassword(encoded, format) == DecodePassword(stored, format);
      // Clear and Hashed values are compared as exact strings.
      return encoded == stored;
    }

    #endregion

    #region Rows

    /// <summary>
    /// The fields follow the columns that GetPasswordRecord selects. Format is kept as an int and
    /// cast to MembershipPasswordFormat where it is used.
    /// </summary>
    private sealed class PasswordRecord
    {
      public Guid UserId;
      public string Password;
      public int Format;
      public string Salt;
      public string Answer;
      public bool IsApproved;
      public bool IsLockedOut;
      public int FailedPasswordCount;
      public DateTime FailedPasswordWindowStart;
      public int FailedAnswerCount;
      public DateTime FailedAnswerWindowStart;
    }

    /// <summary>
    /// Null when the application has no membership user of that name.
    /// </summary>
    private PasswordRecord GetPasswordRecord(string username)
    {
      using (DbConnection connection = commands.OpenConnection(connectionString))
      using (DbDataReader reader = commands.ExecuteReader(connection, null,
        "SELECT m.UserId, m.Password, m.PasswordFormat, m.PasswordSalt, m.PasswordAnswer, m.IsApproved, m.IsLockedOut, m.FailedPswdAttemptCount, "
        + "m.FailedPswdAttemptWindowStart, m.FailedAnswerAttemptCount, m.FailedAnswerAttemptWindowStart "
        + "FROM aspnet_Users u, aspnet_Membership m WHERE u.UserId = m.UserId AND u.ApplicationName = {0}ApplicationName AND u.LoweredUserName = {0}LoweredUserName",
        DbProviderCommands.P("ApplicationName", DbType.String, applicationName),
        DbProviderCommands.P("LoweredUserName", DbType.String, (username ?? "").Trim().ToLowerInvariant())))
      {
        if (!reader.Read())
          return null;
        PasswordRecord record = new PasswordRecord();
        // Each index follows the position of its column in the select list above.
        record.UserId = commands.ReadGuid(reader, 0);
        record.Password = commands.ReadString(reader, 1);
        record.Format = commands.ReadInt32(reader, 2);
        record.Salt = commands.ReadString(reader, 3);
        record.Answer = commands.ReadString(reader, 4);
        record.IsApproved = commands.ReadBoolean(reader, 5);
        record.IsLockedOut = commands.ReadBoolean(reader, 6);
        record.FailedPasswordCount = commands.ReadInt32(reader, 7);
        record.FailedPasswordWindowStart = commands.ReadDateTime(reader, 8);
        record.FailedAnswerCount = commands.ReadInt32(reader, 9);
        record.FailedAnswerWindowStart = commands.ReadDateTime(reader, 10);
        return record;
      }
    }

    private bool HasMembership(DbConnection connection, DbTransaction transaction, Guid userId)
    {
      // The only question asked is whether a row exists. The value is not used.
      return commands.ExecuteScalar(connection, transaction, "SELECT UserId FROM aspnet_Membership WHERE UserId = {0}UserId",
        DbProviderCommands.P("UserId", DbType.Guid, userId)) != null;
    }

    /// <summary>
    /// Reads a row of SelectUserColumns; dates are stored in UTC and returned in local time.
    /// </summary>
    private MembershipUser ReadUser(IDataReader reader)
    {
      // The arguments follow the MembershipUser constructor order, so column 1 (the name) comes
      // before column 0 (the key). Column 9 is the last activity date from aspnet_Users.
      return new MembershipUser(Name, commands.ReadString(reader, 1), commands.ReadGuid(reader, 0), commands.ReadString(reader, 2),
        commands.ReadString(reader, 3), commands.ReadString(reader, 4), commands.ReadBoolean(reader, 5), commands.ReadBoolean(reader, 6),
        ToLocal(commands.ReadDateTime(reader, 7)), ToLocal(commands.ReadDateTime(reader, 8)), ToLocal(commands.ReadDateTime(reader, 9)),
        ToLocal(commands.ReadDateTime(reader, 10)), ToLocal(commands.ReadDateTime(reader, 11)));
    }

    /// <summary>
    /// Whole seconds, so a stored date reads back equal on servers with coarser timestamps.
    /// </summary>
    private static DateTime RoundedNow()
    {
      DateTime now = DateTime.UtcNow;
      // Ticks are cut down to a whole second. For example, 12:00:05.730 becomes 12:00:05.000, and
      // the kind stays UTC.
      return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
    }

    private static DateTime ToLocal(DateTime utc)
    {
      // SpecifyKind marks the value as UTC whatever kind the reader returned, so ToLocalTime
      // always shifts it from UTC.
      return DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
    }

    #endregion
  }
}
