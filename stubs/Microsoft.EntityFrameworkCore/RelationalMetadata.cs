/* Stand-in for EF Core 2.2 relational metadata: the relational annotation views over the model
   ("Relational:*" annotations), sequences, the builder annotations and the fluent builders that the DB2
   provider's ForDB2* extensions take. Only what the DB2 provider calls; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace Microsoft.EntityFrameworkCore.Metadata
{
  public static class RelationalAnnotationNames
  {
    public const string Prefix = "Relational:";
    public const string ColumnName = Prefix + "ColumnName";
    public const string ColumnType = Prefix + "ColumnType";
    public const string DefaultValueSql = Prefix + "DefaultValueSql";
    public const string ComputedColumnSql = Prefix + "ComputedColumnSql";
    public const string DefaultValue = Prefix + "DefaultValue";
    public const string TableName = Prefix + "TableName";
    public const string Schema = Prefix + "Schema";
    public const string DefaultSchema = Prefix + "DefaultSchema";
    public const string Name = Prefix + "Name";
    public const string SequencePrefix = Prefix + "Sequence:";
    public const string Filter = Prefix + "Filter";
  }

  public interface IRelationalModelAnnotations
  {
    string DefaultSchema { get; }
    IReadOnlyList<ISequence> Sequences { get; }
    ISequence FindSequence(string name, string schema = null);
  }

  public interface IRelationalEntityTypeAnnotations
  {
    string TableName { get; }
    string Schema { get; }
  }

  public interface IRelationalPropertyAnnotations
  {
    string ColumnName { get; }
    string ColumnType { get; }
    string DefaultValueSql { get; }
    string ComputedColumnSql { get; }
    object DefaultValue { get; }
  }

  public interface IRelationalKeyAnnotations
  {
    string Name { get; }
  }

  public interface IRelationalIndexAnnotations
  {
    string Name { get; }
    string Filter { get; }
  }

  public interface IRelationalForeignKeyAnnotations
  {
    string Name { get; }
  }

  public interface IRelationalAnnotationProvider
  {
    IRelationalModelAnnotations For(IModel model);
    IRelationalEntityTypeAnnotations For(IEntityType entityType);
    IRelationalPropertyAnnotations For(IProperty property);
    IRelationalKeyAnnotations For(IKey key);
    IRelationalIndexAnnotations For(IIndex index);
    IRelationalForeignKeyAnnotations For(IForeignKey foreignKey);
  }

  /* Reads and writes the "Relational:*" annotations of one metadata item. */
  public class RelationalAnnotations
  {
    public RelationalAnnotations(IAnnotatable metadata)
    {
      Metadata = metadata;
    }

    public virtual IAnnotatable Metadata { get; }

    public virtual bool SetAnnotation(string annotation, object value)
    {
      var mutable = Metadata as IMutableAnnotatable;
      if (mutable == null)
        throw new InvalidOperationException("The metadata item is read-only.");
      mutable[annotation] = value;
      return true;
    }
  }

  public class Sequence : ISequence
  {
    private readonly IMutableAnnotatable model;
    private readonly string annotationName;

    public Sequence(IMutableAnnotatable model, string name, string schema)
    {
      this.model = model;
      Name = name;
      Schema = schema;
      annotationName = RelationalAnnotationNames.SequencePrefix + schema + "." + name;
    }

    public virtual string Name { get; }
    public virtual string Schema { get; }
    public virtual long StartValue { get; set; } = 1;
    public virtual int IncrementBy { get; set; } = 1;
    public virtual long? MinValue { get; set; }
    public virtual long? MaxValue { get; set; }
    public virtual Type ClrType { get; set; } = typeof(long);
    public virtual bool IsCyclic { get; set; }
  }

  public class RelationalModelAnnotations : RelationalAnnotations, IRelationalModelAnnotations
  {
    public RelationalModelAnnotations(IModel model) : base(model)
    {
    }

    protected virtual IModel Model => (IModel)Metadata;

    public virtual string DefaultSchema
    {
      get => (string)Metadata[RelationalAnnotationNames.DefaultSchema];
      set => SetAnnotation(RelationalAnnotationNames.DefaultSchema, value);
    }

    /* Sequences are kept as annotations of the model whose name starts with the sequence prefix. */
    public virtual IReadOnlyList<ISequence> Sequences =>
      Metadata.GetAnnotations().Where(a => a.Name.StartsWith(RelationalAnnotationNames.SequencePrefix, StringComparison.Ordinal)).Select(a => (ISequence)a.Value).ToList();

    public virtual ISequence FindSequence(string name, string schema = null) =>
      (ISequence)Metadata[RelationalAnnotationNames.SequencePrefix + schema + "." + name];

    public virtual Sequence GetOrAddSequence(string name, string schema = null)
    {
      var s = FindSequence(name, schema) as Sequence;
      if (s != null)
        return s;
      s = new Sequence((IMutableAnnotatable)Metadata, name, schema);
      SetAnnotation(RelationalAnnotationNames.SequencePrefix + schema + "." + name, s);
      return s;
    }
  }

  public class RelationalEntityTypeAnnotations : RelationalAnnotations, IRelationalEntityTypeAnnotations
  {
    public RelationalEntityTypeAnnotations(IEntityType entityType) : base(entityType)
    {
    }

    protected virtual IEntityType EntityType => (IEntityType)Metadata;

    /* Without an explicit name the table is named after the entity type's short name. */
    public virtual string TableName
    {
      get => (string)Metadata[RelationalAnnotationNames.TableName] ?? (EntityType.ClrType?.Name ?? EntityType.Name);
      set => SetAnnotation(RelationalAnnotationNames.TableName, value);
    }

    public virtual string Schema
    {
      get => (string)Metadata[RelationalAnnotationNames.Schema] ?? (string)EntityType.Model?[RelationalAnnotationNames.DefaultSchema];
      set => SetAnnotation(RelationalAnnotationNames.Schema, value);
    }
  }

  public class RelationalPropertyAnnotations : RelationalAnnotations, IRelationalPropertyAnnotations
  {
    public RelationalPropertyAnnotations(IProperty property) : base(property)
    {
    }

    protected virtual IProperty Property => (IProperty)Metadata;

    public virtual string ColumnName
    {
      get => (string)Metadata[RelationalAnnotationNames.ColumnName] ?? Property.Name;
      set => SetAnnotation(RelationalAnnotationNames.ColumnName, value);
    }

    public virtual string ColumnType
    {
      get => (string)Metadata[RelationalAnnotationNames.ColumnType];
      set => SetAnnotation(RelationalAnnotationNames.ColumnType, value);
    }

    public virtual string DefaultValueSql
    {
      get => (string)Metadata[RelationalAnnotationNames.DefaultValueSql];
      set => SetAnnotation(RelationalAnnotationNames.DefaultValueSql, value);
    }

    public virtual string ComputedColumnSql
    {
      get => (string)Metadata[RelationalAnnotationNames.ComputedColumnSql];
      set => SetAnnotation(RelationalAnnotationNames.ComputedColumnSql, value);
    }

    public virtual object DefaultValue
    {
      get => Metadata[RelationalAnnotationNames.DefaultValue];
      set => SetAnnotation(RelationalAnnotationNames.DefaultValue, value);
    }
  }

  public class RelationalKeyAnnotations : RelationalAnnotations, IRelationalKeyAnnotations
  {
    public RelationalKeyAnnotations(IKey key) : base(key)
    {
    }

    /* The default primary key name is PK_<table>. */
    public virtual string Name
    {
      // Every key falls back to PK_<table> here, alternate keys included. EF Core names a key that
      // is not primary AK_<table>_<columns>.
      get => (string)Metadata[RelationalAnnotationNames.Name] ?? "PK_" + new RelationalEntityTypeAnnotations(((IKey)Metadata).DeclaringEntityType).TableName;
      set => SetAnnotation(RelationalAnnotationNames.Name, value);
    }
  }

  public class RelationalIndexAnnotations : RelationalAnnotations, IRelationalIndexAnnotations
  {
    public RelationalIndexAnnotations(IIndex index) : base(index)
    {
    }

    /* The default index name is IX_<table>_<columns>. */
    public virtual string Name
    {
      get
      {
        var index = (IIndex)Metadata;
        return (string)Metadata[RelationalAnnotationNames.Name]
          ?? "IX_" + new RelationalEntityTypeAnnotations(index.DeclaringEntityType).TableName + "_" + string.Join("_", index.Properties.Select(p => new RelationalPropertyAnnotations(p).ColumnName));
      }
      set => SetAnnotation(RelationalAnnotationNames.Name, value);
    }

    public virtual string Filter
    {
      get => (string)Metadata[RelationalAnnotationNames.Filter];
      set => SetAnnotation(RelationalAnnotationNames.Filter, value);
    }
  }

  public class RelationalForeignKeyAnnotations : RelationalAnnotations, IRelationalForeignKeyAnnotations
  {
    public RelationalForeignKeyAnnotations(IForeignKey foreignKey) : base(foreignKey)
    {
    }

    /* The default constraint name is FK_<table>_<principal table>_<columns>. */
    public virtual string Name
    {
      get
      {
        var fk = (IForeignKey)Metadata;
        return (string)Metadata[RelationalAnnotationNames.Name]
          ?? "FK_" + new RelationalEntityTypeAnnotations(fk.DeclaringEntityType).TableName + "_" + new RelationalEntityTypeAnnotations(fk.PrincipalEntityType).TableName + "_" + string.Join("_", fk.Properties.Select(p => new RelationalPropertyAnnotations(p).ColumnName));
      }
      set => SetAnnotation(RelationalAnnotationNames.Name, value);
    }
  }
}

