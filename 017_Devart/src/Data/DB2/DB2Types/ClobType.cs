/*
 * Provider structure for a CLOB or DBCLOB value: wraps the IBM driver's DB2Clob and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a CLOB or DBCLOB value that can be null.
  /// </summary>
  [Serializable]
  public struct ClobType : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Clob wrappedValue;

    internal ClobType(IBM.Data.DB2Types.DB2Clob instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly ClobType Null = new ClobType(IBM.Data.DB2Types.DB2Clob.Null);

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
    public string GetValue()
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
      if (value is ClobType)
        return CompareValue((ClobType)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(ClobType value)
    {
      if (IsNull || value.IsNull)
      {
        if (IsNull && value.IsNull)
          return 0;
        return IsNull ? -1 : 1;
      }
      return string.CompareOrdinal(GetValue(), value.GetValue());
    }

    public override bool Equals(object value)
    {
      if (!(value is ClobType))
        return false;

      ClobType i = (ClobType)value;
      if (IsNull && i.IsNull)
        return true;
      else if (!IsNull && !i.IsNull)
        return string.Equals(GetValue(), i.GetValue());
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
