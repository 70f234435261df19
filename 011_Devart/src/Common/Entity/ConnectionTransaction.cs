/*
 * Wraps a provider transaction so that it reports the wrapper connection as its owner, while
 * isolation level, commit and rollback go to the inner transaction. Disposing disposes the inner
 * transaction and then drops both references.
 */
namespace Devart.Common.Entity {
	using System;
	using System.Data.Common;
	using System.Data;
	using System.Diagnostics.CodeAnalysis;
	
	internal class ConnectionTransaction : DbTransaction, IDisposable {
		private ConnectionWrapper connection;
		private DbTransaction internalTransaction;
		
		public ConnectionTransaction(ConnectionWrapper connection, DbTransaction internalTransaction) {
			ArgumentValidator.ThrowIfNull(connection, "connection");
			ArgumentValidator.ThrowIfNull(internalTransaction, "internalTransaction");
			this.connection = connection;
			SetInternalTransaction(internalTransaction);
		}
		
		public override IsolationLevel IsolationLevel {
			get {
				return InternalTransaction().IsolationLevel;
			}
		}
		
		protected override DbConnection DbConnection {
			get {
				return connection;
			}
		}
		
		public override void Commit() {
            InternalTransaction().Commit();
		}
		
		public override void Rollback() {
            InternalTransaction().Rollback();
		}
		
		/// <summary>
		/// Because the class lists IDisposable itself, the interface maps to this method.
		/// base.Dispose runs Dispose(true), which disposes the inner transaction, so the fields are
		/// cleared only afterwards; clearing them first would skip that step.
		/// </summary>
		public new void Dispose() {
			base.Dispose();
			this.connection = null;
			SetInternalTransaction(null);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && this.internalTransaction != null) {
				this.internalTransaction.Dispose();
			}
			base.Dispose(disposing);
		}
		
		public DbTransaction InternalTransaction() {
			return this.internalTransaction;
		}
		
		private void SetInternalTransaction(DbTransaction value) {
			this.internalTransaction = value;
		}
	}
}
