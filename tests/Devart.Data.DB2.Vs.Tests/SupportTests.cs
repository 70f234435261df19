/* The DDEX support documents: the package's macros are put into the object support XML; a
   malformed macro list is refused; the data view selects only the object types that the object
   support defines, and binds Execute on a procedure to the package's command handler. */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Devart.Data.DB2.Vs.DDEX;
using Xunit;

namespace Devart.Data.DB2.Vs.Tests
{
  public class SupportTests
  {
    private static readonly XNamespace ViewNs = "http://schemas.microsoft.com/VisualStudio/2007/07/Data/DataViewSupport";
    internal static readonly XNamespace ObjectNs = "http://schemas.microsoft.com/VisualStudio/2007/07/Data/DataObjectSupport";

    /// <summary>
    /// Takes the stream over and disposes it after loading, also when loading throws.
    /// </summary>
    internal static XDocument Load(Stream stream)
    {
      using (stream)
        return XDocument.Load(stream);
    }

    [Fact]
    public void ObjectSupportSubstitutesItsMacros()
    {
      string xml;
      // Read as raw text first, so leftover macros can be seen before the XML is parsed.
      using (Stream stream = new DB2DataObjectSupport().GetSupportStream(null))
        xml = new StreamReader(stream).ReadToEnd();
      // No '%' left means every macro in the document was replaced.
      Assert.DoesNotContain("%", xml);
      Assert.Contains("implementationType=\"Devart.Data.DB2.Vs.DDEX.DB2DataObjectEnumerator, Devart.Data.DB2.Vs\"", xml);
      Assert.Equal("DataObjectSupport", XDocument.Parse(xml).Root.Name.LocalName);

      // The macro list is "%NAME%=value" pairs split by ';'; a trailing separator leaving an empty
      // entry and a name given twice each throw ArgumentException.
      Assert.Throws<ArgumentException>(() => new global::Devart.Common.Vs.DDEX.DataObjectSupport("x", typeof(DB2DataObjectSupport).Assembly, "%A%=1;"));
      Assert.Throws<ArgumentException>(() => new global::Devart.Common.Vs.DDEX.DataObjectSupport("x", typeof(DB2DataObjectSupport).Assembly, "%A%=1;%A%=2"));
    }

    [Fact]
    public void ViewSelectsOnlyTypesThatTheObjectSupportDefines()
    {
      XDocument objects = Load(new DB2DataObjectSupport().GetSupportStream(null));
      XDocument view = Load(new DB2DataViewSupport().GetSupportStream(null));
      // Collects the name of every Type the object support defines.
      string[] types = objects.Descendants(ObjectNs + "Type").Select(type => (string)type.Attribute("name")).ToArray();
      // Each Selection's type must be one of those names; a view with no Selection passes
      // trivially.
      foreach (XElement selection in view.Descendants(ViewNs + "Selection"))
        Assert.Contains((string)selection.Attribute("type"), types);
    }

    [Fact]
    public void ViewBindsExecuteOnAProcedureToTheCommandHandler()
    {
      XDocument view = Load(new DB2DataViewSupport().GetSupportStream(null));
      // Single throws if there is no StoredProcedure node or more than one.
      XElement procedure = view.Descendants(ViewNs + "SelectionNode").Single(node => (string)node.Attribute("nid") == "StoredProcedure");
      // The cmdid attribute is cast to int and matched against the package's Execute id; Single
      // again requires exactly one binding.
      XElement execute = procedure.Element(ViewNs + "Commands").Elements(ViewNs + "CommandBinding")
        .Single(binding => (int)binding.Attribute("cmdid") == DB2DataViewCommands.cmdidExecute);
      Assert.Equal(DB2DataViewCommands.guidDataCmdSet, new Guid((string)execute.Attribute("guid")));
      // The handler attribute is a type name resolved in the package assembly; if it does not
      // resolve, GetType returns null and the equality fails.
      Assert.Equal(typeof(DB2DataViewCommandHandler), typeof(DB2DataViewSupport).Assembly.GetType((string)execute.Attribute("handler")));
    }
  }
}
