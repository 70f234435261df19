/*
 * Plugs DB2CallBatchExecutor into CommandBatch, so every group it runs, immediately or in the
 * background, executes through that executor on the given connection.
 */
using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2CommandBatch : CommandBatch
  {
    public Db2CommandBatch(BatchController controller)
      : base(controller)
    {
    }

    protected override BatchCommandExecutor CreateBatch(DbConnectionBase connection, List<BatchCommand> commands)
    {
      return new DB2CallBatchExecutor(connection, commands);
    }
  }
}
