/*
 * The design-time wizards as the IDE runs them: the adapter designer's DataSet Wizard verb builds
 * a DataSet from a checked table, the typed DataSet custom tool writes code that compiles, the
 * migration wizard converts a project's file and swaps its references, the converter's rules, and
 * the licence information dialog reports no licence.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common.Addin;
using Devart.Common.Design;
using Devart.Common.Wizards;
using Devart.Data.DB2.Tests;
using Devart.Data.DB2.Wizards;
using EnvDTE;
using Microsoft.CSharp;
using VSLangProj;
using Xunit;

namespace Devart.Data.DB2.Design.Tests
{
  /// <summary>
  /// xUnit runs the tests of one collection one after another, so only one of these tests has a
  /// window up at a time; Ui.Modal drives the newest window of this thread that was not open before
  /// it started.
  /// </summary>
  [Collection("Modal windows")]
  public class WizardTests
  {
    /// <summary>
    /// Load begins loading a TestRoot and hooks ComponentAdded, so from then on adding any
    /// DB2Connection to the container waits for and closes the licence notice.
    /// </summary>
    private static IDesignerHost NewHost(TestSurface surface)
    {
      return surface.Load();
    }

    [Fact]
    public void DataSetWizardVerbBuildsADataSetFromACheckedTable()
    {
      // Created outside the try so that the finally can dispose the surface even when the
      // connection or the table fails.
      TestSurface surface = new TestSurface();
      try {
        using (DB2Connection connection = TestDb.Open()) {
          // The returned table name is what the wizard's object tree is searched for at 318.
          string table = TestDb.CreateTable(connection, "id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20)");
          IDesignerHost host = NewHost(surface);
          // Adding the open connection fires the ComponentAdded hook from Load, which closes the
          // licence notice before the wizard opens; the wizard's connection box is expected to
          // show this name at 315.
          host.Container.Add(connection, "db2Connection1");
          // CreateComponent sites the adapter and creates its designer, whose Verbs list is read
          // below.
          DB2DataAdapter adapter = (DB2DataAdapter)host.CreateComponent(typeof(DB2DataAdapter), "db2DataAdapter1");
          // The verb is offered inside Visual Studio only; this host stands for it.
          FieldInfo designOption = typeof(DesignUtils).GetField("designOption", BindingFlags.NonPublic | BindingFlags.Static);
          // The private static field is set by reflection and cleared again at 324, once the
          // wizard has finished.
          designOption.SetValue(null, DesignOption.Basic);
          // Single fails the test when the verb is missing or offered twice.
          DesignerVerb verb = host.GetDesigner(adapter).Verbs.Cast<DesignerVerb>().Single(v => v.Text == "DataSet Wizard...");

          // verb.Invoke shows the wizard modally and blocks; the delegate runs from Modal's timer
          // once the window is up, and an assertion that fails inside it is rethrown after the
          // window has been closed.
          Ui.Modal(() => verb.Invoke(), wizard => {
            Assert.Equal("db2Connection1", Ui.Find<ComboBox>(wizard, "cbConnection").Text);
            Ui.Click(wizard, "Next >");
            TreeView objects = Ui.Find<TreeView>(wizard, "tvObjects");
            // The table is looked for on the third level of the tree, below the root nodes and
            // their children; the names are compared ignoring case, and Single throws when there
            // is no match or more than one.
            objects.Nodes.Cast<TreeNode>().SelectMany(s => s.Nodes.Cast<TreeNode>()).SelectMany(k => k.Nodes.Cast<TreeNode>())
              .Single(n => string.Equals(n.Text, table, StringComparison.OrdinalIgnoreCase)).Checked = true;
            Ui.Click(wizard, "Next >");
            // Finish closes the wizard so verb.Invoke returns; if it did not, Modal's finally
            // would close the window.
            Ui.Click(wizard, "Finish");
          });

          designOption.SetValue(null, null);
          // Single checks that the wizard added exactly one DataSet to the container.
          DB2DataSet dataSet = host.Container.Components.OfType<DB2DataSet>().Single();
          DB2DataTable result = (DB2DataTable)dataSet.Tables[0];
          // The names are lower-cased so the check holds whatever case the columns come back in.
          Assert.Equal(new[] { "id", "name" }, result.Columns.Cast<DataColumn>().Select(c => c.ColumnName.ToLowerInvariant()));
          Assert.NotNull(result.InsertCommand);
          Assert.Same(connection, result.Connection);
          // The table and its commands stand on the surface, where the form's code is written from.
          Assert.Contains(result, host.Container.Components.Cast<IComponent>());
          Assert.Contains(result.InsertCommand, host.Container.Components.Cast<IComponent>());
        }
      }
      finally {
        // Removing the DB2DataSet disposes its designer, which loads the data table's bitmap from
        // the core assembly; a core build without that resource reports it in a message box,
        // which is closed here so the surface is disposed in any case.
        Ui.Modal(() => surface.Dispose(), box => { });
      }
    }

    [Fact]
    public void TypedDataSetGeneratorWritesCodeThatCompiles()
    {
      // A DataSet named Orders with one table, Order, of two columns gives the XSD that is fed to
      // the generator.
      DataSet schema = new DataSet("Orders");
      DataTable table = schema.Tables.Add("Order");
      table.Columns.Add("Id", typeof(int));
      table.Columns.Add("Customer", typeof(string));
      string xsd = schema.GetXmlSchema();

      // The generator fills output[0] with a pointer to an unmanaged buffer and size with its
      // length in bytes; a return of 0 means success, and "Shop" is the namespace that the type is
      // looked up in at 365.
      IntPtr[] output = new IntPtr[1];
      uint size;
      Assert.Equal(0, new DB2DataSetGenerator().Generate("Orders.xsd", xsd, "Shop", output, out size, null));
      byte[] bytes = new byte[size];
      // The bytes are copied out before the buffer is freed; the pointer must not be used after
      // FreeCoTaskMem.
      Marshal.Copy(output[0], bytes, 0, (int)size);
      Marshal.FreeCoTaskMem(output[0]);
      string code = System.Text.Encoding.UTF8.GetString(bytes);

      // The generated code is compiled in memory against the framework assemblies and the two
      // provider assemblies, found by their locations, that its types derive from.
      CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true };
      parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Data.dll", "System.Xml.dll",
        typeof(DB2DataSet).Assembly.Location, typeof(global::Devart.Common.DbDataTable).Assembly.Location });
      CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, code);
      // Warnings are ignored; each error is turned into text so a failing test shows the
      // compiler's messages.
      Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
      // Shop.Orders is the namespace passed at 354 followed by the DataSet's name.
      Type typed = results.CompiledAssembly.GetType("Shop.Orders");
      Assert.True(typeof(DB2DataSet).IsAssignableFrom(typed));
      DataSet instance = (DataSet)Activator.CreateInstance(typed);
      // Besides compiling, the generated DataSet must create its tables as DB2DataTable.
      Assert.IsAssignableFrom<DB2DataTable>(instance.Tables["Order"]);
    }

    private static string TempFile(string text)
    {
      // A new GUID gives each test its own file; the caller deletes it in its finally.
      string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cs");
      File.WriteAllText(path, text);
      return path;
    }

    /// <summary>
    /// The first argument is cast to WizardFlags and picks the source provider to convert; in each
    /// row only that provider's names change, while a string literal such as "SqlConnection" and
    /// names the converter has no mapping for are left as they are.
    /// </summary>
    [Theory]
    [InlineData(32 /* Update */,
      "using System.Data.SqlClient;\nclass A { SqlConnection c = new SqlConnection(\"SqlConnection\"); SqlDbType t = SqlDbType.Int; }\n",
      "using Devart.Data.DB2;\nclass A { DB2Connection c = new DB2Connection(\"SqlConnection\"); DB2Type t = DB2Type.Integer; }\n")]
    [InlineData(1 /* Connection2 */,
      "class A { System.Data.Odbc.OdbcCommand c; object t = OdbcType.NVarChar; }\n",
      "class A { Devart.Data.DB2.DB2Command c; object t = DB2Type.VarGraphic; }\n")]
    [InlineData(2 /* Tables */,
      "using System.Data.OleDb;\nclass A { OleDbDataAdapter a; }\n",
      "using Devart.Data.DB2;\nclass A { DB2DataAdapter a; }\n")]
    [InlineData(64 /* Advanced */,
      "using IBM.Data.DB2;\nclass A { DB2Transaction t; DB2Something s; }\n",
      "using Devart.Data.DB2;\nclass A { DB2Transaction t; DB2Something s; }\n")]
    public void ConverterRewritesTheSourceProvidersTypes(int provider, string source, string expected)
    {
      string path = TempFile(source);
      try {
        // ConvertFile rewrites the file in place and returns true when it changed it; the text is
        // then compared exactly, line breaks included.
        Assert.True(new DB2ProviderConverter((WizardFlags)provider).ConvertFile(path));
        Assert.Equal(expected, File.ReadAllText(path));
      }
      finally {
        File.Delete(path);
      }
    }

    [Fact]
    public void ConvertedParameterAddCompilesAgainstTheProvider()
    {
      // The source passes SqlDbType.Int to Parameters.Add, so this checks that the converted call
      // compiles and still sets the parameter's type.
      string path = TempFile("using System.Data;\nusing System.Data.SqlClient;\n"
        + "public class A { public static SqlCommand Make() { SqlCommand c = new SqlCommand(); c.Parameters.Add(\"@a\", SqlDbType.Int); return c; } }\n");
      try {
        Assert.True(new DB2ProviderConverter((WizardFlags)32 /* Update */).ConvertFile(path));
        CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true };
        parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Data.dll", typeof(DB2Command).Assembly.Location, typeof(global::Devart.Common.DbDataTable).Assembly.Location });
        CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, path);
        Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
        // Make is static, so it is invoked with no target and no arguments.
        DB2Command command = (DB2Command)results.CompiledAssembly.GetType("A").GetMethod("Make").Invoke(null, null);
        // SqlDbType.Int is expected to become DB2Type.Integer, as in the first converter row.
        Assert.Equal(DB2Type.Integer, command.Parameters["@a"].DB2Type);
      }
      finally {
        File.Delete(path);
      }
    }

    [Fact]
    public void ConverterLeavesOtherProvidersAndUnchangedFilesAlone()
    {
      string source = "using System.Data.SqlClient;\nclass A { SqlCommand c; }\n";
      string path = TempFile(source);
      try {
        DateTime written = File.GetLastWriteTimeUtc(path);
        // The flags select only the ODBC and OLE DB conversions, so a SqlClient file is not
        // touched and false is returned.
        Assert.False(new DB2ProviderConverter(WizardFlags.Connection2 | WizardFlags.Tables).ConvertFile(path));
        Assert.Equal(source, File.ReadAllText(path));
        // The write time is compared as well, so rewriting the file with the same text would also
        // fail the test.
        Assert.Equal(written, File.GetLastWriteTimeUtc(path));
      }
      finally {
        File.Delete(path);
      }
    }

    private static Property Prop(string name, object value)
    {
      // EnvDTE properties are looked up by Name and read through Value; this fake answers only
      // those two members.
      return Fake.Of<Property>("Name", name, "Value", value);
    }

    /// <summary>
    /// A solution in a temporary folder with one project that holds one code file and references
    /// the given assemblies.
    /// </summary>
    private static _DTE Solution(string folder, string code, List<string> references, out string file)
    {
      file = Path.Combine(folder, "Program.cs");
      File.WriteAllText(file, code);
      ProjectItem item = Fake.Of<ProjectItem>("Name", "Program.cs",
        "Properties", Fake.Collection<Properties>(new List<Property> { Prop("FullPath", file) }));
      List<Reference> refs = new List<Reference>();
      // Each fake's Remove takes its name out of the shared list, which the test reads afterwards
      // at 488.
      foreach (string name in references)
        refs.Add(Fake.Of<Reference>("Name", name, "Remove", (Action)(() => references.Remove(name))));
      // Count and Item read the string list, which Add and Remove change; Item maps a 1-based
      // index to a name and then finds the fake with that name in refs, so a removed reference is
      // skipped even though its fake stays in refs.
      References referenceCollection = Fake.Of<References>(
        "Count", (Func<int>)(() => references.Count),
        "Item", (Func<object, object>)(i => refs.Single(r => r.Name == references[(int)i - 1])),
        "Add", (Func<string, Reference>)(name => { references.Add(name); refs.Add(Fake.Of<Reference>("Name", name)); return null; }));
      // The Kind GUID is the one Visual Studio uses for C# projects; Object is the VSLangProj view
      // of the project, through which References are reached.
      Project project = Fake.Of<Project>("Name", "App", "Kind", "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}",
        "ProjectItems", Fake.Collection<ProjectItems>(new List<ProjectItem> { item }),
        "Properties", Fake.Collection<Properties>(new List<Property>()),
        "Object", Fake.Of<VSProject>("References", referenceCollection));
      // The solution file names a path inside the temporary folder, and the migration log is then
      // expected in that folder at 489.
      EnvDTE.Solution solution = Fake.Of<EnvDTE.Solution>("FullName", Path.Combine(folder, "App.sln"), "FileName", "App.sln",
        "Projects", Fake.Collection<Projects>(new List<Project> { project }));
      return Fake.Of<_DTE>("Solution", solution);
    }

    [Fact]
    public void MigrationWizardConvertsTheSolutionAndSwapsReferences()
    {
      // Each run gets a new folder, which the finally deletes with everything in it.
      string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
      // After the migration the IBM reference should be gone and two Devart references added at
      // the end, as checked at 488.
      List<string> references = new List<string> { "System", "IBM.Data.DB2" };
      string file;
      _DTE dte = Solution(folder, "using IBM.Data.DB2;\nclass A { DB2Connection c; }\n", references, out file);
      try {
        Ui.Modal(() => DB2MigrWizardLauncherService.ActivateMigrationWizard(dte, null, null, null), wizard => {
          Assert.Equal("Welcome to dotConnect for DB2 Migration Wizard", Ui.Find<Label>(wizard, "lbWelcome").Text);
          Ui.Click(wizard, "Next >");
          // Only the IBM provider is checked and every other provider box is cleared, whatever its
          // default.
          foreach (CheckBox box in Ui.All(wizard).OfType<CheckBox>().Where(b => b.Name.StartsWith("chkProvider")))
            box.Checked = box.Text == "IBM DB2 .NET Data Provider";
          Ui.Click(wizard, "Next >");
          Assert.Equal("1 file(s) converted, 0 error(s).", Ui.Find<Label>(wizard, "lbResult").Text);
          // The report option is turned off before Finish; the log file itself is still expected
          // at 489.
          Ui.Find<CheckBox>(wizard, "cbOpenReport").Checked = false;
          Ui.Click(wizard, "Finish");
        });
        Assert.Equal("using Devart.Data.DB2;\nclass A { DB2Connection c; }\n", File.ReadAllText(file));
        Assert.Equal(new[] { "System", "Devart.Data", "Devart.Data.DB2" }, references);
        // The closing tag shows that the log file was written to its end.
        Assert.EndsWith("</UpgradeLog>", File.ReadAllText(Path.Combine(folder, "MigrationLog.xml")));
      }
      finally {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void MigrationWizardOptionsPageOffersTheSourceProviders()
    {
      // A fake DTE with no table answers every member with null or the default, which is enough
      // for the options page to list the providers.
      _DTE dte = Fake.Of<_DTE>();
      Ui.Modal(() => DB2MigrWizardLauncherService.ActivateMigrationWizard(dte, null, null, null), wizard => {
        Ui.Click(wizard, "Next >");
        // Only the visible provider boxes are taken, and their texts are sorted so the check does
        // not depend on the order of the controls.
        string[] offered = Ui.All(wizard).OfType<CheckBox>().Where(b => b.Name.StartsWith("chkProvider") && b.Visible).Select(b => b.Text).OrderBy(t => t).ToArray();
        Assert.Equal(new[] { "IBM DB2 .NET Data Provider", "ODBC .NET Data Provider", "OLE DB .NET Data Provider", "SqlClient Data Provider" }, offered);
        // SqlClient is the only provider checked when the page opens.
        Assert.Equal(new[] { "SqlClient Data Provider" }, Ui.All(wizard).OfType<CheckBox>().Where(b => b.Checked && b.Visible && b.Name.StartsWith("chkProvider")).Select(b => b.Text));
      });
    }

    [Fact]
    public void LicenceInformationReportsNoLicenceForAProjectUsingTheProvider()
    {
      // The project is a C# project whose OutputType property is 1, which the expected message
      // treats as an executable; it has no items and references Devart.Data.DB2.
      Project project = Fake.Of<Project>("Name", "App", "Kind", "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "FileName", "/tmp/App.csproj",
        "ConfigurationManager", Fake.Of<ConfigurationManager>(),
        "ProjectItems", Fake.Collection<ProjectItems>(new List<ProjectItem>()),
        "Properties", Fake.Collection<Properties>(new List<Property> { Prop("OutputType", 1) }),
        "Object", Fake.Of<VSProject>("References", Fake.Collection<References>(new List<Reference> { Fake.Of<Reference>("Name", "Devart.Data.DB2") })));
      _DTE dte = Fake.Of<_DTE>("Solution", Fake.Of<EnvDTE.Solution>("Projects", Fake.Collection<Projects>(new List<Project> { project })));

      Ui.Modal(() => DB2LicenseDialogLauncherService.ActivateLicenseDialog(dte), dialog => {
        // The dialog's messages are read from the DataTable behind its single RowGridPanel.
        DataTable rows = Ui.All(dialog).OfType<RowGridPanel>().Single().DataSource;
        string[] messages = rows.Rows.Cast<DataRow>().Select(r => (string)r["Description"]).ToArray();
        // StartsWith is used because this message goes on past the words that are checked.
        Assert.Contains(messages, m => m.StartsWith("dotConnect for DB2 is not installed"));
        Assert.Contains("The executable application has a reference to Devart.Data.DB2. It must have license information inside.", messages);
      });
    }
  }
}
