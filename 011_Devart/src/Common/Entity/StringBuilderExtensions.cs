/*
 * Appends a sequence to a StringBuilder with a separator between items, and returns the same
 * builder for chaining.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
  internal static class StringBuilderExtensions
  {
    public static StringBuilder AppendJoined(this StringBuilder builder, IEnumerable<string> values, string separator = ", ")
    {
      return AppendJoined<string>(builder, values, (target, value) => target.Append(value), separator);
    }

    public static StringBuilder AppendJoined<T>(this StringBuilder builder, IEnumerable<T> values, Action<StringBuilder, T> appendItem, string separator)
    {
      bool appended = false;
      foreach (T item in values)
      {
        appendItem(builder, item);
        builder.Append(separator);
        appended = true;
      }
      if (appended)
      {
        // A separator follows each item and the last one is cut off here: ["a", "b"] with ", "
        // gives "a, b"; an empty sequence appends nothing.
        builder.Length -= separator.Length;
      }
      return builder;
    }
  }
}
