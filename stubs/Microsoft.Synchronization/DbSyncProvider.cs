/*
 * Stand-in for Sync Framework 2.1 (Microsoft.Synchronization.Data): the relational provider, the
 * database provider with its commands and adapters, and the session parameter names. BeginSession
 * checks the commands that a peer session needs and reads the scope row through
 * SelectScopeInfoCommand inside the enumeration transaction; change enumeration and apply are not
 * part of the stand-in.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace Microsoft.Synchronization.Data
{
    /// <summary>
    /// Stand-in: parameter names that the framework fills in commands.
    /// </summary>
    public static class DbSyncSession
    {
        public const string SyncScopeName = "sync_scope_name";
        public const string SyncScopeKnowledge = "sync_scope_knowledge";
        public const string SyncScopeCleanupKnowledge = "sync_scope_cleanup_knowledge";
        public const string SyncInitialize = "sync_initialize";
    }

    public abstract class RelationalSyncProvider : KnowledgeSyncProvider
    {
        public string ScopeName { get; set; }

        public IDbConnection Connection { get; set; }

        /// <summary>
        /// Transaction in which changes are applied.
        /// </summary>
        protected virtual IDbTransaction CreateApplicationTransaction()
        {
            return Connection.BeginTransaction();
        }

        /// <summary>
        /// Transaction in which changes and scope metadata are read.
        /// </summary>
        protected virtual IDbTransaction CreateEnumerationTransaction()
        {
            return Connection.BeginTransaction();
        }
    }

    public class DbSyncAdapter
    {
        public DbSyncAdapter(string tableName)
        {
            TableName = tableName;
            RowIdColumns = new Collection<string>();
        }

        public string TableName { get; set; }

        public Collection<string> RowIdColumns { get; private set; }

        public IDbCommand SelectIncrementalChangesCommand { get; set; }
        public IDbCommand SelectRowCommand { get; set; }
        public IDbCommand InsertCommand { get; set; }
        public IDbCommand UpdateCommand { get; set; }
        public IDbCommand DeleteCommand { get; set; }
        public IDbCommand InsertMetadataCommand { get; set; }
        public IDbCommand UpdateMetadataCommand { get; set; }
        public IDbCommand DeleteMetadataCommand { get; set; }
        public IDbCommand SelectMetadataForCleanupCommand { get; set; }
    }

    public class DbSyncAdapterCollection : Collection<DbSyncAdapter>
    {
    }

    /// <summary>
    /// Stand-in: a peer database provider described by its commands.
    /// </summary>
    public class DbSyncProvider : RelationalSyncProvider
    {
        private readonly DbSyncAdapterCollection syncAdapters = new DbSyncAdapterCollection();

        public DbSyncAdapterCollection SyncAdapters
        {
            get { return syncAdapters; }
        }

        public IDbCommand SelectNewTimestampCommand { get; set; }
        public IDbCommand SelectScopeInfoCommand { get; set; }
        public IDbCommand UpdateScopeInfoCommand { get; set; }
        public IDbCommand SelectTableMaxTimestampsCommand { get; set; }

        /// <summary>
        /// scope_local_id of the scope row read when the session began.
        /// </summary>
        public int ScopeLocalId { get; private set; }

        public override void BeginSession(SyncProviderPosition position, SyncSessionContext syncSessionContext)
        {
            if (Connection == null)
                throw new InvalidOperationException("Connection is not set.");
            if (SelectScopeInfoCommand == null || SelectNewTimestampCommand == null || UpdateScopeInfoCommand == null)
                throw new InvalidOperationException("The provider commands are not set.");
            foreach (DbSyncAdapter adapter in SyncAdapters)
                if (adapter.SelectIncrementalChangesCommand == null || adapter.InsertCommand == null || adapter.UpdateCommand == null ||
                        adapter.DeleteCommand == null || adapter.SelectRowCommand == null || adapter.InsertMetadataCommand == null ||
                        adapter.UpdateMetadataCommand == null || adapter.DeleteMetadataCommand == null)
                    throw new InvalidOperationException("The commands of adapter " + adapter.TableName + " are not set.");

            if (Connection.State != ConnectionState.Open)
                Connection.Open();
            IDbTransaction transaction = CreateEnumerationTransaction();
            try
            {
                SelectScopeInfoCommand.Transaction = transaction;
                SetParameter(SelectScopeInfoCommand, DbSyncSession.SyncScopeName, ScopeName);
                using (IDataReader reader = SelectScopeInfoCommand.ExecuteReader())
                {
                    if (!reader.Read())
                        throw new InvalidOperationException("The scope " + ScopeName + " is not provisioned.");
                    ScopeLocalId = Convert.ToInt32(reader["scope_local_id"]);
                }
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
        }

        public override void EndSession(SyncSessionContext syncSessionContext)
        {
        }

        /// <summary>
        /// Parameters are found by name with or without the "@" prefix.
        /// </summary>
        private static void SetParameter(IDbCommand command, string name, object value)
        {
            foreach (IDataParameter parameter in command.Parameters)
                if (parameter.ParameterName == name || parameter.ParameterName == "@" + name)
                    parameter.Value = value;
        }
    }
}
