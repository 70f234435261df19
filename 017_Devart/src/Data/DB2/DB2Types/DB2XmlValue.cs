/*
 * Wraps an IBM DB2Xml value and exposes its content as bytes, as text or through an XmlReader,
 * rethrowing any DB2Exception through DB2BulkException.CreateException. Instances are built only
 * from an existing IBM value, and Null wraps the IBM null. Equality accepts another DB2XmlValue, a
 * string or DBNull.Value.
 */
using System;
using System.Data;
using System.Xml;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using Devart.Data.DB2;

namespace Devart.Data.DB2.DB2Types
{
  public partial struct DB2XmlValue : INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Xml wrappedValue;

    internal DB2XmlValue(IBM.Data.DB2Types.DB2Xml instance)
    {
      wrappedValue = instance;
    }

    bool INullable.IsNull
    {
      get { return wrappedValue.IsNull; }
    }

    #region Public static members
    public static readonly DB2XmlValue Null = new DB2XmlValue(IBM.Data.DB2Types.DB2Xml.Null);

    public bool GetCacheData()
    {
      return wrappedValue.CacheData;
    }

    public byte[] GetBytes()
    {
      try
      {
        return wrappedValue.GetBytes();
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    public String GetText()
    {
    try
    {
    return wrappedValue.GetString();
    }
    catch (IBM.Data.DB2.DB2Exception e)
    {
      throw DB2BulkException.CreateException(e);
    }
    }
    
    public XmlReader GetXmlReader()
    {
    try
    {
    return wrappedValue.GetXmlReader();
    }
    catch (IBM.Data.DB2.DB2Exception e)
    {
      throw DB2BulkException.CreateException(e);
    }
    }

    public override String ToString()
    {
      return wrappedValue.ToString();
    }
    #endregion

    /// <summary>
    /// Another DB2XmlValue is equal when both are null or when both texts are ordinally identical.
    /// A non-null value matches a string of the same text, so "&lt;a/&gt;" matches "&lt;a/&gt;" but
    /// not "&lt;a /&gt;". DBNull.Value matches only a null instance, and any other type never
    /// matches.
    /// </summary>
    public override bool Equals(object value)
    {
      if (value is DB2XmlValue)
      {
        if (this.IsNull)
          return ((DB2XmlValue)value).IsNull;
        else
          return String.Equals(GetText(), ((DB2XmlValue)value).GetText());
      }

      if (value is string)
      {
        if (this.IsNull)
          return value == null;
        else
          return String.Equals(GetText(), ((string)value));
      }

      return value != null && value.Equals(DBNull.Value) && this.IsNull;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    #region INativeWrapper Members

    Object INativeWrapper.GetWrappedValue()
    {
      return wrappedValue;
    }

    #endregion
  }
}
