/*
 * Connects the shared session state store to DB2. The base store gets the DB2 provider factory and
 * calls back here for parameter names and types. Names get an '@' prefix unless they already start
 * with one.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration.Provider;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{

    /// <summary>
    /// Session state store for DB2; binary session data is sent as Blob rather than Image.
    /// </summary>
    public class DB2SessionStateStore : DbSessionStateStore
    {

        public DB2SessionStateStore()
            : base("DB2SessionStateStore", "DB2 Session State Store provider", DB2ProviderFactory.Instance)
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

        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            DB2Parameter par = (DB2Parameter)parameter;
            switch (dbType)
            {
                case DbType.Boolean:
                    par.DB2Type = DB2Type.SmallInt;
                    // Boolean flags become SmallInt 1 or 0; the cast needs value to be a non-null
                    // bool.
                    par.Value = ((bool)value) ? 1 : 0;
                    break;
                case DbType.Binary:
                    // Serialized session bytes go in a Blob parameter.
                    par.DB2Type = DB2Type.Blob;
                    par.Value = value;
                    break;
                // All other types, Guid included, keep their DbType and value unchanged, unlike
                // the profile and role providers.
                default:
                    par.DbType = dbType;
                    par.Value = value;
                    break;
            }
        }
    }
}
