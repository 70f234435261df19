using System.ComponentModel;
using Devart.Common.Entity;

namespace Microsoft.EntityFrameworkCore
{
	using Microsoft.EntityFrameworkCore.Metadata.Builders;

	/// <summary>
	/// DB2 specific extension methods for <see cref="EntityTypeBuilder" />.
	/// </summary>
	public static class DB2EntityTypeBuilderExtensions
	{
		/// <summary>
		/// Configures the table name that this entity maps to.
		/// </summary>
		/// <param name="builder">The builder for the entity type being configured.</param>
		/// <param name="name">The name of the table.</param>
		/// <returns>A builder to further configure the entity type.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use ToTable() method instead.")]
		public static EntityTypeBuilder ForDB2ToTable(this EntityTypeBuilder builder, string name)
		{
			// Only the builder is checked; the table name is passed through unchecked, so null and
			// empty both reach the setter.
			ArgumentValidator.ThrowIfNull(builder, "builder");

			// Writes to the relational table-name annotation, the same one ToTable sets.
			builder.Metadata.DB2().TableName = name;

			// Returning the builder lets further configuration chain on the same entity type.
			return builder;
		}

		/// <summary>
		/// Configures the table name that this entity maps to.
		/// </summary>
		/// <param name="builder">The builder for the entity type being configured.</param>
		/// <param name="name">The name of the table.</param>
		/// <returns>A builder to further configure the entity type.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use ToTable() method instead.")]
		public static EntityTypeBuilder<TEntity> ForDB2ToTable<TEntity>(this EntityTypeBuilder<TEntity> builder, string name)
			where TEntity : class => (EntityTypeBuilder<TEntity>)ForDB2ToTable((EntityTypeBuilder)builder, name);
	}
}
