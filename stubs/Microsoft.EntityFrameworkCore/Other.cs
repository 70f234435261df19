/* Stand-in for the rest of the EF Core 2.2 API the DB2 provider uses: model source and validator,
   conventions, value generation, diagnostics loggers, scaffolding metadata and design-time services. Only
   what the DB2 provider calls and overrides; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.EntityFrameworkCore.Metadata.Conventions.Internal;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Microsoft.EntityFrameworkCore.Metadata.Conventions
{
  public interface IIndexAddedConvention { }
  public interface IForeignKeyAddedConvention { }
  public interface IModelBuiltConvention { }
  public interface IModelInitializedConvention { }
  public interface IForeignKeyRemovedConvention { }
  public interface IForeignKeyUniquenessChangedConvention { }
  public interface IIndexRemovedConvention { }
  public interface IIndexUniquenessChangedConvention { }
  public interface IKeyAddedConvention { }
  public interface IKeyRemovedConvention { }
  public interface IBaseTypeChangedConvention { }

  public class ConventionSet
  {
    public virtual IList<IForeignKeyAddedConvention> ForeignKeyAddedConventions { get; } = new List<IForeignKeyAddedConvention>();
    public virtual IList<IIndexAddedConvention> IndexAddedConventions { get; } = new List<IIndexAddedConvention>();
    public virtual IList<IModelBuiltConvention> ModelBuiltConventions { get; } = new List<IModelBuiltConvention>();
    public virtual IList<IModelInitializedConvention> ModelInitializedConventions { get; } = new List<IModelInitializedConvention>();
    public virtual IList<IForeignKeyRemovedConvention> ForeignKeyRemovedConventions { get; } = new List<IForeignKeyRemovedConvention>();
    public virtual IList<IForeignKeyUniquenessChangedConvention> ForeignKeyUniquenessChangedConventions { get; } = new List<IForeignKeyUniquenessChangedConvention>();
    public virtual IList<IIndexRemovedConvention> IndexRemovedConventions { get; } = new List<IIndexRemovedConvention>();
    public virtual IList<IIndexUniquenessChangedConvention> IndexUniquenessChangedConventions { get; } = new List<IIndexUniquenessChangedConvention>();
    public virtual IList<IKeyAddedConvention> KeyAddedConventions { get; } = new List<IKeyAddedConvention>();
    public virtual IList<IKeyRemovedConvention> KeyRemovedConventions { get; } = new List<IKeyRemovedConvention>();
    public virtual IList<IBaseTypeChangedConvention> BaseEntityTypeChangedConventions { get; } = new List<IBaseTypeChangedConvention>();
  }
}

namespace Microsoft.EntityFrameworkCore.Metadata.Conventions.Internal
{
  public interface IConventionSetBuilder
  {
    ConventionSet AddConventions(ConventionSet conventionSet);
  }

  public sealed class RelationalConventionSetBuilderDependencies
  {
    public RelationalConventionSetBuilderDependencies(Storage.IRelationalTypeMapper typeMapper, Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Model> logger)
    {
      TypeMapper = typeMapper;
      Logger = logger;
    }

    public Storage.IRelationalTypeMapper TypeMapper { get; }
    public Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Model> Logger { get; }
  }

  public abstract class RelationalConventionSetBuilder : IConventionSetBuilder
  {
    protected RelationalConventionSetBuilder(RelationalConventionSetBuilderDependencies dependencies)
    {
      Dependencies = dependencies;
    }

    protected virtual RelationalConventionSetBuilderDependencies Dependencies { get; }

    /* The set starts with the core foreign key index convention, one instance in each list it
       listens to, as the core convention set builder puts it there. */
    public virtual ConventionSet AddConventions(ConventionSet conventionSet)
    {
      var foreignKeyIndexConvention = new ForeignKeyIndexConvention(Dependencies.Logger);
      conventionSet.ForeignKeyAddedConventions.Add(foreignKeyIndexConvention);
      conventionSet.ForeignKeyRemovedConventions.Add(foreignKeyIndexConvention);
      conventionSet.ForeignKeyUniquenessChangedConventions.Add(foreignKeyIndexConvention);
      conventionSet.IndexAddedConventions.Add(foreignKeyIndexConvention);
      conventionSet.IndexRemovedConventions.Add(foreignKeyIndexConvention);
      conventionSet.IndexUniquenessChangedConventions.Add(foreignKeyIndexConvention);
      conventionSet.KeyAddedConventions.Add(foreignKeyIndexConvention);
      conventionSet.KeyRemovedConventions.Add(foreignKeyIndexConvention);
      conventionSet.BaseEntityTypeChangedConventions.Add(foreignKeyIndexConvention);
      conventionSet.ModelBuiltConventions.Add(foreignKeyIndexConvention);
      return conventionSet;
    }

    /* Puts the new convention in the place of the list's convention of its type. */
    protected virtual void ReplaceConvention<T1, T2>(IList<T1> conventionsList, T2 newConvention) where T2 : T1
    {
      var oldConvention = conventionsList.OfType<T2>().FirstOrDefault();
      if (oldConvention == null)
        return;
      var index = conventionsList.IndexOf(oldConvention);
      conventionsList.RemoveAt(index);
      conventionsList.Insert(index, newConvention);
    }
  }

  /* Cuts names longer than the maximum identifier length. */
  public class RelationalMaxIdentifierLengthConvention : IModelBuiltConvention, IModelInitializedConvention
  {
    /// <summary>
    /// In this stub the convention only stores the length and shortens no name. EF Core's
    /// convention truncates over-long table, column, key and index names when the model is built.
    /// </summary>
    public RelationalMaxIdentifierLengthConvention(int maxIdentifierLength)
    {
      MaxIdentifierLength = maxIdentifierLength;
    }

    public virtual int MaxIdentifierLength { get; }
  }

  /* Adds an index over the properties of each foreign key that no key or index covers yet. */
  public class ForeignKeyIndexConvention : IForeignKeyAddedConvention, IForeignKeyRemovedConvention, IForeignKeyUniquenessChangedConvention,
    IIndexAddedConvention, IIndexRemovedConvention, IIndexUniquenessChangedConvention, IKeyAddedConvention, IKeyRemovedConvention,
    IBaseTypeChangedConvention, IModelBuiltConvention
  {
    public ForeignKeyIndexConvention()
    {
    }

    public ForeignKeyIndexConvention(Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Model> logger)
    {
      Logger = logger;
    }

    protected virtual Diagnostics.IDiagnosticsLogger<DbLoggerCategory.Model> Logger { get; }

    /// <summary>
    /// Only the foreign-key-added handler exists here, so removing a key or index, or any other
    /// event the class lists, triggers nothing. In EF Core the convention reacts to each of those
    /// events.
    /// </summary>
    public virtual InternalRelationshipBuilder Apply(InternalRelationshipBuilder relationshipBuilder)
    {
      var foreignKey = relationshipBuilder.Metadata;
      var entityType = foreignKey.DeclaringEntityType;
      if (!entityType.GetIndexes().Any(i => i.Properties.Take(foreignKey.Properties.Count).SequenceEqual(foreignKey.Properties))
        && !entityType.GetKeys().Any(k => k.Properties.Take(foreignKey.Properties.Count).SequenceEqual(foreignKey.Properties)))
        CreateIndex(foreignKey.Properties, foreignKey.IsUnique, new InternalEntityTypeBuilder(entityType));
      return relationshipBuilder;
    }

    protected virtual Index CreateIndex(IReadOnlyList<Property> properties, bool unique, InternalEntityTypeBuilder entityTypeBuilder)
    {
      var index = entityTypeBuilder.Metadata.AddIndex(properties);
      index.IsUnique = unique;
      return index;
    }
  }
}

