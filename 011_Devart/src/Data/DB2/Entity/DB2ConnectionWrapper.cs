/*
 * Specializes ConnectionWrapper for DB2. It creates a DB2Connection from a connection string,
 * wraps commands in DB2ParameterInliningCommand, and exposes the inner connection through
 * IDB2ConnectionAdapter.
 */
using System.Data.Common;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
	internal class DB2ConnectionWrapper : ConnectionWrapper, IDB2ConnectionAdapter
	{
		public DB2ConnectionWrapper(string connectionString) : base(connectionString)
		{
		}

		public DB2ConnectionWrapper(DbConnection connection) : base(connection)
		{
		}

		protected override DbConnection CreateConnection()
		{
			return new DB2Connection();
		}

		protected override DbCommandWrapper WrapCommand(DbCommandBase command)
		{
			return new DB2ParameterInliningCommand(command);
		}

		DB2Connection IDB2ConnectionAdapter.Connection
		{
			get
			{
				// This cast throws if a non-DB2 DbConnection was passed to the wrapping
				// constructor.
				return (DB2Connection)InnerConnection;
			}
		}
	}
}
