/*
 * Base for a provider's Entity Framework Core modification batch factory. The constructor rejects
 * any null service, then stores them all for derived classes. Each Create call picks a batch size
 * and a row-count flag. A derived class supplies its options extension and builds the
 * multi-command batch. The base itself builds a SingularCommandBatch whenever the chosen size is 1
 * or less.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace Devart.Common.Entity
{
  internal abstract class ModificationBatchFactoryBase : IModificationCommandBatchFactory
  {
    /// <summary>
    /// Protected so that a derived class can pass these services into the batch it builds in
    /// CreateBatch.
    /// </summary>
    protected IRelationalCommandBuilderFactory commandBuilderFactory;
    protected ISqlGenerationHelper sqlGenerationHelper;
    protected IUpdateSqlGenerator updateSqlGenerator;
    protected IRelationalValueBufferFactoryFactory valueBufferFactoryFactory;
    protected IDbContextOptions options;

    /// <summary>Hook for returning the RelationalOptionsExtension instance from the derived class.</summary>
    /// <returns>RelationalOptionsExtension instance with provider specific options.</returns>
    protected abstract RelationalOptionsExtension GetOptionsExtension();

    /// <summary>Hook for returning the batched ModificationCommandBatch instance from the derived class.</summary>
    /// <returns>ModificationCommandBatch instance.</returns>
    protected abstract ModificationCommandBatch CreateBatch(int maxBatchSize, bool checkRowCount);

    public ModificationBatchFactoryBase(IRelationalCommandBuilderFactory commandBuilderFactory, ISqlGenerationHelper sqlGenerationHelper, IUpdateSqlGenerator updateSqlGenerator, IRelationalValueBufferFactoryFactory valueBufferFactoryFactory, IDbContextOptions options)
    {
      ArgumentValidator.ThrowIfNull((object) commandBuilderFactory, "commandBuilderFactory");
      ArgumentValidator.ThrowIfNull((object) sqlGenerationHelper, "sqlGenerator");
      ArgumentValidator.ThrowIfNull((object) updateSqlGenerator, "updateSqlGenerator");
      ArgumentValidator.ThrowIfNull((object) valueBufferFactoryFactory, "valueBufferFactoryFactory");
      ArgumentValidator.ThrowIfNull((object) options, "options");
      this.commandBuilderFactory = commandBuilderFactory;
      this.sqlGenerationHelper = sqlGenerationHelper;
      this.updateSqlGenerator = updateSqlGenerator;
      this.valueBufferFactoryFactory = valueBufferFactoryFactory;
      this.options = options;
    }

    public ModificationCommandBatch Create()
    {
      RelationalOptionsExtension extension = this.GetOptionsExtension();
      // Starts at one command per batch; only an explicit MaxBatchSize or enabled extra insert
      // options from the registry change it.
      int maxBatchSize = 1;
      // An explicit MaxBatchSize on the extension wins over the registry. For example,
      // MaxBatchSize 50 gives 50 even when the registry's batch options are enabled with another
      // size. A null extension or an unset size falls through to the registry check.
      if (extension != null && extension.MaxBatchSize.HasValue)
        maxBatchSize = extension.MaxBatchSize.Value;
      else if (ProviderRegistry.GetInsertOptions().GetExtraOptions().Enabled)
        maxBatchSize = ProviderRegistry.GetInsertOptions().GetExtraOptions().BatchSize;
      // The row-count flag always comes from the registry options, whichever source set the size.
      bool checkRowCount = ProviderRegistry.GetInsertOptions().GetExtraOptions().ConcurrencyCheck;
      // A size of 1 or less, including zero or a negative configured value, gives a
      // SingularCommandBatch, which receives neither a size nor the row-count flag.
      return maxBatchSize > 1 ? this.CreateBatch(maxBatchSize, checkRowCount) : new SingularCommandBatch(this.commandBuilderFactory, this.sqlGenerationHelper, this.updateSqlGenerator, this.valueBufferFactoryFactory);
    }
  }
}
