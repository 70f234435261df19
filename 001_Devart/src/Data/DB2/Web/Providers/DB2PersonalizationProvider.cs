using System;
using System.Data;
using System.Data.Common;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{
  //! <include path='Docs/DB2.Web.xml' path='Docs/DB2PersonalizationProvider/Class/*'/>
  public class DB2PersonalizationProvider : DbPersonalizationProvider
  {
    //! <include path='Docs/DB2.Web.xml' path='Docs/DB2PersonalizationProvider/CreateConnection/*'/>
    protected override DbConnection CreateConnection()
    {
      // The connection string is not set here; the base class is expected to assign it.
      return new DB2Connection();
    }
    //! <include path='Docs/DB2.Web.xml' path='Docs/DB2PersonalizationProvider/SetBlobType/*'/>
    protected override void SetBlobType(DbParameter parameter)
    {
      ((DB2Parameter)parameter).DB2Type = DB2Type.Blob;
    }

    //! <include path='Docs/DB2.Web.xml' path='Docs/DB2PersonalizationProvider/CreateUsersProvider/*'/>
    public override DbUsersProvider CreateUsersProvider()
    {
      return new DB2UsersProvider(this, DB2ProviderFactory.Instance, ApplicationName);
    }

    protected override long GetCountValue(IDataReader reader, int index)
    {
      // The count column is read as a 32-bit integer and then widened to long.
      return Convert.ToInt64(reader.GetInt32(index));
    }

    /// <summary>
    /// Both prefixes are "@" for DB2, replacing the ":" default of the base class.
    /// </summary>
    protected override string ParameterNamePrefix
    {
      get { return "@"; }
    }
    protected override string ParameterSqlPrefix
    {
      get { return "@"; }
    }
  }
}
