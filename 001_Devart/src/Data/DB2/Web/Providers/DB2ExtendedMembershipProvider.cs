using System;
using System.Data;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{
  //! <include path='Docs/DB2.Web.xml' path='Docs/DB2ExtendedMembershipProvider/Class/*'/>
  public class DB2ExtendedMembershipProvider : DbExtendedMembershipProvider
  {
    string columnName = "COLUMN_NAME";
        
    //! <include path='Docs/DB2.Web.xml' path='Docs/DB2ExtendedMembershipProvider/Constructor1/*'/>
    public DB2ExtendedMembershipProvider()
      : this(null)
    {
    }

    //! <include path='Docs/DB2.Web.xml' path='Docs/DB2ExtendedMembershipProvider/Constructor2/*'/>
    public DB2ExtendedMembershipProvider(System.Web.Security.MembershipProvider previousProvider)
      : base("DB2ExtendedMembershipProvider", "dotConnect for DB2 extended membership provider", previousProvider)
    {

    }

    protected override string ColumnName
    {
      get { return columnName; }
    }

    protected override DbDatabaseManager CreateDatabaseManager()
    {
      return new DB2DatabaseManager(connectionString);
    }

    /// <summary>
    /// Every column type maps to DbType.Object, whatever the CLR type.
    /// </summary>
    protected override DbType GetColumnType(Type type)
    {
      return DbType.Object;
    }

    protected override string UserTableSql
    {
      get
      {
        // The user id is an identity column starting at 1, and the user name must be unique.
        return string.Format("CREATE TABLE {0}( {1} integer not null GENERATED ALWAYS AS IDENTITY (START WITH 1 INCREMENT BY 1), {2} VARCHAR(254) NOT NULL UNIQUE, PRIMARY KEY ({1}));",
          UserTableName, UserIdColumn, UserNameColumn);
      }
    }

    protected override string MembershipTableSql
    {
      get
      {
        return "CREATE TABLE webpages_Membership\r\n(\r\n"
      + "  ConfirmationToken VARCHAR(128) NULL,\r\n"
      + "  CreateDate TIMESTAMP NULL,\r\n"
      + "  LastPasswordFailureDate TIMESTAMP NULL,\r\n"
      + "  Password VARCHAR(128) NOT NULL,\r\n"
      + "  PasswordChangedDate TIMESTAMP NULL,\r\n"
      + "  PswdFailuresSinceLastSuccess INTEGER NOT NULL,\r\n"
      + "  PasswordSalt VARCHAR(128) NULL,\r\n"
      + "  PasswordVerificationToken VARCHAR(128) NULL,\r\n"
      + "  PswdVerificationTokenExpDate TIMESTAMP NULL,\r\n"
      + "  UserId INTEGER NOT NULL,\r\n  IsConfirmed  SMALLINT Not Null Default 0,  \r\n"
      + "  PRIMARY KEY (UserId),\r\n"
      + "  Constraint  IsConfirmedCheck Check (IsConfirmed In (0,1))  "          
      + "\r\n);"
      ;
      }
    }

    protected override string OAuthMembershipTableSql
    {
      get
      {
        return "CREATE TABLE webpages_OAuthMembership\r\n(\r\n"
      + "  Provider VARCHAR(30) NOT NULL,\r\n"
      + "  ProviderUserId VARCHAR(100) NOT NULL,\r\n"
      + "  UserId INTEGER NOT NULL,\r\n"
      + "  PRIMARY KEY (Provider,ProviderUserId)\r\n"
      + ");"
      ;
      }
    }
  }
}
