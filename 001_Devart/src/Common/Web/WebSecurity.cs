using System;
using System.Web.Security;
using Devart.Common.Web.Providers;

namespace Devart.Common.Web
{
  public static class WebSecurity
  {
    static bool initialized;

    public static bool Initialized
    {
      get { return initialized; }
      private set { initialized = value; }
    }

    /// <summary>
    /// This method sets all properties of  specified membership and role providers.
    /// </summary>
    /// <param name="connectionStringName">Connection string name, that will be used.</param>
    /// <param name="userTableName">A table name containing a user's id and his username.</param>
    /// <param name="userIdColumn">A user id column name.</param>
    /// <param name="userNameColumn">A user name column name.</param>
    /// <param name="autoCreateTables">Indicates whether all of tables specified by the providers, should be automatically created.|</param>
    public static void InitializeDatabaseConnection(string connectionStringName, string userTableName, string userIdColumn, string userNameColumn, bool autoCreateTables)
    {
      InitializeDatabaseConnectionInternal(connectionStringName, userTableName, userIdColumn, userNameColumn, autoCreateTables);
    }

    /// <summary>
    /// Only providers of the DB2-aware extended types are configured; any other configured provider
    /// is skipped. Initialized is set either way.
    /// </summary>
    private static void InitializeDatabaseConnectionInternal(string connectionStringName, string userTableName, string userIdColumn, string userNameColumn, bool autoCreateTables)
    {
      DbExtendedMembershipProvider dbMemberProvider = Membership.Provider as DbExtendedMembershipProvider;
      if (dbMemberProvider != null)
        InitializeMembershipProvider(connectionStringName, dbMemberProvider, userTableName, userIdColumn, userNameColumn, autoCreateTables);

      DbExtendedRoleProvider dbRoleProvider = Roles.Provider as DbExtendedRoleProvider;
      if (dbRoleProvider != null)
        InitializeRoleProvider(connectionStringName, dbRoleProvider, userTableName, userIdColumn, userNameColumn, autoCreateTables);

      Initialized = true;
    }

    /// <summary>
    /// Throws if the provider was already initialized, so calling this twice fails.
    /// </summary>
    internal static void InitializeMembershipProvider(string connectionString, DbExtendedMembershipProvider provider, string userTableName, string userIdColumn, string userNameColumn, bool autoCreateTables)
    {
      if (provider.InitializeCalled && provider.Initialized)
        throw new InvalidOperationException("ExtendedMembershipProvider : Initialize already called");

      provider.ConnectionString = connectionString;
      provider.UserIdColumn = userIdColumn;
      provider.UserNameColumn = userNameColumn;
      provider.UserTableName = userTableName;
      // With autoCreateTables set, the user tables are created; otherwise CreateMemvershipTables
      // is called instead.
      if (autoCreateTables)
        provider.CreateUsersTables();
      else
        provider.CreateMemvershipTables();

      provider.InitializeCalled = true;
      provider.Initialized = true;
    }
    internal static void InitializeRoleProvider(string connectionString, DbExtendedRoleProvider provider, string userTableName, string userIdColumn, string userNameColumn, bool autoCreateTables)
    {
      if (provider.InitializeCalled && provider.Initialized)
        throw new InvalidOperationException("ExtendedRoleProvider : Initialize already called");

      provider.ConnectionString = connectionString;
      provider.UserTableName = userTableName;
      provider.UserIdColumn = userIdColumn;
      provider.UserNameColumn = userNameColumn;
      // Without autoCreateTables, no role tables are created.
      if (autoCreateTables)
        provider.CreateRolesTables();

      provider.InitializeCalled = true;
      provider.Initialized = true;
    }
  }
}
