/*
 * Two hooks shape multi-command SQL batches, and after execution the batch checks that the
 * expected number of rows changed. CanAddCommand decides membership from MaxBatchSize and from
 * whether any command must read values back. When the cached text is rebuilt, AppendHeader and
 * AppendFooter add to it, but only when the batch holds more than one command. After the base
 * class consumes the reader, both the sync and async paths run the same row-count check, which is
 * controlled by CheckRowCount.
 */
#region Using Directives

using System;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

#endregion

namespace Devart.Common.Entity
{
  internal abstract class AffectedCountCommandBatch : AffectedCountModificationCommandBatch
  {
    private int maxBatchSize;
    private bool checkRowCount;

    public AffectedCountCommandBatch(
      IRelationalCommandBuilderFactory commandBuilderFactory,
      ISqlGenerationHelper sqlGenerationHelper,
      IUpdateSqlGenerator updateSqlGenerator,
      IRelationalValueBufferFactoryFactory valueBufferFactoryFactory,
      int maxBatchSize,
      bool checkRowCount)
      : base(commandBuilderFactory, sqlGenerationHelper, updateSqlGenerator, valueBufferFactoryFactory)
    {
      this.MaxBatchSize = maxBatchSize;
      this.CheckRowCount = checkRowCount;
    }

    /// <summary>
    /// The first command is always accepted, so a batch is never left empty. A command that needs
    /// results propagated is refused by a non-empty batch, and nothing joins a batch that already
    /// holds one, so such a command always runs alone.
    /// </summary>
    protected override bool CanAddCommand(ModificationCommand modificationCommand)
    {
      if (this.ModificationCommands.Count == 0)
        return true;
      if (this.ModificationCommands.Count >= this.MaxBatchSize)
        return false;
      if (modificationCommand.RequiresResultPropagation)
        return false;
      return !this.ModificationCommands.Any<ModificationCommand>((Func<ModificationCommand, bool>) (mc => mc.RequiresResultPropagation));
    }

    /// <summary>
    /// Returning true means the command text never limits membership, so MaxBatchSize in
    /// CanAddCommand is the only size limit.
    /// </summary>
    protected override bool IsCommandTextValid()
    {
      return true;
    }

    protected override void UpdateCachedCommandText(int commandPosition)
    {
      base.UpdateCachedCommandText(commandPosition);
      // A single command is sent without header or footer. Both hooks are empty here, so
      // subclasses supply any wrapping.
      if (this.ModificationCommands.Count <= 1)
        return;
      this.AppendHeader(this.CachedCommandText);
      this.AppendFooter(this.CachedCommandText);
    }

    protected override void Consume(RelationalDataReader reader)
    {
      base.Consume(reader);
      this.CheckAffectedRows(reader);
    }

    protected override async Task ConsumeAsync(RelationalDataReader reader, CancellationToken cancellationToken = default(CancellationToken))
    {
      // The check runs once the consume has completed.
      await base.ConsumeAsync(reader, cancellationToken).ConfigureAwait(false);
      this.CheckAffectedRows(reader);
    }

    /// <summary>
    /// The check applies only when no command reads a result set and at least one command deletes
    /// or modifies rows. For example, three commands that change only two rows give RecordsAffected
    /// 2, which is not 3, so a concurrency exception is raised with 3 expected and 2 found.
    /// </summary>
    private void CheckAffectedRows(RelationalDataReader reader)
    {
      DbDataReader dataReader = reader.DbDataReader;
      if (!this.CheckRowCount)
        return;
      if (!this.CommandResultSet.All<ResultSetMapping>((Func<ResultSetMapping, bool>) (crs => crs == ResultSetMapping.NoResults)))
        return;
      if (!this.ModificationCommands.Any<ModificationCommand>((Func<ModificationCommand, bool>) (mc => mc.EntityState == EntityState.Deleted || mc.EntityState == EntityState.Modified)))
        return;
      int count = this.ModificationCommands.Count;
      if (dataReader.RecordsAffected != count)
        this.ThrowAggregateUpdateConcurrencyException(this.ModificationCommands.Count, count, dataReader.RecordsAffected);
    }

    protected virtual void AppendHeader(StringBuilder commandText)
    {
    }

    protected virtual void AppendFooter(StringBuilder commandText)
    {
    }

    protected int MaxBatchSize
    {
      get
      {
        return this.maxBatchSize;
      }
      private set
      {
        this.maxBatchSize = value;
      }
    }

    protected bool CheckRowCount
    {
      get
      {
        return this.checkRowCount;
      }
      private set
      {
        this.checkRowCount = value;
      }
    }
  }
}
