/*
 * Adapts the shared database profile provider to DB2. The base class gets the DB2 provider factory
 * and calls back here for parameter naming and type conversion. Values are written through
 * ApplyParameterInfo and read back through ReadField, so both must change together: Booleans are
 * stored as SmallInt 1 or 0, and Guids are stored as Char text that ReadField parses back into
 * Guid values.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration.Provider;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{

    public class DB2ProfileProvider : DbProfileProvider
    {

        public DB2ProfileProvider()
            : base("DB2ProfileProvider", "DB2 profile provider", DB2ProviderFactory.Instance)
        {
        }

        public override DbUsersProvider GetUsersProvider()
        {
            // The users provider shares this provider's factory and application name.
            return new DB2UsersProvider(this, DB2ProviderFactory.Instance, ApplicationName);
        }

        protected override string GetParameterPlaceHolder()
        {
            return "@";
        }

        protected override string FormatParameterName(string name)
        {
            // Adds the prefix only once, so "UserId" becomes "@UserId" and "@UserId" stays as it
            // is.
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
                    // Guid columns hold text; a non-string value makes the as-cast give null, and
                    // the Guid constructor then throws.
                    string guidValue = reader.GetValue(i) as string;
                    return new Guid(guidValue);
            }
            return reader.GetValue(i);
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            DB2Parameter par = (DB2Parameter)parameter;
            switch (dbType)
            {
                case DbType.Boolean:
                    par.DB2Type = DB2Type.SmallInt;
                    // The cast needs a non-null bool; true is stored as 1 and false as 0.
                    par.Value = ((bool)value) ? 1 : 0;
                    break;
                case DbType.Binary:
                    par.DB2Type = DB2Type.Blob;
                    par.Value = value;
                    break;
                case DbType.Guid:
                    par.DB2Type = DB2Type.Char;
                    par.Value = ((Guid)value).ToString();
                    break;
                default:
                    par.DbType = dbType;
                    par.Value = value;
                    break;
            }
        }
    }
}
