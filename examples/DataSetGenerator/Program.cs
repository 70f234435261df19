/*
 * Does Visual Studio's part for the typed DataSet custom tool: reads a DataSet schema file, asks
 * the generator (as IVsSingleFileGenerator) for its default extension and the generated code, and
 * writes the code next to the schema file, e.g. Orders.xsd gives Orders.Designer.cs.
 * Usage: DataSetGenerator.exe [schema.xsd] [namespace]
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Data.DB2.Design;
using Microsoft.VisualStudio.Shell.Interop;

namespace DataSetGeneratorExample
{
  internal static class Program
  {
    private static int Main(string[] args)
    {
      string schemaPath = Path.GetFullPath(args.Length > 0 ? args[0] : "Orders.xsd");
      string codeNamespace = args.Length > 1 ? args[1] : "Example";

      IVsSingleFileGenerator generator = new DB2DataSetGenerator();
      string extension;
      generator.DefaultExtension(out extension);

      IntPtr[] output = new IntPtr[1];
      uint size;
      int result = generator.Generate(schemaPath, File.ReadAllText(schemaPath), codeNamespace, output, out size, null);
      if (result != 0) {
        Console.Error.WriteLine("The generator failed: 0x{0:X8}", result);
        return 1;
      }
      byte[] code = new byte[size];
      Marshal.Copy(output[0], code, 0, (int)size);
      Marshal.FreeCoTaskMem(output[0]);

      string codePath = Path.ChangeExtension(schemaPath, null) + extension;
      File.WriteAllBytes(codePath, code);
      Console.WriteLine("{0} -> {1} ({2} bytes)", Path.GetFileName(schemaPath), Path.GetFileName(codePath), size);
      return 0;
    }
  }
}
