/*
 * DB2 form of the modification batch factory. It finds the DB2 options extension among the context
 * options and builds a DB2 modification batch whenever the base picks a size above 1.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class DB2ModificationBatchFactory : global::Devart.Common.Entity.ModificationBatchFactoryBase
  {
    public DB2ModificationBatchFactory(IRelationalCommandBuilderFactory commandBuilderFactory, ISqlGenerationHelper sqlGenerationHelper, IUpdateSqlGenerator updateSqlGenerator, IRelationalValueBufferFactoryFactory valueBufferFactoryFactory, IDbContextOptions options) : base(commandBuilderFactory, sqlGenerationHelper, updateSqlGenerator, valueBufferFactoryFactory, options)
    {
    }

    protected override RelationalOptionsExtension GetOptionsExtension()
    {
      // Takes the first DB2 extension found, or null if none is registered. On null, the base uses
      // the registry's insert options or falls back to a size of 1.
      return this.options.Extensions.OfType<DB2OptionsExtension>().FirstOrDefault<DB2OptionsExtension>();
    }

    protected override ModificationCommandBatch CreateBatch(int maxBatchSize, bool checkRowCount)
    {
      return new DB2ModificationCommandBatch(this.commandBuilderFactory, this.sqlGenerationHelper, this.updateSqlGenerator, this.valueBufferFactoryFactory, maxBatchSize, checkRowCount);
    }
  }
}
