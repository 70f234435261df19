/*
 * Wraps an IBM DB2XsrObjectId. GetValue returns it as a long and rethrows any DB2Exception through
 * DB2BulkException.CreateException; INullable and INativeWrapper expose its null state and the IBM
 * value.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using IBM.Data.DB2;

namespace Devart.Data.DB2.DB2Types
{
  public struct DB2XsrObjectIdValue : INullable, INativeWrapper
  {
    private IBM.Data.DB2Types.DB2XsrObjectId wrappedValue;

    internal DB2XsrObjectIdValue(IBM.Data.DB2Types.DB2XsrObjectId instance)
    {
      wrappedValue = instance;
    }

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

    bool INullable.IsNull
    {
      get { return wrappedValue.IsNull; }
    }

    #region INativeWrapper Members

    Object INativeWrapper.GetWrappedValue()
    {
      return wrappedValue;
    }

    #endregion
  }
}