namespace Microsoft.EntityFrameworkCore.Infrastructure
{
  public interface IModelSource
  {
    IModel GetModel(DbContext context, IConventionSetBuilder conventionSetBuilder, IModelValidator validator);
  }

  public sealed class ModelSourceDependencies
  {
    public ModelSourceDependencies() { }
  }

  /// <summary>
  /// GetModel here ignores the context, the convention set builder and the validator, and returns a
  /// new empty Model on every call. EF Core instead caches one model per context type, built by
  /// running the conventions, OnModelCreating and validation.
  /// </summary>
  public abstract class ModelSource : IModelSource
  {
    protected ModelSource(ModelSourceDependencies dependencies)
    {
      Dependencies = dependencies;
    }

    protected virtual ModelSourceDependencies Dependencies { get; }

    /* The model the context builds, once per context type. */
    public virtual IModel GetModel(DbContext context, IConventionSetBuilder conventionSetBuilder, IModelValidator validator) => new Model();
  }

  public interface IModelValidator
  {
    void Validate(IModel model);
  }

  public sealed class ModelValidatorDependencies
  {
    public ModelValidatorDependencies() { }
  }

  public sealed class RelationalModelValidatorDependencies
  {
    public RelationalModelValidatorDependencies(Storage.IRelationalTypeMapper typeMapper)
    {
      TypeMapper = typeMapper;
    }

