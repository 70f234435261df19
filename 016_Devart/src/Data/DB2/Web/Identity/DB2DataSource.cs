/*
 * Supplies the identity stores with DB2 connections, DB2 name quoting and the '@' parameter
 * prefix. It also rewrites bool parameter values as integers before use.
 */
using System.Data.Common;
using Devart.Common.Web.Identity;

namespace Devart.Data.DB2.Web.Identity
{
  public class DB2DataSource : DbDataSource
  {
    public DB2DataSource() { }

    public DB2DataSource(string nameOrConnectionString, string schemaName)
      : base(nameOrConnectionString, schemaName) { }

    public override DbConnection CreateConnection()
    {
      return new DB2Connection();
    }

    protected override string QuoteIfNeed(string name)
    {
      return DB2Utils.QuoteIfNeed(name);
    }

    /// <summary>
    /// Only bool values change: true becomes 1 and false becomes 0, and other values pass through
    /// untouched.
    /// </summary>
    protected override void ProcessParameter(DbParameter parameter)
    {
      if (parameter.Value != null && parameter.Value is bool)
        parameter.Value = (bool)parameter.Value ? 1 : 0;
    }

    public override string ParameterPrefix
    {
      get
      {
        return "@";
      }
    }
  }
}
