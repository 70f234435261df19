/*
 * Wraps an IBM DB2TimeStamp, a date and time with a precision, in a nullable value struct. Values
 * come from a DateTime, separate date and time fields, or text, all built by the IBM type, and
 * DB2Exceptions are rethrown through DB2BulkException.CreateException. Ordering, equality and
 * hashing use the DateTime held by the IBM value, with Null sorting before every timestamp.
 * Subtract turns two timestamps into a DB2TimeValue, and XML serialization writes the ToString
 * text and reads it back with the IBM Parse.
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
  public partial struct DB2TimeStampValue : IComparable, INullable, IXmlSerializable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2TimeStamp wrappedValue;

    internal DB2TimeStampValue(IBM.Data.DB2Types.DB2TimeStamp instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// Chains with precision 6, so a timestamp built from a DateTime alone, here or through
    /// FromDateTime, always carries precision 6.
    /// </summary>
    public DB2TimeStampValue(DateTime DateTime)
      : this(DateTime, 6)
    {
    }

    public DB2TimeStampValue(DateTime DateTime, int Precision)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStamp(DateTime, Precision);
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    /// <summary>
    /// The int and long nanosecond overloads differ only in the type handed to the IBM constructor;
    /// no precision is passed.
    /// </summary>
    public DB2TimeStampValue(int year, int month, int day, int hour, int minute, int second, int nanosecond)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStamp(year, month, day, hour, minute, second, nanosecond);
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    public DB2TimeStampValue(int year, int month, int day, int hour, int minute, int second, long nanosecond)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStamp(year, month, day, hour, minute, second, nanosecond);
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    public DB2TimeStampValue(int year, int month, int day, int hour, int minute, int second, long nanosecond, int arrayIndex)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStamp(year, month, day, hour, minute, second, nanosecond, arrayIndex);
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

    #region Public static members
    public static readonly DB2TimeStampValue Null = new DB2TimeStampValue(IBM.Data.DB2Types.DB2TimeStamp.Null);
    public static readonly DB2TimeStampValue MaxValue = new DB2TimeStampValue(IBM.Data.DB2Types.DB2TimeStamp.MaxValue);
    public static readonly DB2TimeStampValue MinValue = new DB2TimeStampValue(IBM.Data.DB2Types.DB2TimeStamp.MinValue);

    public DateTime GetDateTime()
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

    public int GetPrecision()
    {
      return wrappedValue.Precision;
    }

    public static DateTime ToDateTime(DB2TimeStampValue x)
    {
      return x.GetDateTime();
    }

    public static DB2TimeStampValue FromDateTime(DateTime x)
    {
      return new DB2TimeStampValue(x);
    }

    public static DB2TimeStampValue Parse(String s, int precision)
    {
      try
      {
        return new DB2TimeStampValue(IBM.Data.DB2Types.DB2TimeStamp.Parse(s, precision));
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    /// <summary>
    /// Fixes precision at 6 through Parse, whereas ReadXml calls the IBM Parse without a precision.
    /// </summary>
    public static DB2TimeStampValue ParseDefault(String Value)
    {
      return Parse(Value, 6);
    }

    public override String ToString()
    {
      return wrappedValue.ToString();
    }

    /// <summary>
    /// Returns DB2TimeValue.Null if either side is null; otherwise the DateTime difference becomes
    /// a DB2TimeValue, so 10:30 minus 08:00 on the same day gives 02:30. DateTime subtraction
    /// ignores Kind.
    /// </summary>
    public static DB2TimeValue Subtract(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      if (x.IsNull || y.IsNull)
        return DB2TimeValue.Null;

      return new DB2TimeValue(x.GetDateTime() - y.GetDateTime());
    }

    public static bool Equal(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return x.Equals(y);
    }

    public static bool NotEqual(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return !x.Equals(y);
    }

    public static bool LessThan(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return x.CompareValue(y) < 0;
    }

    public static bool GreaterThan(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return x.CompareValue(y) > 0;
    }

    public static bool LessThanOrEqual(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return x.CompareValue(y) <= 0;
    }

    public static bool GreaterThanOrEqual(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return x.CompareValue(y) >= 0;
    }

    public static bool IsEqual(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return Equal(x, y);
    }

    public static bool IsNotEqual(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return NotEqual(x, y);
    }

    public static bool IsLessThan(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return LessThan(x, y);
    }

    public static bool IsGreaterThan(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return GreaterThan(x, y);
    }

    public static bool IsLessThanOrEqual(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return LessThanOrEqual(x, y);
    }

    public static bool IsGreaterThanOrEqual(DB2TimeStampValue x, DB2TimeStampValue y)
    {
      return GreaterThanOrEqual(x, y);
    }
    #endregion

    public int CompareTo(Object value)
    {
      if (value is DB2TimeStampValue)
      {
        // Only a boxed DB2TimeStampValue is accepted; anything else, null included, throws
        // ArgumentException.
        DB2TimeStampValue y = (DB2TimeStampValue)value;
        return CompareValue(y);
      }
      else
      {
        throw new ArgumentException("Wrong type");
      }
    }

    public int CompareValue(DB2TimeStampValue value)
    {
      // Two nulls give 0; a null this gives -1 and a null argument gives 1, so Null precedes
      // MinValue.
      if (IsNull || value.IsNull)
      {
        if (IsNull && value.IsNull)
          return 0;
        else if (IsNull)
          return -1;
        else
          return 1;
      }
      // DateTime.Compare looks only at ticks; Kind plays no part.
      return DateTime.Compare(GetDateTime(), value.GetDateTime());
    }

    public override bool Equals(Object value)
    {
      if (!(value is DB2TimeStampValue))
        return false;

      DB2TimeStampValue i = (DB2TimeStampValue)value;
      // Two nulls are equal and a null never equals a value. Values match when their DateTime
      // ticks match; neither Kind nor precision is compared.
      if (IsNull && i.IsNull)
        return true;
      else if (!IsNull && !i.IsNull)
        return GetDateTime().Equals(i.GetDateTime());
      else
        return false;
    }

    /// <summary>
    /// Gets a number representing the instance's value.
    /// </summary>
    public override int GetHashCode()
    {
      if (!IsNull)
      {
        // The DateTime hash matches that equality, and null hashes to 0.
        return GetDateTime().GetHashCode();
      }
      else
        return 0;
    }

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      string isNull = reader.GetAttribute("nil", XmlSchema.InstanceNamespace);
      // A nil attribute of "true" or "1" stores the IBM Null; unreadable attribute text throws
      // FormatException.
      if (isNull != null && XmlConvert.ToBoolean(isNull))
      {
        wrappedValue = IBM.Data.DB2Types.DB2TimeStamp.Null;
        reader.Skip();
        return; // DONE!
      }

      string value = reader.ReadElementString();
      // The element text is parsed with no precision given, unlike ParseDefault's fixed 6.
      wrappedValue = IBM.Data.DB2Types.DB2TimeStamp.Parse(value);
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (IsNull)
      {
        // A null value is written as an xsi:nil="true" attribute with no content, the form ReadXml
        // looks for.
        writer.WriteAttributeString("xsi", "nil", XmlSchema.InstanceNamespace, "true");
        return;
      }

      writer.WriteString(ToString());
    }

    #region INativeWrapper Members

    Object INativeWrapper.GetWrappedValue()
    {
      return wrappedValue;
    }

    #endregion
  }
}