    public Storage.IRelationalTypeMapper TypeMapper { get; }
  }

  public class ModelValidator : IModelValidator
  {
    public ModelValidator(ModelValidatorDependencies dependencies) { }
    /// <summary>
    /// Validation is empty in this stub, so no model is ever rejected. EF Core's validator checks
    /// the model and throws on invalid configurations.
    /// </summary>
    public virtual void Validate(IModel model) { }
  }

  public class RelationalModelValidator : ModelValidator
  {
    public RelationalModelValidator(ModelValidatorDependencies dependencies, RelationalModelValidatorDependencies relationalDependencies)
      : base(dependencies)
    {
      RelationalDependencies = relationalDependencies;
    }

    protected virtual RelationalModelValidatorDependencies RelationalDependencies { get; }
  }

  public class RelationalAnnotationProvider : IRelationalAnnotationProvider
  {
    public virtual IRelationalModelAnnotations For(IModel model) => model.Relational();
    public virtual IRelationalEntityTypeAnnotations For(IEntityType entityType) => entityType.Relational();
    public virtual IRelationalPropertyAnnotations For(IProperty property) => property.Relational();
    public virtual IRelationalKeyAnnotations For(IKey key) => key.Relational();
    public virtual IRelationalIndexAnnotations For(IIndex index) => index.Relational();
    public virtual IRelationalForeignKeyAnnotations For(IForeignKey foreignKey) => foreignKey.Relational();
  }
}

namespace Microsoft.EntityFrameworkCore.ValueGeneration
{
  public abstract class ValueGenerator
  {
    public abstract bool GeneratesTemporaryValues { get; }
    protected abstract object NextValue();
    public virtual object Next() => NextValue();
  }

  public class TemporaryNumberValueGenerator : ValueGenerator
  {
    private long current = long.MinValue + 1000;
    public override bool GeneratesTemporaryValues => true;
    /// <summary>
    /// Returns a boxed long for int and short properties too, unlike EF Core, whose temporary
    /// number generators return a value of the property's own type.
    /// </summary>
    protected override object NextValue() => System.Threading.Interlocked.Increment(ref current);
  }

  public class SequentialGuidValueGenerator : ValueGenerator
  {
    public override bool GeneratesTemporaryValues => false;
    /// <summary>
    /// Gives random GUIDs from Guid.NewGuid here, unlike EF Core's generator of this name, which
    /// orders its GUIDs by a time stamp.
    /// </summary>
    protected override object NextValue() => Guid.NewGuid();
  }

