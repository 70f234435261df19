/* The add-in in the IDE: the provider's components go to its toolbox tab (DataLink with its own
   item), and the licence and migration-wizard commands reach their launchers. */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Addin;
using Devart.Data.DB2.Addin;
using Xunit;

namespace Devart.Data.DB2.Vs.Tests
{
  public class AddinTests
  {
    [Fact]
    public void ToolboxItemsAndCommandsReachTheirLaunchers()
    {
      ServiceContainer services = new ServiceContainer();
      ToolboxRecorder toolbox = new ToolboxRecorder();
      services.AddService(typeof(IToolboxService), toolbox);
      MenuCommandService commands = new MenuCommandService(services);
      Guid commandSet = Guid.NewGuid();

      DB2Addin addin = new DB2Addin();
      addin.Initialize(services, commands, commandSet);

      Assert.All(toolbox.Items, item => Assert.Equal("DB2 Data", item.Value));
      List<string> types = toolbox.Items.Select(item => item.Key.TypeName).ToList();
      Assert.Contains("Devart.Data.DB2.DB2Connection", types);
      Assert.Contains("Devart.Data.DB2.DB2DataAdapter", types);
      Assert.IsType<DataLinkToolboxItem>(toolbox.Items.Single(item => item.Key.TypeName == "Devart.Data.DataLink").Key);

      Ui.OnOwnThread(() =>
      {
        using (DialogWatcher watcher = new DialogWatcher(form => DialogResult.Cancel))
        {
          commands.FindCommand(new CommandID(commandSet, (int)Labels.Slot2)).Invoke();
          commands.FindCommand(new CommandID(commandSet, (int)Labels.Slot1)).Invoke();
          // Outside a solution no project is selected: the wizard command says so instead of
          // starting the wizard.
          Assert.Contains(watcher.Seen, seen => seen.StartsWith("DB2ProviderRegistration"));
          Assert.Contains(watcher.Seen, seen => seen.EndsWith(":dotConnect for DB2"));
        }
      });
    }

    /// <summary>
    /// An IToolboxService that records the items added and the tab they went to.
    /// </summary>
    private sealed class ToolboxRecorder : IToolboxService
    {
      public readonly List<KeyValuePair<ToolboxItem, string>> Items = new List<KeyValuePair<ToolboxItem, string>>();

      public void AddToolboxItem(ToolboxItem toolboxItem, string category) { Items.Add(new KeyValuePair<ToolboxItem, string>(toolboxItem, category)); }
      public void AddToolboxItem(ToolboxItem toolboxItem) { AddToolboxItem(toolboxItem, null); }

      public CategoryNameCollection CategoryNames { get { throw new NotSupportedException(); } }
      public string SelectedCategory { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
      public void AddCreator(ToolboxItemCreatorCallback creator, string format) { throw new NotSupportedException(); }
      public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) { throw new NotSupportedException(); }
      public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) { throw new NotSupportedException(); }
      public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) { throw new NotSupportedException(); }
      public ToolboxItem DeserializeToolboxItem(object serializedObject) { throw new NotSupportedException(); }
      public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
      public ToolboxItem GetSelectedToolboxItem() { throw new NotSupportedException(); }
      public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) { throw new NotSupportedException(); }
      public ToolboxItemCollection GetToolboxItems() { throw new NotSupportedException(); }
      public ToolboxItemCollection GetToolboxItems(IDesignerHost host) { throw new NotSupportedException(); }
      public ToolboxItemCollection GetToolboxItems(string category) { throw new NotSupportedException(); }
      public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) { throw new NotSupportedException(); }
      public bool IsSupported(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
      public bool IsSupported(object serializedObject, System.Collections.ICollection filterAttributes) { throw new NotSupportedException(); }
      public bool IsToolboxItem(object serializedObject) { throw new NotSupportedException(); }
      public bool IsToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
      public void Refresh() { throw new NotSupportedException(); }
      public void RemoveCreator(string format) { throw new NotSupportedException(); }
      public void RemoveCreator(string format, IDesignerHost host) { throw new NotSupportedException(); }
      public void RemoveToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
      public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) { throw new NotSupportedException(); }
      public void SelectedToolboxItemUsed() { throw new NotSupportedException(); }
      public object SerializeToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
      public bool SetCursor() { throw new NotSupportedException(); }
      public void SetSelectedToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
    }
  }
}
