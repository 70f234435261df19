/*
 * Runs a SQL script one statement at a time in one of two modes. In streaming mode (_statements
 * null), each Step asks the subclass's TryReadStatement for the next statement from the lexer. In
 * cached mode, Statements() parses everything once and Step walks _pos through the collection.
 * Execute and GetNextReader both drive Step; the statement then calls back into RunStatement,
 * which builds, runs and disposes one IDbCommand. Failures raise the error event and are rethrown
 * unless a handler marks them handled. Loading new text increments version, which makes every
 * previously created SqlStatement throw.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Drawing.Design;
using System.Threading;

namespace Devart.Common
{
	public abstract class DbScript : Component
	{
		// Links
		protected readonly Lexer scriptSource;
		// State
		private SqlStatementCollection _statements;
		/// <summary>
		/// Set by Cancel or by ResolveAction; Step turns it into a false result, which ends the
		/// Execute loop.
		/// </summary>
		private bool _cancel;
		private IDbConnection _connection;
		/// <summary>
		/// Next index into _statements; used only in cached mode.
		/// </summary>
		private int _pos;
		/// <summary>
		/// Captured by each SqlStatement at creation and compared on every access, so statements
		/// from older script text are rejected.
		/// </summary>
		internal uint version;
		/// <summary>
		/// Only a reader opened by LoadFromFile is kept here, so Close and Dispose close only that
		/// one.
		/// </summary>
		StreamReader _reader;
		// Local- Commandtimeout
		private int _commandTimeout = DefaultTimeout;
		/// <summary>
		/// True once a non-default timeout was set explicitly; while false, CommandTimeout follows
		/// the connection's default.
		/// </summary>
		protected bool timeoutOverridden;
		// Processing fields
		IDbCommand _command;
		private string _name;
		// Handlers
		private ScriptErrorHandler SqlScriptError;
		private ScriptEventHandler StatementExecute;

		private const int DefaultTimeout = 30;

		#region Initialization

		protected DbScript(Lexer arguments) {
			this.scriptSource = arguments;
		}

		/// <summary>
		/// Closes the file reader and any command still running before the component is disposed.
		/// </summary>
		protected override void Dispose(bool disposing) {
			Close();
			base.Dispose(disposing);
		}

		private void Close() {
			if (_reader != null)
				_reader.Close();
			if (_command != null)
				_command.Dispose();
		}

		#endregion

		#region Execution

		/// <summary>
		/// Clears any earlier cancel, rewinds, then steps until no statement remains, the script is
		/// cancelled, or an unhandled error is rethrown.
		/// </summary>
		public void Execute() {
			_cancel = false;
			CommonUtils.CheckConnectionOpen(_connection);
			Reset();
			IDataReader reader;
			while (Step(true, out reader));
		}

		public void LoadFromStream(Stream stream) {
			scriptSource.Reader = new StreamReader(stream, System.Text.Encoding.Default);
			Invalidate();
		}

		public void LoadFromFile(string scriptFile) {
			if (_reader != null) {
				_reader.Close();
				_reader = null;
			}
			_reader = new StreamReader(scriptFile, System.Text.Encoding.Default);
			scriptSource.Reader = _reader;
			Invalidate();
		}

		public void LoadFromReader(TextReader scriptReader) {
			scriptSource.Reader = scriptReader;
			Invalidate();
		}

		public bool GetNextReader(out IDataReader reader) {
			return Step(false, out reader);
		}

		/// <summary>
		/// mode true runs the statement as a non-query, false returns its reader. The return value
		/// is true while another step is worthwhile: false when no statement was left or
		/// cancellation was requested. A handled error still returns true, so the loop goes on with
		/// the next statement.
		/// </summary>
		private bool Step(bool mode, out IDataReader reader) {
			reader = null;
			CommonUtils.CheckConnectionOpen(_connection);
			SqlStatement stmt = null;
			bool result = false;
			try {
				if (_statements == null)
					TryReadStatement(out stmt);
				else if (_pos < _statements.Count) {
					stmt = _statements.GetItem(_pos);
					_pos++;
				}
				if (stmt != null) {
					if (mode)
						stmt.ExecuteNonQuery();
					else
						reader = stmt.ExecuteReader();
					result = true;
				}
			}
			catch (Exception e) {
				string text;
				long offset, length;
				int line, column;
				ErrorKind kind;
				GetStmtInfo(stmt, out text, out offset, out length, out line, out column, out kind);
				ScriptErrorEventArgs errArgs = new ScriptErrorEventArgs(e, text, (int)offset, (int)length, line, column, kind);
				RaiseError(errArgs);
				if (!errArgs.Handled())
					throw;
				result = true;
			}
			result &= !_cancel;
			if (result)
				RaiseStatementEvent(stmt);
			return result;

		}
		#endregion

		#region Execution Preparation

		/// <summary>
		/// In streaming mode the lexer is rewound; in cached mode only the position resets and the
		/// parsed statements are kept.
		/// </summary>
		public virtual void Reset() {
			if (_statements == null) {
				this.scriptSource.Reset();
			} else
				_pos = 0;
		}

		/// <summary>
		/// Called after any change of source; the next Statements() call reparses.
		/// </summary>
		protected virtual void Invalidate() {
			version++;
			if (_statements != null)
				_statements.Clear();
			_statements = null;
		}

		protected abstract bool TryReadStatement(out SqlStatement stmt);

		protected void MarkCancelled() {
			_cancel = true;
		}

		/// <summary>
		/// Cancels the command currently running, if any, and stops further steps.
		/// </summary>
		public virtual void Cancel() {
			if (_command != null)
				_command.Cancel();
			MarkCancelled();
		}
		#endregion

		#region Processing Routines

		protected SqlStatement CreateStatement(int offset, int length, int line, int column, string text, ErrorKind kind) {
			return new SqlStatement(this, offset, length, line, column, text, kind);
		}

		internal IDataReader RunStatement(SqlStatement stmt, bool nonQuery) {
			return ExecuteStatementReader(stmt, nonQuery);
		}

		/// <summary>
		/// ResolveAction can cancel the script or supply its own result. Otherwise a fresh command
		/// is built with the timeout, name and text and is then run. _command is held in a field
		/// while running so that Cancel can reach it, and it is disposed in the finally block.
		/// </summary>
		protected virtual IDataReader ExecuteStatementReader(SqlStatement stmt, bool nonQuery) {
			IDataReader result;
			switch (ResolveAction(stmt, out result)) {
				case StatementAction.Cancel:
					MarkCancelled();
					break;
				case StatementAction.Continue:
					if (CanContinueAfter(stmt)) {
						try {
							_command = CreateCommand2();
							_command.CommandTimeout = CommandTimeout();
							PrepareCommand(_command);
							_command.CommandText = stmt.Text();
							if (nonQuery)
								_command.ExecuteNonQuery();
							else
								result = _command.ExecuteReader();
						}
						finally {
							if (_command != null) {
								_command.Dispose();
								_command = null;
							}
						}
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// Statements classified as comments are skipped without sending anything to the server.
		/// </summary>
		protected virtual bool CanContinueAfter(SqlStatement stmt) {
			return !(stmt.ErrorKind() == ErrorKind.COMMENT);
		}

		protected virtual IDbCommand CreateCommand2() {
			return Connection.CreateCommand();
		}

		protected virtual StatementAction ResolveAction(SqlStatement stmt, out IDataReader result) {
			result = null;
			return StatementAction.Continue;
		}

		/// <summary>
		/// Token codes not listed here map to USE; so do COMMIT and ROLLBACK. WITH starts a query,
		/// so it maps to SELECT.
		/// </summary>
		protected virtual ErrorKind MapErrorKind(Token token) {
			ErrorKind type = ErrorKind.USE;
			switch (token.Code) {
				case 2028: type = ErrorKind.SELECT; break;
				case 2029: type = ErrorKind.INSERT; break;
				case 2031: type = ErrorKind.UPDATE; break;
				case 2030: type = ErrorKind.DELETE; break;
				case 2025: type = ErrorKind.ALTER; break;
				case 2027: type = ErrorKind.DROP; break;
				case 2026: type = ErrorKind.CREATE; break;
				case 2034: type = ErrorKind.USE; break;
				case 2035: type = ErrorKind.USE; break;
				case 2032: type = ErrorKind.SELECT; break;
				case 2033: type = ErrorKind.TRUNCATE; break;
			}
			return type;
		}

		protected void RaiseStatementEvent(SqlStatement stmt) {
			if (StatementExecute != null) {
				string text;
				long offset, length;
				int line, column;
				ErrorKind kind;
				GetStmtInfo(stmt, out text, out offset, out length, out line, out column, out kind);
				StatementExecute(this, new ScriptEventArgs(text, offset, length, line, column, kind));
			}
		}

		/// <summary>
		/// Without a statement, every value is -1. A negative offset or length is mapped to
		/// UInt32.MaxValue - 1 plus the value; for example -1 becomes 4294967293.
		/// </summary>
		private static void GetStmtInfo(SqlStatement stmt, out string text, out long offset, out long length, out int line, out int column, out ErrorKind kind) {
			text = null;
			offset = -1;
			length = -1;
			line = -1;
			column = -1;
			kind = (ErrorKind)(-1);
			if (stmt != null) {
				text = stmt.Text();
				line = stmt.Line();
				column = stmt.Column();
				kind = stmt.ErrorKind();
				offset = (stmt.StartOffset() >= 0) ? stmt.StartOffset() : UInt32.MaxValue - 1 + stmt.StartOffset();
				length = (stmt.Length() >= 0) ? stmt.Length() : UInt32.MaxValue - 1 + stmt.Length();
			}
		}

		protected void RaiseError(ScriptErrorEventArgs e) {
			if (SqlScriptError != null)
				SqlScriptError(this, e);
		}

		#endregion

		#region Scripting Routines

		public IDbConnection Connection {
			get { return _connection; }
			set { SetConnection(value); }
		}

		public void SetConnection(IDbConnection value) {
			_connection = value;
			OnConnectionChanged();
		}

		internal string GetStatementText(SqlStatement stmt) {
			return ExtractStatementText(stmt);
		}

		protected virtual SqlStatementCollection CreateStatementCollection() {
			return new SqlStatementCollection();
		}

		protected virtual string ExtractStatementText(SqlStatement stmt) {
			if (stmt != null)
				return ScriptText.Substring(stmt.StartOffset(), stmt.Length());
			return string.Empty;
		}

		protected virtual void OnConnectionChanged() {}

		public virtual string ScriptText {
			get {
				string text = scriptSource.Source;
				return text == null ? "" : text;
			}
			set { SetScriptText(value); }
		}

		public virtual void SetScriptText(string value) {
			if (scriptSource.Source != value) {
				scriptSource.Source = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Only possible for script text: throws when the lexer reads from a stream or reader.
		/// Parses every statement once and caches the result until the next Invalidate.
		/// </summary>
		public SqlStatementCollection Statements() {
			if (scriptSource.Reader != null)
				throw new InvalidOperationException();
			if (_statements != null)
				return _statements;

			_statements = CreateStatementCollection();

			scriptSource.Reset();
			SqlStatement stmt;
			while (TryReadStatement(out stmt))
				_statements.Add(stmt);
			_pos = 0;

			return _statements;
		}

		/// <summary>
		/// Example: with the default of 30 never changed and a connection set, the subclass's
		/// DefaultCommandTimeout decides.
		/// </summary>
		public int CommandTimeout() {
			if (!timeoutOverridden && Connection != null)
				return DefaultCommandTimeout();
			return _commandTimeout;
		}

		public void SetCommandTimeout(int value) {
			if (value < 0)
				throw new ArgumentException(ResourceStrings.GetValue("InvalidCommandTimeout", value));
			// Setting the current value again does not mark the timeout as overridden.
			if (_commandTimeout != value) {
				_commandTimeout = value;
				timeoutOverridden = true;
			}
		}

		protected virtual int DefaultCommandTimeout() {
			return _commandTimeout;
		}

		/// <summary>
		/// Commands that expose a Name property get the site name, or, when unsited, the short type
		/// name followed by this instance's hash code, such as "DB2Script" plus its hash digits.
		/// </summary>
		private void PrepareCommand(object command) {
			#region Set command name
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(command).Find("Name", false);
			if (descriptor != null) {
				if (CommonUtils.CheckStringEmpty(SiteName())) {
					string fullName = GetType().FullName;
					int dotIndex = fullName.LastIndexOfAny(new Char[] { '.' });
					descriptor.SetValue(command, fullName.Substring(dotIndex + 1, fullName.Length - dotIndex - 1) + GetHashCode().ToString());
				} else
					descriptor.SetValue(command, SiteName());
			}
			#endregion
		}

		public string SiteName() {
			if (Site != null)
				return Site.Name;

			return _name == null ? 
				String.Empty : _name;
		}

		public void SetSiteName(string value) {
			if (Site == null) 
				_name = (value == null ? String.Empty : value); 
		}

		/// <summary>
		/// Lock-free add: if another thread changed the field between the read and the exchange,
		/// the loop retries with the newer delegate, so neither handler is lost. The three methods
		/// below work the same way.
		/// </summary>
		public void AddStatementHandler(ScriptEventHandler handler) {
			ScriptEventHandler prev = StatementExecute;
			ScriptEventHandler current;
			do {
				current = prev;
				ScriptEventHandler _statementHandler = (ScriptEventHandler)Delegate.Combine(current, handler);
				prev = Interlocked.CompareExchange(ref StatementExecute, _statementHandler, current);
			} while (!ReferenceEquals(prev, current));
		}

		public void RemoveStatementHandler(ScriptEventHandler handler) {
			ScriptEventHandler prev = StatementExecute;
			ScriptEventHandler current;
			do {
				current = prev;
				ScriptEventHandler _statementHandler = (ScriptEventHandler)Delegate.Remove(current, handler);
				prev = Interlocked.CompareExchange(ref StatementExecute, _statementHandler, current);
			} while (!ReferenceEquals(prev, current));
		}

		public void AddErrorHandler(ScriptErrorHandler handler) {
			ScriptErrorHandler prev = SqlScriptError;
			ScriptErrorHandler current;
			do {
				current = prev;
				ScriptErrorHandler _errorHandler = (ScriptErrorHandler)Delegate.Combine(current, handler);
				prev = Interlocked.CompareExchange(ref SqlScriptError, _errorHandler, current);
			} while (!ReferenceEquals(prev, current));
		}

		public void RemoveErrorHandler(ScriptErrorHandler handler) {
			ScriptErrorHandler prev = SqlScriptError;
			ScriptErrorHandler current;
			do {
				current = prev;
				ScriptErrorHandler _errorHandler = (ScriptErrorHandler)Delegate.Remove(current, handler);
				prev = Interlocked.CompareExchange(ref SqlScriptError, _errorHandler, current);
			} while (!ReferenceEquals(prev, current));
		}

		#endregion
	}
}
