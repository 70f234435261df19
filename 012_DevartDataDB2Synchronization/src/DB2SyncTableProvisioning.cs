/*
 * Provisions one table on DB2. The public constructor wraps a DB2Connection in a new
 * DB2SyncConnection, the internal one reuses a given SyncConnection, and Apply forwards a
 * DB2Transaction to the base as a DbTransaction.
 */
using System.Data.Common;
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization;
using System.Transactions;

namespace Devart.Data.DB2.Synchronization
{
	public class DB2SyncTableProvisioning : SyncTableProvisioning
    {
        public DB2SyncTableProvisioning(DB2Connection connection, DbSyncTableDescription tableDescription)
            : base(new DB2SyncConnection(connection), tableDescription)
        {
        }

        internal DB2SyncTableProvisioning(SyncConnection connection, DbSyncTableDescription tableDescription)
            : base(connection, tableDescription)
        {
        }

        public void Apply(DB2Transaction transaction)
        {
            base.Apply((DbTransaction)transaction);
        }
    }
}
