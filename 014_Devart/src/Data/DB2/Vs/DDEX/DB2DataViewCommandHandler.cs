/*
 * Handles DB2 data view commands. Three command IDs in guidDataCmdSet are reported as supported,
 * visible and enabled, and every other command goes to the base handler. Execute runs the selected
 * stored procedure through RunProcedure: it qualifies the name, derives the parameters, lets the
 * user fill them in a dialog hosting DB2ParametersFrame, and executes the procedure.
 */
namespace Devart.Data.DB2.Vs.DDEX
{
	using System;
	using System.Data;
	using EnvDTE;
	using Microsoft.VisualStudio.Data;
	using System.Windows.Forms.Design;
	using System.Windows.Forms;
	using global::Devart.Common.Vs.DDEX;

	internal class DB2DataViewCommandHandler : DataViewCommandHandler
	{
		public override OleCommandStatus GetCommandStatus(int[] itemIds,
		OleCommand command, OleCommandTextType textType, OleCommandStatus status)
		{
			// Only commands in this group with one of the listed IDs are answered here, and
			// BrowseData's execution is left to the base.
			if (command.GroupGuid == DB2DataViewCommands.guidDataCmdSet)
			{
				switch (command.CommandId)
				{
					case DB2DataViewCommands.cmdidNewQuery:
					case DB2DataViewCommands.cmdidBrowseData:
					case DB2DataViewCommands.cmdidExecute:
						status.Supported = true;
						status.Visible = true;
						status.Enabled = true;
						break;
					default:
						base.GetCommandStatus(itemIds, command, textType, status);
						break;
				}
			}
			else
				base.GetCommandStatus(itemIds, command, textType, status);

			// The caller's status object is returned after being updated in place.
			return status;
		}

		public override object ExecuteCommand(int itemId, OleCommand command, OleCommandExecutionOption executionOption, object arguments)
		{
			// Stays null for Execute, since RunProcedure returns nothing.
			object result = null;

			if (command.GroupGuid == DB2DataViewCommands.guidDataCmdSet)
			{
				switch (command.CommandId)
				{
					case DB2DataViewCommands.cmdidNewQuery:
						NewQuery();
						// NewQuery runs first, and then the base handler receives the command,
						// whose result is returned.
						result = base.ExecuteCommand(itemId, command, executionOption, arguments);
						break;

					case DB2DataViewCommands.cmdidExecute:
						RunProcedure(itemId);
						break;
					default:
						result = base.ExecuteCommand(itemId, command, executionOption, arguments);
						break;
				}
			}
			else
				result = base.ExecuteCommand(itemId, command, executionOption, arguments);

			return result;
		}

		private void NewQuery()
		{
			IUIService ui = DataViewHierarchyAccessor.ServiceProvider.GetService(typeof(IUIService)) as IUIService;
		}

		private void RunProcedure(int itemId)
		{
			DataViewHierarchyAccessor hierarchyAccessor = DataViewHierarchyAccessor;
			// The node name is the bare procedure name, which is qualified with the schema below.
			string procedure = hierarchyAccessor.GetNodeName(itemId);
			IUIService uiService = DataViewHierarchyAccessor.ServiceProvider.GetService(typeof(IUIService)) as
			IUIService;

			// Without an IUIService, an error box is shown and nothing is locked or run.
			if (uiService == null)
			{
				MessageBox.Show((string.Format("Could not invoke the procedure '{0}'.", procedure)), DB2DataObjectEnumerator.MessageTitle,
				MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			string schema = (string)hierarchyAccessor.GetObjectProperty(itemId, "Schema");
			string procedureName;
			// With a schema, the name becomes schema.procedure, each part quoted if needed.
			// Otherwise only the procedure name is used.
			if (!String.IsNullOrEmpty(schema))
				procedureName = DB2Utils.QuoteIfNeed(schema) + "." + DB2Utils.QuoteIfNeed(procedure);
			else
				procedureName = DB2Utils.QuoteIfNeed(procedure);

			// The provider object stays locked while the procedure runs and is unlocked in the finally
			// block, also when Cancel returns early.
			DB2Connection conn = hierarchyAccessor.Connection.GetLockedProviderObject() as DB2Connection;
			try
			{
				using (DB2Command cmd = new DB2Command(procedureName, conn))
				{
					cmd.CommandType = CommandType.StoredProcedure;

					// DeriveParameters fills cmd.Parameters from the procedure's server metadata.
					DB2CommandBuilder.DeriveParameters(cmd);
					// The dialog appears only when there are parameters. Its frame is bound to
					// cmd, so edited values land in cmd.Parameters.
					if (cmd.Parameters.Count != 0)
					{
						ProcedureParametersDialog frame = new ProcedureParametersDialog(new Design.DB2ParametersFrame()
						{
							Command = cmd
						});
						frame.Text = DB2DataObjectEnumerator.MessageTitle;
						if (frame.ShowDialog() == DialogResult.Cancel)
							return;
					}

					// Any result sets are discarded, and only the affected count is returned.
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				hierarchyAccessor.Connection.UnlockProviderObject();
			}

			// Reached only when ExecuteNonQuery returns. Exceptions propagate after the unlock,
			// and Cancel returns before this point.
			MessageBox.Show((string.Format("Procedure '{0}' executed successfully.", procedure)), "Successfully executed.", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}

	/// <summary>
	/// Command IDs compared with OleCommand.CommandId, together with the command group GUID that
	/// they belong to.
	/// </summary>
	internal static class DB2DataViewCommands
	{
		public const int cmdidNewQuery = 13608; // 0x00003528
		public const int cmdidBrowseData = 12384; // 0x00003060
		public const int cmdidExecute = 12386;  // 0x00003062

		public static readonly Guid guidDataCmdSet = new Guid("501822E1-B5AF-11d0-B4DC-00A0C91506EF");
	}
}
