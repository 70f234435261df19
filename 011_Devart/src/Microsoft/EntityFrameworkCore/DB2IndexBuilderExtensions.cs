using System.ComponentModel;
using Devart.Common.Entity;

namespace Microsoft.EntityFrameworkCore
{
	using Microsoft.EntityFrameworkCore.Metadata.Builders;

	/// <summary>
	/// DB2 specific extension methods for <see cref="IndexBuilder" />.
	/// </summary>
	public static class DB2IndexBuilderExtensions
	{
		/// <summary>
		/// Configures the name of the index as it is defined in the database.
		/// </summary>
		/// <param name="builder">The builder for the index being configured.</param>
		/// <param name="name">The name of the index in the database.</param>
		/// <returns>A builder to further configure the index.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasName() method instead.")]
		public static IndexBuilder ForDB2HasName(this IndexBuilder builder, string name)
		{
			// Only the builder is checked; the name is passed through unchecked, so null and empty
			// reach the setter.
			ArgumentValidator.ThrowIfNull(builder, "builder");

			// Sets the relational index name, the same annotation HasName writes.
			builder.Metadata.DB2().Name = name;

			return builder;
		}
	}
}
