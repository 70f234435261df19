/*
 * Tracing of provider activity. One ProviderMonitor serves the process; it is inactive until
 * IsActive is set, and then writes each event (a call before and after it runs, an error, a pool
 * event) to System.Diagnostics.Trace with the object and text it concerns. IBoxedValue is the
 * static entry the provider classes call (TraceNativeCall, TraceConnectionCall, TraceException,
 * Execute), and TraceHelper the one the pool calls; both do nothing while the monitor is inactive.
 */
using System;
using System.Globalization;

namespace Devart.Common
{
  internal enum MonitorTracePoint
  {
    BeforeEvent,
    AfterEvent
  }

  internal class ProviderMonitor
  {
    private static readonly ProviderMonitor instance = new ProviderMonitor();
    private volatile bool isActive;

    internal static ProviderMonitor Instance
    {
      get { return instance; }
    }

    public bool IsActive
    {
      get { return isActive; }
      set { isActive = value; }
    }

    internal void OnEvent(MonitorTracePoint point, object source, string text)
    {
      if (!isActive)
        return;
      System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}: {2}", point, source != null ? source.GetType().Name : "", text));
    }

    internal void OnError(Exception e, object source)
    {
      if (!isActive || e == null)
        return;
      System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Error {0}: {1}", source != null ? source.GetType().Name : "", e.Message));
    }
  }

  internal static class TraceHelper
  {
    internal static void TraceEvent(ProviderMonitor monitor, MonitorTracePoint point, object source, string text)
    {
      if (monitor != null)
        monitor.OnEvent(point, source, text);
    }
  }

  namespace Devart.Data.InternalHelpers
  {
    internal static partial class IBoxedValue
    {
      internal static ProviderMonitor GetMonitor()
      {
        return ProviderMonitor.Instance;
      }

      /// <summary>
      /// Reports an error of an open to the monitor.
      /// </summary>
      internal static void TraceOpenError(Exception e, object connection)
      {
        TraceException(e, connection);
      }

      internal static void TraceNativeCall(MonitorTracePoint point, object source)
      {
        ProviderMonitor.Instance.OnEvent(point, source, "");
      }

      internal static void TraceNativeCall(MonitorTracePoint point, object source, string text, int rowsAffected)
      {
        ProviderMonitor.Instance.OnEvent(point, source, rowsAffected >= 0 ? text + " (" + rowsAffected.ToString(CultureInfo.InvariantCulture) + ")" : text);
      }

      internal static void TraceConnectionCall(MonitorTracePoint point, object connection)
      {
        ProviderMonitor.Instance.OnEvent(point, connection, "");
      }

      internal static void TraceException(Exception e, object source)
      {
        ProviderMonitor.Instance.OnError(e, source);
      }

      internal static void Execute(MonitorTracePoint point, object command, string text)
      {
        ProviderMonitor.Instance.OnEvent(point, command, text);
      }

      internal static void Execute(MonitorTracePoint point, object command, string text, int rowsAffected)
      {
        TraceNativeCall(point, command, text, rowsAffected);
      }

      internal static void Execute(Exception e, object command)
      {
        ProviderMonitor.Instance.OnError(e, command);
      }
    }
  }
}
