/*
 * CommonUtils members used by the connection classes: argument checks, weak-reference helpers
 * and the choice of a fixed idle lifetime for pool groups.
 */
using System;

namespace Devart.Common
{
  internal partial class CommonUtils
  {
    /// <summary>
    /// Throws ArgumentNullException naming the argument when value is null.
    /// </summary>
    internal static void a(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }

    /// <summary>
    /// Assigns a field through a reference, as the callers that clear shared state do.
    /// </summary>
    internal static void SetValue<T>(ref T field, T value)
    {
      field = value;
    }

    internal static object GetTarget(WeakReference reference)
    {
      return reference != null ? reference.Target : null;
    }

    /// <summary>
    /// Null clears the reference; otherwise a new weak reference to target is kept.
    /// </summary>
    internal static void SetTarget(ref WeakReference reference, object target)
    {
      reference = target != null ? new WeakReference(target) : null;
    }

    /// <summary>
    /// True when pool groups use a fixed idle lifetime rather than a random one: on a single
    /// processor, where spreading the cleanups brings nothing.
    /// </summary>
    internal static bool UseFixedIdleLifetime()
    {
      return Environment.ProcessorCount == 1;
    }
  }
}
