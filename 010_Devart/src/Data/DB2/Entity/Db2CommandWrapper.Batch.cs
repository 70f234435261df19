/*
 * The DB2 executor of batched statements for the command wrapper.
 */
using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal partial class Db2CommandWrapper
  {
    protected override BatchCommandExecutor CreateBatchExecutor(DbConnectionBase connection, List<BatchCommand> commands)
    {
      return new DB2CallBatchExecutor(connection, commands);
    }
  }
}
