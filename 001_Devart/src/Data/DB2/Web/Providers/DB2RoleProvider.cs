/*
 * Adapts the shared database role provider to DB2 with the DB2 factory, '@'-prefixed parameter
 * names, and the same Boolean-to-SmallInt and Guid-to-Char mapping as the profile provider. Unlike
 * the profile provider, it chooses the parameter type and assigns the value in two separate steps,
 * so a null value still gets a DB2 type.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration.Provider;
using Devart.Common.Web.Providers;

namespace Devart.Data.DB2.Web.Providers
{

    public class DB2RoleProvider : DbRoleProvider
    {

        public DB2RoleProvider()
            : base("DB2RoleProvider", "DB2 role provider", DB2ProviderFactory.Instance)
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
                    string guidValue = reader.GetValue(i) as string;
                    // Parses the Char text that ApplyParameterInfo stores for Guids.
                    return new Guid(guidValue);
            }
            return reader.GetValue(i);
        }
    
        /// <summary>
        /// The first switch types every parameter. The second switch converts and assigns a value
        /// only when it is non-null, so a null value leaves Value untouched instead of failing on
        /// the bool or Guid cast.
        /// </summary>
        protected override void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value)
        {
            DB2Parameter par = (DB2Parameter) parameter;
            switch (dbType)
            {
                case DbType.Boolean:
                    par.DB2Type = DB2Type.SmallInt;
                    break;
                case DbType.Binary:
                    par.DB2Type = DB2Type.Blob;
                    break;
                case DbType.Guid:
                    par.DB2Type = DB2Type.Char;
                    break;
                default:
                    par.DbType = dbType;
                    break;
            }
            if (value != null)
            {
                switch (dbType)
                {
                    case DbType.Boolean:
                        // true becomes 1 and false becomes 0 to fit the SmallInt column.
                        par.Value = ((bool)value) ? 1 : 0;
                        break;
                    case DbType.Guid:
                        // The Guid text form matches the Char type and is what ReadField parses
                        // back.
                        par.Value = ((Guid)value).ToString();
                        break;
                    default:
                        par.Value = value;
                        break;
                }
            }
        }
    }
}
