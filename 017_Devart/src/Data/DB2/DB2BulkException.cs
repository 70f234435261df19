/*
 * The provider's exception. CreateException (also reached as a and Convert) turns a driver
 * DB2Exception into a DB2BulkException that keeps the server's message, the driver exception as
 * inner exception and each driver error as a ProviderInfo; any other exception is returned as it
 * is, so callers can tell by reference whether a new object must be thrown. IsConnectionLost() reports a lost
 * connection (SQLSTATE class 08, or a communication error code), which the connection may retry
 * after reopening. DB2Errors is the list of errors of an exception or an info message.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace Devart.Data.DB2
{
  public class DB2BulkException : DbException
  {
    private readonly DB2Errors errors;

    internal DB2BulkException(string message)
      : base(message)
    {
      errors = new DB2Errors();
    }

    internal DB2BulkException(string message, Exception innerException, DB2Errors errors, int errorCode)
      : base(message, innerException)
    {
      this.errors = errors ?? new DB2Errors();
      HResult = errorCode;
    }

    internal DB2Errors Errors
    {
      get { return errors; }
    }

    /// <summary>
    /// SQLSTATE of the first error, or an empty string.
    /// </summary>
    public string SqlState
    {
      get { return errors.Count > 0 ? errors.GetError(0).Description : ""; }
    }

    /// <summary>
    /// Native error code of the first error, or 0.
    /// </summary>
    public int NativeError
    {
      get { return errors.Count > 0 ? errors.GetError(0).MinorVersion : 0; }
    }

    /// <summary>
    /// True for an error that means the connection to the server was lost.
    /// </summary>
    internal bool IsConnectionLost()
    {
      foreach (ProviderInfo error in errors)
      {
        string state = error.Description;
        if (state != null && state.StartsWith("08", StringComparison.Ordinal))
          return true;
        switch (error.MinorVersion)
        {
          case -30080:
          case -30081:
          case -30108:
          case -1224:
            return true;
        }
      }
      return false;
    }

    internal static Exception a(Exception e)
    {
      return CreateException(e);
    }

    internal static Exception Convert(Exception e)
    {
      return CreateException(e);
    }

    internal static Exception CreateException(Exception e)
    {
      IBM.Data.DB2.DB2Exception driverException = e as IBM.Data.DB2.DB2Exception;
      if (driverException == null)
        return e;
      DB2Errors errors = new DB2Errors();
      int errorCode = 0;
      foreach (IBM.Data.DB2.DB2Error error in driverException.Errors)
      {
        errors.Add(new ProviderInfo(error.Message, error.SQLState, error.RowNumber, error.NativeError));
        if (errorCode == 0)
          errorCode = error.NativeError;
      }
      return new DB2BulkException(driverException.Message, driverException, errors, errorCode);
    }
  }

  internal class DB2Errors : CollectionBase
  {
    public int Add(ProviderInfo error)
    {
      return List.Add(error);
    }

    public ProviderInfo GetError(int index)
    {
      return (ProviderInfo)List[index];
    }

    internal ProviderInfo this[int index]
    {
      get { return GetError(index); }
    }
  }
}
