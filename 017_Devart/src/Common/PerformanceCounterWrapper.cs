/*
 * Wraps one performance counter whose instance is named after the current process. The instance
 * name is built once for all wrappers. Initialize creates the counter on its first call, and
 * Release removes the instance. Increment and Decrement do nothing until the counter exists.
 */
using System;
using System.Diagnostics;
using System.Globalization;

namespace Devart.Common
{
  internal class PerformanceCounterWrapper
  {
    private string categoryName;
    private string counterName;
    private string counterHelp;
    private PerformanceCounter counter;
    private PerformanceCounterType counterType;
    private const int MaxInstanceNameLength = 127;
    private static string instanceName;

    public PerformanceCounterWrapper(string categoryName, string counterName, string counterHelp, PerformanceCounterType counterType)
    {
      this.categoryName = categoryName;
      this.counterName = counterName;
      this.counterHelp = counterHelp;
      this.counterType = counterType;
    }

    /// <summary>
    /// The name is the AppDomain friendly name followed by the process id in brackets. If the id
    /// cannot be read, "-" plus the first 8 characters of a new GUID is used instead. Past 127
    /// characters, the friendly name is cut and "..." is added: with id "1234" and a 200-character
    /// name, 118 characters remain, giving 118 + 4 + 4 + 1 = 127. Parentheses become brackets, and
    /// #, \ and / become underscores.
    /// </summary>
    static PerformanceCounterWrapper()
    {
      string friendlyName = AppDomain.CurrentDomain.FriendlyName;
      string str1 = string.Empty;
      try
      {
        int id = Process.GetCurrentProcess().Id;
        str1 = id.ToString((IFormatProvider) CultureInfo.InvariantCulture);
      }
      catch
      {
        string str2 = "-";
        System.Guid guid = System.Guid.NewGuid();
        string upper = guid.ToString();
        str1 = str2 + upper.Substring(0, 8);
      }
      string str3 = friendlyName.Length + str1.Length + 2 <= 127 ? friendlyName + "[" + str1 + "]" : friendlyName.Substring(0, System.Math.Min(friendlyName.Length, 127 - str1.Length - 5)) + "...[" + str1 + "]";
      PerformanceCounterWrapper.instanceName = str3.Replace('(', '[').Replace(')', ']').Replace('#', '_').Replace('\\', '_').Replace('/', '_');
    }

    public CounterCreationData CreateCounterData() => new CounterCreationData()
    {
      CounterName = this.counterName,
      CounterHelp = this.counterHelp,
      CounterType = this.counterType
    };

    public void Initialize()
    {
      // An InvalidOperationException during setup is swallowed. A new counter starts writable, at
      // zero, with process lifetime.
      try
      {
        if (this.counter != null)
          return;
        this.counter = new PerformanceCounter();
        this.counter.CategoryName = this.categoryName;
        this.counter.CounterName = this.counterName;
        this.counter.InstanceName = PerformanceCounterWrapper.instanceName;
        this.counter.InstanceLifetime = PerformanceCounterInstanceLifetime.Process;
        this.counter.ReadOnly = false;
        this.counter.RawValue = 0L;
      }
      catch (InvalidOperationException ex)
      {
        this.counter = (PerformanceCounter) null;
      }
    }

    public bool IsInitialized => this.counter != null;

    public void Increment()
    {
      if (this.counter == null)
        return;
      this.counter.Increment();
    }

    public void Decrement()
    {
      if (this.counter == null)
        return;
      this.counter.Decrement();
    }

    /// <summary>
    /// Clearing the field after removing the instance lets a later Initialize create the counter
    /// again.
    /// </summary>
    public void Release()
    {
      if (this.counter == null)
        return;
      this.counter.RemoveInstance();
      this.counter = (PerformanceCounter) null;
    }
  }
}
