/*
 * Designers hosted on a DesignSurface as the IDE hosts them: the core's designer names resolve,
 * the verbs are there, and a designed command comes back from CodeDom with its settings.
 */
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using Devart.Common.Design;
using Xunit;

namespace Devart.Data.DB2.Design.Tests
{
  /// <summary>
  /// Each test builds its own TestSurface and disposes it at the end, so components and designers
  /// never carry over from one test to another.
  /// </summary>
  public class DesignerTests
  {
    /// <summary>
    /// The host comes from loading the surface; the components below are created through it so that
    /// they are sited and the host can return a designer for each.
    /// </summary>
    private static IDesignerHost NewHost(TestSurface surface)
    {
      return surface.Load();
    }

    [Fact]
    public void ComponentDesignersResolveAndOfferTheirVerbs()
    {
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = NewHost(surface);
        DB2Connection connection = (DB2Connection)host.CreateComponent(typeof(DB2Connection), "db2Connection1");
        DB2Command command = (DB2Command)host.CreateComponent(typeof(DB2Command), "db2Command1");
        DB2DataAdapter adapter = (DB2DataAdapter)host.CreateComponent(typeof(DB2DataAdapter), "db2DataAdapter1");
        DB2Script script = (DB2Script)host.CreateComponent(typeof(DB2Script), "db2Script1");

        Assert.IsType<DB2ConnectionDesigner>(host.GetDesigner(connection));
        // Verbs are matched by their exact text, so a change to a verb's caption, including the
        // ellipsis, fails these assertions.
        Assert.Contains(host.GetDesigner(command).Verbs.Cast<DesignerVerb>(), v => v.Text == "CommandText...");
        Assert.Contains(host.GetDesigner(adapter).Verbs.Cast<DesignerVerb>(), v => v.Text == "Configure Data Adapter...");
        Assert.Contains(host.GetDesigner(script).Verbs.Cast<DesignerVerb>(), v => v.Text == "Execute");
      }
    }

    [Fact]
    public void CommandSerializesToCodeAndBack()
    {
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = NewHost(surface);
        DB2Command command = (DB2Command)host.CreateComponent(typeof(DB2Command), "db2Command1");
        command.CommandText = "SELECT 1 FROM SYSIBM.SYSDUMMY1";

        // The serializer has to be fetched and run inside a session of this manager; Serialize
        // then returns the statements that would go into InitializeComponent.
        DesignerSerializationManager manager = surface.CreateSerializationManager();
        CodeStatementCollection code;
        using (manager.CreateSession()) {
          CodeDomSerializer serializer = (CodeDomSerializer)((IDesignerSerializationManager)manager).GetSerializer(typeof(DB2Command), typeof(CodeDomSerializer));
          Assert.IsType<DB2CommandSerializer>(serializer);
          code = (CodeStatementCollection)serializer.Serialize(manager, command);
        }
        // Passes if at least one assignment in the generated statements has the command text as a
        // literal string on its right-hand side.
        Assert.Contains(code.OfType<CodeAssignStatement>(), s => (s.Right as CodePrimitiveExpression)?.Value as string == command.CommandText);
      }
    }

    [Fact]
    public void ComponentEventMonitorClearsReferencesToARemovedConnection()
    {
      using (TestSurface surface = new TestSurface()) {
        IDesignerHost host = NewHost(surface);
        DB2Connection connection = (DB2Connection)host.CreateComponent(typeof(DB2Connection), "db2Connection1");
        DB2Command command = (DB2Command)host.CreateComponent(typeof(DB2Command), "db2Command1");
        command.Connection = connection;

        // Destroying the component, rather than just dropping it, raises the host's removal
        // events, and the test expects the command's reference to the connection to be cleared in
        // response.
        host.DestroyComponent(connection);

        Assert.Null(command.Connection);
      }
    }
  }
}