  public interface IValueGeneratorSelector
  {
    ValueGenerator Select(IProperty property, IEntityType entityType);
  }

  public interface IValueGeneratorCache
  {
    ValueGenerator GetOrAdd(IProperty property, IEntityType entityType, Func<IProperty, IEntityType, ValueGenerator> factory);
  }

  public sealed class ValueGeneratorCacheDependencies
  {
    public ValueGeneratorCacheDependencies() { }
  }

  public class ValueGeneratorCache : IValueGeneratorCache
  {
    private readonly System.Collections.Concurrent.ConcurrentDictionary<(IProperty, IEntityType), ValueGenerator> cache = new System.Collections.Concurrent.ConcurrentDictionary<(IProperty, IEntityType), ValueGenerator>();

    public ValueGeneratorCache(ValueGeneratorCacheDependencies dependencies) { }

    public virtual ValueGenerator GetOrAdd(IProperty property, IEntityType entityType, Func<IProperty, IEntityType, ValueGenerator> factory) =>
      cache.GetOrAdd((property, entityType), k => factory(k.Item1, k.Item2));
  }

  public sealed class ValueGeneratorSelectorDependencies
  {
    public ValueGeneratorSelectorDependencies(IValueGeneratorCache cache)
    {
      Cache = cache;
    }

    public IValueGeneratorCache Cache { get; }
  }

  public class ValueGeneratorSelector : IValueGeneratorSelector
  {
    public ValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies)
    {
      Cache = dependencies.Cache;
    }

    public virtual IValueGeneratorCache Cache { get; }
    public virtual ValueGenerator Select(IProperty property, IEntityType entityType) => Cache.GetOrAdd(property, entityType, Create);

    public virtual ValueGenerator Create(IProperty property, IEntityType entityType)
    {
      var type = Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType;
      if (type == typeof(Guid))
        return new SequentialGuidValueGenerator();
      if (type == typeof(int) || type == typeof(long) || type == typeof(short))
        return new TemporaryNumberValueGenerator();
      // Only Guid, int, long and short get a generator here. EF Core's selector also serves other
      // types, such as string and byte arrays.
      throw new NotSupportedException("No value generator for " + type.Name + ".");
    }
  }

  public class RelationalValueGeneratorSelector : ValueGeneratorSelector
  {
    public RelationalValueGeneratorSelector(ValueGeneratorSelectorDependencies dependencies) : base(dependencies) { }
  }
}

namespace Microsoft.EntityFrameworkCore.Diagnostics
{
  public interface IDiagnosticsLogger<TLoggerCategory>
  {
    ILogger Logger { get; }
  }

  public class DiagnosticsLogger<TLoggerCategory> : IDiagnosticsLogger<TLoggerCategory>
  {
    public DiagnosticsLogger(ILoggerFactory loggerFactory)
    {
      // The category name here is the type's full name with the nested-type '+', such as
      // Microsoft.EntityFrameworkCore.DbLoggerCategory+Model. EF Core names that category
      // Microsoft.EntityFrameworkCore.Model.
      Logger = loggerFactory.CreateLogger(typeof(TLoggerCategory).FullName);
    }

    public virtual ILogger Logger { get; }
  }
}

namespace Microsoft.EntityFrameworkCore.Scaffolding.Metadata
{
  public class DatabaseModel : Annotatable
  {
    public virtual string DatabaseName { get; set; }
    public virtual string DefaultSchema { get; set; }
    public virtual IList<DatabaseTable> Tables { get; } = new List<DatabaseTable>();
    public virtual IList<DatabaseSequence> Sequences { get; } = new List<DatabaseSequence>();
  }

