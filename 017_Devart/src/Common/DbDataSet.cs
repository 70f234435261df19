/*
 * A DataSet whose tables are the provider's self-filling tables. It holds one connection that
 * its tables use when they have none of their own.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Common
{
	[Serializable()]
	public abstract class DbDataSet : DataSet
	{
		private DbConnection connection;

		protected DbDataSet()
			: base()
		{
		}

		protected DbDataSet(SerializationInfo info, StreamingContext context, bool ignoreSchema)
			: base(info, context, ignoreSchema)
		{
		}

		/// <summary>
		/// Makes an empty table of the provider's kind.
		/// </summary>
		public abstract DbDataTable CreateDataTable();

		public DbConnection GetConnection()
		{
			return connection;
		}

		public void SetConnection(DbConnection value)
		{
			connection = value;
		}

		public DbConnection Connection
		{
			get { return GetConnection(); }
			set { SetConnection(value); }
		}

		/// <summary>
		/// Copies the schema, the connection that the tables use when they have none of their own, and
		/// the tables' commands.
		/// </summary>
		public override DataSet Clone()
		{
			DbDataSet clone = (DbDataSet)base.Clone();
			clone.connection = connection;
			for (int i = 0; i < Tables.Count; i++)
				if (Tables[i] is DbDataTable && clone.Tables[i] is DbDataTable)
					((DbDataTable)Tables[i]).CopyCommandsTo((DbDataTable)clone.Tables[i]);
			return clone;
		}
	}
}
