/*
 * Describes one statement of a script: its position, text and kind, stamped with the script
 * version it was read under. Every accessor except ErrorKind checks that stamp, so a statement
 * becomes unusable once the script text changes. Execution goes back through the owning script,
 * which creates the command.
 */
using System;
using System.Data;

namespace Devart.Common
{
	#region SqlStatement

	/// <summary>
	/// This class represents single parsed statement in DbScript.
	/// </summary>
	public class SqlStatement
	{
		private readonly DbScript Script;
		private readonly int Offset;
		private readonly int StatementLength;
		private readonly int StatementLine;
		private readonly int StatementColumn;
		/// <summary>
		/// Compared against the owner's version on each access; a mismatch means the text this
		/// statement points into is gone.
		/// </summary>
		private readonly uint ScriptTextVersion;
		/// <summary>
		/// Null when the statement carries no text of its own; Text then slices it out of the
		/// script.
		/// </summary>
		private readonly string SubString;
		private readonly ErrorKind Kind;

		#region Initialization

		protected internal SqlStatement(DbScript owner, int offset, int length, int line, int column, string sql, ErrorKind kind) {
			Script = owner;
			Offset = offset;
			StatementLength = length;
			StatementLine = line;
			StatementColumn = column;
			ScriptTextVersion = owner.version;
			SubString = sql;
			Kind = kind;
		}

		#endregion		

		#region Execution

		/// <summary>
		/// Executes single DbStatement.
		/// </summary>
		/// <returns>IDataReader object.</returns>
		public IDataReader ExecuteReader() {
			CheckStatement();
			// The owner decides whether to run, skip or cancel and returns null when nothing
			// produced a reader.
			return Script.RunStatement(this, false);
		}

		/// <summary>
		/// Executes single DbStatement without outputing any data.
		/// </summary>
		public void ExecuteNonQuery() {
			CheckStatement();
			Script.RunStatement(this, true);
		}

		private void CheckStatement() {
			if (Script == null || ScriptTextVersion != Script.version)
				throw new InvalidOperationException("The SqlStatement object is no longer valid due to modification of DbScript.ScriptText property.");
		}

		#endregion

		#region Scripting

		/// <summary>
		/// Retrieves a string value from <see cref="SqlStatement.SubString"/> if it is set.
		/// Otherwise, it calls <see cref="DbScript.GetStatementText"/> to retrieve a string.
		/// </summary>
		public string Text() {
			CheckStatement();
			return SubString != null ? SubString : Script.GetStatementText(this);
		}

		public int StartOffset() {
			CheckStatement();
			return Offset;
		}

		public int Length() {
			CheckStatement();
			return StatementLength;
		}

		public int Line() {
			CheckStatement();
			return StatementLine;
		}

		public int Column() {
			CheckStatement();
			return StatementColumn;
		}

		/// <summary>
		/// Unlike the other accessors it does not check the version, so it still works on a stale
		/// statement.
		/// </summary>
		public ErrorKind ErrorKind() {
			return Kind;
		}
		#endregion
	}
	#endregion
}
