/*
 * Provider structure for a REAL value in System/370 format: wraps the IBM driver's DB2Real370 and reports driver errors as the
 * connector's exception. Null sorts first and two nulls are equal.
 */
using System;
using System.Data.SqlTypes;

namespace Devart.Data.DB2.DB2Types
{
  /// <summary>
  /// Represents a REAL value in System/370 format that can be null.
  /// </summary>
  [Serializable]
  public struct Real370Type : IComparable, INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2Real370 wrappedValue;

    internal Real370Type(IBM.Data.DB2Types.DB2Real370 instance)
    {
      wrappedValue = instance;
    }

    /// <summary>
    /// The null value.
    /// </summary>
    public static readonly Real370Type Null = new Real370Type(IBM.Data.DB2Types.DB2Real370.Null);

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
    public float GetValue()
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
      if (value is Real370Type)
        return CompareValue((Real370Type)value);
      throw new ArgumentException("Wrong type");
    }

    public int CompareValue(Real370Type value)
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
      if (!(value is Real370Type))
        return false;

      Real370Type i = (Real370Type)value;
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
