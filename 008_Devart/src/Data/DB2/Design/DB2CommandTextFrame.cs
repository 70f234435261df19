/*
 * Design-time frame that edits a DB2 command's text and writes it back into the command. For Text
 * commands it copies the editor text; for other command types it copies the selected database
 * object name. It marks parameters for regeneration when the text changes. The base frame calls
 * these overrides, and the list fillers open a non-null connection before asking DB2Utils for
 * routine or table names.
 */
using System;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design;
using System.Data;
using System.ComponentModel;
using Devart.Data.DB2;

namespace Devart.Data.DB2.Design
{
  #region  DB2CommandTextFrame

  internal class DB2CommandTextFrame : CommandTextFrame
  {
    /// <summary>
    /// Container created in InitializeComponent and disposed in Dispose when disposing is true.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region ctor
    public DB2CommandTextFrame()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #endregion
    #region pure virtuals

    /// <summary>
    /// Text commands use the editor text as is; other types use the selected object name.
    /// Parameters are marked for regeneration only for non-procedure commands that already have
    /// parameters or contain "@".
    /// </summary>
    protected override void CommandTextChanged()
    {
      string cmdText = null;
      if (Command.CommandType == CommandType.Text)
        cmdText = edText.Text;
      else
        cmdText = QuoteIfNeeded(cbDBObject.Text);

      // Writing back only on a real change keeps Modified and NeedRegenerateParams untouched when
      // the same text or object is selected again.
      if (Command.CommandText != cmdText) {
        // Example: a Text command "SELECT * FROM T WHERE ID = @ID" with no parameters yet sets the
        // flag because of the '@'. A StoredProcedure command never sets it, whatever its text.
        NeedRegenerateParams = Command.CommandType != CommandType.StoredProcedure &&
          (Command.Parameters.Count > 0 || cmdText.IndexOfAny(new char[] { '@' }) >= 0);
        Command.CommandText = cmdText;
        Modified = true;
      }
    }


    protected override void GetStoredProcList(IDbConnection connection, System.Collections.IList list, bool allProcedures) {
      if (connection != null)
        connection.Open();
      DB2Utils.FillRoutineNames(connection, list, allProcedures);
    }

    protected override void GetTableList(IDbConnection connection, System.Collections.IList list, bool allTables) {
      if (connection != null)
        connection.Open();
      DB2Utils.FillTableNames(connection, list, allTables);
    }

    protected override string QuoteIfNeeded(string unquotedIdentifier)
    {
      // Names pass through unchanged, so an object chosen in the combo reaches CommandText exactly
      // as listed.
      return unquotedIdentifier; 
    }

    #endregion

    protected override ConnectionHelperService ConnectionHelperService
    {
      get {
        // A new helper is built on every read, with no service provider behind it.
        return new DB2ConnectionHelper((IServiceProvider)null);
      }
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
  }
  #endregion  DB2CommandTextFrame
}
