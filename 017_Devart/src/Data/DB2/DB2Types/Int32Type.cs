/*
 * Provider structure for an INTEGER value: wraps the IBM driver's DB2Int32 and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents an INTEGER value that can be null.
  /// </summary>
  [Serializable]
  public struct Int32Type : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Int32 wrappedValue;

    internal Int32Type(IBM.Data.DB2Types.DB2Int32 instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly Int32Type Null = new Int32Type(IBM.Data.DB2Types.DB2Int32.Null);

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
    public int GetValue()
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
      if (value is Int32Type)
        return CompareValue((Int32Type)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(Int32Type value)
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
      if (!(value is Int32Type))
        return false;

      Int32Type i = (Int32Type)value;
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
