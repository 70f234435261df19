/* The package as Visual Studio loads it: background initialisation registers the provider object
   factory service, and the About box reads the product name, version and details. */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Devart.Data.DB2.Vs.DDEX;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;
using Xunit;

namespace Devart.Data.DB2.Vs.Tests
{
  public class PackageTests
  {
    [Fact]
    public async Task InitialisationRegistersTheFactoryServiceAndTheAboutBoxIsAnswered()
    {
      // Installs the shared task context and the scheduler service in the SDK's static caches, so
      // the package's async initialisation finds them without a running IDE.
      Shell.Enter();
      DB2DataProviderPackage package = new DB2DataProviderPackage();
      // InitializeAsync is protected on AsyncPackage, so it is reached through reflection; Invoke
      // dispatches virtually and runs the package's own override.
      MethodInfo initialize = typeof(AsyncPackage).GetMethod("InitializeAsync", BindingFlags.Instance | BindingFlags.NonPublic);
      // Invoke returns the Task as object; awaiting it makes a failure in the initialisation fail
      // the test here, and the empty Progress only absorbs reports.
      await (Task)initialize.Invoke(package, new object[] { CancellationToken.None, new Progress<ServiceProgressData>() });

      // The service is asked for by the factory's own type through the package's async provider;
      // IsType then demands that exact type, not a subclass.
      object factory = await ((Microsoft.VisualStudio.Shell.IAsyncServiceProvider)package).GetServiceAsync(typeof(DB2ProviderObjectFactory));
      Assert.IsType<DB2ProviderObjectFactory>(factory);

      IVsInstalledProduct product = package;
      string name, id, details;
      uint icon;
      // Only OfficialName's HRESULT is checked; the other three calls are judged by their out
      // values alone.
      Assert.Equal(VSConstants.S_OK, product.OfficialName(out name));
      product.ProductID(out id);
      product.ProductDetails(out details);
      product.IdIcoLogoForAboutbox(out icon);
      Assert.Equal("Devart dotConnect for DB2", name);
      Assert.Equal("4.1.10.0 Trial", id);
      Assert.StartsWith("Devart dotConnect for DB2" + Environment.NewLine + "Copyright", details);
      // The icon id 101 pairs with the resource _101, which must exist, and _1006 must hold the
      // same product name as OfficialName.
      Assert.Equal(101u, icon);
      Assert.NotNull(Properties.Resources._101);
      Assert.Equal("Devart dotConnect for DB2", Properties.Resources._1006);
    }
  }

  /// <summary>
  /// The shell's task context and task scheduler service, which Visual Studio gives every package
  /// (the SDK's helpers cache them in static fields).
  /// </summary>
  internal sealed class Shell : IVsTaskSchedulerService, IVsTaskSchedulerService2
  {
    /// <summary>
    /// One static context, so the ThreadHelper cache and GetAsyncTaskContext hand out the same
    /// instance for the whole test run.
    /// </summary>
    private static readonly JoinableTaskContext Context = new JoinableTaskContext();

    public static void Enter()
    {
      Shell shell = new Shell();
      // The field is private and static, so it is set by reflection with a null target, replacing
      // any context already cached.
      typeof(ThreadHelper).GetField("_joinableTaskContextCache", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Context);
      foreach (Assembly assembly in new[] { typeof(AsyncPackage).Assembly, typeof(ThreadHelper).Assembly })
      {
        // Looked up by name in each assembly; where the type or field is absent, that assembly is
        // skipped, and setting it twice is harmless.
        Type helpers = assembly.GetType("Microsoft.Internal.VisualStudio.Shell.MpfHelpers");
        FieldInfo field = helpers == null ? null : helpers.GetField("vsTaskSchedulerService", BindingFlags.Static | BindingFlags.NonPublic);
        if (field != null)
          field.SetValue(null, shell);
      }
    }

    public object GetAsyncTaskContext() { return Context; }
    /// <summary>
    /// Both scheduler lookups return the thread-pool default whatever context is asked for, so work
    /// aimed at the UI thread runs on pool threads.
    /// </summary>
    public object GetTaskScheduler(uint context) { return TaskScheduler.Default; }
    object IVsTaskSchedulerService2.GetTaskScheduler(uint context) { return TaskScheduler.Default; }
    /// <summary>
    /// Task creation is not provided; any call to these members fails with NotSupportedException.
    /// </summary>
    public IVsTask CreateTask(uint context, IVsTaskBody taskBody) { throw new NotSupportedException(); }
    public IVsTask CreateTaskEx(uint context, uint options, IVsTaskBody taskBody, object asyncState) { throw new NotSupportedException(); }
    public IVsTask ContinueWhenAllCompleted(uint context, uint tasks, IVsTask[] dependentTasks, IVsTaskBody taskBody) { throw new NotSupportedException(); }
    public IVsTask ContinueWhenAllCompletedEx(uint context, uint tasks, IVsTask[] dependentTasks, uint options, IVsTaskBody taskBody, object asyncState) { throw new NotSupportedException(); }
    public IVsTaskCompletionSource CreateTaskCompletionSource() { throw new NotSupportedException(); }
    public IVsTaskCompletionSource CreateTaskCompletionSourceEx(uint options, object asyncState) { throw new NotSupportedException(); }
  }
}
