using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Devart.Data.DB2;
using Devart.Data.DB2.DB2Types;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class OptionsTests
  {
    [Fact]
    public void ConnectionStringKeywordsParseSetAndRebuild()
    {
      DB2ConnectionStringBuilder builder = new DB2ConnectionStringBuilder("server=db:50000;database=SAMPLE;user id=me;password=pw;Default Command Timeout=45");
      Assert.Equal("db:50000", builder.GetServer());
      Assert.Equal("SAMPLE", builder.GetDatabase());
      Assert.Equal(45, builder.GetDefaultCommandTimeout());
      builder["Query Timeout"] = 60;
      Assert.Equal(60, builder.DefaultCommandTimeout);
      builder.SetDatabase("OTHER");
      DB2ConnectionStringBuilder rebuilt = new DB2ConnectionStringBuilder(builder.ConnectionString);
      Assert.Equal("OTHER", rebuilt.GetDatabase());
      Assert.Equal("me", rebuilt.GetUserId());

      Assert.Throws<ArgumentException>(() => new DB2ConnectionStringBuilder("Server=db;No Such Keyword=1"));
      Assert.ThrowsAny<Exception>(() => new DB2ConnectionStringBuilder("Server=db;Pooling=maybe"));
    }

    [Fact]
    public void UtilitiesQuoteAndListCatalog()
    {
      Assert.False(DB2Utils.NeedQuote("CUSTOMERS"));
      Assert.True(DB2Utils.NeedQuote("customers"));
      Assert.True(DB2Utils.NeedQuote("SELECT"));
      Assert.Equal("\"my table\"", DB2Utils.QuoteIfNeed("my table"));
      Assert.Equal("my table", DB2Utils.UnQuoteName("\"my table\""));
      Assert.Equal(ServerKind.ZOS, DB2Utils.ParseServerType("DB2"));
      using (DB2Connection connection = TestDb.Open())
      {
        string table = TestDb.CreateTable(connection, "id INTEGER");
        System.Collections.ArrayList names = new System.Collections.ArrayList();
        DB2Utils.FillTableNames(connection, names, false);
        Assert.Contains(DB2Utils.QuoteIfNeed(table), names.ToArray());
        Assert.Contains(DB2Utils.GetCurrentSchema(connection), DB2Utils.GetSchemaNames(connection));
      }
    }

    [Fact]
    public void ValueTypesParseFormatCompareAndHandleNull()
    {
      DB2TimeStampValue stamp = DB2TimeStampValue.Parse("2024-03-01-10.20.30.123456", 6);
      Assert.Equal(new DateTime(2024, 3, 1, 10, 20, 30).AddTicks(1234560), stamp.GetDateTime());
      Assert.True(DB2TimeStampValue.LessThan(DB2TimeStampValue.MinValue, stamp));
      Assert.True(DB2TimeStampValue.Null.IsNull);
      Assert.Equal(stamp, DB2TimeStampValue.Parse(stamp.ToString(), 6));
      Assert.True(stamp.CompareTo(DB2TimeStampValue.Null) > 0);

      // A null that a value writes to XML (xsi:nil) reads back as null, and the reader moves on
      // past its element.
      foreach (IXmlSerializable value in new IXmlSerializable[] { DB2StringValue.Null, DB2TimeValue.Null, DB2TimeStampValue.Null, DB2TimeStampOffsetValue.Null })
      {
        StringBuilder xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
        {
          writer.WriteStartElement("r");
          writer.WriteStartElement("v");
          value.WriteXml(writer);
          writer.WriteEndElement();
          writer.WriteElementString("w", "");
          writer.WriteEndElement();
        }
        XmlReader reader = XmlReader.Create(new StringReader(xml.ToString()));
        reader.ReadStartElement("r");
        IXmlSerializable read = (IXmlSerializable)Activator.CreateInstance(value.GetType());
        read.ReadXml(reader);
        Assert.True(((INullable)read).IsNull);
        Assert.Equal("w", reader.LocalName);
      }
    }
  }
}
