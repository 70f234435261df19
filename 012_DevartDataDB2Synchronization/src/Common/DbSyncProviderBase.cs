/*
 * Shared peer sync provider. When a session begins it reads the stored configuration of its scope
 * and sets up the framework's commands: for every table an adapter whose commands call the
 * table's procedures (parameters derived from the database), and the scope commands (new
 * timestamp, scope info, scope update, table maximum timestamps).
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
    /// <summary>
    /// Derived providers supply the parameter prefix, the sync connection and the scope info
    /// command. The base class runs SetupCommands at each BeginSession, so the adapters always
    /// match the configuration stored when the session starts.
    /// </summary>
    public abstract class DbSyncProviderBase : DbSyncProvider
    {
        /// <summary>
        /// Scope info query; placeholder 0 is the forgotten-knowledge column, 1 the scope info table.
        /// </summary>
        protected const string SelectScopeInfo = "SELECT scope_id, scope_local_id, scope_sync_knowledge, {0}, scope_timestamp, scope_restore_count FROM {1} WHERE sync_scope_name = ?";

        /// <summary>
        /// The same column is used for placeholder 0 of SelectScopeInfo and in the UPDATE built by
        /// SetupCommands. It must match the scope_tombstone_cleanup_knowledge column of the
        /// ScopeInfo table template.
        /// </summary>
        protected const string ScopeForgottenKnowledgeColName = "scope_tombstone_cleanup_knowledge";

        /// <summary>
        /// Built by the constructor when a connection is given. SetupCommands rebuilds it when it
        /// is null or wraps a different connection object.
        /// </summary>
        internal SyncConnection syncConnection;

        /// <summary>
        /// An empty prefix and a null schema put store objects in the default schema and table
        /// objects in the schema of their table.
        /// </summary>
        protected DbSyncProviderBase(string scopeName, DbConnection connection)
            : this(scopeName, connection, string.Empty, null)
        {
        }

        /// <summary>
        /// A null connection is accepted here. SetupCommands throws later if Connection is still
        /// null at that point.
        /// </summary>
        protected DbSyncProviderBase(string scopeName, DbConnection connection, string objectPrefix, string objectSchema)
        {
            ScopeName = scopeName;
            Connection = connection;
            ObjectPrefix = objectPrefix;
            ObjectSchema = objectSchema;
            if (connection != null)
                syncConnection = CreateSyncConnection(connection);
        }

        public string ObjectPrefix { get; set; }

        public string ObjectSchema { get; set; }

        /// <summary>
        /// Prefix of the parameter names of the scope commands.
        /// </summary>
        protected abstract string ParameterPrefix { get; }

        internal abstract SyncConnection CreateSyncConnection(DbConnection connection);

        protected abstract IDbCommand CreateSelectScopeInfoCommand();

        /// <summary>
        /// Sets up the commands of the scope, then lets the framework begin the session.
        /// </summary>
        public override void BeginSession(SyncProviderPosition position, SyncSessionContext syncSessionContext)
        {
            // The adapters and scope commands are built first, so they are in place before the
            // framework's session begins.
            SetupCommands();
            base.BeginSession(position, syncSessionContext);
        }

        /// <summary>
        /// Reads the configuration of the scope and makes its adapters and scope commands.
        /// </summary>
        internal void SetupCommands()
        {
            if (Connection == null)
                throw new InvalidOperationException("Connection is not set.");
            // The reference comparison catches a Connection property that was replaced after
            // construction.
            if (syncConnection == null || syncConnection.DbConnection != Connection)
                syncConnection = CreateSyncConnection((DbConnection)Connection);
            // Prefix and schema are copied on every call, so later changes to these properties
            // reach the names used in the commands.
            syncConnection.ObjectPrefix = ObjectPrefix;
            syncConnection.ObjectSchema = ObjectSchema;

            // Only a closed connection is opened here. The finally block closes it only in that
            // case, so a connection the caller opened stays open.
            syncConnection.BeginConnection();
            try
            {
                // With a null ScopeName this reads every scope and the first one is used. A
                // missing scope config table also gives an empty list and so the error.
                var configurations = syncConnection.ReadScopeConfigurations(ScopeName);
                if (configurations.Count == 0)
                    throw new InvalidOperationException(string.Format("The scope {0} is not provisioned.", ScopeName));

                // Cleared first so that repeated sessions do not pile up duplicate adapters.
                SyncAdapters.Clear();
                StringBuilder maxTimestamps = new StringBuilder();
                foreach (SyncProviderAdapterConfiguration configuration in configurations[0].AdapterConfigurations)
                {
                    DbSyncAdapter adapter = new DbSyncAdapter(configuration.TableName);
                    foreach (DbSyncColumnDescription column in configuration.Columns)
                        if (column.IsPrimaryKey)
                            adapter.RowIdColumns.Add(column.UnquotedName);
                    // Each procedure's parameters are derived from the database while the
                    // connection is open. This means the procedures must already exist.
                    adapter.SelectIncrementalChangesCommand = CreateProcedureCommand(configuration.SelectChangesProcedureName);
                    adapter.SelectRowCommand = CreateProcedureCommand(configuration.SelectRowProcedureName);
                    adapter.InsertCommand = CreateProcedureCommand(configuration.InsertProcedureName);
                    adapter.UpdateCommand = CreateProcedureCommand(configuration.UpdateProcedureName);
                    adapter.DeleteCommand = CreateProcedureCommand(configuration.DeleteProcedureName);
                    adapter.InsertMetadataCommand = CreateProcedureCommand(configuration.InsertMetadataProcedureName);
                    adapter.UpdateMetadataCommand = CreateProcedureCommand(configuration.UpdateMetadataProcedureName);
                    adapter.DeleteMetadataCommand = CreateProcedureCommand(configuration.DeleteMetadataProcedureName);
                    adapter.SelectMetadataForCleanupCommand = CreateProcedureCommand(configuration.SelectMetadataProcedureName);
                    SyncAdapters.Add(adapter);

                    // The per-table selects are joined with UNION ALL. For two tables the text is
                    // "SELECT ... UNION ALL SELECT ...".
                    if (maxTimestamps.Length > 0)
                        maxTimestamps.Append(" UNION ALL ");
                    // Quotes in the table name are doubled for the literal, so O'Brien becomes
                    // 'O''Brien'. The tracking table name is inserted as stored.
                    maxTimestamps.AppendFormat("SELECT '{0}' AS table_name, MAX(local_update_peer_timestamp) AS max_timestamp FROM {1}",
                        configuration.TableName.Replace("'", "''"), configuration.TrackingTableName);
                }

                SelectScopeInfoCommand = CreateSelectScopeInfoCommand();
                // SYSIBM.SYSDUMMY1 has one row, so the command returns a single new timestamp.
                SelectNewTimestampCommand = CreateTextCommand("SELECT " + syncConnection.LocalTimestamp + " AS sync_new_timestamp FROM SYSIBM.SYSDUMMY1");
                // The three "?" markers bind by position to the knowledge, cleanup knowledge and
                // scope name parameters, in that order. scope_timestamp is set by the server
                // expression instead.
                UpdateScopeInfoCommand = CreateTextCommand("UPDATE " + syncConnection.GetFullName(SyncObjectType.ScopeInfo)
                    + " SET scope_sync_knowledge = ?, " + ScopeForgottenKnowledgeColName + " = ?, scope_timestamp = " + syncConnection.LocalTimestamp
                    + " WHERE sync_scope_name = ?",
                    DbSyncSession.SyncScopeKnowledge, DbSyncSession.SyncScopeCleanupKnowledge, DbSyncSession.SyncScopeName);
                // The value is null when the scope has no tables, since an empty string would not
                // be a valid query.
                SelectTableMaxTimestampsCommand = maxTimestamps.Length > 0 ? CreateTextCommand(maxTimestamps.ToString()) : null;
            }
            finally
            {
                syncConnection.EndConnection();
            }
        }

        private IDbCommand CreateProcedureCommand(string procedureName)
        {
            // The command is created on Connection. That is the same object syncConnection wraps
            // after the check above.
            DbCommand command = ((DbConnection)Connection).CreateCommand();
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = procedureName;
            syncConnection.DeriveCommandParameters(command);
            return command;
        }

        /// <summary>
        /// A text command whose "?" markers take parameters with the given names, in order.
        /// </summary>
        private IDbCommand CreateTextCommand(string text, params string[] parameterNames)
        {
            // The parameters are added in the order the names are given, because "?" markers bind
            // by position, not by name.
            DbCommand command = ((DbConnection)Connection).CreateCommand();
            command.CommandText = text;
            foreach (string name in parameterNames)
            {
                DbParameter parameter = syncConnection.CreateParameter();
                // The prefix comes from the derived provider. For example, a prefix "@" with the
                // name sync_scope_name gives "@sync_scope_name".
                parameter.ParameterName = ParameterPrefix + name;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
