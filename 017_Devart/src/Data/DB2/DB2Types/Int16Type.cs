/*
 * Provider structure for a SMALLINT value: wraps the IBM driver's DB2Int16 and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a SMALLINT value that can be null.
  /// </summary>
  [Serializable]
  public struct Int16Type : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Int16 wrappedValue;

    internal Int16Type(IBM.Data.DB2Types.DB2Int16 instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly Int16Type Null = new Int16Type(IBM.Data.DB2Types.DB2Int16.Null);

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
    public short GetValue()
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
      if (value is Int16Type)
        return CompareValue((Int16Type)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(Int16Type value)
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
      if (!(value is Int16Type))
        return false;

      Int16Type i = (Int16Type)value;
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
