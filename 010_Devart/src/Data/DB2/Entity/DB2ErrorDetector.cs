/*
 * Decides whether a failure counts as transient for retries: only a DB2BulkException with exactly
 * one error whose State parses as an integer listed in the retry configuration's error codes
 * qualifies.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2ErrorDetector : TransientErrorDetectorBase
  {
    public DB2ErrorDetector(Db2VersionInfo versionInfo)
      : base(versionInfo)
    {
    }

    protected override bool IsTransient(RetryPolicyConfig config, Exception exception)
    {
      DB2BulkException db2Exception = exception as DB2BulkException;
      if (db2Exception == null)
        return false;
      if (db2Exception.Errors.Count != 1)
        return false;
      int errorCode;
      // A non-numeric State makes the error non-transient.
      if (!int.TryParse(db2Exception.Errors[0].State, out errorCode))
        return false;
      return config.ErrorCodes.Contains(errorCode);
    }

    protected override string ProviderName
    {
      get { return "DB2"; }
    }

    protected override string ProviderVersion
    {
      get { return "4.1.10"; }
    }
  }
}
