/*
 * Wraps an IBM DB2TimeStampOffset, a timestamp carrying a time zone offset and a precision, in a
 * nullable value struct. Values come from a DateTimeOffset, a DateTime, separate date and time
 * fields or text, all built by the IBM type, with any DB2Exception rethrown through
 * DB2BulkException.CreateException. Ordering and equality follow DateTimeOffset, which compares
 * instants, so the same moment under two offsets counts as equal. Null sorts before every value.
 * Subtract turns two timestamps into a DB2TimeValue, and XML serialization writes the ToString
 * text and reads it back with the IBM Parse.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using Devart.Data.DB2;

namespace Devart.Data.DB2.DB2Types
{
  [Serializable]
  public partial struct DB2TimeStampOffsetValue : IComparable, INullable, IXmlSerializable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2TimeStampOffset wrappedValue;

    internal DB2TimeStampOffsetValue(IBM.Data.DB2Types.DB2TimeStampOffset instance)
    {
      wrappedValue = instance;
    }

    public DB2TimeStampOffsetValue(DateTimeOffset DateTimeOffset)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStampOffset(DateTimeOffset);
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

        /// <summary>
        /// Precision goes to the IBM constructor unchanged; the DateTimeOffset-only constructor
        /// passes none.
        /// </summary>
        public DB2TimeStampOffsetValue(DateTimeOffset DateTimeOffset, int Precision)
        {
            try
            {
                wrappedValue = new IBM.Data.DB2Types.DB2TimeStampOffset(DateTimeOffset, Precision);
            }
            catch (IBM.Data.DB2.DB2Exception e)
            {
                throw DB2BulkException.CreateException(e);
            }
        }

    /// <summary>
    /// The int and long nanosecond overloads differ only in the type handed to the IBM constructor;
    /// the offset arrives as a separate TimeSpan.
    /// </summary>
    public DB2TimeStampOffsetValue(int year, int month, int day, int hour, int minute, int second, int nanosecond, TimeSpan timeZoneOffset)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStampOffset(year, month, day, hour, minute, second, nanosecond, timeZoneOffset);
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    public DB2TimeStampOffsetValue(int year, int month, int day, int hour, int minute, int second, long nanosecond, TimeSpan timeZoneOffset)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStampOffset(year, month, day, hour, minute, second, nanosecond, timeZoneOffset);
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    public DB2TimeStampOffsetValue(int year, int month, int day, int hour, int minute, int second, long nanosecond, int arrayIndex, TimeSpan timeZoneOffset)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2TimeStampOffset(year, month, day, hour, minute, second, nanosecond, arrayIndex, timeZoneOffset);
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
    public static readonly DB2TimeStampOffsetValue Null = new DB2TimeStampOffsetValue(IBM.Data.DB2Types.DB2TimeStampOffset.Null);
    public static readonly DB2TimeStampOffsetValue MaxValue = new DB2TimeStampOffsetValue(IBM.Data.DB2Types.DB2TimeStampOffset.MaxValue);
    public static readonly DB2TimeStampOffsetValue MinValue = new DB2TimeStampOffsetValue(IBM.Data.DB2Types.DB2TimeStampOffset.MinValue);

    public DateTimeOffset GetDateTimeOffset()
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

    /// <summary>
    /// GetTimeZoneOffset and GetPrecision read the IBM properties directly, without the exception
    /// translation that GetDateTimeOffset applies.
    /// </summary>
    public TimeSpan GetTimeZoneOffset()
    {
      return wrappedValue.TimeZoneOffset;
    }

    public int GetPrecision()
    {
      return wrappedValue.Precision;
    }

    public static DateTimeOffset ToDateTimeOffset(DB2TimeStampOffsetValue x)
    {
      return x.GetDateTimeOffset();
    }

    public static DB2TimeStampOffsetValue FromDateTimeOffset(DateTimeOffset x)
    {
      return new DB2TimeStampOffsetValue(x);
    }

    /// <summary>
    /// The implicit conversion gives a Utc DateTime offset zero and a Local or Unspecified one the
    /// machine's local offset for that time, so the same DateTime can produce different offsets on
    /// different machines.
    /// </summary>
    public static DB2TimeStampOffsetValue FromDateTime(DateTime x)
    {
      return new DB2TimeStampOffsetValue((DateTimeOffset)x);
    }

    public static DB2TimeStampOffsetValue Parse(String s, int precision)
    {
      try
      {
        return new DB2TimeStampOffsetValue(IBM.Data.DB2Types.DB2TimeStampOffset.Parse(s, precision));
      }
      catch (IBM.Data.DB2.DB2Exception e)
      {
        throw DB2BulkException.CreateException(e);
      }
    }

    /// <summary>
    /// Unlike Parse, no precision is given; the IBM single-argument Parse decides it.
    /// </summary>
    public static DB2TimeStampOffsetValue ParseDefault(String s)
    {
      try
      {
        return new DB2TimeStampOffsetValue(IBM.Data.DB2Types.DB2TimeStampOffset.Parse(s));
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

    /// <summary>
    /// Returns DB2TimeValue.Null if either side is null. Otherwise the difference between the two
    /// instants is taken with offsets applied: 12:00+02:00 minus 09:00+00:00 is one hour. That span
    /// goes to the DB2TimeValue constructor, whose DB2Exceptions are rethrown the same way.
    /// </summary>
    public static DB2TimeValue Subtract(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      if (x.IsNull || y.IsNull)
        return DB2TimeValue.Null;

      return new DB2TimeValue(x.GetDateTimeOffset() - y.GetDateTimeOffset());
    }

    public static bool Equal(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return x.Equals(y);
    }

    public static bool NotEqual(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return !x.Equals(y);
    }

    public static bool LessThan(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return x.CompareValue(y) < 0;
    }

    public static bool GreaterThan(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return x.CompareValue(y) > 0;
    }

    public static bool LessThanOrEqual(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return x.CompareValue(y) <= 0;
    }

    public static bool GreaterThanOrEqual(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return x.CompareValue(y) >= 0;
    }

    public static bool IsEqual(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return Equal(x, y);
    }

    public static bool IsNotEqual(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return NotEqual(x, y);
    }

    public static bool IsLessThan(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return LessThan(x, y);
    }

    public static bool IsGreaterThan(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return GreaterThan(x, y);
    }

    public static bool IsLessThanOrEqual(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return LessThanOrEqual(x, y);
    }

    public static bool IsGreaterThanOrEqual(DB2TimeStampOffsetValue x, DB2TimeStampOffsetValue y)
    {
      return GreaterThanOrEqual(x, y);
    }
    #endregion

    /// <summary>
    /// Only a boxed DB2TimeStampOffsetValue is accepted; anything else, null included, throws
    /// ArgumentException.
    /// </summary>
    public int CompareTo(Object value)
    {
      if (value is DB2TimeStampOffsetValue)
      {
        DB2TimeStampOffsetValue y = (DB2TimeStampOffsetValue)value;
        return CompareValue(y);
      }
      else
      {
        throw new ArgumentException("Wrong type");
      }
    }

    /// <summary>
    /// Two nulls give 0; a null this gives -1 and a null argument gives 1. Values are compared as
    /// UTC instants, so 10:00+02:00 comes before 09:00+00:00.
    /// </summary>
    public int CompareValue(DB2TimeStampOffsetValue value)
    {
      if (IsNull || value.IsNull)
      {
        if (IsNull && value.IsNull)
          return 0;
        else if (IsNull)
          return -1;
        else
          return 1;
      }
      return DateTimeOffset.Compare(GetDateTimeOffset(), value.GetDateTimeOffset());
    }

    /// <summary>
    /// Two nulls are equal and a null never equals a value. DateTimeOffset.Equals compares
    /// instants, so 12:00+02:00 equals 10:00+00:00 even though GetTimeZoneOffset differs. Precision
    /// is not compared.
    /// </summary>
    public override bool Equals(Object value)
    {
      if (!(value is DB2TimeStampOffsetValue))
        return false;

      DB2TimeStampOffsetValue i = (DB2TimeStampOffsetValue)value;
      if (IsNull && i.IsNull)
        return true;
      else if (!IsNull && !i.IsNull)
        return GetDateTimeOffset().Equals(i.GetDateTimeOffset());
      else
        return false;
    }

    /// <summary>
    /// Gets a number representing the instance's value.
    /// </summary>
    public override int GetHashCode()
    {
      // DateTimeOffset hashes its UTC instant, so values that Equals treats as equal get the same
      // hash; null hashes to 0.
      if (!IsNull)
      {
        return GetDateTimeOffset().GetHashCode();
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
      // A nil attribute of "true" or "1" stores the IBM Null; other text that XmlConvert.ToBoolean
      // cannot read throws FormatException.
      if (isNull != null && XmlConvert.ToBoolean(isNull))
      {
        wrappedValue = IBM.Data.DB2Types.DB2TimeStampOffset.Null;
        // Skipping the element keeps the reader positioned just as it would be after
        // ReadElementString.
        reader.Skip();
        return; // DONE!
      }

      string value = reader.ReadElementString();
      // The element text goes to the IBM Parse overload without a precision, like ParseDefault.
      wrappedValue = IBM.Data.DB2Types.DB2TimeStampOffset.Parse(value);
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (IsNull)
      {
        writer.WriteAttributeString("xsi", "nil", XmlSchema.InstanceNamespace, "true");
        return;
      }

      // Non-null values are written as their ToString text, which ReadXml hands to the IBM Parse.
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
