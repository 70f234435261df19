/* Stand-in for EF Core 2.2 metadata (Microsoft.EntityFrameworkCore.Metadata*): annotatable model, entity
   types, properties, keys, indexes, foreign keys, sequences and the relational annotation views. Only what
   the DB2 provider calls; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace Microsoft.EntityFrameworkCore.Infrastructure
{
  public interface IAnnotation
  {
    string Name { get; }
    object Value { get; }
  }

  public class Annotation : IAnnotation
  {
    public Annotation(string name, object value)
    {
      Name = name;
      Value = value;
    }

    public virtual string Name { get; }
    public virtual object Value { get; }
  }

  public interface IAnnotatable
  {
    object this[string name] { get; }
    IAnnotation FindAnnotation(string name);
    IEnumerable<IAnnotation> GetAnnotations();
  }

  public interface IMutableAnnotatable : IAnnotatable
  {
    new object this[string name] { get; set; }
    Annotation AddAnnotation(string name, object value);
    Annotation RemoveAnnotation(string name);
  }

  /* Keeps annotations by name in insertion order. */
  public class Annotatable : IMutableAnnotatable
  {
    private readonly Dictionary<string, Annotation> annotations = new Dictionary<string, Annotation>(StringComparer.Ordinal);
    private readonly List<string> order = new List<string>();

    public virtual object this[string name]
    {
      get => FindAnnotation(name)?.Value;
      set
      {
        if (value == null)
          RemoveAnnotation(name);
        else
          SetAnnotation(name, value);
      }
    }

    public virtual Annotation FindAnnotation(string name) => annotations.TryGetValue(name, out var a) ? a : null;
    IAnnotation IAnnotatable.FindAnnotation(string name) => FindAnnotation(name);
    /// <summary>
    /// Returns annotations in insertion order, unlike EF Core, which returns them sorted by name.
    /// </summary>
    public virtual IEnumerable<Annotation> GetAnnotations() => order.Select(n => annotations[n]).ToList();
    IEnumerable<IAnnotation> IAnnotatable.GetAnnotations() => GetAnnotations();

    public virtual Annotation AddAnnotation(string name, object value)
    {
      if (annotations.ContainsKey(name))
        throw new InvalidOperationException("The annotation '" + name + "' already exists.");
      return SetAnnotation(name, value);
    }

    public virtual Annotation SetAnnotation(string name, object value)
    {
      var a = new Annotation(name, value);
      if (!annotations.ContainsKey(name))
        order.Add(name);
      annotations[name] = a;
      return a;
    }

    /// <summary>
    /// The configuration source is ignored here, whereas EF Core stores it with the annotation.
    /// </summary>
    public virtual Annotation SetAnnotation(string name, object value, ConfigurationSource configurationSource) => SetAnnotation(name, value);

    public virtual Annotation RemoveAnnotation(string name)
    {
      if (!annotations.TryGetValue(name, out var a))
        return null;
      annotations.Remove(name);
      order.Remove(name);
      return a;
    }
  }
}

namespace Microsoft.EntityFrameworkCore.Metadata
{
  public enum ValueGenerated
  {
    Never = 0,
    OnAdd = 1,
    OnUpdate = 2,
    OnAddOrUpdate = 3
  }

  public enum DeleteBehavior
  {
    ClientSetNull,
    Restrict,
    SetNull,
    Cascade
  }

  public interface ITypeBase : IAnnotatable
  {
    IModel Model { get; }
    string Name { get; }
    Type ClrType { get; }
  }

  public interface IModel : IAnnotatable
  {
    IEnumerable<IEntityType> GetEntityTypes();
    IEntityType FindEntityType(string name);
  }

  public interface IMutableModel : IModel, IMutableAnnotatable
  {
    new IEnumerable<IMutableEntityType> GetEntityTypes();
    IMutableEntityType AddEntityType(string name);
  }

  public interface IEntityType : ITypeBase
  {
    IEntityType BaseType { get; }
    IEnumerable<IProperty> GetProperties();
    IProperty FindProperty(string name);
    IKey FindPrimaryKey();
    IEnumerable<IKey> GetKeys();
    IEnumerable<IIndex> GetIndexes();
    IEnumerable<IForeignKey> GetForeignKeys();
  }

  public interface IMutableEntityType : IEntityType, IMutableAnnotatable
  {
    new IMutableModel Model { get; }
  }

  public interface IPropertyBase : IAnnotatable
  {
    string Name { get; }
    ITypeBase DeclaringType { get; }
    Type ClrType { get; }
  }

  public interface IProperty : IPropertyBase
  {
    IEntityType DeclaringEntityType { get; }
    bool IsNullable { get; }
    ValueGenerated ValueGenerated { get; }
    bool IsConcurrencyToken { get; }
  }

  public interface IMutableProperty : IProperty, IMutableAnnotatable
  {
    new bool IsNullable { get; set; }
    new ValueGenerated ValueGenerated { get; set; }
  }