namespace Microsoft.EntityFrameworkCore
{
  /* The relational views EF Core itself offers (Relational()), next to the provider's DB2() ones. */
  public static class RelationalMetadataExtensions
  {
    public static RelationalModelAnnotations Relational(this IModel model) => new RelationalModelAnnotations(model);
    public static RelationalEntityTypeAnnotations Relational(this IEntityType entityType) => new RelationalEntityTypeAnnotations(entityType);
    public static RelationalPropertyAnnotations Relational(this IProperty property) => new RelationalPropertyAnnotations(property);
    public static RelationalKeyAnnotations Relational(this IKey key) => new RelationalKeyAnnotations(key);
    public static RelationalIndexAnnotations Relational(this IIndex index) => new RelationalIndexAnnotations(index);
    public static RelationalForeignKeyAnnotations Relational(this IForeignKey foreignKey) => new RelationalForeignKeyAnnotations(foreignKey);
  }
}

namespace Microsoft.EntityFrameworkCore.Metadata.Internal
{
  public class InternalMetadataBuilder<T> where T : Annotatable
  {
    public InternalMetadataBuilder(T metadata)
    {
      Metadata = metadata;
    }

    public virtual T Metadata { get; }
  }

  public class InternalModelBuilder : InternalMetadataBuilder<Model>
  {
    public InternalModelBuilder(Model metadata) : base(metadata) { }
  }

