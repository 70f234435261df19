/*
 * Provisions a scope on DB2. The shorter constructors chain to the full one, defaulting to a null
 * scope description and FullForScope. The factory methods give the base a DB2SyncConnection and
 * DB2 table provisioning.
 */
using System.Data.Common;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Microsoft.Synchronization;

namespace Devart.Data.DB2.Synchronization
{
	public class DB2SyncScopeProvisioning : SyncScopeProvisioning
    {
        #region Constructor

        public DB2SyncScopeProvisioning(DB2Connection connection)
            : this(connection, null)
        {
        }

        public DB2SyncScopeProvisioning(DB2Connection connection, DbSyncScopeDescription scopeDescription)
            : this(connection, scopeDescription, SyncScopeProvisioningType.FullForScope)
        {

        }

        public DB2SyncScopeProvisioning(DB2Connection connection, SyncScopeProvisioningType provisioningType)
            : this(connection, null, provisioningType)
        {

        }

        public DB2SyncScopeProvisioning(DB2Connection connection, DbSyncScopeDescription scopeDescription, SyncScopeProvisioningType provisioningType)
            : base(connection, scopeDescription, provisioningType)
        {
        }

        #endregion

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new DB2SyncConnection(connection);
        }

        /// <summary>
        /// The connection argument is not used; each table provisioning shares the scope's existing
        /// syncConnection through the internal constructor.
        /// </summary>
        protected override SyncTableProvisioning CreateTableProvisioning(DbConnection connection, DbSyncTableDescription tableDescription)
        {
            return new DB2SyncTableProvisioning(syncConnection, tableDescription);
        }
    }
}
