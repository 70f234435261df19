/*
 * Wraps the Visual Studio data object support so that the XML support stream gets text
 * substitutions. The constructor parses a string such as "A=1;B=2" into a dictionary of macros.
 * GetSupportStream reads the whole base stream, replaces every occurrence of each key with its
 * value, and returns a new memory stream holding the result, positioned at its start.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Data;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Devart.Common.Vs.DDEX
{
  class DataObjectSupport : Microsoft.VisualStudio.Data.DataObjectSupport
  {
    private readonly Dictionary<string, string> macros = new Dictionary<string, string>();

    private static char[] MacrosDelimeters = new char[] { ';' };
    private static char[] MacroDelimeters = new char[] { '=' };

    public DataObjectSupport(string fileName, Assembly assembly, string macrosString)
      : base(fileName, assembly)
    {
      if (!String.IsNullOrEmpty(macrosString))
      {
        string[] macrosArr = macrosString.Split(MacrosDelimeters);

        foreach (string macroWithValue in macrosArr)
        {
          string[] macroWithValueArr = macroWithValue.Split(MacroDelimeters);

          // Each entry needs exactly one '='. For example, "A=1;B" throws, and so does a trailing
          // ';', which yields an empty entry. A repeated key makes Dictionary.Add throw as well.
          if (macroWithValueArr.Length != 2)
            throw new ArgumentException("macros");

          macros.Add(macroWithValueArr[0], macroWithValueArr[1]);
        }
      }
    }

    public override System.IO.Stream GetSupportStream(CultureInfo culture)
    {
      using (var baseStream = base.GetSupportStream(culture))
      {
        string xml = new StreamReader(baseStream).ReadToEnd();

        // Replacements run in dictionary enumeration order, so a value that contains a key handled
        // later is rewritten again.
        foreach (var macro in macros)
          xml = xml.Replace(macro.Key, macro.Value);

        MemoryStream stream = new MemoryStream(xml.Length);

        StreamWriter writer = new StreamWriter(stream);

        writer.Write(xml);
        writer.Flush();

        // The stream is rewound so callers read from its start. The writer is left undisposed, so
        // the stream stays open.
        stream.Seek(0, SeekOrigin.Begin);

        return stream;
      }
    }
  }
}
