/*
 * The component jobs run through their designers' verbs on a DesignSurface: the connection's
 * Connect verb and its connect form, the loader's and the data table's column creation, and a
 * designed connection, command, data table, DataSet and adapter written to CodeDom code that
 * compiles back to the same settings. The connection component opens behind the licence check (TestDb).
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Data.DB2.Tests;
using Microsoft.CSharp;
using Xunit;

namespace Devart.Data.DB2.Design.Tests
{
  /// <summary>A connection component that opens behind the licence check.</summary>
  public class TestConnection : DB2Connection
  {
    /// <summary>A connection component on the surface, set to the test database.</summary>
    public static TestConnection Create(IDesignerHost host)
    {
      // Made through the host, so the component is sited on the surface and has a designer, which
      // the verb lookups need.
      TestConnection connection = (TestConnection)host.CreateComponent(typeof(TestConnection), "db2Connection1");
      connection.ConnectionString = TestDb.ConnectionString;
      return connection;
    }

    /// <summary>
    /// Every open of the component, including those made by designers and editors, goes through
    /// TestDb.OpenBehindLicence.
    /// </summary>
    public override void OpenConnection()
    {
      TestDb.OpenBehindLicence(this);
    }
  }

  // Modal windows are found among all open forms, so the classes that show them run one at a time.
  [Collection("Modal windows")]
  public class ComponentJobTests
  {
    /// <summary>
    /// Finds the verb of the component's designer by its caption; Single throws when no verb, or
    /// more than one, has that text, so a renamed verb fails the test here.
    /// </summary>
    private static DesignerVerb Verb(IDesignerHost host, object component, string text)
    {
      return host.GetDesigner((System.ComponentModel.IComponent)component).Verbs.Cast<DesignerVerb>().Single(v => v.Text == text);
    }

    [Fact]
    public void ConnectVerbWritesTheSettingsOfTheConnectForm()
    {
      // Parses the test connection string only to read its UID value back out.
      DbConnectionStringBuilder full = new DbConnectionStringBuilder { ConnectionString = TestDb.ConnectionString };
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = surface.Load();
        TestConnection connection = (TestConnection)host.CreateComponent(typeof(TestConnection), "db2Connection1");
        // The component starts with a user id the test does not expect, so the final UserId shows
        // the connect form's value reached the component; this relies on the test string holding
        // UID=postgres; exactly as written.
        connection.ConnectionString = TestDb.ConnectionString.Replace("UID=postgres;", "UID=nobody;");

        Ui.Modal(() => Verb(host, connection, "Connect...").Invoke(), form => {
          Ui.Find<TextBox>(form, "edUserId").Text = (string)full["UID"];
          Ui.Click(form, "Connect");
        });

        // UserId must be the postgres value from the full string, not nobody, and the verb must
        // have left the connection open; the test closes it itself.
        Assert.Equal("postgres", connection.UserId);
        Assert.Equal(System.Data.ConnectionState.Open, connection.State);
        connection.Close();
      }
    }

    [Fact]
    public void LoaderCreatesColumnsAndListsTablesOfItsConnection()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        // CreateTable returns the new table's name, which later shows up quoted in the loader's
        // table list.
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL, name VARCHAR(20)");
        IDesignerHost host = surface.Load();
        TestConnection connection = TestConnection.Create(host);
        DB2Loader loader = (DB2Loader)host.CreateComponent(typeof(DB2Loader), "db2Loader1");
        loader.Connection = connection;
        loader.SetDestinationTable(table);

        // The first run fills the loader's columns from the table.
        Verb(host, loader, "Create columns").Invoke();

        // The loader stores its column names quoted.
        Assert.Equal(new[] { "\"id\"", "\"name\"" }, loader.Columns.Cast<global::Devart.Common.LoaderColumn>().Select(c => c.GetName().ToLowerInvariant()));
        // Again, on the connection the first time left open: the loader asks before it replaces them.
        string asked = null;
        // asked stays null if no box comes up, so the assert after it shows the second run did
        // ask; only a box titled Confirmation is answered Yes.
        Ui.Modal(() => Verb(host, loader, "Create columns").Invoke(), box => { asked = box.Text; if (asked == "Confirmation") Ui.Click(box, "Yes"); });
        Assert.Equal("Confirmation", asked);
        // Still two columns after Yes: the old ones were replaced, not appended to.
        Assert.Equal(2, loader.Columns.Count);

        // The table drop-down lists the tables of the connection, quoted; the one picked is returned.
        IWindowsFormsEditorService dropDown = Fake.Of<IWindowsFormsEditorService>("DropDownControl", (System.Action<Control>)(panel => {
          // The drop-down panel must hold exactly one ListBox; Single throws otherwise.
          ListBox list = panel.Controls.OfType<ListBox>().Single();
          // First throws if the table is not listed under its quoted name.
          list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == "\"" + table + "\"");
        }));
        // The context gives the loader as the edited instance, and the service provider returns
        // the drop-down service for any type asked.
        object picked = new DB2LoaderTableNameEditor().EditValue(Fake.Of<System.ComponentModel.ITypeDescriptorContext>("Instance", loader),
          Fake.Of<System.IServiceProvider>("GetService", (System.Func<System.Type, object>)(t => dropDown)), null);
        Assert.Equal("\"" + table + "\"", picked);
        connection.Close();
      }
    }

    [Fact]
    public void DesignedConnectionTableDataSetAndAdapterSerializeToCode()
    {
      const string select = "SELECT 1 FROM SYSIBM.SYSDUMMY1";
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = surface.Load();
        DB2Connection connection = (DB2Connection)host.CreateComponent(typeof(DB2Connection), "db2Connection1");
        connection.ConnectionString = TestDb.ConnectionString;
        // Commands stand on the surface as the editors leave them (ComponentJobTests' adapter test).
        DB2Command command = (DB2Command)host.CreateComponent(typeof(DB2Command), "db2Command1");
        command.CommandText = select;
        command.Connection = connection;
        // This parameter has a type but no value; it must come back with DBNull as its value.
        command.Parameters.Add(new DB2Parameter("@author", DB2Type.VarChar));
        command.Parameters.Add(new DB2Parameter("@maxprice", 10));
        DB2DataTable table = (DB2DataTable)host.CreateComponent(typeof(DB2DataTable), "db2DataTable1");
        table.Connection = connection;
        table.SelectCommand = command;
        DB2DataAdapter adapter = (DB2DataAdapter)host.CreateComponent(typeof(DB2DataAdapter), "db2DataAdapter1");
        adapter.SelectCommand = command;
        // A DataSet's table, added by hand, with its own command and a column.
        DB2DataSet dataSet = (DB2DataSet)host.CreateComponent(typeof(DB2DataSet), "db2DataSet1");
        dataSet.Connection = connection;
        // The items table's command has no connection of its own; the compiled code must still
        // give the table the DataSet's connection.
        DB2DataTable items = new DB2DataTable(new DB2Command(select));
        items.TableName = "items";
        items.Columns.Add("x", typeof(int));
        dataSet.Tables.Add(items);

        DesignerSerializationManager manager = surface.CreateSerializationManager();
        string creations = "", code = "";
        // CodeDomSerializer works only inside a session of the manager, and the session ends once
        // every component has been written.
        using (manager.CreateSession()) {
          IDesignerSerializationManager m = manager;
          // Skip(1) leaves out the first component in the container; the field list of the
          // generated class skips the same one, so each field matches a serialized component.
          foreach (System.ComponentModel.IComponent component in host.Container.Components.Cast<System.ComponentModel.IComponent>().Skip(1)) {
            // The serializer for each component's type is looked up from the manager, and its
            // result is taken as a statement list.
            CodeStatement[] statements = ((CodeStatementCollection)((CodeDomSerializer)m.GetSerializer(component.GetType(), typeof(CodeDomSerializer))).Serialize(manager, component)).Cast<CodeStatement>().ToArray();
            // As in the IDE's InitializeComponent, all components are created before any is set up.
            System.Func<CodeStatement, bool> creates = st => st is CodeAssignStatement && ((CodeAssignStatement)st).Right is CodeObjectCreateExpression;
            // creations and code collect across all components, so in the compiled method every
            // object is made before any assignment such as a table's Connection reads a field that
            // would otherwise still be null.
            creations += Code(new CodeStatementCollection(statements.Where(creates).ToArray()));
            code += Code(new CodeStatementCollection(statements.Where(st => !creates(st)).ToArray()));
          }
        }

        // The code compiles back, as the IDE's InitializeComponent, to the same settings.
        string source = "public class Form1 {\n" + string.Concat(host.Container.Components.Cast<System.ComponentModel.IComponent>().Skip(1).Select(c => "public " + c.GetType().FullName + " " + c.Site.Name + ";\n"))
          + "public void InitializeComponent() {\n" + creations + code + "} }";
        // The assembly is built in memory only and loaded from there.
        CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true };
        // Besides the framework assemblies, the compiled code needs the assemblies that define
        // DB2Connection and DbDataTable.
        parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Data.dll", "System.Xml.dll",
          typeof(DB2Connection).Assembly.Location, typeof(global::Devart.Common.DbDataTable).Assembly.Location });
        CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
        // Warnings are ignored; each error's text goes into the failure message, so a failed
        // compile shows what the serializer wrote wrong.
        Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
        System.Type type = results.CompiledAssembly.GetType("Form1");
        object form = System.Activator.CreateInstance(type);
        // Running InitializeComponent replays the serialized settings on fresh objects.
        type.GetMethod("InitializeComponent").Invoke(form, null);
        DB2Connection readConnection = (DB2Connection)type.GetField("db2Connection1").GetValue(form);
        Assert.Equal(connection.ConnectionString, readConnection.ConnectionString);
        DB2DataTable readTable = (DB2DataTable)type.GetField("db2DataTable1").GetValue(form);
        // Same, not Equal: the table must point at the very connection the code created, not at
        // another connection with equal settings.
        Assert.Same(readConnection, readTable.Connection);
        Assert.Equal(select, readTable.SelectCommand.CommandText);
        DB2DataAdapter readAdapter = (DB2DataAdapter)type.GetField("db2DataAdapter1").GetValue(form);
        Assert.Equal(select, readAdapter.GetSelectCommand().CommandText);
        Assert.Same(readConnection, readAdapter.GetSelectCommand().Connection);
        // The command's parameters come back with it, the one without a value too.
        Assert.Equal(new object[] { "@author", System.DBNull.Value, "@maxprice", 10 },
          readAdapter.GetSelectCommand().Parameters.Cast<DbParameter>().SelectMany(p => new[] { p.ParameterName, p.Value }));
        DB2DataSet readDataSet = (DB2DataSet)type.GetField("db2DataSet1").GetValue(form);
        // The table is found by the name given to it above.
        DB2DataTable readItems = (DB2DataTable)readDataSet.Tables["items"];
        Assert.Same(readConnection, readItems.Connection);
        Assert.Equal(select, readItems.SelectCommand.CommandText);
        // The column added by hand is written out too.
        Assert.Equal(new[] { "x" }, readItems.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
      }
    }

    [Fact]
    public void CommandEditorWritesTextAndParametersAndExecutePreviewsTheRows()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL, name VARCHAR(20)");
        TestDb.Execute(setup, "INSERT INTO " + table + " VALUES (1, 'one'), (2, 'two')");
        IDesignerHost host = surface.Load();
        TestConnection connection = TestConnection.Create(host);
        DB2Command command = (DB2Command)host.CreateComponent(typeof(DB2Command), "db2Command1");
        command.Connection = connection;
        command.ParameterCheck = true;
        string text = "SELECT name FROM " + table + " WHERE id = @id";
        string[] shown = null;

        // Cancel puts back what the pages wrote on the way: the text and the parameters.
        Ui.Modal(() => Verb(host, command, "CommandText...").Invoke(), form => {
          // The command text box is taken as the first visible multi-line text box of the form.
          Ui.All(form).OfType<TextBox>().First(t => t.Multiline && t.Visible).Text = text;
          // Page 1 is the page whose parameter list is read below.
          Ui.All(form).OfType<TabControl>().Single().SelectedIndex = 1;
          Ui.Click(form, "Cancel");
        });
        // After Cancel the command is as it was: empty text and no parameters.
        Assert.Equal("", command.CommandText);
        Assert.Empty(command.Parameters);

        Ui.Modal(() => Verb(host, command, "CommandText...").Invoke(), form => {
          Ui.All(form).OfType<TextBox>().First(t => t.Multiline && t.Visible).Text = text;
          Ui.All(form).OfType<TabControl>().Single().SelectedIndex = 1;
          shown = ((global::Devart.Common.Design.CommandEditorForm)form).ParametersFrame.ParametersList.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
          Ui.Click(form, "OK");
        });
        Assert.Equal(text, command.CommandText);
        // The list showed one parameter, named after the @id marker of the text.
        Assert.Equal(new[] { "@id" }, shown);

        // With @id set to 2 the query yields only the row (2, 'two').
        command.Parameters[0].Value = 2;
        object[] row = null;
        Ui.Modal(() => Verb(host, command, "Execute").Invoke(), form => {
          // The grid's DataSource is cast to a DataTable; Single fails unless exactly one row came
          // back.
          row = ((System.Data.DataTable)Ui.All(form).OfType<DataGridView>().Single().DataSource).Rows.Cast<System.Data.DataRow>().Single().ItemArray;
        });
        Assert.Equal(new object[] { "two" }, row);
        // Again: the connection that the verb opened was closed after the run.
        row = null;
        Ui.Modal(() => Verb(host, command, "Execute").Invoke(), form => {
          row = ((System.Data.DataTable)Ui.All(form).OfType<DataGridView>().Single().DataSource).Rows.Cast<System.Data.DataRow>().Single().ItemArray;
        });
        Assert.Equal(new object[] { "two" }, row);
        Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
        connection.Close();
      }
    }

    /// <summary>
    /// The Parameters page builds the parameters of an edited text command that has parameters
    /// from its markers, with no warning, and keeps the value of one that the text still holds.
    /// </summary>
    [Fact]
    public void CommandEditorBuildsTheParametersOfATextCommandFromItsText()
    {
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = surface.Load();
        DB2Command command = (DB2Command)host.CreateComponent(typeof(DB2Command), "db2Command1");
        command.Connection = TestConnection.Create(host);
        command.ParameterCheck = true;
        command.CommandText = "SELECT * FROM cruises WHERE vessel = @vessel";
        command.Parameters[0].Value = "Aurora";
        // Parameter 0 exists because the text was set with ParameterCheck on; it is made an output
        // parameter with a value, so the value-editing check below starts from an output
        // parameter.
        command.Parameters[0].Direction = System.Data.ParameterDirection.Output;
        string[] shown = null;
        bool valueEditable = false;
        Ui.Modal(() => Verb(host, command, "CommandText...").Invoke(), form => {
          // Appends a second marker to the same text, so @vessel stays and @maxpax is new.
          Ui.All(form).OfType<TextBox>().First(t => t.Multiline && t.Visible).Text = command.CommandText + " AND pax <= @maxpax";
          Ui.All(form).OfType<TabControl>().Single().SelectedIndex = 1;
          global::Devart.Common.Design.ParametersFrame frame = ((global::Devart.Common.Design.CommandEditorForm)form).ParametersFrame;
          shown = frame.ParametersList.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
          // An input parameter's value can be edited after an output parameter was selected.
          frame.SelectedParamIndex = 0;
          frame.SelectedParamIndex = 1;
          // The value box is looked up by its name edValue; Single throws if the frame has none or
          // several.
          valueEditable = Ui.All(frame).OfType<TextBox>().Single(t => t.Name == "edValue").Enabled;
          Ui.Click(form, "OK");
        });
        Assert.Equal(new[] { "@vessel", "@maxpax" }, shown);
        Assert.True(valueEditable);
        // The kept parameter still holds the value it had before the editor opened.
        Assert.Equal("Aurora", command.Parameters["@vessel"].Value);
      }
    }

    [Fact]
    public void AdapterEditorGeneratesCommandsAndFillAndPreviewShowTheRows()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20)");
        TestDb.Execute(setup, "INSERT INTO " + table + " VALUES (1, 'one'), (2, 'two')");
        IDesignerHost host = surface.Load();
        TestConnection connection = TestConnection.Create(host);
        DB2DataAdapter adapter = (DB2DataAdapter)host.CreateComponent(typeof(DB2DataAdapter), "db2DataAdapter1");
        // The adapter starts with only a select command over the keyed table, from which the
        // editor makes the other three.
        adapter.SetSelectCommand(new DB2Command("SELECT id, name FROM " + table, connection));

        Ui.Modal(() => Verb(host, adapter, "Configure Data Adapter...").Invoke(), form => {
          // Page 2 holds the Generate button; OK keeps what it made.
          Ui.All(form).OfType<TabControl>().Single().SelectedIndex = 2;
          Ui.Click(form, "Generate");
          Ui.Click(form, "OK");
        });
        Assert.StartsWith("INSERT INTO", adapter.GetInsertCommand().CommandText.TrimStart());
        // The generated insert command is sited on the surface under the adapter's name followed
        // by InsertCommand.
        Assert.Equal("db2DataAdapter1InsertCommand", adapter.GetInsertCommand().Site.Name);
        Assert.StartsWith("UPDATE", adapter.GetUpdateCommand().CommandText.TrimStart());
        Assert.StartsWith("DELETE", adapter.GetDeleteCommand().CommandText.TrimStart());

        // With no DataSet on the surface, Fill DataSet shows the rows it read, as Preview Data does.
        foreach (string verb in new[] { "Fill DataSet...", "Preview Data..." }) {
          int rows = 0;
          Ui.Modal(() => Verb(host, adapter, verb).Invoke(), form => {
            // Each verb's grid must show both inserted rows.
            rows = ((System.Data.DataTable)Ui.All(form).OfType<DataGridView>().Single().DataSource).Rows.Count;
          });
          Assert.Equal(2, rows);
        }
        connection.Close();
      }
    }

    [Fact]
    public void DataTableEditorWritesItsCommandsAndPreviewOpensAndUpdatesTheRows()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20)");
        TestDb.Execute(setup, "INSERT INTO " + table + " VALUES (1, 'one'), (2, 'two')");
        IDesignerHost host = surface.Load();
        TestConnection connection = TestConnection.Create(host);
        DB2DataTable dataTable = (DB2DataTable)host.CreateComponent(typeof(DB2DataTable), "db2DataTable1");
        dataTable.Connection = connection;
        string select = "SELECT id, name FROM " + table;

        Ui.Modal(() => Verb(host, dataTable, "Configure Data Table...").Invoke(), form => {
          // The editor takes the select text; Generate on page 2 then writes the update command
          // from it.
          Ui.All(form).OfType<TextBox>().First(t => t.Multiline && t.Visible).Text = select;
          Ui.All(form).OfType<TabControl>().Single().SelectedIndex = 2;
          Ui.Click(form, "Generate");
          Ui.Click(form, "OK");
        });
        Assert.Equal(select, dataTable.SelectCommand.CommandText);
        Assert.StartsWith("UPDATE", dataTable.UpdateCommand.CommandText.TrimStart());

        int rows = 0;
        Ui.Modal(() => Verb(host, dataTable, "Preview Data...").Invoke(), form => {
          // Open fills the preview grid, which is then read, edited and written back with Update.
          Ui.Click(form, "Open");
          System.Data.DataTable shown = (System.Data.DataTable)Ui.All(form).OfType<DataGridView>().Single().DataSource;
          rows = shown.Rows.Count;
          // Row id 1 gets the name uno, which the check query below reads through the setup
          // connection, so the write reached the server.
          shown.Select("id = 1")[0]["name"] = "uno";
          Ui.Click(form, "Update");
        });
        Assert.Equal(2, rows);
        using (DB2Command check = new DB2Command("SELECT name FROM " + table + " WHERE id = 1", setup))
          Assert.Equal("uno", check.ExecuteScalar());
        connection.Close();
      }
    }

    [Fact]
    public void DataTableCreatesColumnsFromItsQueryClosedAndOpen()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20)");
        IDesignerHost host = surface.Load();
        TestConnection connection = TestConnection.Create(host);

        // A table never opened, and an open one whose columns opening made (not on the surface),
        // which asks before it replaces them.
        foreach (bool open in new[] { false, true }) {
          DB2DataTable dataTable = (DB2DataTable)host.CreateComponent(typeof(DB2DataTable), open ? "openTable" : "closedTable");
          dataTable.Connection = connection;
          dataTable.SelectCommand = new DB2Command("SELECT id, name FROM " + table, connection);
          // Active = true opens the table so it has columns before the verb runs; false leaves it
          // never opened.
          dataTable.Active = open;
          // Yes is clicked on whatever box the verb shows.
          Ui.Modal(() => Verb(host, dataTable, "Create columns").Invoke(), box => Ui.Click(box, "Yes"));
          // Names are lower-cased before the compare, so the case the server returns does not
          // matter.
          Assert.Equal(new[] { "id", "name" }, dataTable.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName.ToLowerInvariant()));
          // The columns stand on the surface, so the form's code writes them.
          Assert.All(dataTable.Columns.Cast<System.Data.DataColumn>(), c => Assert.Same(c, host.Container.Components[c.Site.Name]));
        }
        connection.Close();
      }
    }

    [Fact]
    public void DataSetPreviewShowsTheRowsOfItsTables()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20)");
        TestDb.Execute(setup, "INSERT INTO " + table + " VALUES (1, 'one'), (2, 'two')");
        IDesignerHost host = surface.Load();
        TestConnection connection = TestConnection.Create(host);
        DB2DataSet dataSet = (DB2DataSet)host.CreateComponent(typeof(DB2DataSet), "db2DataSet1");
        dataSet.Connection = connection;
        // The table has a command but no connection; it is added to the DataSet, whose connection
        // is set.
        DB2DataTable dataTable = new DB2DataTable(new DB2Command("SELECT id, name FROM " + table));
        dataSet.Tables.Add(dataTable);

        int rows = 0;
        Ui.Modal(() => Verb(host, dataSet, "Preview Data...").Invoke(), form => {
          rows = ((System.Data.DataTable)Ui.All(form).OfType<DataGridView>().Single().DataSource).Rows.Count;
        });
        Assert.Equal(2, rows);
        // The preview showed 2 rows, yet the DataSet's own table stays empty: the preview did not
        // fill it.
        Assert.Empty(dataTable.Rows);
        connection.Close();
      }
    }

    /// <summary>
    /// The field and mapping editors of a table, called as the property grid calls them.
    /// </summary>
    [Fact]
    public void DataTableFieldAndMappingEditorsApplyTheirChoice()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20)");
        IDesignerHost host = surface.Load();
        // The mapping grid needs the display to itself: this connection stays off the surface, so no
        // licence notice opens (the surface closed those of earlier connection designers).
        TestConnection connection = new TestConnection { ConnectionString = TestDb.ConnectionString };
        DB2DataTable dataTable = (DB2DataTable)host.CreateComponent(typeof(DB2DataTable), "db2DataTable1");
        dataTable.Connection = connection;
        dataTable.SelectCommand = new DB2Command("SELECT id, name FROM " + table, connection);
        dataTable.Active = true;
        // RefreshingFields starts with id only.
        dataTable.RefreshingFields = "id";

        System.ComponentModel.PropertyDescriptorCollection properties = System.ComponentModel.TypeDescriptor.GetProperties(dataTable);
        System.ComponentModel.ITypeDescriptorContext context = Fake.Of<System.ComponentModel.ITypeDescriptorContext>("Instance", dataTable);
        IWindowsFormsEditorService dropDown = Fake.Of<IWindowsFormsEditorService>(
          "DropDownControl", (System.Action<Control>)(list => ((CheckedListBox)list).SetItemChecked(1, true)));
        // Only IWindowsFormsEditorService is answered; any other service asked for is null.
        System.IServiceProvider provider = Fake.Of<System.IServiceProvider>("GetService", (System.Func<System.Type, object>)(t => t == typeof(IWindowsFormsEditorService) ? dropDown : null));
        System.Drawing.Design.UITypeEditor fields = (System.Drawing.Design.UITypeEditor)properties["RefreshingFields"].GetEditor(typeof(System.Drawing.Design.UITypeEditor));
        // With id already set and name checked, the editor returns both joined by a semicolon:
        // id;name.
        Assert.Equal("id;name", fields.EditValue(context, provider, dataTable.RefreshingFields));
        // The mapping editor opens the connection to read the schema.
        connection.Close();

        // The mapping gets a DataSet table name and one mapping per column before the editor
        // opens.
        dataTable.TableMapping.DataSetTable = "items";
        dataTable.TableMapping.ColumnMappings.Add("id", "id");
        dataTable.TableMapping.ColumnMappings.Add("name", "name");
        System.Drawing.Design.UITypeEditor mapping = (System.Drawing.Design.UITypeEditor)properties["TableMapping"].GetEditor(typeof(System.Drawing.Design.UITypeEditor));
        Ui.Modal(() => mapping.EditValue(context, Fake.Of<System.IServiceProvider>(), dataTable.TableMapping), form => {
          System.Data.DataTable rows = (System.Data.DataTable)Ui.All(form).OfType<DataGrid>().Single().DataSource;
          // In the grid row whose source column is name, column 1 is set to title.
          rows.Select("[Source Columns] = 'name'")[0][1] = "title";
          Ui.Answer("No");
          Ui.Click(form, "OK");
        });
        // The edit was kept through OK: name now maps to title.
        Assert.Equal("title", dataTable.TableMapping.ColumnMappings["name"].DataSetColumn);
        connection.Close();
      }
    }

    /// <summary>
    /// Writes each statement as C# text with default generator options into one string, so a
    /// component's statements can be split and joined in any order.
    /// </summary>
    private static string Code(CodeStatementCollection code)
    {
      System.IO.StringWriter writer = new System.IO.StringWriter();
      CSharpCodeProvider provider = new CSharpCodeProvider();
      foreach (CodeStatement statement in code)
        provider.GenerateCodeFromStatement(statement, writer, new CodeGeneratorOptions());
      return writer.ToString();
    }
  }
}
