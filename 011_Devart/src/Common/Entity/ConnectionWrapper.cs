/*
 * Base DbConnection that passes every member through to an inner provider connection. Subclasses
 * supply the inner connection through CreateConnection when only a string is given, and wrap each
 * created command through WrapCommand. Transactions started here are paired with the wrapper, and
 * disposing the wrapper also disposes the inner connection.
 */
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace Devart.Common.Entity
{
	internal abstract class ConnectionWrapper : DbConnection
	{
		private DbConnection innerConnection;

		protected abstract DbConnection CreateConnection();

		protected abstract DbCommandWrapper WrapCommand(DbCommandBase command);

		public ConnectionWrapper(string connectionString)
		{
			// Only null is rejected; an empty string is passed on to the inner connection.
			ArgumentValidator.ThrowIfNull(connectionString, "connectionString");

			// CreateConnection runs from the base constructor before the derived constructor body,
			// so an override must not rely on derived-instance state.
			InnerConnection = CreateConnection();
			// The string is set only after the connection exists, which is why creation comes
			// first.
			InnerConnection.ConnectionString = connectionString;
		}

		public ConnectionWrapper(DbConnection connection)
		{
			ArgumentValidator.ThrowIfNull(connection, "connection");

			InnerConnection = connection;
		}

		public override string ConnectionString
		{
			get
			{
				return InnerConnection.ConnectionString;
			}
			set
			{
				InnerConnection.ConnectionString = value;
			}
		}

		public override string Database
		{
			get
			{
				return InnerConnection.Database;
			}
		}

		public override string DataSource
		{
			get
			{
				return InnerConnection.DataSource;
			}
		}

		public override string ServerVersion
		{
			get
			{
				return InnerConnection.ServerVersion;
			}
		}

		public override ConnectionState State
		{
			get
			{
				return InnerConnection.State;
			}
		}

		public override void ChangeDatabase(string databaseName)
		{
			InnerConnection.ChangeDatabase(databaseName);
		}

		public override void Close()
		{
			InnerConnection.Close();
		}

		public override void Open()
		{
			InnerConnection.Open();
		}

		protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
		{
			// The inner transaction is paired with this wrapper rather than returned directly.
			return new ConnectionTransaction(this, InnerConnection.BeginTransaction(isolationLevel));
		}

		public override void EnlistTransaction(Transaction transaction)
		{
			InnerConnection.EnlistTransaction(transaction);
		}

		protected override DbCommand CreateDbCommand()
		{
			// The cast requires the provider's command to derive from DbCommandBase; any other
			// command type throws InvalidCastException here.
			var command = (DbCommandBase)InnerConnection.CreateCommand();
			return WrapCommand(command);
		}

		public DbConnection InnerConnection
		{
			get
			{
				return innerConnection;
			}
			private set
			{
				innerConnection = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Disposing the wrapper also disposes the inner connection, including one that was
			// supplied by the caller; the finalizer leaves it alone.
			if (disposing)
			{
				InnerConnection?.Dispose();
			}
		}
	}
}
