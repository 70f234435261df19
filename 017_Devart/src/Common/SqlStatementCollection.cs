/*
 * Holds the statement collection type and the two event argument types that a script raises. The
 * collection is a typed facade over CollectionBase's list, casting on read and accepting only
 * SqlStatement through its own methods. ScriptErrorEventArgs is raised for a failed statement, and
 * its handled flag is the one value a handler can change: setting it true makes the script swallow
 * the exception and continue. ScriptEventArgs is raised after each statement that ran without
 * being cancelled. Both carry -1 for position, line, column and kind when no statement was
 * available.
 */
using System;
using System.Reflection;

namespace Devart.Common
{
  #region SqlStatementCollection

  [DefaultMember("Item")]
  public class SqlStatementCollection : System.Collections.CollectionBase
  {
    public SqlStatementCollection() { }

    public SqlStatement GetItem(int index) {
      // Throws InvalidCastException if something other than a SqlStatement was stored through the
      // untyped List.
      return (SqlStatement)this.List[index];
    }

    public void SetItem(int index, SqlStatement value) {
      this.List[index] = value;
    }

    public int Add(SqlStatement value) {
      return this.List.Add(value);
    }

    public void Insert(int index, SqlStatement value) {
      this.List.Insert(index, value);
    }

    public int IndexOf(SqlStatement value) {
      return this.List.IndexOf(value);
    }

    public bool Contains(SqlStatement value) {
      return this.List.Contains(value);
    }

    public void Remove(SqlStatement value) {
      this.List.Remove(value);
    }

    public void CopyTo(SqlStatement[] array, int index) {
      this.List.CopyTo(array, index);
    }
  }

	#endregion

	#region ScriptErrorEventArgs

	public sealed class ScriptErrorEventArgs : EventArgs
  {
		private readonly Exception _exception;
		/// <summary>
		/// False by default, so the failure is rethrown unless a handler calls SetHandled(true).
		/// </summary>
		private bool _handled;
		private readonly long _endOffset;
		private readonly int _line;
		private readonly int _column;
		private readonly long _startOffset;
		private readonly string _sql;
    private ErrorKind _kind;
    public ScriptErrorEventArgs(Exception exception, string sql, long startOffset, long endOffset, int line, int column, ErrorKind kind) {
      this._exception = exception;
      this._sql = sql;
      this._startOffset = startOffset;
      this._endOffset = endOffset;
      this._line = line;
      this._column = column;
      this._kind = kind;
    }

    public Exception Exception() {
      return this._exception;
    }

    public bool Handled() {
      return this._handled;
    }

    public void SetHandled(bool value) {
      this._handled = value;
    }

    public string StatementText() {
			return this._sql;
		}

    public long StartOffset()
    {
      return this._startOffset;
    }

    public long EndOffset()
    {
      return this._endOffset;
    }

    public int Line()
    {
      return this._line;
    }

    public int Column()
    {
      return this._column;
    }

    public ErrorKind ErrorKind()
    {
      return this._kind;
    }
  }

  #endregion

  #region ScriptEventArgs

  public sealed class ScriptEventArgs : EventArgs
  {
    private readonly string _sql;
    private readonly long _endOffset;
    private readonly long _startOffset;
    private readonly int _line;
    private readonly int _column;
    private ErrorKind _kind;

    /// <summary>
    /// Internal, so only the script creates these; subscribers only read them.
    /// </summary>
    internal ScriptEventArgs(string sql, long startOffset, long endOffset, int line, int column, ErrorKind kind)
    {
      this._sql = sql;
      this._startOffset = startOffset;
      this._endOffset = endOffset;
      this._line = line;
      this._column = column;
      this._kind = kind;
    }

    public string StatementText()
    {
      return this._sql;
    }

    public long StartOffset()
    {
      return this._startOffset;
    }

    public long EndOffset()
    {
      return this._endOffset;
    }

    public int Line()
    {
      return this._line;
    }

    public int Column()
    {
      return this._column;
    }

    public ErrorKind ErrorKind()
    {
      return this._kind;
    }
  }
  #endregion
}
