/*
 * The script component's jobs on a DesignSurface: its ScriptText... verb opens the script editor,
 * whose execute button runs the edited text and whose OK writes the text back; its Execute verb
 * runs the component's script; and a designed script written to CodeDom code compiles back to the
 * same text and connection. The connection component opens behind the licence check (TestDb).
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Data.DB2.Tests;
using Microsoft.CSharp;
using Xunit;

namespace Devart.Data.DB2.Design.Tests
{
  /// <summary>
  /// xUnit does not run tests of one collection in parallel, so the modal editor forms and message
  /// boxes here never overlap with those of other classes in the "Modal windows" collection.
  /// </summary>
  [Collection("Modal windows")]
  public class ScriptJobTests
  {
    /// <summary>
    /// Single throws unless exactly one of the designer's verbs has this text.
    /// </summary>
    private static DesignerVerb Verb(IDesignerHost host, object component, string text)
    {
      return host.GetDesigner((System.ComponentModel.IComponent)component).Verbs.Cast<DesignerVerb>().Single(v => v.Text == text);
    }

    /// <summary>
    /// Reads the box's text from a non-public instance field named msgbox_text on its runtime type;
    /// if that type has no such field, GetField returns null and the call throws.
    /// </summary>
    private static string MessageText(Form box)
    {
      return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
    }

    [Fact]
    public void ScriptEditorRunsAndWritesTheScriptAndExecuteVerbRunsIt()
    {
      using (TestSurface surface = new TestSurface())
      using (DB2Connection setup = TestDb.Open()) {
        string table = TestDb.CreateTable(setup, "id INTEGER NOT NULL");
        IDesignerHost host = surface.Load();
        TestConnection connection = TestConnection.Create(host);
        DB2Script script = (DB2Script)host.CreateComponent(typeof(DB2Script), "db2Script1");
        script.Connection = connection;
        string text = "INSERT INTO " + table + " VALUES (1);\nINSERT INTO " + table + " VALUES (2)";
        string executed = null, done = null;
        // Starts as Open so that the Closed assertion can pass only if the state was read after
        // the clicks.
        System.Data.ConnectionState afterClicks = System.Data.ConnectionState.Open;

        Ui.Modal(() => Verb(host, script, "ScriptText...").Invoke(), form => {
          Ui.Find<Control>(form, "edSql").Text = text;
          // Clicks on the toolbar's execute button, as the toolbar raises them: each opens the
          // connection and closes it again.
          ToolBar toolBar = Ui.All(form).OfType<ToolBar>().Single();
          // Each click runs both INSERTs and shows a message box, whose text the inner Modal
          // appends to executed; two clicks therefore add 2 × 2 = 4 rows and two copies of the
          // message.
          for (int i = 0; i < 2; i++)
            Ui.Modal(() => typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
              .Invoke(toolBar, new object[] { new ToolBarButtonClickEventArgs(toolBar.Buttons[0]) }), box => executed += MessageText(box));
          afterClicks = connection.State;
          Ui.Click(form, "OK");
        });
        // The two message texts are joined with no separator, so the expected string is the same
        // message written twice.
        Assert.Equal("Script execution complete.Script execution complete.", executed);
        Assert.Equal(System.Data.ConnectionState.Closed, afterClicks);
        // OK on the editor is what writes the edited text back to the component.
        Assert.Equal(text, script.ScriptText);
        // The rows come only from the two clicks in the editor: 2 clicks × 2 INSERTs gives 4.
        using (DB2Command check = new DB2Command("SELECT COUNT(*) FROM " + table, setup))
          Assert.Equal(4L, System.Convert.ToInt64(check.ExecuteScalar()));

        // The Execute verb runs the component's script once, adding two more rows for 6 in all,
        // and reports through a single message box.
        Ui.Modal(() => Verb(host, script, "Execute").Invoke(), box => done = MessageText(box));
        Assert.Equal("Script execution complete.", done);
        using (DB2Command check = new DB2Command("SELECT COUNT(*) FROM " + table, setup))
          Assert.Equal(6L, System.Convert.ToInt64(check.ExecuteScalar()));
        connection.Close();
      }
    }

    [Fact]
    public void DesignedScriptSerializesToCode()
    {
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = surface.Load();
        DB2Connection connection = (DB2Connection)host.CreateComponent(typeof(DB2Connection), "db2Connection1");
        connection.ConnectionString = TestDb.ConnectionString;
        DB2Script script = (DB2Script)host.CreateComponent(typeof(DB2Script), "db2Script1");
        script.Connection = connection;
        script.ScriptText = "CREATE TABLE t1 (id INTEGER);\nINSERT INTO t1 VALUES (1)";

        DesignerSerializationManager manager = surface.CreateSerializationManager();
        string connectionText, scriptText;
        // Both components are serialized in the same session; the final assertion needs the
        // script's code to refer to the db2Connection1 field rather than to a new connection.
        using (manager.CreateSession()) {
          IDesignerSerializationManager m = manager;
          connectionText = Code((CodeStatementCollection)((CodeDomSerializer)m.GetSerializer(typeof(DB2Connection), typeof(CodeDomSerializer))).Serialize(manager, connection));
          scriptText = Code((CodeStatementCollection)((CodeDomSerializer)m.GetSerializer(typeof(DB2Script), typeof(CodeDomSerializer))).Serialize(manager, script));
        }

        // The code compiles back, as the IDE's InitializeComponent, to the same settings.
        string source = "public class Form1 { public Devart.Data.DB2.DB2Connection db2Connection1; public Devart.Data.DB2.DB2Script db2Script1;\n"
          + "public void InitializeComponent() {\n" + connectionText + scriptText + "} }";
        // Generating the assembly in memory lets CompiledAssembly load it without writing a file.
        CompilerParameters parameters = new CompilerParameters { GenerateInMemory = true };
        // The generated code names DB2 types and the type that provides DbScript, so both of their
        // assemblies are referenced alongside the framework ones.
        parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Data.dll", "System.Xml.dll",
          typeof(DB2Connection).Assembly.Location, typeof(global::Devart.Common.DbScript).Assembly.Location });
        CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
        // Only errors fail the test, not warnings, and their text appears in the assertion
        // message.
        Assert.Empty(results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
        System.Type type = results.CompiledAssembly.GetType("Form1");
        object form = System.Activator.CreateInstance(type);
        // Running InitializeComponent executes the generated statements, which create the
        // components and fill the two public fields.
        type.GetMethod("InitializeComponent").Invoke(form, null);
        DB2Script readScript = (DB2Script)type.GetField("db2Script1").GetValue(form);
        Assert.Equal(script.ScriptText, readScript.ScriptText);
        // Assert.Same requires the script's connection to be the very object stored in the
        // db2Connection1 field.
        Assert.Same(type.GetField("db2Connection1").GetValue(form), readScript.Connection);
      }
    }

    /// <summary>
    /// Writes each statement as C# with default generator options and joins the results in their
    /// original order, so the output can be pasted into a method body.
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
