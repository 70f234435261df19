/*
 * Provider structure for a DOUBLE value: wraps the IBM driver's DB2Double and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a DOUBLE value that can be null.
  /// </summary>
  [Serializable]
  public struct DoubleType : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Double wrappedValue;

    internal DoubleType(IBM.Data.DB2Types.DB2Double instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly DoubleType Null = new DoubleType(IBM.Data.DB2Types.DB2Double.Null);

    /// <summary>
    /// Gets whether the value is null.
    /// </summary>
    public bool IsNull
    {
      get { return wrappedValue.IsNull; }
    }

    /// <summary>
    /// Reading a null value raises a provider error, surfaced as the connector's exception.
    /// </summary>
    public double GetValue()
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

    public override string ToString()
    {
      return wrappedValue.ToString();
    }

    public int CompareTo(object value)
    {
      if (value is DoubleType)
        return CompareValue((DoubleType)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(DoubleType value)
    {
      if (IsNull || value.IsNull)
      {
        if (IsNull && value.IsNull)
          return 0;
        return IsNull ? -1 : 1;
      }
      return GetValue().CompareTo(value.GetValue());
    }

    public override bool Equals(object value)
    {
      if (!(value is DoubleType))
        return false;

      DoubleType i = (DoubleType)value;
      if (IsNull && i.IsNull)
        return true;
      else if (!IsNull && !i.IsNull)
        return GetValue().Equals(i.GetValue());
      else
        return false;
    }

    public override int GetHashCode()
    {
      if (IsNull)
        return 0;
      return GetValue().GetHashCode();
    }

    #region INativeWrapper Members

    object INativeWrapper.GetWrappedValue()
    {
      return wrappedValue;
    }

    #endregion
  }
}
