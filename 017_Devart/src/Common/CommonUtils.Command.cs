/*
 * CommonUtils members used by the command, reader, parameter and command builder classes:
 * argument checks, the null-value switch of parameters and splitting of separator lists.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common
{
  partial class CommonUtils
  {
    /// <summary>
    /// When true, a parameter holding DBNull reports null as its Value.
    /// </summary>
    public static bool OverrideValueOnNull = false;

    /// <summary>
    /// Checks an internal precondition; a null value is a defect of the provider, not of the caller.
    /// </summary>
    public static void AssertNotNull(object value, string name)
    {
      if (value == null)
        throw new InvalidOperationException(name + " is not set.");
    }

    public static void CheckNotNull(object value, string name)
    {
      if (value == null)
        throw new ArgumentNullException(name);
    }

    public static bool IsNullOrEmpty(string value)
    {
      return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// Splits value at any of the separators, trimming the parts and dropping empty ones.
    /// </summary>
    public static string[] Split(string value, char[] separators)
    {
      if (value == null)
        return new string[0];
      List<string> parts = new List<string>();
      foreach (string part in value.Split(separators))
      {
        string trimmed = part.Trim();
        if (trimmed.Length > 0)
          parts.Add(trimmed);
      }
      return parts.ToArray();
    }
  }
}
