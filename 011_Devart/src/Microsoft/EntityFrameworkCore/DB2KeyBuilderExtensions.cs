using System.ComponentModel;
using Devart.Common.Entity;

namespace Microsoft.EntityFrameworkCore
{
	using Microsoft.EntityFrameworkCore.Metadata.Builders;

	/// <summary>
	/// DB2 specific extension methods for <see cref="KeyBuilder" />.
	/// </summary>
	public static class DB2KeyBuilderExtensions
	{
		/// <summary>
		/// Configures the name of the key as it is defined in the database.
		/// </summary>
		/// <param name="builder">The builder for the key being configured.</param>
		/// <param name="name">The name of the key in the database.</param>
		/// <returns>A builder to further configure the key.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasName() method instead.")]
		public static KeyBuilder ForDB2HasName(this KeyBuilder builder, string name)
		{
			// Only the builder is checked; the key name is passed through unchecked, so null and
			// empty reach the setter.
			ArgumentValidator.ThrowIfNull(builder, "builder");

			// Sets the relational key name, the same annotation HasName writes.
			builder.Metadata.DB2().Name = name;

			return builder;
		}
	}
}
