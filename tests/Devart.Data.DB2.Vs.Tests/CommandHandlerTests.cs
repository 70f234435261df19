/* Server Explorer's Execute command on a stored procedure: the parameters dialog asks for the
   values (the last one confirmed with Enter), the procedure runs with them and the result is
   reported; Cancel runs nothing; either way the connection is unlocked again. */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common.Vs.DDEX;
using Devart.Data.DB2.Tests;
using Devart.Data.DB2.Vs.DDEX;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace Devart.Data.DB2.Vs.Tests
{
  public class CommandHandlerTests : IClassFixture<VsSchema>
  {
    private readonly VsSchema schema;

    public CommandHandlerTests(VsSchema schema)
    {
      this.schema = schema;
    }

    /// <summary>
    /// Runs Execute on the procedure's node with the dialogs answered by the given action, then
    /// the last action on the same (the IDE's) thread; gives the dialogs seen.
    /// </summary>
    private List<string> Execute(DataConnection connection, Func<Form, DialogResult> answer, Action then = null)
    {
      ServiceContainer services = new ServiceContainer();
      services.AddService(typeof(IUIService), new UIService());
      DataViewHierarchyAccessor hierarchy = new DataViewHierarchyAccessor(connection, services);
      int node = hierarchy.AddNode("add_customer", new Dictionary<string, object> { { "Schema", schema.Name } });
      DB2DataViewCommandHandler handler = new DB2DataViewCommandHandler { DataViewHierarchyAccessor = hierarchy };
      OleCommand execute = new OleCommand(DB2DataViewCommands.guidDataCmdSet, DB2DataViewCommands.cmdidExecute);

      Assert.True(handler.GetCommandStatus(new[] { node }, execute, OleCommandTextType.None, new OleCommandStatus()).Enabled);
      List<string> seen = null;
      Ui.OnOwnThread(() =>
      {
        using (DialogWatcher watcher = new DialogWatcher(answer))
        {
          handler.ExecuteCommand(node, execute, OleCommandExecutionOption.DoDefault, null);
          seen = watcher.Seen;
        }
        if (then != null)
          then();
      });
      return seen;
    }

    private static DataConnection Open()
    {
      DataConnectionSupport support = (DataConnectionSupport)new DB2ProviderObjectFactory().CreateObject(typeof(DataConnectionSupport));
      DataConnection connection = new DataConnection(support);
      support.ConnectionString = TestDb.ConnectionString;
      support.Open(true);
      return connection;
    }

    [Fact]
    public void ExecuteRunsTheProcedureWithTheParametersFromTheDialog()
    {
      DataConnection connection = Open();
      // The last value is typed into the value box and confirmed with Enter (the dialog's accept
      // button), so the box is never left.
      List<string> seen = Execute(connection, form =>
      {
        ProcedureParametersDialog dialog = form as ProcedureParametersDialog;
        if (dialog != null)
        {
          ((System.Data.IDataParameter)dialog.Frame.Command.Parameters[0]).Value = 7;
          dialog.Frame.SelectedParamIndex = 1;
          Control value = dialog.Frame.Controls.Find("edValue", true)[0];
          Assert.True(value.Focus());
          value.Text = "Seven";
          ((Button)dialog.AcceptButton).PerformClick();
        }
        return DialogResult.OK;
      });
      Assert.Equal(2, seen.Count);
      Assert.Equal("ProcedureParametersDialog:dotConnect for DB2", seen[0]);
      Assert.EndsWith(":Successfully executed.", seen[1]);
      using (DB2Command count = new DB2Command("SELECT NAME FROM " + schema.Name + ".CUSTOMERS WHERE ID = 7", (DB2Connection)connection.ConnectionSupport.ProviderObject))
        Assert.Equal("Seven", count.ExecuteScalar());
      connection.ConnectionSupport.Close();
    }

    [Fact]
    public void CancelRunsNothingAndLeavesTheConnectionUnlocked()
    {
      DataConnection connection = Open();
      // Another thread takes the connection next, while the IDE's thread lives on.
      System.Threading.Thread other = new System.Threading.Thread(() =>
      {
        connection.GetLockedProviderObject();
        connection.UnlockProviderObject();
      });
      other.IsBackground = true;
      Assert.Single(Execute(connection, form => DialogResult.Cancel, () =>
      {
        other.Start();
        Assert.True(other.Join(5000));
      }));
      connection.ConnectionSupport.Close();
    }

    private sealed class UIService : IUIService
    {
      public System.Collections.IDictionary Styles { get { return new System.Collections.Hashtable(); } }
      public bool CanShowComponentEditor(object component) { return false; }
      public IWin32Window GetDialogOwnerWindow() { return null; }
      public void SetUIDirty() { }
      public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
      public DialogResult ShowDialog(Form form) { return form.ShowDialog(); }
      public void ShowError(string message) { throw new NotSupportedException(); }
      public void ShowError(Exception ex) { throw new NotSupportedException(); }
      public void ShowError(Exception ex, string message) { throw new NotSupportedException(); }
      public void ShowMessage(string message) { throw new NotSupportedException(); }
      public void ShowMessage(string message, string caption) { throw new NotSupportedException(); }
      public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { throw new NotSupportedException(); }
      public bool ShowToolWindow(Guid toolWindow) { return false; }
    }
  }
}
