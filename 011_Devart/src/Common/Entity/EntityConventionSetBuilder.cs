/*
 * Swaps EF Core's foreign-key index convention for one that can skip creating indexes on foreign
 * keys, and gives derived provider builders a hook for adding more conventions. AddConventions
 * lets the relational base fill the set and then calls the virtual Process. Process builds a
 * single EntityForeignKeyIndexConvention and puts that one instance in place of
 * ForeignKeyIndexConvention in every event list it handles. Whether an index is made is read from
 * the provider registry each time CreateIndex runs.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace Devart.Common.Entity
{
  public class EntityConventionSetBuilder : RelationalConventionSetBuilder
  {
    public EntityConventionSetBuilder(RelationalConventionSetBuilderDependencies dependencies)
      : base(dependencies)
    {
    }

    public override ConventionSet AddConventions(ConventionSet conventionSet)
    {
      // The base must run first, because the replacements below look for the
      // ForeignKeyIndexConvention instances it registers; calling Process before it would find
      // nothing to replace.
      conventionSet = base.AddConventions(conventionSet);
      this.Process(conventionSet);
      return conventionSet;
    }

    protected virtual void Process(ConventionSet conventionSet)
    {
      // One shared instance goes into all ten lists. Every foreign-key, index, key, base-type and
      // model-built event therefore reaches the same object, as it does with the convention it
      // replaces.
      EntityForeignKeyIndexConvention keyIndexConvention = this.CreateEntityForeignKeyIndexConvention();
      this.ReplaceConvention<IForeignKeyAddedConvention, ForeignKeyIndexConvention>(conventionSet.ForeignKeyAddedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IForeignKeyRemovedConvention, ForeignKeyIndexConvention>(conventionSet.ForeignKeyRemovedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IForeignKeyUniquenessChangedConvention, ForeignKeyIndexConvention>(conventionSet.ForeignKeyUniquenessChangedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IIndexAddedConvention, ForeignKeyIndexConvention>(conventionSet.IndexAddedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IIndexRemovedConvention, ForeignKeyIndexConvention>(conventionSet.IndexRemovedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IIndexUniquenessChangedConvention, ForeignKeyIndexConvention>(conventionSet.IndexUniquenessChangedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IKeyAddedConvention, ForeignKeyIndexConvention>(conventionSet.KeyAddedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IKeyRemovedConvention, ForeignKeyIndexConvention>(conventionSet.KeyRemovedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IBaseTypeChangedConvention, ForeignKeyIndexConvention>(conventionSet.BaseEntityTypeChangedConventions, (ForeignKeyIndexConvention) keyIndexConvention);
      this.ReplaceConvention<IModelBuiltConvention, ForeignKeyIndexConvention>(conventionSet.ModelBuiltConventions, (ForeignKeyIndexConvention) keyIndexConvention);
    }

    /// <summary>
    /// Derived builders call this from Process. The added convention records maxLength on the model
    /// when the model is initialized, so relational naming can keep generated identifiers within
    /// that limit.
    /// </summary>
    protected void AddMaxIdentifierLengthConvention(ConventionSet conventionSet, int maxLength)
    {
      conventionSet.ModelInitializedConventions.Add((IModelInitializedConvention) new RelationalMaxIdentifierLengthConvention(maxLength));
    }

    /// <summary>
    /// This is internal virtual so that a derived builder in this assembly can supply another
    /// convention. The default passes in the model logger from the builder's dependencies.
    /// </summary>
    internal virtual EntityForeignKeyIndexConvention CreateEntityForeignKeyIndexConvention()
    {
      return new EntityForeignKeyIndexConvention(this.Dependencies.Logger);
    }

    internal ProviderVersionBase Storage
    {
      get
      {
        // The registered type mapper must be an EntityTypeMapper2; any other mapper makes this
        // cast throw InvalidCastException.
        return ((EntityTypeMapper2) this.Dependencies.TypeMapper).Storage;
      }
    }
  }

  internal class EntityForeignKeyIndexConvention : ForeignKeyIndexConvention
  {
    public EntityForeignKeyIndexConvention(IDiagnosticsLogger<DbLoggerCategory.Model> logger)
      : base(logger)
    {
    }

    protected override Index CreateIndex(IReadOnlyList<Property> properties, bool unique, InternalEntityTypeBuilder builder)
    {
      // The option is read on every call, so the registry setting decides the outcome for each
      // foreign key. When the option is off, no index is built and null is returned in its place.
      if (ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey().GetIndexCreation())
        return base.CreateIndex(properties, unique, builder);
      return (Index) null;
    }
  }
}
