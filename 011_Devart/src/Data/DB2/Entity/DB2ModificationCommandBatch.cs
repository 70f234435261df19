/*
 * DB2 batch that adds nothing of its own. It passes the services, the maximum batch size and the
 * row-count flag chosen by the factory straight to AffectedCountCommandBatch.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2ModificationCommandBatch : global::Devart.Common.Entity.AffectedCountCommandBatch
  {
    public DB2ModificationCommandBatch(IRelationalCommandBuilderFactory commandBuilderFactory, ISqlGenerationHelper sqlGenerationHelper, IUpdateSqlGenerator updateSqlGenerator, IRelationalValueBufferFactoryFactory valueBufferFactoryFactory, int maxBatchSize, bool checkRowCount) : base(commandBuilderFactory, sqlGenerationHelper, updateSqlGenerator, valueBufferFactoryFactory, maxBatchSize, checkRowCount)
    {
    }
  }
}