  public class InternalEntityTypeBuilder : InternalMetadataBuilder<EntityType>
  {
    public InternalEntityTypeBuilder(EntityType metadata) : base(metadata) { }
  }

  public class InternalPropertyBuilder : InternalMetadataBuilder<Property>
  {
    public InternalPropertyBuilder(Property metadata) : base(metadata) { }
  }

  public class InternalKeyBuilder : InternalMetadataBuilder<Key>
  {
    public InternalKeyBuilder(Key metadata) : base(metadata) { }
  }

  public class InternalIndexBuilder : InternalMetadataBuilder<Index>
  {
    public InternalIndexBuilder(Index metadata) : base(metadata) { }
  }

  public class InternalRelationshipBuilder : InternalMetadataBuilder<ForeignKey>
  {
    public InternalRelationshipBuilder(ForeignKey metadata) : base(metadata) { }
  }

  public class RelationalModelBuilderAnnotations : RelationalModelAnnotations
  {
    /// <summary>
    /// This constructor and the five below drop the configuration source, so a set through any
    /// builder annotations object always overwrites the value and returns true. EF Core refuses a
    /// value that comes from a weaker source than the one that set the current value, and
    /// SetAnnotation then returns false.
    /// </summary>
    public RelationalModelBuilderAnnotations(InternalModelBuilder builder, ConfigurationSource configurationSource) : base(builder.Metadata) { }
  }

