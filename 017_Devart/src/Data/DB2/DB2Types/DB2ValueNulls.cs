/*
 * The IsNull members of the partial value structures: each reports the null state of the wrapped
 * driver value.
 */
namespace Devart.Data.DB2.DB2Types
{
  partial struct DB2StringValue
  {
    /// <summary>
    /// Gets whether the value is null.
    /// </summary>
    public bool IsNull
    {
      get { return wrappedValue.IsNull; }
    }
  }

  partial struct DB2TimeValue
  {
    /// <summary>
    /// Gets whether the value is null.
    /// </summary>
    public bool IsNull
    {
      get { return wrappedValue.IsNull; }
    }
  }

  partial struct DB2TimeStampValue
  {
    /// <summary>
    /// Gets whether the value is null.
    /// </summary>
    public bool IsNull
    {
      get { return wrappedValue.IsNull; }
    }
  }

  partial struct DB2TimeStampOffsetValue
  {
    /// <summary>
    /// Gets whether the value is null.
    /// </summary>
    public bool IsNull
    {
      get { return wrappedValue.IsNull; }
    }
  }

  partial struct DB2XmlValue
  {
    /// <summary>
    /// Gets whether the value is null.
    /// </summary>
    public bool IsNull
    {
      get { return wrappedValue.IsNull; }
    }
  }
}
