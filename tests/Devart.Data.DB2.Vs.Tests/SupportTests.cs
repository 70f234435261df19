/* The DDEX object support document: the package's macros are put into the XML; a malformed macro
   list is refused. */
using System;
using System.IO;
using System.Xml.Linq;
using Devart.Data.DB2.Vs.DDEX;
using Xunit;

namespace Devart.Data.DB2.Vs.Tests
{
  public class SupportTests
  {
    [Fact]
    public void ObjectSupportSubstitutesItsMacros()
    {
      string xml;
      using (Stream stream = new DB2DataObjectSupport().GetSupportStream(null))
        xml = new StreamReader(stream).ReadToEnd();
      Assert.DoesNotContain("%", xml);
      Assert.Contains("implementationType=\"Devart.Data.DB2.Vs.DDEX.DB2DataObjectEnumerator, Devart.Data.DB2.Vs\"", xml);
      Assert.Equal("DataObjectSupport", XDocument.Parse(xml).Root.Name.LocalName);

      Assert.Throws<ArgumentException>(() => new global::Devart.Common.Vs.DDEX.DataObjectSupport("x", typeof(DB2DataObjectSupport).Assembly, "%A%=1;"));
      Assert.Throws<ArgumentException>(() => new global::Devart.Common.Vs.DDEX.DataObjectSupport("x", typeof(DB2DataObjectSupport).Assembly, "%A%=1;%A%=2"));
    }
  }
}
