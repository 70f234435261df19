using System.Data;
using System.Data.Common;


using Devart.Common;

namespace Devart.Data.DB2
{
	/// <summary>
	/// Row-updating event data that exposes the command as a DB2Command.
	/// </summary>
	public class DB2RowUpdatingArgs : RowUpdatingEventArgs
	{
		public DB2RowUpdatingArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}
		#region Properties

		/// <summary>
		/// The getter casts, so it throws if the base command is not a DB2Command.
		/// </summary>
		public DB2Command DB2Command
		{
			set { base.Command = value; }
			get { return (DB2Command)base.Command; }
		}
		#endregion
	}

	/// <summary>
	/// Row-updated event data; the command is read-only here.
	/// </summary>
	public class DB2RowUpdatedArgs : RowUpdatedEventArgs
	{
		public DB2RowUpdatedArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
			: base(row, command, statementType, tableMapping)
		{
		}

		#region Properties

		public DB2Command DB2Command
		{
			get { return (DB2Command)base.Command; }
		}
		#endregion
	}
}
