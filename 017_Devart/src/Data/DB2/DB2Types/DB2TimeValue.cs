/*
 * Wraps an IBM DB2Time, a time of day held as a TimeSpan, in a nullable value struct with
 * arithmetic, ordering and XML serialization. The TimeSpan constructor is also how both timestamp
 * types return the result of their Subtract methods. Add and Subtract return Null when either
 * operand is null; otherwise they build a new value from the combined TimeSpan through that same
 * constructor. Plus, Minus and the Is* operators pass through to Add, Subtract, Equals and
 * CompareValue. DB2Exceptions from the IBM type are rethrown through
 * DB2BulkException.CreateException.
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
  public partial struct DB2TimeValue : IComparable, INullable, IXmlSerializable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Time wrappedValue;

    internal DB2TimeValue(IBM.Data.DB2Types.DB2Time instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The TimeSpan goes to the IBM constructor unchanged, so whatever range the IBM type rejects
    /// surfaces here as the rethrown exception.
    /// </summary>
    public DB2TimeValue(TimeSpan TimeSpan)
    {
      try
      {
        wrappedValue = new IBM.Data.DB2Types.DB2Time(TimeSpan);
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
    public static readonly DB2TimeValue Null = new DB2TimeValue(IBM.Data.DB2Types.DB2Time.Null);
    public static readonly DB2TimeValue MaxValue = new DB2TimeValue(IBM.Data.DB2Types.DB2Time.MaxValue);
    public static readonly DB2TimeValue MinValue = new DB2TimeValue(IBM.Data.DB2Types.DB2Time.MinValue);

    public TimeSpan GetTimeSpan()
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

    public static TimeSpan ToTimeSpan(DB2TimeValue x)
    {
      return x.GetTimeSpan();
    }

    public static DB2TimeValue FromTimeSpan(TimeSpan x)
    {
      return new DB2TimeValue(x);
    }

    public static DB2TimeValue Parse(String s)
    {
      try
      {
        return new DB2TimeValue(IBM.Data.DB2Types.DB2Time.Parse(s));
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
    /// With both sides set, 01:30 plus 00:45 gives a TimeSpan of 02:15, which is then wrapped.
    /// </summary>
    public static DB2TimeValue Add(DB2TimeValue x, DB2TimeValue y)
    {
      if (x.IsNull || y.IsNull)
        return Null;

      return new DB2TimeValue(x.GetTimeSpan() + y.GetTimeSpan());
    }

    /// <summary>
    /// With both sides set, 00:45 minus 01:30 gives minus 00:45, which is then passed to the IBM
    /// constructor as is.
    /// </summary>
    public static DB2TimeValue Subtract(DB2TimeValue x, DB2TimeValue y)
    {
      if (x.IsNull || y.IsNull)
        return Null;

      return new DB2TimeValue(x.GetTimeSpan() - y.GetTimeSpan());
    }

    public static bool Equal(DB2TimeValue x, DB2TimeValue y)
    {
      return x.Equals(y);
    }

    public static bool NotEqual(DB2TimeValue x, DB2TimeValue y)
    {
      return !x.Equals(y);
    }

    public static bool LessThan(DB2TimeValue x, DB2TimeValue y)
    {
      return x.CompareValue(y) < 0;
    }

    public static bool GreaterThan(DB2TimeValue x, DB2TimeValue y)
    {
      return x.CompareValue(y) > 0;
    }

    public static bool LessThanOrEqual(DB2TimeValue x, DB2TimeValue y)
    {
      return x.CompareValue(y) <= 0;
    }

    public static bool GreaterThanOrEqual(DB2TimeValue x, DB2TimeValue y)
    {
      return x.CompareValue(y) >= 0;
    }

    public static DB2TimeValue Plus(DB2TimeValue x, DB2TimeValue y)
    {
      return Add(x, y);
    }

    public static DB2TimeValue Minus(DB2TimeValue x, DB2TimeValue y)
    {
      return Subtract(x, y);
    }

    public static bool IsEqual(DB2TimeValue x, DB2TimeValue y)
    {
      return Equal(x, y);
    }

    public static bool IsNotEqual(DB2TimeValue x, DB2TimeValue y)
    {
      return NotEqual(x, y);
    }

    public static bool IsLessThan(DB2TimeValue x, DB2TimeValue y)
    {
      return LessThan(x, y);
    }

    public static bool IsGreaterThan(DB2TimeValue x, DB2TimeValue y)
    {
      return GreaterThan(x, y);
    }

    public static bool IsLessThanOrEqual(DB2TimeValue x, DB2TimeValue y)
    {
      return LessThanOrEqual(x, y);
    }

    public static bool IsGreaterThanOrEqual(DB2TimeValue x, DB2TimeValue y)
    {
      return GreaterThanOrEqual(x, y);
    }
    #endregion

    public int CompareTo(Object value)
    {
      // Only a boxed DB2TimeValue is accepted; anything else, null included, throws
      // ArgumentException.
      if (value is DB2TimeValue)
      {
        DB2TimeValue y = (DB2TimeValue)value;
        return CompareValue(y);
      }
      else
      {
        throw new ArgumentException("Wrong type");
      }
    }

    public int CompareValue(DB2TimeValue value)
    {
      // Two nulls give 0; a null this gives -1 and a null argument gives 1. Values are then
      // ordered by TimeSpan ticks.
      if (IsNull || value.IsNull)
      {
        if (IsNull && value.IsNull)
          return 0;
        else if (IsNull)
          return -1;
        else
          return 1;
      }
      return TimeSpan.Compare(GetTimeSpan(), value.GetTimeSpan());
    }

    public override bool Equals(Object value)
    {
      if (!(value is DB2TimeValue))
        return false;

      DB2TimeValue i = (DB2TimeValue)value;
      // Two nulls are equal and a null never equals a value; values match when their TimeSpans
      // have the same ticks.
      if (IsNull && i.IsNull)
        return true;
      else if (!IsNull && !i.IsNull)
        return GetTimeSpan().Equals(i.GetTimeSpan());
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
        // Equal TimeSpans share a hash, matching Equals, and null hashes to 0.
        return GetTimeSpan().GetHashCode();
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
      // An xsi:nil attribute of "true" or "1" marks null; the element is skipped unread.
      if (isNull != null && XmlConvert.ToBoolean(isNull))
      {
        wrappedValue = IBM.Data.DB2Types.DB2Time.Null;
        // Skip consumes the whole element, leaving the reader where ReadElementString would for a
        // value.
        reader.Skip();
        return; // DONE!
      }

      string value = reader.ReadElementString();
      // The element must hold only text, which the IBM Parse turns into the time.
      wrappedValue = IBM.Data.DB2Types.DB2Time.Parse(value);
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      if (IsNull)
      {
        writer.WriteAttributeString("xsi", "nil", XmlSchema.InstanceNamespace, "true");
        return;
      }

      // Non-null values are written as their ToString text, which ReadXml parses back.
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
