/*
 * Specializes the modification batch for DB2 stored procedure calls, supplying the DB2 parameter
 * collector and formatter. Function commands are emitted as CALL followed by the name and
 * arguments. The row-count check expects one affected row per command.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;

using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2StoredProcedureBatch : ModificationCommandBatch
  {
    private const string COMMAND_KEYWORD = "CALL";
    /// <summary>
    /// Looked up from the shared server version cache for this connection, after the base
    /// constructor has finished.
    /// </summary>
    private Db2ServerVersion serverVersion;

    public DB2StoredProcedureBatch(DbConnectionBase connection, List<BatchCommand> commands) : base(connection, commands) {
      serverVersion = Db2ServerVersionCache.Instance.GetServerVersion((DB2Connection)connection);
    }

    #region Overrides

    public override string GetCommandKeyword() {
      return COMMAND_KEYWORD;
    }

    /// <summary>
    /// Throws an optimistic concurrency exception when the executed row count differs from the
    /// number of commands; for example, three commands affecting two rows report 2 of the expected
    /// 3.
    /// </summary>
    protected override void VerifyRowCount(DbCommand command, int expectedRowsAffected) {
      if (expectedRowsAffected != commands.Count) {
        throw CreateConcurrencyException(expectedRowsAffected, commands.Count);
      }
    }

    protected override DialectSettings CreateParameterCollector() {
      return new DB2ParameterCollector();
    }

    protected override ParameterFormatter CreateParameterFormatter() { return new DB2ParameterFormatter(serverVersion); }
    #endregion
  }
}
