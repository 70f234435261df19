/* Server Explorer's Execute command on a stored procedure: the parameters dialog asks for the
   values, the procedure runs with them and the result is reported; Cancel runs nothing. */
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

    [Fact]
    public void ExecuteRunsTheProcedureWithTheParametersFromTheDialog()
    {
      DataConnectionSupport support = (DataConnectionSupport)new DB2ProviderObjectFactory().CreateObject(typeof(DataConnectionSupport));
      DataConnection connection = new DataConnection(support);
      support.ConnectionString = TestDb.ConnectionString;
      support.Open(true);
      ServiceContainer services = new ServiceContainer();
      services.AddService(typeof(IUIService), new UIService());
      DataViewHierarchyAccessor hierarchy = new DataViewHierarchyAccessor(connection, services);
      int node = hierarchy.AddNode("add_customer", new Dictionary<string, object> { { "Schema", schema.Name } });
      DB2DataViewCommandHandler handler = new DB2DataViewCommandHandler { DataViewHierarchyAccessor = hierarchy };
      OleCommand execute = new OleCommand(DB2DataViewCommands.guidDataCmdSet, DB2DataViewCommands.cmdidExecute);

      Assert.True(handler.GetCommandStatus(new[] { node }, execute, OleCommandTextType.None, new OleCommandStatus()).Enabled);

      Ui.OnOwnThread(() =>
      {
        using (DialogWatcher watcher = new DialogWatcher(form =>
        {
          ProcedureParametersDialog dialog = form as ProcedureParametersDialog;
          if (dialog != null)
          {
            ((System.Data.IDataParameter)dialog.Frame.Command.Parameters[0]).Value = 7;
            ((System.Data.IDataParameter)dialog.Frame.Command.Parameters[1]).Value = "Seven";
          }
          return DialogResult.OK;
        }))
        {
          handler.ExecuteCommand(node, execute, OleCommandExecutionOption.DoDefault, null);
          Assert.Equal(2, watcher.Seen.Count);
          Assert.Equal("ProcedureParametersDialog:dotConnect for DB2", watcher.Seen[0]);
          Assert.EndsWith(":Successfully executed.", watcher.Seen[1]);
        }
      });
      using (DB2Command count = new DB2Command("SELECT NAME FROM " + schema.Name + ".CUSTOMERS WHERE ID = 7", (DB2Connection)support.ProviderObject))
        Assert.Equal("Seven", count.ExecuteScalar());
      support.Close();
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
