/*
 * Provisioning of a scope: the store objects when missing, the objects of every table of the scope
 * (through the table provisioning of the provider) and the scope rows that record the scope and
 * its configuration. Script() gives the statements as text, Apply() runs them in one transaction.
 */
using System;
using System.Data.Common;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
    /// <summary>
    /// What a scope provisioning makes.
    /// </summary>
    public enum SyncScopeProvisioningType
    {
        /// <summary>
        /// Store objects, table objects and the scope rows.
        /// </summary>
        FullForScope
    }

    public abstract class SyncScopeProvisioning
    {
        internal SyncConnection syncConnection;
        private DbSyncScopeDescription scopeDescription;
        private readonly SyncScopeProvisioningType provisioningType;

        protected SyncScopeProvisioning(DbConnection connection, DbSyncScopeDescription scopeDescription, SyncScopeProvisioningType provisioningType)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");
            this.syncConnection = CreateSyncConnection(connection);
            this.scopeDescription = scopeDescription;
            this.provisioningType = provisioningType;
        }

        internal abstract SyncConnection CreateSyncConnection(DbConnection connection);

        protected abstract SyncTableProvisioning CreateTableProvisioning(DbConnection connection, DbSyncTableDescription tableDescription);

        public SyncScopeProvisioningType ProvisioningType
        {
            get { return provisioningType; }
        }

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

        public void PopulateFromScopeDescription(DbSyncScopeDescription scopeDescription)
        {
            this.scopeDescription = scopeDescription;
        }

        public bool ScopeExists(string scopeName)
        {
            return syncConnection.ScopeExists(scopeName);
        }

        public string Script()
        {
            Build();
            return syncConnection.RenderScript();
        }

        public void Apply()
        {
            Build();
            syncConnection.ApplyStatements(null);
        }

        /// <summary>
        /// Collects the statements; a scope that exists already is an error.
        /// </summary>
        private void Build()
        {
            if (scopeDescription == null)
                throw new InvalidOperationException("No scope description is given.");
            string scopeName = scopeDescription.ScopeName;

            syncConnection.ClearStatements();
            syncConnection.BeginConnection();
            try
            {
                if (syncConnection.ScopeExists(scopeName))
                    throw new InvalidOperationException(string.Format("The scope {0} exists already.", scopeName));

                syncConnection.CreateStoreObjects();
                SyncProviderScopeConfiguration configuration = new SyncProviderScopeConfiguration(scopeName);
                foreach (DbSyncTableDescription table in scopeDescription.Tables)
                {
                    SyncTableProvisioning tableProvisioning = CreateTableProvisioning(syncConnection.DbConnection, table);
                    tableProvisioning.AddStatements();
                    configuration.AdapterConfigurations.Add(tableProvisioning.CreateAdapterConfiguration());
                }

                syncConnection.AddTemplate("InsertScopeInfo", syncConnection.GetFullName(SyncObjectType.ScopeInfo), Guid.NewGuid(), scopeName);
                syncConnection.AddTemplate("InsertScopeConfig", syncConnection.GetFullName(SyncObjectType.ScopeConfig), scopeName, configuration.ToXml());
            }
            finally
            {
                syncConnection.EndConnection();
            }
        }
    }
}
