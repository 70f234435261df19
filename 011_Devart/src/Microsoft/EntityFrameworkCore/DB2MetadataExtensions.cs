namespace Microsoft.EntityFrameworkCore
{
	using Devart.Common.Entity;
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Metadata;

	/// <summary>
	/// DB2 extension methods for relational metadata.
	/// </summary>
	public static class DB2MetadataExtensions
	{
		/// <summary>
		/// Gets the DB2 metadata for a model.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static IRelationalModelAnnotations DB2(this IModel model)
			=> new RelationalModelAnnotations(ArgumentValidator.RequireNotNull(model, "model"));

		/// <summary>
		/// Gets the DB2 metadata for a model.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static RelationalModelAnnotations DB2(this IMutableModel model)
			=> (RelationalModelAnnotations)DB2((IModel)model);

		/// <summary>
		///  Gets the DB2 metadata for an entity type.
		/// </summary>
		/// <param name="entityType">The entity type.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static IRelationalEntityTypeAnnotations DB2(this IEntityType entityType)
			=> new RelationalEntityTypeAnnotations(ArgumentValidator.RequireNotNull(entityType, "entityType"));

		/// <summary>
		///  Gets the DB2 metadata for an entity type.
		/// </summary>
		/// <param name="entityType">The entity type.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static RelationalEntityTypeAnnotations DB2(this IMutableEntityType entityType)
			=> (RelationalEntityTypeAnnotations)DB2((IEntityType)entityType);

		/// <summary>
		///  Gets the DB2 metadata for a property.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static IRelationalPropertyAnnotations DB2(this IProperty property)
			=> new RelationalPropertyAnnotations(ArgumentValidator.RequireNotNull(property, "property"));

		/// <summary>
		///  Gets the DB2 metadata for a property.
		/// </summary>
		/// <param name="property">The property.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static RelationalPropertyAnnotations DB2(this IMutableProperty property)
			=> (RelationalPropertyAnnotations)DB2((IProperty)property);

		/// <summary>
		///  Gets the DB2 metadata for a key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static IRelationalKeyAnnotations DB2(this IKey key)
			=> new RelationalKeyAnnotations(ArgumentValidator.RequireNotNull(key, "key"));

		/// <summary>
		///  Gets the DB2 metadata for a key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static RelationalKeyAnnotations DB2(this IMutableKey key)
			=> (RelationalKeyAnnotations)DB2((IKey)key);

		/// <summary>
		///  Gets the DB2 metadata for an index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static IRelationalIndexAnnotations DB2(this IIndex index)
			=> new RelationalIndexAnnotations(ArgumentValidator.RequireNotNull(index, "index"));

		/// <summary>
		///  Gets the DB2 metadata for an index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static RelationalIndexAnnotations DB2(this IMutableIndex index)
			=> (RelationalIndexAnnotations)DB2((IIndex)index);

		/// <summary>
		///  Gets the DB2 metadata for a foreign key.
		/// </summary>
		/// <param name="foreignKey">The foreign key.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static IRelationalForeignKeyAnnotations DB2(this IForeignKey foreignKey)
			=> new RelationalForeignKeyAnnotations(ArgumentValidator.RequireNotNull(foreignKey, "foreignKey"));

		/// <summary>
		///  Gets the DB2 metadata for a foreign key.
		/// </summary>
		/// <param name="foreignKey">The foreign key.</param>
		/// <returns>The DB2-specific metadata.</returns>
		public static RelationalForeignKeyAnnotations DB2(this IMutableForeignKey foreignKey)
			=> (RelationalForeignKeyAnnotations)DB2((IForeignKey)foreignKey);
	}
}
