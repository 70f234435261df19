using System.Data;
using System.Data.Common;


using Devart.Common;

namespace Devart.Data.DB2
{
	/// <summary>
	/// Row-updating event data that exposes the command as a Db2Command.
	/// </summary>
	internal class DB2RowUpdatingArgs : RowUpdatingEventArgs
	{
		public DB2RowUpdatingArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}
		#region Properties

		/// <summary>
		/// The getter casts, so it throws if the base command is not a Db2Command.
		/// </summary>
		public Db2Command DB2Command
		{
			set { base.Command = value; }
			get { return (Db2Command)base.Command; }
		}
		#endregion
	}

	/// <summary>
	/// Row-updated event data; the command is read-only here.
	/// </summary>
	internal class DB2RowUpdatedArgs : RowUpdatedEventArgs
	{
		public DB2RowUpdatedArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		#region Properties

		public Db2Command DB2Command
		{
			get { return (Db2Command)base.Command; }
		}
		#endregion
	}
}
