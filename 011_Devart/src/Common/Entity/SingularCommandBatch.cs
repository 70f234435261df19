/*
 * This batch runs one modification command on its own. After the base class consumes the reader,
 * it confirms that exactly one row was deleted or modified. CreateStoreCommand builds the command
 * text together with a name-to-value parameter map. Which parameters are bound depends on two
 * checks on the update SQL generator, which must be an EntityUpdateSqlGenerator.
 */
#region Using Directives

using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

#endregion

namespace Devart.Common.Entity
{
  internal class SingularCommandBatch : SingularModificationCommandBatch
  {
    /// <summary>
    /// Kept because the base class does not expose the builder factory to CreateStoreCommand.
    /// </summary>
    private IRelationalCommandBuilderFactory commandBuilderFactory;

    public SingularCommandBatch(
        IRelationalCommandBuilderFactory commandBuilderFactory,
        ISqlGenerationHelper sqlGenerationHelper,
        IUpdateSqlGenerator updateSqlGenerator,
        IRelationalValueBufferFactoryFactory valueBufferFactoryFactory)
      : base(commandBuilderFactory, sqlGenerationHelper, updateSqlGenerator, valueBufferFactoryFactory)
    {
      this.commandBuilderFactory = commandBuilderFactory;
    }

    protected override void Consume(RelationalDataReader reader)
    {
      base.Consume(reader);
      this.CheckAffectedRows(reader);
    }

    protected override async Task ConsumeAsync(RelationalDataReader reader, CancellationToken cancellationToken = default(CancellationToken))
    {
      // The row count is checked only after the task completes, once the reader has been consumed.
      await base.ConsumeAsync(reader, cancellationToken);
      this.CheckAffectedRows(reader);
    }

    /// <summary>
    /// The check runs only when the batch holds exactly one command. It throws when that command
    /// deletes or modifies, reads no result set, and the provider reports any count other than 1,
    /// such as 0 when the row's original values no longer match.
    /// </summary>
    private void CheckAffectedRows(RelationalDataReader reader)
    {
      DbDataReader dataReader = reader.DbDataReader;
      if (this.ModificationCommands.Count == 1)
      {
        ModificationCommand command = this.ModificationCommands[0];
        if (this.CommandResultSet[0] == ResultSetMapping.NoResults && (command.EntityState == EntityState.Deleted || command.EntityState == EntityState.Modified) && dataReader.RecordsAffected != 1)
          this.ThrowAggregateUpdateConcurrencyException(1, 1, dataReader.RecordsAffected);
      }
    }

    public override bool AddCommand(ModificationCommand modificationCommand)
    {
      return base.AddCommand(modificationCommand);
    }

    /// <summary>
    /// The placeholder from GenerateParameterName is the name used in the SQL text, while
    /// ParameterName keys both the builder parameter and the value map. A duplicate parameter name
    /// makes Dictionary.Add throw.
    /// </summary>
    protected override RawSqlCommand CreateStoreCommand()
    {
      IRelationalCommandBuilder relCommandBuilder = RelationalCommandBuilderExtensions.Append(this.commandBuilderFactory.Create(), (object) this.GetCommandText());
      Dictionary<string, object> dictionary = new Dictionary<string, object>(this.GetParameterCount());
      for (int index1 = 0; index1 < this.ModificationCommands.Count; ++index1)
      {
        ModificationCommand modificationCommand = this.ModificationCommands[index1];
        for (int index2 = 0; index2 < modificationCommand.ColumnModifications.Count; ++index2)
        {
          ColumnModification columnModification = modificationCommand.ColumnModifications[index2];
          // A current value is bound only when the generator's IsDeleteColumn check accepts the
          // column.
          if (columnModification.UseCurrentValueParameter && this.SqlGenerator.IsDeleteColumn(columnModification))
          {
            string name = this.SqlGenerationHelper.GenerateParameterName(columnModification.ParameterName);
            RelationalCommandBuilderExtensions.AddParameter(relCommandBuilder, columnModification.ParameterName, name, columnModification.Property);
            dictionary.Add(columnModification.ParameterName, columnModification.Value);
          }
          // An original value, used for concurrency conditions, is bound only when
          // HasOriginalValue accepts the column. Its separate name keeps it from clashing with the
          // current-value parameter.
          if (columnModification.UseOriginalValueParameter && this.SqlGenerator.HasOriginalValue(columnModification))
          {
            string name = this.SqlGenerationHelper.GenerateParameterName(columnModification.OriginalParameterName);
            RelationalCommandBuilderExtensions.AddParameter(relCommandBuilder, columnModification.OriginalParameterName, name, columnModification.Property);
            dictionary.Add(columnModification.OriginalParameterName, columnModification.OriginalValue);
          }
        }
      }
      return new RawSqlCommand(relCommandBuilder.Build(), (IReadOnlyDictionary<string, object>) dictionary);
    }

    /// <summary>
    /// The cast throws InvalidCastException if the injected generator is not an
    /// EntityUpdateSqlGenerator.
    /// </summary>
    protected EntityUpdateSqlGenerator SqlGenerator
    {
      get
      {
        return (EntityUpdateSqlGenerator) this.UpdateSqlGenerator;
      }
    }
  }
}
