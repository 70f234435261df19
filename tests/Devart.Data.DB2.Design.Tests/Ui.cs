/*
 * Test helpers that do the IDE's part: Modal runs code that opens a modal window and drives the
 * window from a timer tick (a watchdog closes whatever is still open and reports the texts it
 * shows); Find looks up a control by name or text; Fake makes EnvDTE objects (interfaces) whose
 * members answer from a table of values or delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Windows.Forms.Design;

// Mono's Windows Forms are not safe with windows on two test threads at once (a run could hang),
// so the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Devart.Data.DB2.Design.Tests
{
  internal static class Ui
  {
    /// <summary>
    /// Calls open (which shows a modal window) and, once the window is up, drive(window). Fails
    /// when drive throws or the window is still open after 20 seconds.
    /// </summary>
    public static void Modal(Action open, Action<Form> drive)
    {
      Exception failure = null;
      string leftOpen = null;
      HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
      Timer driver = new Timer { Interval = 300 };
      Timer watchdog = new Timer { Interval = 20000 };
      driver.Tick += delegate {
        // The licence notice of the connection designer opens on a thread of its own; only this
        // thread's windows are driven.
        Form window = Application.OpenForms.Cast<Form>().LastOrDefault(f => !before.Contains(f) && !f.InvokeRequired);
        if (window == null)
          return;
        driver.Stop();
        try { drive(window); }
        catch (Exception ex) { failure = ex; }
        finally { if (!window.IsDisposed && window.Visible) window.Close(); }
      };
      watchdog.Tick += delegate {
        watchdog.Stop();
        System.Console.WriteLine("WATCHDOG " + string.Join(" | ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ":" + f.Text + ":" + f.InvokeRequired)));
        List<Form> open = Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f) && !f.InvokeRequired).Reverse().ToList();
        leftOpen = string.Join(" | ", open.Select(f => f.Text + ": " + string.Join(" ", All(f).OfType<Label>().Select(l => l.Text))));
        foreach (Form f in open)
          f.Close();
      };
      driver.Start();
      watchdog.Start();
      try { open(); }
      finally { driver.Stop(); watchdog.Stop(); driver.Dispose(); watchdog.Dispose(); }
      if (leftOpen != null)
        throw new Exception("Window left open: " + leftOpen, failure);
      if (failure != null)
        throw new Exception(failure.Message, failure);
    }

    /// <summary>
    /// Closes the windows of other threads (the connection designer's licence notice), as the
    /// user does: while one is open, Mono's DataGrid can wait forever on the display.
    /// </summary>
    public static void CloseOtherThreadsWindows()
    {
      foreach (Form window in Application.OpenForms.Cast<Form>().Where(f => f.InvokeRequired).ToList())
        window.Invoke((Action)window.Close);
    }

    /// <summary>
    /// Waits for the licence notice that a new connection designer opens on a thread of its own
    /// (up to 3 seconds: none opens while one is up) and closes it, and any other thread's window,
    /// until none has been up for half a second. Left up beside the test's windows, the notice
    /// hung the run now and then (a dialog of the test was closed from the notice's thread) or
    /// crashed the test host.
    /// </summary>
    public static void CloseLicenceNotice()
    {
      System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
      long lastSeen = -1;
      while (watch.ElapsedMilliseconds < 10000 && (lastSeen < 0 ? watch.ElapsedMilliseconds < 3000 : watch.ElapsedMilliseconds - lastSeen < 500)) {
        if (Application.OpenForms.Cast<Form>().Any(f => f.InvokeRequired)) {
          try { CloseOtherThreadsWindows(); }
          catch (ObjectDisposedException) { }
          catch (InvalidOperationException) { }
          lastSeen = watch.ElapsedMilliseconds;
        }
        System.Threading.Thread.Sleep(50);
      }
    }

    /// <summary>
    /// Answers the next message box of this thread with the button of that text.
    /// </summary>
    public static void Answer(string button)
    {
      Timer timer = new Timer { Interval = 300 };
      timer.Tick += delegate {
        Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm" && !f.InvokeRequired);
        if (box == null)
          return;
        timer.Stop();
        timer.Dispose();
        Click(box, button);
      };
      timer.Start();
    }

    public static IEnumerable<Control> All(Control parent)
    {
      foreach (Control c in parent.Controls) {
        yield return c;
        foreach (Control inner in All(c))
          yield return inner;
      }
    }

    public static T Find<T>(Control parent, string nameOrText) where T : Control
    {
      return All(parent).OfType<T>().First(c => c.Visible && (c.Name == nameOrText || c.Text == nameOrText));
    }

    public static void Click(Form window, string text)
    {
      Find<Button>(window, text).PerformClick();
    }
  }

  /// <summary>
  /// A design surface as the IDE gives one: a root component with a root designer (Mono's
  /// designer of a plain Component root is not implemented) and the IDE's UI service.
  /// </summary>
  public class TestSurface : DesignSurface
  {
    public TestSurface()
    {
      ServiceContainer.AddService(typeof(IUIService), Fake.Of<IUIService>());
    }

    /// <summary>
    /// A serialization manager with the framework's CodeDom serializers of components, properties
    /// and values, which the IDE's CodeDom loader adds and Mono's manager does not find alone.
    /// </summary>
    public DesignerSerializationManager CreateSerializationManager()
    {
      DesignerSerializationManager manager = new DesignerSerializationManager(this);
      ((IDesignerSerializationManager)manager).AddSerializationProvider((IDesignerSerializationProvider)Activator.CreateInstance(
        typeof(CodeDomSerializer).Assembly.GetType("System.ComponentModel.Design.Serialization.CodeDomSerializationProvider"), true));
      return manager;
    }

    public IDesignerHost Load()
    {
      BeginLoad(typeof(TestRoot));
      ((IComponentChangeService)GetService(typeof(IComponentChangeService))).ComponentAdded += (sender, e) => {
        if (e.Component is DB2Connection)
          Ui.CloseLicenceNotice();
      };
      return (IDesignerHost)GetService(typeof(IDesignerHost));
    }

    /// <summary>
    /// Removes the components last first: a DataSet that leaves takes its tables with it, and
    /// Mono's host, which removes them first to last, then fails on a table that is gone.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
      if (disposing && host != null)
        foreach (IComponent component in host.Container.Components.Cast<IComponent>().Reverse().ToList())
          if (component != host.RootComponent && component.Site != null)
            host.Container.Remove(component);
      base.Dispose(disposing);
    }
  }

  [Designer(typeof(TestRootDesigner), typeof(IRootDesigner))]
  public class TestRoot : Component
  {
  }

  public class TestRootDesigner : ComponentDesigner, IRootDesigner
  {
    public ViewTechnology[] SupportedTechnologies
    {
      get { return new[] { ViewTechnology.Default }; }
    }

    public object GetView(ViewTechnology technology)
    {
      return null;
    }
  }

  /// <summary>
  /// An interface whose property gets and methods answer from a table: a value is returned as
  /// it is, a delegate is called with the call's arguments; anything else gives the default.
  /// </summary>
  internal class Fake : RealProxy
  {
    private readonly Dictionary<string, object> members;

    private Fake(Type type, Dictionary<string, object> members) : base(type)
    {
      this.members = members;
    }

    public static T Of<T>(params object[] namesAndValues)
    {
      Dictionary<string, object> members = new Dictionary<string, object>();
      for (int i = 0; i < namesAndValues.Length; i += 2)
        members[(string)namesAndValues[i]] = namesAndValues[i + 1];
      return (T)new Fake(typeof(T), members).GetTransparentProxy();
    }

    /// <summary>A 1-based EnvDTE-style collection: Count, Item(i) and enumeration.</summary>
    public static T Collection<T>(IList items, params object[] more)
    {
      List<object> members = new List<object> {
        "Count", (Func<int>)(() => items.Count),
        "Item", (Func<object, object>)(index => index is int ? items[(int)index - 1] : items.Cast<object>().First(x => Name(x) == (string)index)),
        "GetEnumerator", (Func<IEnumerator>)(() => items.GetEnumerator())
      };
      members.AddRange(more);
      return Of<T>(members.ToArray());
    }

    private static string Name(object item)
    {
      PropertyInfo property = item.GetType().GetProperty("Name");
      return property == null ? null : property.GetValue(item, null) as string;
    }

    public override IMessage Invoke(IMessage message)
    {
      IMethodCallMessage call = (IMethodCallMessage)message;
      MethodInfo method = (MethodInfo)call.MethodBase;
      string name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
      object result;
      if (members.TryGetValue(name, out result)) {
        Delegate function = result as Delegate;
        if (function != null)
          result = function.DynamicInvoke(function.Method.GetParameters().Length == 0 ? new object[0] : call.Args);
      }
      else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
        result = Activator.CreateInstance(method.ReturnType);
      return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
    }
  }
}
