using Devart.Data.DB2.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// A provider of IRelationalAnnotationProvider.
  /// </summary>
  public class DB2AnnotationProvider : IRelationalAnnotationProvider
  {
    /// <summary>
    /// Gets the DB2 metadata for a model.
    /// </summary>
    /// <param name="model">A model to get the annotations for.</param>
    /// <returns>The DB2 metadata for the model.</returns>
    public IRelationalModelAnnotations For(IModel model)
    {
      // Each For overload hands off to the matching DB2() extension, so every relational
      // annotation is read from the DB2-specific accessor.
      return model.DB2();
    }

    /// <summary>
    /// Gets the DB2 metadata for an entity type.
    /// </summary>
    /// <param name="entityType">An entity type to get the annotations for.</param>
    /// <returns>The DB2 metadata for the entity type.</returns>
    public IRelationalEntityTypeAnnotations For(IEntityType entityType)
    {
      return entityType.DB2();
    }

    /// <summary>
    /// Gets the DB2 metadata for a property.
    /// </summary>
    /// <param name="property">A property to get the annotations for.</param>
    /// <returns>The DB2 metadata for the property.</returns>
    public IRelationalPropertyAnnotations For(IProperty property)
    {
      return property.DB2();
    }

    /// <summary>
    /// Gets the DB2 metadata for a key.
    /// </summary>
    /// <param name="key">A key to get the annotations for.</param>
    /// <returns>The DB2 metadata for the key.</returns>
    public IRelationalKeyAnnotations For(IKey key)
    {
      return key.DB2();
    }

    /// <summary>
    /// Gets the DB2 metadata for an index.
    /// </summary>
    /// <param name="index">An index to get the annotations for.</param>
    /// <returns>The DB2 metadata for the index.</returns>
    public IRelationalIndexAnnotations For(IIndex index)
    {
      return index.DB2();
    }

    /// <summary>
    /// Gets the DB2 metadata for a foreign key.
    /// </summary>
    /// <param name="foreignKey">A foreign key to get the annotations for.</param>
    /// <returns>The DB2 metadata for the foreign key.</returns>
    public IRelationalForeignKeyAnnotations For(IForeignKey foreignKey)
    {
      return foreignKey.DB2();
    }
  }
}
