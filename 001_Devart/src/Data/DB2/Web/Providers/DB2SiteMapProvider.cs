/*
 * Points the shared site map provider at DB2: it opens DB2 connections and uses '@' both in SQL
 * text and in parameter names.
 */
using System.Data.Common;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{
    public class DB2SiteMapProvider : DbSiteMapProvider
    {
        protected override DbConnection CreateConnection()
        {
            return new DB2Connection();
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
