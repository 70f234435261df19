/*
 * Provisioning of one table: its tracking table (filled for the rows already there), the insert,
 * update and delete triggers and the procedures of the sync adapter. Objects that exist already
 * (because another scope syncs the table) are kept; a tracking table that lacks new filter columns
 * gets them added and filled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Text;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.Synchronization
{
    /// <summary>
    /// Turns one table description into the statements for its tracking table, three triggers and
    /// nine procedures, queued on the shared SyncConnection. AddStatements is the core step, used
    /// by this class's own Build and by the scope provisioning. Every object is checked for
    /// existence first, so a repeated or overlapping provisioning adds only what is missing.
    /// </summary>
    public class SyncTableProvisioning
    {
        /// <summary>
        /// Procedures created for each table, in this order; CreateAdapterConfiguration stores a
        /// name for each of these nine types, so a type added here must also be recorded there.
        /// </summary>
        private static readonly SyncObjectType[] procedureTypes =
        {
            SyncObjectType.SelectChangesProcedure, SyncObjectType.SelectRowProcedure, SyncObjectType.InsertProcedure,
            SyncObjectType.UpdateProcedure, SyncObjectType.DeleteProcedure, SyncObjectType.InsertMetadataProcedure,
            SyncObjectType.UpdateMetadataProcedure, SyncObjectType.DeleteMetadataProcedure, SyncObjectType.SelectMetadataProcedure
        };

        /// <summary>
        /// Holds the statement list, the existence checks and the naming rules; Build clears the
        /// list first, so each Script or Apply call starts from an empty list.
        /// </summary>
        internal SyncConnection syncConnection;
        private readonly DbSyncTableDescription tableDescription;
        /// <summary>
        /// Only entries that are not key columns become extra tracking columns (see
        /// GetNonPkFilterColumns); fill this before calling Script or Apply.
        /// </summary>
        private readonly Collection<DbSyncColumnDescription> filterColumns = new Collection<DbSyncColumnDescription>();
        /// <summary>
        /// Each parameter becomes an ", IN ..." argument in the FilterParameters placeholder, in
        /// collection order.
        /// </summary>
        private readonly Collection<DbParameter> filterParameters = new Collection<DbParameter>();

        internal SyncTableProvisioning(SyncConnection connection, DbSyncTableDescription tableDescription)
        {
            // The description is required because TableName and every column list are read from
            // it.
            if (tableDescription == null)
                throw new ArgumentNullException("tableDescription");
            this.syncConnection = connection;
            this.tableDescription = tableDescription;
        }

        public DbSyncTableDescription TableDescription
        {
            get { return tableDescription; }
        }

        /// <summary>
        /// Columns copied into the tracking table so that FilterClause can test them.
        /// </summary>
        public Collection<DbSyncColumnDescription> FilterColumns
        {
            get { return filterColumns; }
        }

        /// <summary>
        /// Condition added to the select-changes procedure; the tracking table is "t", the filter
        /// parameters are named as in FilterParameters.
        /// </summary>
        public string FilterClause { get; set; }

        /// <summary>
        /// Extra arguments of the select-changes procedure.
        /// </summary>
        public Collection<DbParameter> FilterParameters
        {
            get { return filterParameters; }
        }

        public string ObjectPrefix
        {
            // The prefix lives on the connection, so setting it changes the names of every object
            // built later through that connection.
            get { return syncConnection.ObjectPrefix; }
            set { syncConnection.ObjectPrefix = value; }
        }

        public string ObjectSchema
        {
            get { return syncConnection.ObjectSchema; }
            set { syncConnection.ObjectSchema = value; }
        }

        /// <summary>
        /// Makes the store objects (when missing) and the objects of the table, in one transaction.
        /// </summary>
        public void Apply()
        {
            // Passes no transaction to ApplyStatements, as the scope provisioning's Apply does.
            Apply((DbTransaction)null);
        }

        public void Apply(DbTransaction transaction)
        {
            // Build must run first because it refills the statement list that ApplyStatements
            // executes.
            Build();
            syncConnection.ApplyStatements(transaction);
        }

        public string Script()
        {
            // Builds the same statements as Apply and returns them as text without running them.
            Build();
            return syncConnection.RenderScript();
        }

        private void Build()
        {
            // Clearing first keeps statements from an earlier Script or Apply call from being
            // repeated.
            syncConnection.ClearStatements();
            // The connection is open for the existence checks; the finally block ends it even when
            // a step throws, e.g. for a table without a primary key.
            syncConnection.BeginConnection();
            try
            {
                // Queued before the table's statements, so the store objects come first in the
                // script.
                syncConnection.CreateStoreObjects();
                AddStatements();
            }
            finally
            {
                syncConnection.EndConnection();
            }
        }

        private string TableName
        {
            // The local name wins; the global name is used only when LocalName is null, and an
            // empty local name is kept.
            get { return tableDescription.LocalName ?? tableDescription.GlobalName; }
        }

        private List<DbSyncColumnDescription> GetPkColumns()
        {
            // A table without key columns cannot be tracked row by row, so every caller that needs
            // the key stops here with the table's name in the message.
            List<DbSyncColumnDescription> pk = new List<DbSyncColumnDescription>(tableDescription.PkColumns);
            if (pk.Count == 0)
                throw new InvalidOperationException(string.Format("The table {0} has no primary key.", TableName));
            return pk;
        }

        /// <summary>
        /// Filter columns that are not key columns (key columns are in the tracking table anyway).
        /// </summary>
        private List<DbSyncColumnDescription> GetNonPkFilterColumns()
        {
            List<DbSyncColumnDescription> result = new List<DbSyncColumnDescription>();
            // Compared with TrakingTableColumnComparer, so a filter column that matches a key
            // column is dropped and not defined twice in the tracking table.
            foreach (DbSyncColumnDescription column in filterColumns)
                if (!tableDescription.PkColumns.Contains(column, new TrakingTableColumnComparer()))
                    result.Add(column);
            return result;
        }

        /// <summary>
        /// Adds the statements that make the objects of the table that do not exist yet.
        /// </summary>
        internal void AddStatements()
        {
            // The placeholder values must be set before any CreateObject or AddTemplate call fills
            // a template; the finally block clears them so a later table's build cannot see them.
            syncConnection.SetTableValues(GetTableValues());
            try
            {
                string trackingTable = syncConnection.GetFullName(SyncObjectType.TrackingTable, TableName);
                // A new tracking table is filled from the rows already in the base table; an
                // existing one only gets the filter columns it lacks.
                if (!syncConnection.TableExists(trackingTable))
                {
                    syncConnection.CreateObject(SyncObjectType.TrackingTable, trackingTable, null);
                    syncConnection.AddTemplate("PopulateTrackingTable", trackingTable);
                }
                else
                    AddNewFilterColumns(trackingTable);

                // Each trigger is checked on its own, so only the missing ones are added. Insert
                // and update refer to the new row as n and delete to the old row as o, matching
                // PkJoinTN and PkJoinTO.
                AddTrigger("insert", "INSERT", "NEW AS n", "InsertTriggerBody");
                AddTrigger("update", "UPDATE", "NEW AS n", "UpdateTriggerBody");
                AddTrigger("delete", "DELETE", "OLD AS o", "DeleteTriggerBody");

                // An existing procedure is not replaced, so its text stays as when it was first
                // created.
                foreach (SyncObjectType type in procedureTypes)
                {
                    string name = syncConnection.GetFullName(type, TableName);
                    if (!syncConnection.ProcedureExists(name))
                        syncConnection.CreateObject(type, name, null);
                }
            }
            finally
            {
                syncConnection.SetTableValues(null);
            }
        }

        private void AddTrigger(string triggerEvent, string eventText, string referencing, string bodyTemplate)
        {
            // The name comes from GetTriggerName with the event word, the same call
            // CreateAdapterConfiguration uses to record it.
            string name = syncConnection.GetTriggerName(TableName, triggerEvent);
            if (!syncConnection.TriggerExists(name))
                syncConnection.CreateObject(SyncObjectType.Trigger, name,
                    new { Event = eventText, Referencing = referencing, Body = syncConnection.GetTemplate(bodyTemplate) });
        }

        /// <summary>
        /// Filter columns missing in an existing tracking table are added and filled from the base
        /// table.
        /// </summary>
        private void AddNewFilterColumns(string trackingTable)
        {
            // List.Contains compares strings by case and ordinal, so a column whose stored name
            // differs from UnquotedName only in case counts as missing.
            List<string> existing = syncConnection.GetColumnNames(trackingTable);
            List<DbSyncColumnDescription> added = new List<DbSyncColumnDescription>();
            foreach (DbSyncColumnDescription column in GetNonPkFilterColumns())
                if (!existing.Contains(column.UnquotedName))
                {
                    // One statement per missing column from the AddTrackingColumn template; the
                    // type uses the parameter form of the definition, as TrackingFilterDefinitions
                    // does.
                    syncConnection.AddStatement(syncConnection.GetTemplate("AddTrackingColumn").InjectSingleValue("Name", trackingTable)
                        .InjectSingleValue("Column", syncConnection.ColumnName(column) + " " + syncConnection.ColumnTypeParameterDefinition(column)), null);
                    added.Add(column);
                }
            // A single fill statement covers all the new columns, matching base and tracking rows
            // by the key columns, and is added only when at least one column was added.
            if (added.Count > 0)
                syncConnection.AddStatement(syncConnection.PopulateTrackingTableNewFilterColumns(
                    syncConnection.GetQuotedTableName(TableName), trackingTable, GetPkColumns(), added), null);
        }

        /// <summary>
        /// Values of the table for the template placeholders: names, column lists, key joins and
        /// procedure arguments.
        /// </summary>
        internal IDictionary<string, object> GetTableValues()
        {
            // GetPkColumns throws before any value is built when the table has no key.
            List<DbSyncColumnDescription> pk = GetPkColumns();
            List<DbSyncColumnDescription> nonPk = new List<DbSyncColumnDescription>(tableDescription.NonPkColumns);
            List<DbSyncColumnDescription> all = new List<DbSyncColumnDescription>(tableDescription.Columns);
            List<DbSyncColumnDescription> filter = GetNonPkFilterColumns();

            Dictionary<string, object> values = new Dictionary<string, object>();
            values["BaseTable"] = syncConnection.GetQuotedTableName(TableName);
            values["TrackingTable"] = syncConnection.GetFullName(SyncObjectType.TrackingTable, TableName);
            values["LocalCreatePeerTimestamp"] = syncConnection.LocalTimestamp;

            // With keys ID and CODE this gives "ID type,\n  CODE type". Each filter definition
            // starts with ",\n  " so it can follow the key definitions directly, and the value is
            // empty when there are no filter columns.
            values["TrackingPkDefinitions"] = Join(pk, ",\n  ", c => ColumnName(c) + " " + syncConnection.ColumnTypeDefinition(c));
            values["TrackingFilterDefinitions"] = Join(filter, "", c => ",\n  " + ColumnName(c) + " " + syncConnection.ColumnTypeParameterDefinition(c));
            // Key lists under the template aliases: t is the tracking table, and m, n and o are
            // the row sources the templates join to it.
            values["PkList"] = Join(pk, ", ", c => ColumnName(c));
            values["PkListT"] = Join(pk, ", ", c => "t." + ColumnName(c));
            values["PkListM"] = Join(pk, ", ", c => "m." + ColumnName(c));
            values["PkListN"] = Join(pk, ", ", c => "n." + ColumnName(c));
            // Keys A and B give "t.A = m.A AND t.B = m.B"; the TN and TO forms differ only in the
            // alias.
            values["PkJoinTM"] = Join(pk, " AND ", c => "t." + ColumnName(c) + " = m." + ColumnName(c));
            values["PkJoinTN"] = Join(pk, " AND ", c => "t." + ColumnName(c) + " = n." + ColumnName(c));
            values["PkJoinTO"] = Join(pk, " AND ", c => "t." + ColumnName(c) + " = o." + ColumnName(c));
            // Keys A and B give "IN P_A type, IN P_B type", using the names from ParameterName.
            values["PkParameters"] = Join(pk, ", ", c => "IN " + ParameterName(c) + " " + syncConnection.ColumnTypeParameterDefinition(c));
            values["PkParameterList"] = Join(pk, ", ", c => ParameterName(c));
            values["PkParameterWhereT"] = Join(pk, " AND ", c => "t." + ColumnName(c) + " = " + ParameterName(c));
            values["PkParameterWhereM"] = Join(pk, " AND ", c => "m." + ColumnName(c) + " = " + ParameterName(c));
            // Covers every column, key and non-key, in description order, as does ColumnList.
            values["ColumnParameters"] = Join(all, ", ", c => "IN " + ParameterName(c) + " " + syncConnection.ColumnTypeParameterDefinition(c));
            values["ColumnList"] = Join(all, ", ", c => ColumnName(c));
            values["ColumnParameterList"] = Join(all, ", ", c => ParameterName(c));
            // A table of key columns only still needs a SET list; the key is set to itself.
            values["UpdateSet"] = Join(nonPk.Count > 0 ? nonPk : pk, ", ", c => ColumnName(c) + " = " + ParameterName(c));
            // Key columns come from t and the others from m; key ID with non-key NAME gives "t.ID,
            // m.NAME".
            values["SelectColumns"] = Join(pk, ", ", c => "t." + ColumnName(c)) + Join(nonPk, "", c => ", m." + ColumnName(c));
            // For each pair, the scope-side value is chosen only when the row's update or create
            // scope id equals the P_SYNC_SCOPE_LOCAL_ID argument; otherwise, including when the id
            // is NULL, the local value is used.
            values["SelectMetadata"] = "t.sync_row_is_tombstone, t.local_update_peer_timestamp AS sync_row_timestamp, "
                + "CASE WHEN t.update_scope_local_id IS NULL OR t.update_scope_local_id <> P_SYNC_SCOPE_LOCAL_ID THEN t.local_update_peer_timestamp ELSE t.scope_update_peer_timestamp END AS sync_update_peer_timestamp, "
                + "CASE WHEN t.update_scope_local_id IS NULL OR t.update_scope_local_id <> P_SYNC_SCOPE_LOCAL_ID THEN t.local_update_peer_key ELSE t.scope_update_peer_key END AS sync_update_peer_key, "
                + "CASE WHEN t.create_scope_local_id IS NULL OR t.create_scope_local_id <> P_SYNC_SCOPE_LOCAL_ID THEN t.local_create_peer_timestamp ELSE t.scope_create_peer_timestamp END AS sync_create_peer_timestamp, "
                + "CASE WHEN t.create_scope_local_id IS NULL OR t.create_scope_local_id <> P_SYNC_SCOPE_LOCAL_ID THEN t.local_create_peer_key ELSE t.scope_create_peer_key END AS sync_create_peer_key";

            // Each item carries its own leading ", " so the list can follow a fixed list and is
            // empty without non-key filter columns. For example, filter column REGION gives
            // FilterSetN ", REGION = n.REGION".
            values["FilterList"] = Join(filter, "", c => ", " + ColumnName(c));
            values["FilterListM"] = Join(filter, "", c => ", m." + ColumnName(c));
            values["FilterListN"] = Join(filter, "", c => ", n." + ColumnName(c));
            values["FilterSetN"] = Join(filter, "", c => ", " + ColumnName(c) + " = n." + ColumnName(c));
            StringBuilder filterParameterText = new StringBuilder();
            // Every filter parameter is included, with the definition text coming from the
            // connection.
            foreach (DbParameter parameter in filterParameters)
                filterParameterText.Append(", IN ").Append(syncConnection.FilterParameterDefinition(parameter));
            values["FilterParameters"] = filterParameterText.ToString();
            // A null or empty clause adds nothing; "t.REGION = P_REGION" becomes a new line with "
            // AND (t.REGION = P_REGION)".
            values["FilterClause"] = string.IsNullOrEmpty(FilterClause) ? string.Empty : "\n      AND (" + FilterClause + ")";
            return values;
        }

        /// <summary>
        /// The names that the scope configuration stores for this table.
        /// </summary>
        internal SyncProviderAdapterConfiguration CreateAdapterConfiguration()
        {
            // The names come from the same calls AddStatements uses, so the stored configuration
            // matches the objects, including ones that already existed.
            SyncProviderAdapterConfiguration adapter = new SyncProviderAdapterConfiguration();
            adapter.TableName = TableName;
            adapter.TrackingTableName = syncConnection.GetFullName(SyncObjectType.TrackingTable, TableName);
            adapter.InsertTriggerName = syncConnection.GetTriggerName(TableName, "insert");
            adapter.UpdateTriggerName = syncConnection.GetTriggerName(TableName, "update");
            adapter.DeleteTriggerName = syncConnection.GetTriggerName(TableName, "delete");
            adapter.SelectChangesProcedureName = syncConnection.GetFullName(SyncObjectType.SelectChangesProcedure, TableName);
            adapter.SelectRowProcedureName = syncConnection.GetFullName(SyncObjectType.SelectRowProcedure, TableName);
            adapter.InsertProcedureName = syncConnection.GetFullName(SyncObjectType.InsertProcedure, TableName);
            adapter.UpdateProcedureName = syncConnection.GetFullName(SyncObjectType.UpdateProcedure, TableName);
            adapter.DeleteProcedureName = syncConnection.GetFullName(SyncObjectType.DeleteProcedure, TableName);
            adapter.InsertMetadataProcedureName = syncConnection.GetFullName(SyncObjectType.InsertMetadataProcedure, TableName);
            adapter.UpdateMetadataProcedureName = syncConnection.GetFullName(SyncObjectType.UpdateMetadataProcedure, TableName);
            adapter.DeleteMetadataProcedureName = syncConnection.GetFullName(SyncObjectType.DeleteMetadataProcedure, TableName);
            adapter.SelectMetadataProcedureName = syncConnection.GetFullName(SyncObjectType.SelectMetadataProcedure, TableName);
            // Every column, key and non-key, is recorded with the adapter.
            adapter.Columns.AddRange(tableDescription.Columns);
            return adapter;
        }

        private string ColumnName(DbSyncColumnDescription column)
        {
            return syncConnection.ColumnName(column);
        }

        /// <summary>
        /// Procedure argument of a column: P_ and the name in upper case, other characters than
        /// letters and digits becoming "_".
        /// </summary>
        private static string ParameterName(DbSyncColumnDescription column)
        {
            // "Order-Id" gives "P_ORDER_ID"; letters outside ASCII count as letters and are kept.
            StringBuilder name = new StringBuilder("P_");
            foreach (char c in column.UnquotedName.ToUpperInvariant())
                name.Append(char.IsLetterOrDigit(c) ? c : '_');
            return name.ToString();
        }

        private static string Join(IEnumerable<DbSyncColumnDescription> columns, string separator, Func<DbSyncColumnDescription, string> text)
        {
            // A separator goes in only once some text has been written, so an empty text for the
            // first item also drops the separator before the next; no columns give "".
            StringBuilder result = new StringBuilder();
            foreach (DbSyncColumnDescription column in columns)
            {
                if (result.Length > 0)
                    result.Append(separator);
                result.Append(text(column));
            }
            return result.ToString();
        }
    }
}
