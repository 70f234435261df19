/*
 * Provider structure for a BLOB value: wraps the IBM driver's DB2Blob and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a BLOB value that can be null.
  /// </summary>
  [Serializable]
  public struct BlobType : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Blob wrappedValue;

    internal BlobType(IBM.Data.DB2Types.DB2Blob instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly BlobType Null = new BlobType(IBM.Data.DB2Types.DB2Blob.Null);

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
      if (value is BlobType)
        return CompareValue((BlobType)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(BlobType value)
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
      if (!(value is BlobType))
        return false;

      BlobType i = (BlobType)value;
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
