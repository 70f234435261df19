/*
 * Ties the shared database sync provider to DB2. It supplies the DB2 connection wrapper, the
 * command that reads scope information and the @ parameter prefix, and it opens Serializable
 * transactions for both applying and enumerating changes.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Synchronization.Data;
using Micro = Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Microsoft.Synchronization;
using System.Transactions;
using System.Data.SqlTypes;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.DB2.Synchronization
{
	public class DB2SyncProvider : DbSyncProviderBase
    {
        #region Constructors

        /// <summary>
		/// Create a new instance of DB2SyncProvider
		/// </summary>
        public DB2SyncProvider()
            : base(null, null)
        {
        }

        /// <summary>
        /// Without a prefix or schema, these constructors pass an empty prefix and a null schema to
        /// the base.
        /// </summary>
        public DB2SyncProvider(string scopeName, DB2Connection connection)
            : base(scopeName, connection, string.Empty, null)
        {

        }

        public DB2SyncProvider(string scopeName, DB2Connection connection, string objectPrefix)
            : base(scopeName, connection, objectPrefix, null)
        {

        }

        public DB2SyncProvider(string scopeName, DB2Connection connection, string objectPrefix, string objectSchema)
            : base(scopeName, connection, objectPrefix, objectSchema)
        {

        }
        #endregion

        protected override string ParameterPrefix
        {
            get { return "@"; }
        }

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new DB2SyncConnection(connection);
        }

        /// <summary>
        /// Fills the SelectScopeInfo format with the forgotten-knowledge column name and the full
        /// scope-info object name. It then adds one string parameter, sync_scope_name, without a
        /// value.
        /// </summary>
        protected override IDbCommand CreateSelectScopeInfoCommand()
        {
            DbCommand command = new DB2Command("", (DB2Connection)Connection);
            command.CommandText = string.Format(SelectScopeInfo, ScopeForgottenKnowledgeColName,
                syncConnection.GetFullName(SyncObjectType.ScopeInfo));
            DbParameter param = command.CreateParameter();
            param.ParameterName = "sync_scope_name";
            param.DbType = DbType.String;
            command.Parameters.Add(param);
            return command;
        }

        protected override IDbTransaction CreateApplicationTransaction()
        {
            // The cast requires the connection's transaction to be a DB2Transaction; any other
            // type throws InvalidCastException.
            return (DB2Transaction)Connection.BeginTransaction(System.Data.IsolationLevel.Serializable);
        }

        protected override IDbTransaction CreateEnumerationTransaction()
        {
            // Enumeration uses the same Serializable level as application.
            return (DB2Transaction)Connection.BeginTransaction(System.Data.IsolationLevel.Serializable);
        }
    }
}
