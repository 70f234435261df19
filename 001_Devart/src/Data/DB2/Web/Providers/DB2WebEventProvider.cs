/*
 * Lets the shared web event provider write to DB2 through DB2 connections and '@'-prefixed
 * parameters.
 */
using System.Data.Common;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{
    public class DB2WebEventProvider : DbWebEventProvider
    {

        protected override DbConnection CreateConnection()
        {
            return new DB2Connection();
        }

        protected override void InitializeParams(DbCommand command)
        {
            ((DB2Parameter)command.Parameters["@Details"]).DB2Type = DB2Type.LongVarChar;
        }

        protected override int MaxDetailsLength
        {
            // int.MaxValue is the details length limit, which fits the LongVarChar type.
            get { return int.MaxValue; }
        }

        protected override string ParameterSqlPrefix
        {
            get { return "@"; }
        }

        protected override string ParameterNamePrefix
        {
            get { return "@"; }
        }
    }
}