  public class DatabaseTable : Annotatable
  {
    public virtual DatabaseModel Database { get; set; }
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual DatabasePrimaryKey PrimaryKey { get; set; }
    public virtual IList<DatabaseColumn> Columns { get; } = new List<DatabaseColumn>();
    public virtual IList<DatabaseUniqueConstraint> UniqueConstraints { get; } = new List<DatabaseUniqueConstraint>();
    public virtual IList<DatabaseIndex> Indexes { get; } = new List<DatabaseIndex>();
    public virtual IList<DatabaseForeignKey> ForeignKeys { get; } = new List<DatabaseForeignKey>();
  }

  public class DatabaseColumn : Annotatable
  {
    public virtual DatabaseTable Table { get; set; }
    public virtual string Name { get; set; }
    public virtual bool IsNullable { get; set; }
    public virtual string StoreType { get; set; }
    public virtual string DefaultValueSql { get; set; }
    public virtual string ComputedColumnSql { get; set; }
    public virtual ValueGenerated? ValueGenerated { get; set; }
  }

  public class DatabasePrimaryKey : Annotatable
  {
    public virtual DatabaseTable Table { get; set; }
    public virtual string Name { get; set; }
    public virtual IList<DatabaseColumn> Columns { get; } = new List<DatabaseColumn>();
  }

  public class DatabaseUniqueConstraint : Annotatable
  {
    public virtual DatabaseTable Table { get; set; }
    public virtual string Name { get; set; }
    public virtual IList<DatabaseColumn> Columns { get; } = new List<DatabaseColumn>();
  }

  public class DatabaseIndex : Annotatable
  {
    public virtual DatabaseTable Table { get; set; }
    public virtual string Name { get; set; }
    public virtual bool IsUnique { get; set; }
    public virtual string Filter { get; set; }
    public virtual IList<DatabaseColumn> Columns { get; } = new List<DatabaseColumn>();
  }

  public class DatabaseForeignKey : Annotatable
  {
    public virtual DatabaseTable Table { get; set; }
    public virtual DatabaseTable PrincipalTable { get; set; }
    public virtual string Name { get; set; }
    public virtual Migrations.ReferentialAction? OnDelete { get; set; }
    public virtual IList<DatabaseColumn> Columns { get; } = new List<DatabaseColumn>();
    public virtual IList<DatabaseColumn> PrincipalColumns { get; } = new List<DatabaseColumn>();
  }

  public class DatabaseSequence : Annotatable
  {
    public virtual DatabaseModel Database { get; set; }
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
  }
}

namespace Microsoft.EntityFrameworkCore.Scaffolding
{
  public interface IDatabaseModelFactory
  {
    Metadata.DatabaseModel Create(string connectionString, IEnumerable<string> tables, IEnumerable<string> schemas);
    Metadata.DatabaseModel Create(DbConnection connection, IEnumerable<string> tables, IEnumerable<string> schemas);
  }

  public interface IScaffoldingProviderCodeGenerator
  {
    string GenerateUseProvider(string connectionString, string language);
  }
}

namespace Microsoft.EntityFrameworkCore.Scaffolding.Internal
{
  /* The tables and schemas asked for; each selection notes whether a table matched it. */
  public class TableSelectionSet
  {
    public TableSelectionSet(IEnumerable<string> tables, IEnumerable<string> schemas)
    {
      Tables = tables.Select(t => new Selection(t)).ToList();
      Schemas = schemas.Select(s => new Selection(s)).ToList();
    }

    public virtual IReadOnlyList<Selection> Tables { get; }
    public virtual IReadOnlyList<Selection> Schemas { get; }

    public class Selection
    {
      public Selection(string text)
      {
        Text = text;
      }

      public virtual string Text { get; }
      public virtual bool IsMatched { get; set; }
    }
  }
}

namespace Microsoft.EntityFrameworkCore.Design
{
  public interface IDesignTimeServices
  {
    void ConfigureDesignTimeServices(IServiceCollection serviceCollection);
  }

  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class DesignTimeProviderServicesAttribute : Attribute
  {
    public DesignTimeProviderServicesAttribute(string typeName)
    {
      TypeName = typeName;
    }

    public string TypeName { get; }
  }
}
