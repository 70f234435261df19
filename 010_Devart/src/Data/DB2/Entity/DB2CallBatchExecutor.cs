/*
 * Runs a batch of stored-procedure calls for DB2, adding "CALL" to each call, using a DB2
 * parameter mapper and literal formatter, and requiring one affected row per command.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2CallBatchExecutor : BatchCommandExecutor
  {
    private Db2VersionInfo versionInfo;

    public DB2CallBatchExecutor(DbConnectionBase dbConnection, List<BatchCommand> commands) : base(dbConnection, commands)
    {
      versionInfo = DB2Provider.Instance.GetVersion((DB2Connection)dbConnection);
    }

    public override string CommandVerb
    {
      get { return "CALL"; }
    }

    protected override void VerifyAffectedRows(DbCommand command, int rowsAffected)
    {
      // Example: three commands that affect two rows raise a concurrency exception reporting 2 of
      // the expected 3.
      if (rowsAffected != commands.Count)
      {
        throw CreateConcurrencyException(rowsAffected, commands.Count);
      }
    }

    protected override CommandBuilder CreateBuilder()
    {
      return new Db2ParameterTypeMapper();
    }

    protected override LiteralFormatter CreateParameterFormatter()
    {
      return new Db2LiteralFormatter(versionInfo);
    }
  }
}
