/*
 * The DB2 command batch of the command wrapper.
 */
using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal partial class Db2CommandWrapper
  {
    protected override CommandBatch CreateCommandBatch(BatchController controller)
    {
      return new Db2CommandBatch(controller);
    }
  }
}
