using System;
using System.Data;
using System.Data.Common;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{

  /// <summary>
  /// The DB2MembershipProvider class serves as an underlying provider for the ASP.NET membership service. 
  /// This class implements the standard ASP.NET membership service interface and uses the base DBMembershipProvider 
  /// class.
  /// </summary>
  public class DB2MembershipProvider : DbMembershipProvider
  {
    public DB2MembershipProvider()
      : base("DB2MembershipProvider", "DB2 membership provider", DB2ProviderFactory.Instance)
    {
    }

    public override DbUsersProvider GetUsersProvider()
    {
      return new DB2UsersProvider(this, DB2ProviderFactory.Instance, ApplicationName);
    }

    protected override string GetParameterPlaceHolder()
    {
      return "@";
    }
    protected override string FormatParameterName(string name)
    {
      if (!name.StartsWith("@"))
        return "@" + name;
      else
        return name;
    }

    protected override object ReadField(IDataReader reader, int i, DbType dbType)
    {
      switch (dbType)
      {
        case DbType.Guid:
          string strValue = reader.GetValue(i) as string;
          return new Guid(strValue);

        default:
          return reader.GetValue(i);
      }

    }

    protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
    {
      DB2Parameter param = (DB2Parameter)parameter;

      switch (dbType)
      {
        case DbType.Boolean:
          param.DB2Type = DB2Type.SmallInt;
          param.Value  = (bool)value ? 1 : 0;
          break;

        case DbType.Binary:
          param.DB2Type = DB2Type.Blob;
          param.Value = value;
          break;

        case DbType.Guid:
          param.DB2Type = DB2Type.Char;
          param.Value = ((Guid)value).ToString();
          break;

        default:
          param.DbType = dbType;
          param.Value = value;
          break;
      }

    }

    /// <summary>
    /// int.MaxValue is reduced by one before the base call, so the base class never receives
    /// exactly int.MaxValue as the page size.
    /// </summary>
    public override System.Web.Security.MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
    {
      if (pageSize == int.MaxValue)
        pageSize--;

      return base.GetAllUsers(pageIndex, pageSize, out totalRecords);
    }
  }
}
