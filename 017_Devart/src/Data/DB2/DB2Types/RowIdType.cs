/*
 * Provider structure for a ROWID value: wraps the IBM driver's DB2RowId and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a ROWID value that can be null.
  /// </summary>
  [Serializable]
  public struct RowIdType : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2RowId wrappedValue;

    internal RowIdType(IBM.Data.DB2Types.DB2RowId instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly RowIdType Null = new RowIdType(IBM.Data.DB2Types.DB2RowId.Null);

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
    public byte[] GetValue()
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
      if (value is RowIdType)
        return CompareValue((RowIdType)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(RowIdType value)
    {
      if (IsNull || value.IsNull)
      {
        if (IsNull && value.IsNull)
          return 0;
        return IsNull ? -1 : 1;
      }
      return BinaryType.CompareBytes(GetValue(), value.GetValue());
    }

    public override bool Equals(object value)
    {
      if (!(value is RowIdType))
        return false;

      RowIdType i = (RowIdType)value;
      if (IsNull && i.IsNull)
        return true;
      else if (!IsNull && !i.IsNull)
        return BinaryType.CompareBytes(GetValue(), i.GetValue()) == 0;
      else
        return false;
    }

    public override int GetHashCode()
    {
      if (IsNull)
        return 0;
      {
        byte[] bytes = GetValue();
        return BinaryType.HashByteArray(bytes, bytes.Length);
      }
    }

    #region INativeWrapper Members

    object INativeWrapper.GetWrappedValue()
    {
      return wrappedValue;
    }

    #endregion
  }
}
