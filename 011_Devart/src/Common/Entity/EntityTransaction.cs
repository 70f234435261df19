/*
 * Wraps a provider transaction so that it reports the entity connection as its connection.
 * Isolation level, commit and rollback all go straight to the inner transaction, and disposing the
 * wrapper disposes the inner one.
 */
namespace Devart.Common.Entity
{
	using System.Data;
	using System.Data.Common;

	internal partial class EntityTransaction : DbTransaction, System.IDisposable
	{
		public EntityTransaction(EntityConnection connection, DbTransaction internalTransaction)
		{
			Guard.ArgumentNotNull(connection, "connection");
			Guard.ArgumentNotNull(internalTransaction, "internalTransaction");
			_connection = connection;
			InternalTransaction = internalTransaction;
		}

		public override IsolationLevel IsolationLevel
		{
			get
			{
				return InternalTransaction.IsolationLevel;
			}
		}

		protected override DbConnection DbConnection
		{
			get
			{
				return _connection;
			}
		}

		public override void Commit()
		{
			InternalTransaction.Commit();
		}

		public override void Rollback()
		{
			InternalTransaction.Rollback();
		}

		/// <summary>
		/// This hides the base Dispose. The base call runs Dispose(true), which disposes the inner
		/// transaction, and then both references are cleared.
		/// </summary>
		public void Dispose()
		{
			base.Dispose();
			_connection = null;
			InternalTransaction = null;
		}

		protected override void Dispose(bool disposing)
		{
			// The null check matters after the public Dispose has cleared the inner reference, so
			// a second disposal does nothing here.
			if (disposing && _internalTransaction != null)
			{
				_internalTransaction.Dispose();
			}
			base.Dispose(disposing);
		}

		public DbTransaction InternalTransaction
		{
			get
			{
				return _internalTransaction;
			}
			private set
			{
				_internalTransaction = value;
			}
		}
	}
}
