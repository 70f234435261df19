/*
 * Provider structure for a BINARY, VARBINARY or LONG VARBINARY value: wraps the IBM driver's DB2Binary and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a BINARY, VARBINARY or LONG VARBINARY value that can be null.
  /// </summary>
  [Serializable]
  public struct BinaryType : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Binary wrappedValue;

    internal BinaryType(IBM.Data.DB2Types.DB2Binary instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly BinaryType Null = new BinaryType(IBM.Data.DB2Types.DB2Binary.Null);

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
      if (value is BinaryType)
        return CompareValue((BinaryType)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(BinaryType value)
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
      if (!(value is BinaryType))
        return false;

      BinaryType i = (BinaryType)value;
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

    /// <summary>
    /// Orders byte arrays byte by byte; a shorter array that is a prefix of the other sorts first.
    /// </summary>
    internal static int CompareBytes(byte[] x, byte[] y)
    {
      int length = Math.Min(x.Length, y.Length);
      for (int i = 0; i < length; i++)
      {
        if (x[i] != y[i])
          return x[i] < y[i] ? -1 : 1;
      }
      return x.Length.CompareTo(y.Length);
    }

    /// <summary>
    /// Hashes the first length bytes; equal contents give equal hashes.
    /// </summary>
    internal static int HashByteArray(byte[] rgbValue, int length)
    {
      if (length <= 0)
        return 0;
      unchecked
      {
        int hash = (int)2166136261;
        for (int i = 0; i < length; i++)
          hash = (hash ^ rgbValue[i]) * 16777619;
        return hash;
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