  public interface IKey : IAnnotatable
  {
    IReadOnlyList<IProperty> Properties { get; }
    IEntityType DeclaringEntityType { get; }
  }

  public interface IMutableKey : IKey, IMutableAnnotatable
  {
  }

  public interface IIndex : IAnnotatable
  {
    IReadOnlyList<IProperty> Properties { get; }
    bool IsUnique { get; }
    IEntityType DeclaringEntityType { get; }
  }

  public interface IMutableIndex : IIndex, IMutableAnnotatable
  {
  }

  public interface IForeignKey : IAnnotatable
  {
    IReadOnlyList<IProperty> Properties { get; }
    IKey PrincipalKey { get; }
    IEntityType DeclaringEntityType { get; }
    IEntityType PrincipalEntityType { get; }
    DeleteBehavior DeleteBehavior { get; }
    bool IsUnique { get; }
  }

  public interface IMutableForeignKey : IForeignKey, IMutableAnnotatable
  {
  }

  public interface ISequence
  {
    string Name { get; }
    string Schema { get; }
    long StartValue { get; }
    int IncrementBy { get; }
    long? MinValue { get; }
    long? MaxValue { get; }
    Type ClrType { get; }
    bool IsCyclic { get; }
  }
}

namespace Microsoft.EntityFrameworkCore.Metadata.Internal
{
  using Microsoft.EntityFrameworkCore.Metadata;

  public enum ConfigurationSource
  {
    Explicit,
    DataAnnotation,
    Convention
  }

  public class Model : Annotatable, IMutableModel
  {
    private readonly List<EntityType> entityTypes = new List<EntityType>();

    public Model()
    {
    }

    public virtual IEnumerable<EntityType> GetEntityTypes() => entityTypes;
    IEnumerable<IEntityType> IModel.GetEntityTypes() => entityTypes;
    IEnumerable<IMutableEntityType> IMutableModel.GetEntityTypes() => entityTypes;
    public virtual EntityType FindEntityType(string name) => entityTypes.FirstOrDefault(e => e.Name == name);
    IEntityType IModel.FindEntityType(string name) => FindEntityType(name);

    /// <summary>
    /// Registers a new entity type even when one with that name already exists, and FindEntityType
    /// then returns the first one. EF Core throws for a duplicate name.
    /// </summary>
    public virtual EntityType AddEntityType(string name) => new EntityType(name, this, ConfigurationSource.Explicit);
    IMutableEntityType IMutableModel.AddEntityType(string name) => AddEntityType(name);

    internal void Register(EntityType entityType) => entityTypes.Add(entityType);
  }

  public class EntityType : Annotatable, IMutableEntityType
  {
    private readonly List<Property> properties = new List<Property>();
    private readonly List<Key> keys = new List<Key>();
    private readonly List<Index> indexes = new List<Index>();
    private readonly List<ForeignKey> foreignKeys = new List<ForeignKey>();
    private Key primaryKey;

    /* An entity type without a CLR type (shadow); it is added to the model's list. */
    public EntityType(string name, Model model, ConfigurationSource configurationSource)
    {
      Name = name;
      Model = model;
      model?.Register(this);
    }

    public EntityType(Type clrType, Model model, ConfigurationSource configurationSource)
      : this(clrType.Name, model, configurationSource)
    {
      ClrType = clrType;
    }

    public virtual string Name { get; }
    public virtual Type ClrType { get; }
    public virtual Model Model { get; }
    IModel ITypeBase.Model => Model;
    IMutableModel IMutableEntityType.Model => Model;
    /// <summary>
    /// Always null because this stub has no inheritance, whereas in EF Core a derived entity type
    /// returns its base type.
    /// </summary>
    public virtual EntityType BaseType => null;
    IEntityType IEntityType.BaseType => BaseType;

    /// <summary>
    /// A property whose name is already in use is added as well, and FindProperty keeps returning
    /// the first one. EF Core throws when the name is taken.
    /// </summary>
    public virtual Property AddProperty(string name, Type propertyType)
    {
      var p = new Property(name, propertyType, null, null, this, ConfigurationSource.Explicit, null);
      return p;
    }

    internal void Register(Property p) => properties.Add(p);
    public virtual IEnumerable<Property> GetProperties() => properties;
    IEnumerable<IProperty> IEntityType.GetProperties() => properties;
    public virtual Property FindProperty(string name) => properties.FirstOrDefault(p => p.Name == name);
    IProperty IEntityType.FindProperty(string name) => FindProperty(name);

    /// <summary>
    /// Always creates a new key through AddKey, so setting the same properties twice lists two
    /// keys, and null or empty properties still create one. EF Core reuses a matching key and
    /// removes the primary key for null or empty properties.
    /// </summary>
    public virtual Key SetPrimaryKey(IReadOnlyList<Property> props)
    {
      primaryKey = AddKey(props);
      return primaryKey;
    }

