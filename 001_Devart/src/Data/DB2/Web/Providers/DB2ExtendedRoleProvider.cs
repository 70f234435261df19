using System;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{
  //! <include path='Docs/DB2.Web.xml' path='Docs/DB2ExtendedRoleProvider/Class/*'/>
  public class DB2ExtendedRoleProvider : DbExtendedRoleProvider
  {
    //! <include path='Docs/DB2.Web.xml' path='Docs/DB2ExtendedRoleProvider/Constructor1/*'/>
    public DB2ExtendedRoleProvider()
      : this(null)
    {
    }

    //! <include path='Docs/DB2.Web.xml' path='Docs/DB2ExtendedRoleProvider/Constructor2/*'/>
    public DB2ExtendedRoleProvider(global::Devart.Common.Web.Providers.DbExtendedRoleProvider previousProvider)
      : base("DB2ExtendedRoleProvider", "dotConnect for DB2 Extended Role provider", previousProvider)
    {

    }

    protected override DbDatabaseManager CreateDatabaseManager()
    {
      return new DB2DatabaseManager(connectionString);
    }

    protected override string RoleTableSql
    {
      get
      {
        return "CREATE TABLE webpages_Roles ( RoleId integer not null GENERATED ALWAYS AS IDENTITY (START WITH 1 INCREMENT BY 1), RoleName VARCHAR(254) NOT NULL UNIQUE, PRIMARY KEY (RoleId));";
      }
    }
    protected override string UsersInRoleTableSql
    {
      get
      {
        // {0} is the user id column and {1} is the user table. The roles and user tables must
        // exist before this table is created.
        return
          String.Format("CREATE TABLE webpages_UsersInRoles ( RoleId INTEGER NOT NULL, UserId INTEGER NOT NULL, "
            + " FOREIGN KEY (RoleId) REFERENCES webpages_Roles (RoleId), "
            + " FOREIGN KEY (UserId) REFERENCES {1} ({0}) );", UserIdColumn, UserTableName);
      }
    }


  }
}
