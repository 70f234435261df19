/*
 * The type editors of the connection component as the property grid calls them: the connection
 * list's "New..." item and the connection string editor open the connection editor form, whose
 * property grid the test fills; the server and database drop-downs list what the DB2 client
 * stand-in knows of the databases this process has opened.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Data.DB2.Tests;
using Xunit;

namespace Devart.Data.DB2.Design.Tests
{
  [Collection("Modal windows")]
  public class ConnectionEditorTests
  {
    private static readonly DbConnectionStringBuilder full = new DbConnectionStringBuilder { ConnectionString = TestDb.ConnectionString };

    /// <summary>The editor's view of the surface, with an editor service whose drop-down picks an entry.</summary>
    private static IServiceProvider Provider(DesignSurface surface, Func<ListBox, object> pick)
    {
      IWindowsFormsEditorService editorService = Fake.Of<IWindowsFormsEditorService>(
        "DropDownControl", (Action<Control>)(c => { ListBox list = (ListBox)c; list.SelectedItem = pick(list); }),
        "ShowDialog", (Func<Form, DialogResult>)(f => f.ShowDialog()));
      return Fake.Of<IServiceProvider>("GetService", (Func<Type, object>)(t => t == typeof(IWindowsFormsEditorService) ? editorService : surface.GetService(t)));
    }

    private static ITypeDescriptorContext Context(object instance)
    {
      return Fake.Of<ITypeDescriptorContext>("Instance", instance);
    }

    /// <summary>The editor that a property grid offers for the property.</summary>
    private static UITypeEditor Editor(object instance, string property)
    {
      return (UITypeEditor)TypeDescriptor.GetProperties(instance)[property].GetEditor(typeof(UITypeEditor));
    }

    /// <summary>Fills the form's property grid (a connection string builder) with the test database's settings.</summary>
    private static void FillSettings(Form form)
    {
      DB2ConnectionStringBuilder settings = (DB2ConnectionStringBuilder)Ui.All(form).OfType<PropertyGrid>().Single().SelectedObject;
      settings.Server = (string)full["Server"];
      settings.Database = (string)full["Database"];
      settings.UserID = (string)full["UID"];
      settings.Password = (string)full["PWD"];
    }

    private static void AssertSettings(string connectionString)
    {
      DB2ConnectionStringBuilder written = new DB2ConnectionStringBuilder(connectionString);
      Assert.Equal(new[] { full["Server"], full["Database"], full["UID"], full["PWD"] }, new object[] { written.Server, written.Database, written.UserID, written.Password });
    }

    [Fact]
    public void NewItemOfTheConnectionListAddsAConnectionWithTheFormsSettings()
    {
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = surface.Load();
        DB2Command command = (DB2Command)host.CreateComponent(typeof(DB2Command), "db2Command1");
        object value = null;

        Ui.Modal(() => value = Editor(command, "Connection").EditValue(Context(command), Provider(surface, list => "New..."), null), form => {
          FillSettings(form);
          Ui.Click(form, "OK");
        });

        DB2Connection connection = Assert.IsType<DB2Connection>(value);
        Assert.Same(connection, host.Container.Components["db2Connection1"]);
        AssertSettings(connection.ConnectionString);
      }
    }

    [Fact]
    public void ConnectionStringEditorReturnsTheFormsString()
    {
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = surface.Load();
        DB2Connection connection = (DB2Connection)host.CreateComponent(typeof(DB2Connection), "db2Connection1");
        object value = null;

        Ui.Modal(() => value = Editor(connection, "ConnectionString").EditValue(Context(connection), Provider(surface, null), ""), form => {
          FillSettings(form);
          Ui.Click(form, "OK");
        });

        AssertSettings((string)value);
        Assert.Equal(value, connection.ConnectionString);
      }
    }

    [Fact]
    public void ServerAndDatabaseListsShowTheKnownDataSources()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection opened = TestDb.Open()) {
        surface.Load();
        string[] servers = null, databases = null;
        DB2ConnectionStringBuilder settings = new DB2ConnectionStringBuilder(TestDb.ConnectionString);
        object server = Editor(settings, "Server").EditValue(Context(settings), Provider(surface, list => {
          servers = list.Items.Cast<string>().ToArray();
          return full["Server"];
        }), null);
        object database = Editor(settings, "Database").EditValue(Context(settings), Provider(surface, list => {
          databases = list.Items.Cast<string>().ToArray();
          return full["Database"];
        }), null);

        Assert.Contains((string)full["Server"], servers);
        Assert.Equal(full["Server"], server);
        Assert.Contains((string)full["Database"], databases);
        Assert.Equal(full["Database"], database);
        // The current-schema drop-down lists through a connection of its own, which the licence
        // check refuses; it is offered all the same.
        Assert.IsType<DB2ConnectionStringBuilderCurrentSchemaEditor>(Editor(settings, "CurrentSchema"));
      }
    }
  }
}
