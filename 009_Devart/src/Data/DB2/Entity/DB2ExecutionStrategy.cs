/*
 * Supplies the DB2 rules for the shared execution strategy and reports the provider name and
 * version string. IsTransientError returns true only for a DB2Exception with exactly one error
 * whose State parses as an integer found in the policy's ErrorCodes. Any other exception, several
 * errors, or a non-numeric state counts as non-transient.
 */
using Devart.Data.DB2;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  class DB2ExecutionStrategy : ExecutionStrategy
  {
    public DB2ExecutionStrategy(Db2ServerVersion serverVersion) : base(serverVersion) {
    }

    protected override bool IsTransientError(TransientErrorPolicy cfg, System.Exception exception) {
      DB2Exception dexc = exception as DB2Exception;
      if (dexc == null) {
        return false;
      }

      if (dexc.Errors.Count != 1) {
        return false;
      }

      int errorCode;
      if (!int.TryParse(dexc.Errors[0].State, out errorCode)) {
        return false;
      }

      return cfg.ErrorCodes.Contains(errorCode);
    }

    protected override string ProviderName {
      get { return "DB2"; }
    }

    protected override string ProviderVersion {
      get { return "4.1.10"; }
    }
  }
}
