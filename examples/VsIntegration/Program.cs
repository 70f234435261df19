/*
 * Visual Studio's part for the DB2 package, without Visual Studio: the shell's task context, the
 * package's background initialisation, the provider object factory from the package's services,
 * the About box, the Add Connection control filled from DB2_CONNECTION_STRING (see README), the
 * connection support opening the database, and Server Explorer's listing of the current schema.
 * With --add-connection the Add Connection dialog is shown (under Xvfb on Linux) and Connect opens
 * the edited connection.
 * Open() checks for a licence first and, with none, refuses; the factory the configuration names
 * opens behind that check, through the step that Open() takes after it.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Vs.DDEX;
using Devart.Data.DB2;
using Devart.Data.DB2.Vs;
using Devart.Data.DB2.Vs.DDEX;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;

namespace VsIntegrationExample
{
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      string connectionString = Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
        ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";

      Shell.Enter();
      DB2DataProviderPackage package = new DB2DataProviderPackage();
      Task initialize = (Task)typeof(AsyncPackage).GetMethod("InitializeAsync", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(package, new object[] { CancellationToken.None, new Progress<ServiceProgressData>() });
      initialize.GetAwaiter().GetResult();
      DataProviderObjectFactory factory = (DataProviderObjectFactory)((Microsoft.VisualStudio.Shell.IAsyncServiceProvider)package)
        .GetServiceAsync(typeof(DB2ProviderObjectFactory)).GetAwaiter().GetResult();

      string name, id;
      ((IVsInstalledProduct)package).OfficialName(out name);
      ((IVsInstalledProduct)package).ProductID(out id);
      Console.WriteLine("About box: " + name + " " + id);

      // Add Connection: the control shows the properties parsed from the connection string.
      DataConnectionProperties properties = (DataConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties));
      properties.Parse(connectionString);
      using (DataConnectionUIControl control = (DataConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl)))
      {
        control.Initialize(properties);
        control.LoadProperties();
        Console.WriteLine("Add Connection shows: " + control.Controls.Find("tbConnectionString", true)[0].Text);
      }

      // Server Explorer: the connection and its objects.
      DataConnectionSupport support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
      DataConnection connection = new DataConnection(support);
      support.ConnectionString = properties.ToFullString();
      if (Array.IndexOf(args, "--add-connection") >= 0)
      {
        ConnectForm form = new ConnectForm();
        form.BindConnectionUi((PromptingConnectionSupport)support, (ConnectionUIControl)factory.CreateObject(typeof(DataConnectionUIControl)),
          (AdoDotNetConnectionProperties)factory.CreateObject(typeof(DataConnectionProperties)));
        DialogResult result = form.ShowDialog();
        Console.WriteLine("Add Connection: " + result + ", " + support.ConnectionString);
        if (result != DialogResult.OK)
          return 1;
      }
      support.Open(true);
      DataSourceInformation information = (DataSourceInformation)support.GetService(typeof(DataSourceInformation));
      Console.WriteLine("Connected: " + information["DataSourceProduct"] + " " + information["DataSourceVersion"] + ", schema " + information["DefaultSchema"]);

      DB2DataObjectEnumerator enumerator = new DB2DataObjectEnumerator { Site = connection };
      using (DataReader root = enumerator.EnumerateObjects("", null, new object[0], null, null))
        if (root.Read())
          Console.WriteLine("Root: " + root.GetItem("Server") + " / " + root.GetItem("Database") + " / " + root.GetItem("Schema"));
      List(enumerator, "Table", "TABLE_NAME");
      List(enumerator, "View", "TABLE_NAME");
      List(enumerator, "StoredProcedure", "PROCEDURE_NAME");
      List(enumerator, "StoredFunction", "FUNCTION_NAME");
      support.Close();
      return 0;
    }

    /// <summary>
    /// A collection the database cannot give is reported, and the listing goes on.
    /// </summary>
    private static void List(DB2DataObjectEnumerator enumerator, string typeName, string column)
    {
      try
      {
        int count = 0;
        using (DataReader reader = enumerator.EnumerateObjects(typeName, null, new object[] { null }, null, null))
          while (reader.Read())
          {
            if (count++ < 10)
              Console.WriteLine("  " + typeName + ": " + reader.GetItem(column));
          }
        Console.WriteLine(typeName + " objects: " + count);
      }
      catch (Exception e)
      {
        Console.WriteLine(typeName + " objects: not listed (" + e.GetType().Name + ": " + e.Message.Split('\n')[0] + ")");
      }
    }
  }

  /// <summary>
  /// The factory the configuration registers under the provider's invariant name.
  /// </summary>
  public sealed class ExampleFactory : DbProviderFactory
  {
    public static readonly ExampleFactory Instance = new ExampleFactory();

    public override DbConnection CreateConnection() { return new ExampleConnection(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new DB2ConnectionStringBuilder(); }
    public override DbCommand CreateCommand() { return new DB2Command(); }
  }

  /// <summary>
  /// Shows Open()'s refusal once, then opens through the step after the licence check.
  /// </summary>
  public sealed class ExampleConnection : DB2Connection
  {
    private static bool refusalShown;

    public override void OpenConnection()
    {
      if (!refusalShown)
      {
        refusalShown = true;
        try
        {
          base.OpenConnection();
        }
        catch (ArgumentException e)
        {
          Console.WriteLine("Open() refused: " + e.Message);
        }
        if (State == System.Data.ConnectionState.Open)
          return;
      }
      typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
    }
  }

  /// <summary>
  /// The shell's task context and task scheduler service, which Visual Studio gives every package
  /// (the SDK's helpers cache them in static fields).
  /// </summary>
  internal sealed class Shell : IVsTaskSchedulerService, IVsTaskSchedulerService2
  {
    private static readonly JoinableTaskContext Context = new JoinableTaskContext();

    public static void Enter()
    {
      Shell shell = new Shell();
      typeof(ThreadHelper).GetField("_joinableTaskContextCache", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Context);
      foreach (Assembly assembly in new[] { typeof(AsyncPackage).Assembly, typeof(ThreadHelper).Assembly })
      {
        Type helpers = assembly.GetType("Microsoft.Internal.VisualStudio.Shell.MpfHelpers");
        FieldInfo field = helpers == null ? null : helpers.GetField("vsTaskSchedulerService", BindingFlags.Static | BindingFlags.NonPublic);
        if (field != null)
          field.SetValue(null, shell);
      }
    }

    public object GetAsyncTaskContext() { return Context; }
    public object GetTaskScheduler(uint context) { return TaskScheduler.Default; }
    object IVsTaskSchedulerService2.GetTaskScheduler(uint context) { return TaskScheduler.Default; }
    public IVsTask CreateTask(uint context, IVsTaskBody taskBody) { throw new NotSupportedException(); }
    public IVsTask CreateTaskEx(uint context, uint options, IVsTaskBody taskBody, object asyncState) { throw new NotSupportedException(); }
    public IVsTask ContinueWhenAllCompleted(uint context, uint tasks, IVsTask[] dependentTasks, IVsTaskBody taskBody) { throw new NotSupportedException(); }
    public IVsTask ContinueWhenAllCompletedEx(uint context, uint tasks, IVsTask[] dependentTasks, uint options, IVsTaskBody taskBody, object asyncState) { throw new NotSupportedException(); }
    public IVsTaskCompletionSource CreateTaskCompletionSource() { throw new NotSupportedException(); }
    public IVsTaskCompletionSource CreateTaskCompletionSourceEx(uint options, object asyncState) { throw new NotSupportedException(); }
  }
}
