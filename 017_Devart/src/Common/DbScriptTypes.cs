/*
 * The kinds and callbacks of a script run: the kind of a statement told by its first keyword, what
 * the script does with a statement it is about to run, and the two handlers that hear of each
 * statement run and of each statement that failed.
 */
using System;

namespace Devart.Common
{
  /// <summary>
  /// Kind of a script statement. DbScript.MapErrorKind gives each leading keyword code its member;
  /// USE stands for every statement it does not list and COMMENT for a statement of comments only,
  /// which is not sent to the server.
  /// </summary>
  public enum ErrorKind
  {
    USE = 0,
    COMMENT,
    ALTER,
    CREATE,
    DROP,
    DELETE,
    INSERT,
    UPDATE,
    TRUNCATE,
    SELECT
  }

  /// <summary>
  /// What the script does with a statement before running it: run it, or stop the script.
  /// </summary>
  public enum StatementAction
  {
    Continue = 0,
    Cancel
  }

  /// <summary>
  /// Raised after each statement of a script that ran.
  /// </summary>
  public delegate void ScriptEventHandler(object sender, ScriptEventArgs e);

  /// <summary>
  /// Raised for a statement that failed; a handler that sets Handled lets the script go on.
  /// </summary>
  public delegate void ScriptErrorHandler(object sender, ScriptErrorEventArgs e);
}
