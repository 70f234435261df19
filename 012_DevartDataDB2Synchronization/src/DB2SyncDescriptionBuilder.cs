/*
 * Public entry points that describe a scope or table from a live DB2 database. Each one wraps the
 * given DB2Connection in a new DB2SyncConnection and delegates to SyncDescriptionBuilder, passing
 * an empty string for an omitted object prefix or schema.
 */
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using System.Collections.ObjectModel;

namespace Devart.Data.DB2.Synchronization
{
	public class DB2SyncDescriptionBuilder
    {
        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, DB2Connection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new DB2SyncConnection(connection), string.Empty, string.Empty, scopeName);
        }

        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, DB2Connection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new DB2SyncConnection(connection), objectPrefix, string.Empty, scopeName);
        }

        /// <summary>
        /// The shared builder takes scopeName last, after prefix and schema, unlike these public
        /// overloads.
        /// </summary>
        public static DbSyncScopeDescription GetDescriptionForScope(string scopeName, string objectPrefix, string objectSchema, DB2Connection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForScope(new DB2SyncConnection(connection), objectPrefix, objectSchema, scopeName);
        }

        public static DbSyncTableDescription GetDescriptionForTable(string tableName, DB2Connection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForTable(new DB2SyncConnection(connection), tableName);
        }

        /// <summary>
        /// columnNames is passed through unchanged to the shared builder.
        /// </summary>
        public static DbSyncTableDescription GetDescriptionForTable(string tableName, Collection<string> columnNames, DB2Connection connection)
        {
            return SyncDescriptionBuilder.GetDescriptionForTable(new DB2SyncConnection(connection), tableName, columnNames);
        }
    }
}
