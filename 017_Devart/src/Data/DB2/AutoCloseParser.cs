/*
 * A DB2 statement that, on prepare, resets its owner through DB2CommandBuilder.ResetCommand if
 * command.GetParameterCheck returned true at construction. Any DB2Exception is replaced by
 * whatever DB2BulkException.a returns, which is then thrown.
 */
using System.Data.Common;
using System.EnterpriseServices;
using IBM.Data.DB2;

namespace Devart.Data.DB2
{
  internal class AutoCloseParser : DB2Statement
  {
    // class fields
    bool useIdentity;

    public AutoCloseParser(DB2Command command) : base(command)
    {
      useIdentity = command.GetParameterCheck();
    }

    protected override void OnPrepare()
    {
      try
      {
        if (useIdentity)
          DB2CommandBuilder.ResetCommand(this.Owner);
      }
      catch (DB2Exception ex)
      {
        throw DB2BulkException.a(ex);
      }
    }
  }
}