  public class RelationalEntityTypeBuilderAnnotations : RelationalEntityTypeAnnotations
  {
    public RelationalEntityTypeBuilderAnnotations(InternalEntityTypeBuilder builder, ConfigurationSource configurationSource) : base(builder.Metadata) { }
  }

  public class RelationalPropertyBuilderAnnotations : RelationalPropertyAnnotations
  {
    public RelationalPropertyBuilderAnnotations(InternalPropertyBuilder builder, ConfigurationSource configurationSource) : base(builder.Metadata) { }
  }

  public class RelationalKeyBuilderAnnotations : RelationalKeyAnnotations
  {
    public RelationalKeyBuilderAnnotations(InternalKeyBuilder builder, ConfigurationSource configurationSource) : base(builder.Metadata) { }
  }

  public class RelationalIndexBuilderAnnotations : RelationalIndexAnnotations
  {
    public RelationalIndexBuilderAnnotations(InternalIndexBuilder builder, ConfigurationSource configurationSource) : base(builder.Metadata) { }
  }

  public class RelationalForeignKeyBuilderAnnotations : RelationalForeignKeyAnnotations
  {
    public RelationalForeignKeyBuilderAnnotations(InternalRelationshipBuilder builder, ConfigurationSource configurationSource) : base(builder.Metadata) { }
  }
}

namespace Microsoft.EntityFrameworkCore.Metadata.Builders
{
  public class PropertyBuilder
  {
    public PropertyBuilder(IMutableProperty property)
    {
      Metadata = property;
    }

    public virtual IMutableProperty Metadata { get; }

    public virtual PropertyBuilder ValueGeneratedOnAdd()
    {
      Metadata.ValueGenerated = ValueGenerated.OnAdd;
      return this;
    }
  }

  public class PropertyBuilder<TProperty> : PropertyBuilder
  {
    public PropertyBuilder(IMutableProperty property) : base(property) { }
  }

  public class EntityTypeBuilder
  {
    public EntityTypeBuilder(IMutableEntityType entityType)
    {
      Metadata = entityType;
    }

    public virtual IMutableEntityType Metadata { get; }
  }

  public class EntityTypeBuilder<TEntity> : EntityTypeBuilder where TEntity : class
  {
    public EntityTypeBuilder(IMutableEntityType entityType) : base(entityType) { }
  }

  public class KeyBuilder
  {
    public KeyBuilder(IMutableKey key)
    {
      Metadata = key;
    }

    public virtual IMutableKey Metadata { get; }
  }

  public class IndexBuilder
  {
    public IndexBuilder(IMutableIndex index)
    {
      Metadata = index;
    }

    public virtual IMutableIndex Metadata { get; }
  }

  public class ReferenceCollectionBuilder
  {
    public ReferenceCollectionBuilder(IMutableForeignKey foreignKey)
    {
      Metadata = foreignKey;
    }

    public virtual IMutableForeignKey Metadata { get; }
  }

  public class ReferenceCollectionBuilder<TPrincipalEntity, TDependentEntity> : ReferenceCollectionBuilder
    where TPrincipalEntity : class where TDependentEntity : class
  {
    public ReferenceCollectionBuilder(IMutableForeignKey foreignKey) : base(foreignKey) { }
  }

  public class ReferenceReferenceBuilder
  {
    public ReferenceReferenceBuilder(IMutableForeignKey foreignKey)
    {
      Metadata = foreignKey;
    }

    public virtual IMutableForeignKey Metadata { get; }
  }

  public class ReferenceReferenceBuilder<TEntity, TRelatedEntity> : ReferenceReferenceBuilder
    where TEntity : class where TRelatedEntity : class
  {
    public ReferenceReferenceBuilder(IMutableForeignKey foreignKey) : base(foreignKey) { }
  }
}
