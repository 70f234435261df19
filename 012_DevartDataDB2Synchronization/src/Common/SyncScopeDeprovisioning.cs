/*
 * Deprovisioning of a scope or of the whole store. A scope loses the objects of the tables that no
 * other scope syncs, and its scope rows; the last scope takes the store objects with it. Which
 * triggers go is decided by the provider (DropTriggers).
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Data.Synchronization
{
    public abstract class SyncScopeDeprovisioning
    {
        internal SyncConnection syncConnection;
        internal List<SyncProviderScopeConfiguration> allConfigurationsCache = new List<SyncProviderScopeConfiguration>();

        protected SyncScopeDeprovisioning(DbConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            syncConnection = CreateSyncConnection(connection);
        }

        internal abstract SyncConnection CreateSyncConnection(DbConnection connection);

        /// <summary>
        /// Adds the drops of the triggers that go with the scope; null means all scopes.
        /// </summary>
        protected abstract void DropTriggers(SyncProviderScopeConfiguration configuration);

        public string ObjectPrefix
        {
            get { return syncConnection.ObjectPrefix; }
            set { syncConnection.ObjectPrefix = value; }
        }

        public string ObjectSchema
        {
            get { return syncConnection.ObjectSchema; }
            set { syncConnection.ObjectSchema = value; }
        }

        /// <summary>
        /// Removes the scope; objects of tables that other scopes sync are kept.
        /// </summary>
        public void DeprovisionScope(string scopeName)
        {
            syncConnection.ClearStatements();
            syncConnection.BeginConnection();
            try
            {
                allConfigurationsCache = syncConnection.ReadScopeConfigurations(null);
                SyncProviderScopeConfiguration configuration = null;
                foreach (SyncProviderScopeConfiguration item in allConfigurationsCache)
                    if (item.ScopeName == scopeName)
                        configuration = item;
                if (configuration == null)
                    throw new ArgumentException(string.Format("The scope {0} is not found.", scopeName), "scopeName");

                // The last scope shares nothing, so the whole store goes.
                if (allConfigurationsCache.Count == 1)
                    AddStoreDrops();
                else
                {
                    DropTriggers(configuration);
                    Dictionary<string, SyncProviderAdapterConfiguration> shared = GetTables(GetAllConfigurationWithExcept(configuration));
                    foreach (SyncProviderAdapterConfiguration adapter in configuration.AdapterConfigurations)
                        if (!shared.ContainsKey(adapter.TableName))
                            DropTableObjects(adapter);
                    syncConnection.AddTemplate("DeleteScopeRow", syncConnection.GetFullName(SyncObjectType.ScopeConfig), scopeName);
                    syncConnection.AddTemplate("DeleteScopeRow", syncConnection.GetFullName(SyncObjectType.ScopeInfo), scopeName);
                }
                syncConnection.ApplyStatements(null);
            }
            finally
            {
                syncConnection.EndConnection();
            }
        }

        /// <summary>
        /// Removes all scopes and the store objects.
        /// </summary>
        public void DeprovisionStore()
        {
            syncConnection.ClearStatements();
            syncConnection.BeginConnection();
            try
            {
                allConfigurationsCache = syncConnection.ReadScopeConfigurations(null);
                AddStoreDrops();
                syncConnection.ApplyStatements(null);
            }
            finally
            {
                syncConnection.EndConnection();
            }
        }

        private void AddStoreDrops()
        {
            DropTriggers(null);
            foreach (SyncProviderAdapterConfiguration adapter in GetTables(allConfigurationsCache).Values)
                DropTableObjects(adapter);
            syncConnection.DropStoreObjects();
        }

        private void DropTableObjects(SyncProviderAdapterConfiguration adapter)
        {
            foreach (string procedure in adapter.ProcedureNames)
                syncConnection.DropObject(SyncObjectType.SelectChangesProcedure, procedure);
            syncConnection.DropObject(SyncObjectType.TrackingTable, adapter.TrackingTableName);
        }

        /// <summary>
        /// Table name to its first adapter over the given scopes.
        /// </summary>
        private static Dictionary<string, SyncProviderAdapterConfiguration> GetTables(IEnumerable<SyncProviderScopeConfiguration> configurations)
        {
            Dictionary<string, SyncProviderAdapterConfiguration> tables = new Dictionary<string, SyncProviderAdapterConfiguration>();
            foreach (SyncProviderScopeConfiguration scope in configurations)
                foreach (SyncProviderAdapterConfiguration adapter in scope.AdapterConfigurations)
                    if (!tables.ContainsKey(adapter.TableName))
                        tables.Add(adapter.TableName, adapter);
            return tables;
        }

        /// <summary>
        /// All stored scope configurations except the given one (all of them for null).
        /// </summary>
        internal IEnumerable<SyncProviderScopeConfiguration> GetAllConfigurationWithExcept(SyncProviderScopeConfiguration exceptConfiguration)
        {
            foreach (SyncProviderScopeConfiguration configuration in allConfigurationsCache)
                if (exceptConfiguration == null || configuration.ScopeName != exceptConfiguration.ScopeName)
                    yield return configuration;
        }

        internal IEnumerable<string> GetAdapterTriggers(SyncProviderAdapterConfiguration adapter)
        {
            return new[] { adapter.InsertTriggerName, adapter.UpdateTriggerName, adapter.DeleteTriggerName };
        }
    }
}