    public virtual Key AddKey(IReadOnlyList<Property> props)
    {
      var k = new Key(props, this);
      keys.Add(k);
      return k;
    }

    public virtual Key FindPrimaryKey() => primaryKey;
    IKey IEntityType.FindPrimaryKey() => primaryKey;
    public virtual IEnumerable<Key> GetKeys() => keys;
    IEnumerable<IKey> IEntityType.GetKeys() => keys;

    public virtual Index AddIndex(IReadOnlyList<Property> props)
    {
      var i = new Index(props, this, ConfigurationSource.Explicit);
      indexes.Add(i);
      return i;
    }

    public virtual IEnumerable<Index> GetIndexes() => indexes;
    IEnumerable<IIndex> IEntityType.GetIndexes() => indexes;

    public virtual ForeignKey AddForeignKey(IReadOnlyList<Property> props, Key principalKey, EntityType principalEntityType)
    {
      var f = new ForeignKey(props, principalKey, this, principalEntityType);
      foreignKeys.Add(f);
      return f;
    }

    public virtual IEnumerable<ForeignKey> GetForeignKeys() => foreignKeys;
    IEnumerable<IForeignKey> IEntityType.GetForeignKeys() => foreignKeys;
  }

  public class Property : Annotatable, IMutableProperty
  {
    private Type clrType;

    public Property(string name, Type clrType, System.Reflection.PropertyInfo propertyInfo, System.Reflection.FieldInfo fieldInfo, EntityType declaringEntityType, ConfigurationSource configurationSource, ConfigurationSource? typeConfigurationSource)
    {
      Name = name;
      this.clrType = clrType;
      DeclaringEntityType = declaringEntityType;
      IsNullable = clrType == null || !clrType.IsValueType || Nullable.GetUnderlyingType(clrType) != null;
      declaringEntityType?.Register(this);
    }

    public virtual string Name { get; }
    public virtual Type ClrType => clrType;
    public virtual EntityType DeclaringEntityType { get; }
    IEntityType IProperty.DeclaringEntityType => DeclaringEntityType;
    ITypeBase IPropertyBase.DeclaringType => DeclaringEntityType;
    public virtual bool IsNullable { get; set; }
    public virtual ValueGenerated ValueGenerated { get; set; }
    public virtual bool IsConcurrencyToken { get; set; }

    public virtual void SetIsNullable(bool nullable, ConfigurationSource configurationSource) => IsNullable = nullable;
    public virtual void SetValueGenerated(ValueGenerated? valueGenerated, ConfigurationSource configurationSource) => ValueGenerated = valueGenerated ?? ValueGenerated.Never;
  }

  public class Key : Annotatable, IMutableKey
  {
    public Key(IReadOnlyList<Property> properties, EntityType declaringEntityType)
    {
      Properties = properties;
      DeclaringEntityType = declaringEntityType;
    }

    public virtual IReadOnlyList<Property> Properties { get; }
    IReadOnlyList<IProperty> IKey.Properties => Properties;
    public virtual EntityType DeclaringEntityType { get; }
    IEntityType IKey.DeclaringEntityType => DeclaringEntityType;
  }

  public class Index : Annotatable, IMutableIndex
  {
    public Index(IReadOnlyList<Property> properties, EntityType declaringEntityType, ConfigurationSource configurationSource)
    {
      Properties = properties;
      DeclaringEntityType = declaringEntityType;
    }

    public virtual IReadOnlyList<Property> Properties { get; }
    IReadOnlyList<IProperty> IIndex.Properties => Properties;
    public virtual bool IsUnique { get; set; }
    public virtual EntityType DeclaringEntityType { get; }
    IEntityType IIndex.DeclaringEntityType => DeclaringEntityType;
  }

  public class ForeignKey : Annotatable, IMutableForeignKey
  {
    public ForeignKey(IReadOnlyList<Property> properties, Key principalKey, EntityType declaringEntityType, EntityType principalEntityType)
    {
      Properties = properties;
      PrincipalKey = principalKey;
      DeclaringEntityType = declaringEntityType;
      PrincipalEntityType = principalEntityType;
    }

    public virtual IReadOnlyList<Property> Properties { get; }
    IReadOnlyList<IProperty> IForeignKey.Properties => Properties;
    public virtual Key PrincipalKey { get; }
    IKey IForeignKey.PrincipalKey => PrincipalKey;
    public virtual EntityType DeclaringEntityType { get; }
    IEntityType IForeignKey.DeclaringEntityType => DeclaringEntityType;
    public virtual EntityType PrincipalEntityType { get; }
    IEntityType IForeignKey.PrincipalEntityType => PrincipalEntityType;
    public virtual DeleteBehavior DeleteBehavior { get; set; }
    public virtual bool IsUnique { get; set; }
  }
}
