using System;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using Devart.Common.Web.Providers;


namespace Devart.Data.DB2.Web.Providers
{
  public class DB2UsersProvider : DbUsersProvider
  {
    public DB2UsersProvider(ProviderBase owner, DbProviderFactory provider, string applicationName)
      : base(owner, provider, applicationName)
    {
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
          param.Value = (bool)value ? 1 : 0;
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

  }
}
