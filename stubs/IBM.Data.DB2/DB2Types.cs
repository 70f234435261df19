// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// The driver's value structures (namespace IBM.Data.DB2Types) for the types the provider wraps:
// each holds a value read from PostgreSQL (or given by the caller) or is null; Value of a null
// structure throws DB2NullValueException.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using IBM.Data.DB2;

namespace IBM.Data.DB2Types
{
  [Serializable]
  public struct DB2Int16
  {
    private readonly short value;
    private readonly bool notNull;

    public DB2Int16(short value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Int16 Null = new DB2Int16();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public short Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString(CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2Int32
  {
    private readonly int value;
    private readonly bool notNull;

    public DB2Int32(int value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Int32 Null = new DB2Int32();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public int Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString(CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2Int64
  {
    private readonly long value;
    private readonly bool notNull;

    public DB2Int64(long value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Int64 Null = new DB2Int64();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public long Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString(CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2Double
  {
    private readonly double value;
    private readonly bool notNull;

    public DB2Double(double value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Double Null = new DB2Double();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public double Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString("R", CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2Real
  {
    private readonly float value;
    private readonly bool notNull;

    public DB2Real(float value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Real Null = new DB2Real();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public float Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString("R", CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2Real370
  {
    private readonly float value;
    private readonly bool notNull;

    public DB2Real370(float value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Real370 Null = new DB2Real370();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public float Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString("R", CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2Decimal
  {
    private readonly decimal value;
    private readonly bool notNull;

    public DB2Decimal(decimal value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Decimal Null = new DB2Decimal();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public decimal Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString(CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2DecimalFloat
  {
    private readonly decimal value;
    private readonly bool notNull;

    public DB2DecimalFloat(decimal value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2DecimalFloat Null = new DB2DecimalFloat();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public decimal Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString(CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2Date
  {
    private readonly DateTime value;
    private readonly bool notNull;

    public DB2Date(DateTime value)
    {
      this.value = value.Date;
      notNull = true;
    }

    public static readonly DB2Date Null = new DB2Date();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public DateTime Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "Null";
    }
  }

  [Serializable]
  public struct DB2String
  {
    private readonly string value;
    private readonly bool notNull;

    public DB2String(string value)
    {
      this.value = value;
      notNull = true && value != null;
    }

    public static readonly DB2String Null = new DB2String();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public string Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value : "Null";
    }
  }

  [Serializable]
  public struct DB2Clob
  {
    private readonly string value;
    private readonly bool notNull;

    public DB2Clob(string value)
    {
      this.value = value;
      notNull = true && value != null;
    }

    public static readonly DB2Clob Null = new DB2Clob();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public string Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value : "Null";
    }
  }

  [Serializable]
  public struct DB2Binary
  {
    private readonly byte[] value;
    private readonly bool notNull;

    public DB2Binary(byte[] value)
    {
      this.value = value;
      notNull = true && value != null;
    }

    public static readonly DB2Binary Null = new DB2Binary();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public byte[] Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? DB2TypeText.Hex(value) : "Null";
    }
  }

  [Serializable]
  public struct DB2Blob
  {
    private readonly byte[] value;
    private readonly bool notNull;

    public DB2Blob(byte[] value)
    {
      this.value = value;
      notNull = true && value != null;
    }

    public static readonly DB2Blob Null = new DB2Blob();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public byte[] Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? DB2TypeText.Hex(value) : "Null";
    }
  }

  [Serializable]
  public struct DB2RowId
  {
    private readonly byte[] value;
    private readonly bool notNull;

    public DB2RowId(byte[] value)
    {
      this.value = value;
      notNull = true && value != null;
    }

    public static readonly DB2RowId Null = new DB2RowId();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public byte[] Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? DB2TypeText.Hex(value) : "Null";
    }
  }

  [Serializable]
  public struct DB2XsrObjectId
  {
    private readonly long value;
    private readonly bool notNull;

    public DB2XsrObjectId(long value)
    {
      this.value = value;
      notNull = true;
    }

    public static readonly DB2XsrObjectId Null = new DB2XsrObjectId();

    public bool IsNull
    {
      get { return !notNull; }
    }

    public long Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public override string ToString()
    {
      return notNull ? value.ToString(CultureInfo.InvariantCulture) : "Null";
    }
  }
  [Serializable]
  public struct DB2Time
  {
    private readonly TimeSpan value;
    private readonly bool notNull;

    public DB2Time(TimeSpan value)
    {
      if (value < TimeSpan.Zero || value > new TimeSpan(24, 0, 0))
        throw DB2TypeText.Error("22008", "The time value is out of range.");
      this.value = value;
      notNull = true;
    }

    public static readonly DB2Time Null = new DB2Time();
    public static readonly DB2Time MaxValue = new DB2Time(new TimeSpan(24, 0, 0));
    public static readonly DB2Time MinValue = new DB2Time(TimeSpan.Zero);

    public bool IsNull
    {
      get { return !notNull; }
    }

    public TimeSpan Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    /// <summary>
    /// Reads "hh.mm.ss" or "hh:mm:ss".
    /// </summary>
    public static DB2Time Parse(string s)
    {
      Match m = s == null ? Match.Empty : Regex.Match(s.Trim(), @"^(\d{1,2})[.:](\d{1,2})(?:[.:](\d{1,2}))?$");
      if (!m.Success)
        throw DB2TypeText.Error("22007", "Invalid time format: " + s);
      return new DB2Time(new TimeSpan(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value),
        m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0));
    }

    public override string ToString()
    {
      return notNull ? string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", (int)value.TotalHours, value.Minutes, value.Seconds) : "Null";
    }
  }

  [Serializable]
  public struct DB2TimeStamp
  {
    private readonly DateTime value;
    private readonly int precision;
    private readonly bool notNull;

    public DB2TimeStamp(DateTime value)
      : this(value, 6)
    {
    }

    public DB2TimeStamp(DateTime value, int precision)
    {
      if (precision < 0 || precision > 12)
        throw DB2TypeText.Error("22008", "The timestamp precision must be between 0 and 12.");
      this.value = DB2TypeText.Round(value, precision);
      this.precision = precision;
      notNull = true;
    }

    public DB2TimeStamp(int year, int month, int day, int hour, int minute, int second, long nanosecond)
      : this(DB2TypeText.Make(year, month, day, hour, minute, second, nanosecond), 9)
    {
    }

    public DB2TimeStamp(int year, int month, int day, int hour, int minute, int second, long nanosecond, int arrayIndex)
      : this(year, month, day, hour, minute, second, nanosecond)
    {
    }

    public static readonly DB2TimeStamp Null = new DB2TimeStamp();
    public static readonly DB2TimeStamp MaxValue = new DB2TimeStamp(DateTime.MaxValue, 12);
    public static readonly DB2TimeStamp MinValue = new DB2TimeStamp(DateTime.MinValue, 12);

    public bool IsNull
    {
      get { return !notNull; }
    }

    public DateTime Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public int Precision
    {
      get { return precision; }
    }

    /// <summary>
    /// Reads "yyyy-mm-dd-hh.mm.ss.nnnnnn" or "yyyy-mm-dd hh:mm:ss.nnn"; the precision is the
    /// number of fraction digits given.
    /// </summary>
    public static DB2TimeStamp Parse(string s)
    {
      int digits;
      TimeSpan offset;
      DateTime dt = DB2TypeText.ParseTimeStamp(s, false, out digits, out offset);
      return new DB2TimeStamp(dt, digits);
    }

    public static DB2TimeStamp Parse(string s, int precision)
    {
      int digits;
      TimeSpan offset;
      DateTime dt = DB2TypeText.ParseTimeStamp(s, false, out digits, out offset);
      return new DB2TimeStamp(dt, precision);
    }

    public override string ToString()
    {
      return notNull ? DB2TypeText.FormatTimeStamp(value, precision) : "Null";
    }
  }

  [Serializable]
  public struct DB2TimeStampOffset
  {
    private readonly DateTimeOffset value;
    private readonly int precision;
    private readonly bool notNull;

    public DB2TimeStampOffset(DateTimeOffset value)
      : this(value, 6)
    {
    }

    public DB2TimeStampOffset(DateTimeOffset value, int precision)
    {
      if (precision < 0 || precision > 12)
        throw DB2TypeText.Error("22008", "The timestamp precision must be between 0 and 12.");
      this.value = new DateTimeOffset(DB2TypeText.Round(value.DateTime, precision), value.Offset);
      this.precision = precision;
      notNull = true;
    }

    public DB2TimeStampOffset(int year, int month, int day, int hour, int minute, int second, long nanosecond, TimeSpan timeZoneOffset)
      : this(new DateTimeOffset(DB2TypeText.Make(year, month, day, hour, minute, second, nanosecond), timeZoneOffset), 9)
    {
    }

    public DB2TimeStampOffset(int year, int month, int day, int hour, int minute, int second, long nanosecond, int arrayIndex, TimeSpan timeZoneOffset)
      : this(year, month, day, hour, minute, second, nanosecond, timeZoneOffset)
    {
    }

    public static readonly DB2TimeStampOffset Null = new DB2TimeStampOffset();
    public static readonly DB2TimeStampOffset MaxValue = new DB2TimeStampOffset(DateTimeOffset.MaxValue, 12);
    public static readonly DB2TimeStampOffset MinValue = new DB2TimeStampOffset(DateTimeOffset.MinValue, 12);

    public bool IsNull
    {
      get { return !notNull; }
    }

    public DateTimeOffset Value
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value;
      }
    }

    public int Precision
    {
      get { return precision; }
    }

    public TimeSpan TimeZoneOffset
    {
      get
      {
        if (!notNull)
          throw new DB2NullValueException();
        return value.Offset;
      }
    }

    public static DB2TimeStampOffset Parse(string s)
    {
      int digits;
      TimeSpan offset;
      DateTime dt = DB2TypeText.ParseTimeStamp(s, true, out digits, out offset);
      return new DB2TimeStampOffset(new DateTimeOffset(dt, offset), digits);
    }

    public static DB2TimeStampOffset Parse(string s, int precision)
    {
      int digits;
      TimeSpan offset;
      DateTime dt = DB2TypeText.ParseTimeStamp(s, true, out digits, out offset);
      return new DB2TimeStampOffset(new DateTimeOffset(dt, offset), precision);
    }

    public override string ToString()
    {
      if (!notNull)
        return "Null";
      TimeSpan o = value.Offset;
      return DB2TypeText.FormatTimeStamp(value.DateTime, precision) + (o < TimeSpan.Zero ? "-" : "+") +
        string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", Math.Abs(o.Hours), Math.Abs(o.Minutes));
    }
  }

  [Serializable]
  public struct DB2Xml
  {
    private readonly string value;

    public DB2Xml(string value)
    {
      this.value = value;
    }

    public static readonly DB2Xml Null = new DB2Xml();

    public bool IsNull
    {
      get { return value == null; }
    }

    /// <summary>
    /// The document is always held in memory.
    /// </summary>
    public bool CacheData
    {
      get { return true; }
    }

    public string GetString()
    {
      if (value == null)
        throw new DB2NullValueException();
      return value;
    }

    public byte[] GetBytes()
    {
      return Encoding.UTF8.GetBytes(GetString());
    }

    public XmlReader GetXmlReader()
    {
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.ConformanceLevel = ConformanceLevel.Fragment;
      return XmlReader.Create(new StringReader(GetString()), settings);
    }

    public override string ToString()
    {
      return value ?? "Null";
    }
  }

  internal static class DB2TypeText
  {
    internal static DB2Exception Error(string sqlState, string message)
    {
      return new DB2Exception("ERROR [" + sqlState + "] " + message, sqlState, DB2Exception.SqlCode(sqlState), null);
    }

    internal static string Hex(byte[] bytes)
    {
      StringBuilder sb = new StringBuilder(bytes.Length * 2);
      foreach (byte b in bytes)
        sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
      return sb.ToString();
    }

    internal static DateTime Make(int year, int month, int day, int hour, int minute, int second, long nanosecond)
    {
      try
      {
        return new DateTime(year, month, day, hour, minute, second).AddTicks(nanosecond / 100);
      }
      catch (ArgumentException e)
      {
        throw Error("22008", e.Message);
      }
    }

    /// <summary>
    /// Cuts the fraction of a second to the given number of digits (a tick is 7 digits).
    /// </summary>
    internal static DateTime Round(DateTime value, int precision)
    {
      if (precision >= 7)
        return value;
      long unit = 1;
      for (int i = precision; i < 7; i++)
        unit *= 10;
      return new DateTime(value.Ticks - value.Ticks % unit, value.Kind);
    }

    internal static string FormatTimeStamp(DateTime value, int precision)
    {
      string s = value.ToString("yyyy-MM-dd-HH.mm.ss", CultureInfo.InvariantCulture);
      if (precision > 0)
      {
        string fraction = (value.Ticks % TimeSpan.TicksPerSecond).ToString("0000000", CultureInfo.InvariantCulture).PadRight(12, '0');
        s += "." + fraction.Substring(0, precision);
      }
      return s;
    }

    internal static DateTime ParseTimeStamp(string s, bool withOffset, out int digits, out TimeSpan offset)
    {
      offset = TimeSpan.Zero;
      digits = 6;
      Match m = s == null ? Match.Empty : Regex.Match(s.Trim(),
        @"^(\d{4})-(\d{1,2})-(\d{1,2})(?:[- T](\d{1,2})[.:](\d{1,2})(?:[.:](\d{1,2}))?(?:[.,](\d{1,12}))?)?\s*(Z|[+-]\d{1,2}(?::?\d{2})?)?$");
      if (!m.Success || (!withOffset && m.Groups[8].Success))
        throw Error("22007", "Invalid timestamp format: " + s);
      DateTime dt;
      try
      {
        dt = new DateTime(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value));
        if (m.Groups[4].Success)
          dt = dt.Add(new TimeSpan(int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value),
            m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0));
      }
      catch (ArgumentException e)
      {
        throw Error("22008", e.Message);
      }
      if (m.Groups[7].Success)
      {
        string f = m.Groups[7].Value;
        digits = f.Length;
        dt = dt.AddTicks(long.Parse(f.PadRight(12, '0').Substring(0, 7), CultureInfo.InvariantCulture));
      }
      if (m.Groups[8].Success && m.Groups[8].Value != "Z")
      {
        string o = m.Groups[8].Value;
        int sign = o[0] == '-' ? -1 : 1;
        string body = o.Substring(1).Replace(":", "");
        int hours = int.Parse(body.Length > 2 ? body.Substring(0, body.Length - 2) : body);
        int minutes = body.Length > 2 ? int.Parse(body.Substring(body.Length - 2)) : 0;
        offset = new TimeSpan(sign * hours, sign * minutes, 0);
      }
      return dt;
    }
  }
}
