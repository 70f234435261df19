using System.ComponentModel;
using Devart.Common.Entity;

namespace Microsoft.EntityFrameworkCore
{
	using Microsoft.EntityFrameworkCore.Metadata.Builders;

	/// <summary>
	/// DB2 specific extension methods for <see cref="ReferenceReferenceBuilder" />.
	/// </summary>
	public static class DB2ReferenceReferenceBuilderExtensions
	{
		/// <summary>
		/// Configures the name of the foreign key constraint that will be created in the database.
		/// </summary>
		/// <param name="builder">The builder for the entity type being configured.</param>
		/// <param name="name">The constraint name.</param>
		/// <returns>A builder to further configure the entity type.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasConstraintName() method instead.")]
		public static ReferenceReferenceBuilder ForDB2HasConstraintName(
			this ReferenceReferenceBuilder builder, string name)
		{
			// Null passes; only an empty constraint name throws.
			ArgumentValidator.ThrowIfNull(builder, "builder");
			ArgumentValidator.ThrowIfEmpty(name, "name");

			// Metadata here is the foreign key, so this sets its relational constraint name.
			builder.Metadata.DB2().Name = name;

			return builder;
		}

		/// <summary>
		/// Configures the name of the foreign key constraint that will be created in the database.
		/// </summary>
		/// <param name="builder">The builder for the entity type being configured.</param>
		/// <param name="name">The constraint name.</param>
		/// <returns>A builder to further configure the entity type.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasConstraintName() method instead.")]
		public static ReferenceReferenceBuilder<TEntity, TReferencedEntity> ForDB2HasConstraintName<TEntity, TReferencedEntity>(
			this ReferenceReferenceBuilder<TEntity, TReferencedEntity> builder, string name)
			where TEntity : class
			where TReferencedEntity : class
			=> (ReferenceReferenceBuilder<TEntity, TReferencedEntity>)ForDB2HasConstraintName((ReferenceReferenceBuilder)builder, name);
	}
}
