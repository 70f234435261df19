/*
 * Table and scope descriptions: a table is described from the catalog through the sync
 * connection; a scope from the configuration stored when it was provisioned.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
    internal static class SyncDescriptionBuilder
    {
        /// <summary>
        /// Sets the connection's prefix and schema before reading the stored configurations, so the
        /// read uses them. The description is rebuilt from what was saved when the scope was
        /// provisioned, not from the catalog.
        /// </summary>
        public static DbSyncScopeDescription GetDescriptionForScope(SyncConnection connection, string objectPrefix, string objectSchema, string scopeName)
        {
            connection.ObjectPrefix = objectPrefix;
            connection.ObjectSchema = objectSchema;
            var configurations = connection.ReadScopeConfigurations(scopeName);
            // No stored configuration means the scope name is unknown, and an ArgumentException
            // naming scopeName is thrown. If more than one comes back, only the first is used.
            if (configurations.Count == 0)
                throw new ArgumentException(string.Format("The scope {0} is not found.", scopeName), "scopeName");

            DbSyncScopeDescription scope = new DbSyncScopeDescription(scopeName);
            foreach (SyncProviderAdapterConfiguration adapter in configurations[0].AdapterConfigurations)
            {
                DbSyncTableDescription table = new DbSyncTableDescription(adapter.TableName);
                // These are the columns saved at provisioning, so a table altered since then is
                // still described as it was provisioned.
                foreach (DbSyncColumnDescription column in adapter.Columns)
                    table.Columns.Add(column);
                scope.Tables.Add(table);
            }
            return scope;
        }

        public static DbSyncTableDescription GetDescriptionForTable(SyncConnection connection, string tableName)
        {
            // Passes null as the column list to DescribeTable; the overload below passes the
            // caller's list instead.
            return connection.DescribeTable(tableName, null);
        }

        public static DbSyncTableDescription GetDescriptionForTable(SyncConnection connection, string tableName, Collection<string> columnNames)
        {
            return connection.DescribeTable(tableName, columnNames);
        }
    }
}
