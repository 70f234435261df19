/*
 * Wraps an IBM DB2String in a nullable value struct that adds ordering, equality, concatenation
 * and XML serialization. Construction and value reads go through the IBM type, and any
 * DB2Exception is rethrown as the exception built by DB2BulkException.CreateException. Null is its
 * own state: it sorts before every string, two nulls compare and test equal, and concatenation
 * with a null gives Null. The named static operators such as Plus, Concatenate, IsEqual and
 * IsLessThan pass through to Concat, Equals or CompareValue.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using Devart.Data.DB2;

namespace Devart.Data.DB2.DB2Types
{
  [Serializable]
  public partial struct DB2StringValue : IComparable, INullable, IXmlSerializable, INativeWrapper
  {
    /// <summary>
    /// The IBM value behind every getter, comparison and serializer; besides the constructors, only
    /// ReadXml reassigns it.
    /// </summary>
    private IBM.Data.DB2Types.DB2String wrappedValue;

    internal DB2StringValue(IBM.Data.DB2Types.DB2String instance)
    {
      wrappedValue = instance;
    }

    public DB2StringValue(String String)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2String(String);
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    bool INullable.IsNull
    {
      get { return wrappedValue.IsNull; }
    }

    public static readonly DB2StringValue Null = new DB2StringValue(IBM.Data.DB2Types.DB2String.Null);

    public String GetStringValue()
    {
      try
      {
        return wrappedValue.Value;
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    public static String ToStringValue(DB2StringValue x)
    {
    return x.GetStringValue();
    }

    public static DB2StringValue FromString(String x)
    {
    return new DB2StringValue(x);
    }

    public override String ToString()
    {
    return wrappedValue.ToString();
    }

    /// <summary>
    /// Returns Null if either side is null; otherwise the two strings are joined and wrapped again,
    /// so "ab" and "cd" give "abcd".
    /// </summary>
    public static DB2StringValue Concat(DB2StringValue x, DB2StringValue y)
    {
    if (x.IsNull || y.IsNull)
    {
    return Null;
    }
    return new DB2StringValue(x.GetStringValue() + y.GetStringValue());
    }

    public static bool Equal(DB2StringValue x, DB2StringValue y)
    {
    return x.Equals(y);
    }

    public static bool NotEqual(DB2StringValue x, DB2StringValue y)
    {
    return !x.Equals(y);
    }

    public static bool LessThan(DB2StringValue x, DB2StringValue y)
    {
    return x.CompareValue(y) < 0;
    }

    public static bool GreaterThan(DB2StringValue x, DB2StringValue y)
    {
    return x.CompareValue(y) > 0;
    }

    public static bool LessThanOrEqual(DB2StringValue x, DB2StringValue y)
    {
    return x.CompareValue(y) <= 0;
    }

    public static bool GreaterThanOrEqual(DB2StringValue x, DB2StringValue y)
    {
    return x.CompareValue(y) >= 0;
    }

    public static DB2StringValue Plus(DB2StringValue x, DB2StringValue y)
    {
      return Concat(x, y);
    }

    public static DB2StringValue Concatenate(DB2StringValue x, DB2StringValue y)
    {
      return Concat(x, y);
    }

    public static bool IsEqual(DB2StringValue x, DB2StringValue y)
    {
    return Equal(x, y);
    }

    public static bool IsNotEqual(DB2StringValue x, DB2StringValue y)
    {
    return NotEqual(x, y);
    }

    public static bool IsLessThan(DB2StringValue x, DB2StringValue y)
    {
    return LessThan(x, y);
    }

    public static bool IsGreaterThan(DB2StringValue x, DB2StringValue y)
    {
    return GreaterThan(x, y);
    }

    public static bool IsLessThanOrEqual(DB2StringValue x, DB2StringValue y)
    {
    return LessThanOrEqual(x, y);
    }

    public static bool IsGreaterThanOrEqual(DB2StringValue x, DB2StringValue y)
    {
    return GreaterThanOrEqual(x, y);
    }

    /// <summary>
    /// Only a boxed DB2StringValue is accepted; any other argument, null included, throws
    /// ArgumentException.
    /// </summary>
    public int CompareTo(Object value)
    {
      if (value is DB2StringValue)
      {
        DB2StringValue y = (DB2StringValue)value;
        return CompareValue(y);
      }
      else
      {
        throw new ArgumentException("Wrong type");
      }
    }

    /// <summary>
    /// Nulls are handled first: two nulls give 0, a null this gives -1 and a null argument gives 1,
    /// so Null orders before "" and every other string. Non-null values go to String.Compare, which
    /// is culture-sensitive, while Equals compares ordinally.
    /// </summary>
    public int CompareValue(DB2StringValue value)
    {
    if (IsNull || value.IsNull)
    {
    if (IsNull && value.IsNull)
    {
    return 0;
    }
    else if (IsNull)
    {
    return -1;
    }
    else
    {
    return 1;
    }
    }
    return String.Compare(GetStringValue(), value.GetStringValue());
    }

    /// <summary>
    /// A non-DB2StringValue is never equal; one null and one value are unequal; two values match
    /// only when their strings are ordinally identical, so "abc" and "abc " differ.
    /// </summary>
    public override bool Equals(Object value)
    {
      if (!(value is DB2StringValue))
      {
        return false;
      }
      DB2StringValue i = (DB2StringValue)value;
      if (IsNull && i.IsNull)
      {
        return true;
      }
      else if (!IsNull && !i.IsNull)
      {
        return GetStringValue().Equals(i.GetStringValue());
      }
      return false;
    }

    /// <summary>
    /// Gets a number representing the instance's value.
    /// </summary>
    public override int GetHashCode()
    {
      // Null hashes to 0. Because trailing white space is dropped before UTF-16 encoding, "abc"
      // and "abc  " hash alike, and equal strings always hash alike.
      if (IsNull)
        return 0;
      else
      {
        // Create array and trim tailing blanks.
        byte[] rgbValue = System.Text.Encoding.Unicode.GetBytes(GetStringValue().TrimEnd(null));

        return BinaryType.HashByteArray(rgbValue, rgbValue.Length);
      }
    }

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      string isNull = reader.GetAttribute("nil", XmlSchema.InstanceNamespace);
      // XmlConvert.ToBoolean accepts "true", "1", "false" and "0"; other attribute text throws
      // FormatException.
      if (isNull != null && XmlConvert.ToBoolean(isNull))
      {
        wrappedValue = IBM.Data.DB2Types.DB2String.Null;
        // Skip moves the reader past the whole element, leaving it where ReadElementString leaves
        // it for a value.
        reader.Skip();
        return; // DONE!
      }

      // The element must hold only text; an empty element gives an empty string, not Null.
      string value = reader.ReadElementString();
      wrappedValue = new IBM.Data.DB2Types.DB2String(value);
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (IsNull)
      {
        // A null value is written as an xsi:nil="true" attribute with no content, the form ReadXml
        // checks for.
        writer.WriteAttributeString("xsi", "nil", XmlSchema.InstanceNamespace, "true");
        return;
      }

      writer.WriteString(GetStringValue());
    }

    #region INativeWrapper Members

    Object INativeWrapper.GetWrappedValue()
    {
      return wrappedValue;
    }

    #endregion
  }
}
