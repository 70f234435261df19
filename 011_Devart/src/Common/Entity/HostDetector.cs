/*
 * Classifies the hosting process once by its lowercased process name, and for the dotnet host also
 * by its entry assembly name, then caches the result in a static field. Current runs the detection
 * on first read while the field still holds Undefined. After that it returns the cached value.
 * Every branch of the detection stores some value, including the fallback taken when the process
 * name can't be read.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Reflection;

  internal static class HostDetector
  {
    /// <summary>
    /// Undefined is the not-yet-detected marker that Current checks for.
    /// </summary>
    private static ConfigDefaults processType;

    public static ConfigDefaults Current
    {
      get
      {
        if (processType == ConfigDefaults.Undefined)
          InitializeProcessType();
        return processType;
      }
    }

    private static void InitializeProcessType()
    {

      // If the process name can't be obtained at all, detection stops at UnknownMono and the
      // switch is never reached.
      string processName = null;
      try
      {
        processName = GetProcessName();
      }
      catch (Exception)
      {
        processType = ConfigDefaults.UnknownMono;
        return;
      }

      // Names are already lowercased by GetProcessName, so matching is case-insensitive. For
      // example, a process named EntityDeveloper matches "entitydeveloper".
      switch (processName)
      {
        case "devenv":
        case "entitydeveloper":
        case "entitydeveloper.vshost":
          processType = ConfigDefaults.EntityDeveloper;
          break;
        case "edmgen":
        case "edmgen2":
          processType = ConfigDefaults.EdmGen;
          break;
        case "migrate":
        case "ef6":
          processType = ConfigDefaults.EntityFramework;
          break;
        case "dotnet":
          // DotNet is stored first so it stays the result when the entry assembly is neither "ef"
          // nor "ef6", or when reading it throws. That includes a null entry assembly, whose
          // exception the empty catch swallows.
          processType = ConfigDefaults.DotNet;
          try
          {
            string executingApp = GetEntryAssemblyName();
            if (executingApp == "ef")
            {
              processType = ConfigDefaults.DotNetEntityFramework;
            }
            else if (executingApp == "ef6")
            {
              processType = ConfigDefaults.DotNetEntityFramework6;
            }
          }
          catch
          { }
          break;
        default:
          processType = ConfigDefaults.Other;
          break;
      }
    }
    static private string GetProcessName()
    {
      Process currentProcess = Process.GetCurrentProcess();
      string processName = currentProcess.ProcessName;
      if (String.IsNullOrEmpty(processName))
      {
        // Fallback to the main module file name if process name is empty
        processName = Path.GetFileNameWithoutExtension(currentProcess.MainModule.FileName).ToLowerInvariant();
      }
      else
        processName = processName.ToLowerInvariant();

      return processName;
    }

    static private string GetEntryAssemblyName()
    {
      return Assembly.GetEntryAssembly().GetName().Name;
    }
  }
}
