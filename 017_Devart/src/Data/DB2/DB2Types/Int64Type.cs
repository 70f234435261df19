/*
 * Provider structure for a BIGINT value: wraps the IBM driver's DB2Int64 and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a BIGINT value that can be null.
  /// </summary>
  [Serializable]
  public struct Int64Type : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Int64 wrappedValue;

    internal Int64Type(IBM.Data.DB2Types.DB2Int64 instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly Int64Type Null = new Int64Type(IBM.Data.DB2Types.DB2Int64.Null);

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
    public long GetValue()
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
      if (value is Int64Type)
        return CompareValue((Int64Type)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(Int64Type value)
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
      if (!(value is Int64Type))
        return false;

      Int64Type i = (Int64Type)value;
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
