/*
 * DB2 version of the shared data adapter editor form. It supplies DB2 adapters, commands, the
 * command editor, the text and parameter frames, and DB2 identifier quoting. Every constructor
 * binds a fresh DB2CommandBuilder to the form's local adapter and turns off autoincrement updates.
 * Stored procedure parameters are derived from the server, after the command's connection is
 * opened when needed.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data.DB2;
using Devart.Common.Design;

namespace Devart.Data.DB2.Design
{
	public class DB2DataAdapterEditorForm : global::Devart.Common.Design.DataAdapterEditorForm
	{

		#region ctors
		public DB2DataAdapterEditorForm()
		{
      InitCommandBuilder();
      // Only the parameterless constructor sets the minimum size and caption; the other two leave
      // them to the base form.
      this.MinimumSize = new Size(550, 370);
      Text = "DB2DataAdapter Editor";
		}

		public DB2DataAdapterEditorForm(bool isTableAdapter) : base(isTableAdapter)
		{
      InitCommandBuilder();
    }

    internal DB2DataAdapterEditorForm(DbDataTable table) : base(table)
    {
      InitCommandBuilder();
    }
		#endregion ctors

    protected override bool UseCatalogNameSupport {
      get {
        return true;
      }
    }

    void InitCommandBuilder()
    {
      // The base constructor has already run, so localDataAdapter must be a DB2DataAdapter by now
      // or the cast throws.
      commandBuilder = new DB2CommandBuilder();
      ((System.Data.Common.DbCommandBuilder)commandBuilder).DataAdapter = (System.Data.Common.DbDataAdapter)(DB2DataAdapter)localDataAdapter;

      base.CanUpdateAutoincrement = false;
    }

		protected override IDbDataAdapter CreateDataAdapter()
		{
			return new DB2DataAdapter();
		}

		protected override IDbCommand CreateCommandComponent(string commandNameSuffix)
		{
			return new DB2Command();
		}

    protected override CommandEditorForm CreateCommandEditorForm()
    {
      return new DB2CommandEditorForm();
    }

    protected override void DescribeStoredProc(IDbCommand command)
    {
      IDbConnection connection = command.Connection;
      // The connection is opened only when it is not already open, and it is left open afterwards.
      if (connection != null && connection.State != ConnectionState.Open)
        connection.Open();

      DB2CommandBuilder.DeriveParameters((DB2Command)command);
    }

    protected override void CreateFrames()
    {
      selectCommandTextFrame = new DB2CommandTextFrame();
      selectParametersFrame = new DB2ParametersFrame();
    }

    protected override string QuoteIfNeeded(string name)
    {
      // Unlike DB2CommandTextFrame, which passes names through unchanged, this form quotes them
      // through DB2Utils.QuoteIfNeed.
      return DB2Utils.QuoteIfNeed(name);
    }
	}
}
