using System.ComponentModel;
using Devart.Common.Entity;

namespace Microsoft.EntityFrameworkCore
{
	using Microsoft.EntityFrameworkCore.Metadata;
	using Microsoft.EntityFrameworkCore.Metadata.Builders;

	/// <summary>
	/// DB2 specific extension methods for <see cref="PropertyBuilder" />.
	/// </summary>
	public static class DB2PropertyBuilderExtensions
	{
		/// <summary>
		/// Configures the column containing the values of a <see cref="IProperty"/>.
		/// </summary>
		/// <param name="builder">The builder for the property being configured.</param>
		/// <param name="name">The name of column.</param>
		/// <returns>A builder to further configure the property.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasColumnName() method instead.")]
		public static PropertyBuilder ForDB2HasColumnName(this PropertyBuilder builder, string name)
		{
			// Null passes the empty check, since ThrowIfEmpty rejects only the zero-length string.
			ArgumentValidator.ThrowIfNull(builder, "builder");
			ArgumentValidator.ThrowIfEmpty(name, "name");

			// Writes the relational column-name annotation shared with HasColumnName.
			builder.Metadata.DB2().ColumnName = name;

			return builder;
		}

		/// <summary>
		/// Configures the column containing the values of a <see cref="IProperty"/>.
		/// </summary>
		/// <param name="builder">The builder for the property being configured.</param>
		/// <param name="name">The name of column.</param>
		/// <returns>A builder to further configure the property.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasColumnName() method instead.")]
		public static PropertyBuilder<TProperty> ForDB2HasColumnName<TProperty>(this PropertyBuilder<TProperty> builder, string name)
			=> (PropertyBuilder<TProperty>)ForDB2HasColumnName((PropertyBuilder)builder, name);

		/// <summary>
		/// Configures the data type of the column to which the property is mapped.
		/// </summary>
		/// <param name="builder">The builder for the property being configured.</param>
		/// <param name="type">The database type of the column.</param>
		/// <returns>A builder to further configure the property.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasColumnType() method instead.")]
		public static PropertyBuilder ForDB2HasColumnType(this PropertyBuilder builder, string type)
		{
			// As with the column name, a null type passes and only an empty string throws.
			ArgumentValidator.ThrowIfNull(builder, "builder");
			ArgumentValidator.ThrowIfEmpty(type, "type");

			// Writes the relational column-type annotation shared with HasColumnType.
			builder.Metadata.DB2().ColumnType = type;

			return builder;
		}

		/// <summary>
		/// Configures the data type of the column to which the property is mapped.
		/// </summary>
		/// <param name="builder">The builder for the property being configured.</param>
		/// <param name="type">The database type of the column.</param>
		/// <returns>A builder to further configure the property.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasColumnType() method instead.")]
		public static PropertyBuilder<TProperty> ForDB2HasColumnType<TProperty>(this PropertyBuilder<TProperty> builder, string type)
			=> (PropertyBuilder<TProperty>)ForDB2HasColumnType((PropertyBuilder)builder, type);

		/// <summary>
		/// Configures the database expression used to set the default value of the column mapped to this property.
		/// </summary>
		/// <param name="builder">The builder for the property being configured.</param>
		/// <param name="sql">The SQL expression.</param>
		/// <returns>A builder to further configure the property.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasDefaultValueSql() method instead.")]
		public static PropertyBuilder ForDB2HasDefaultValueSql(this PropertyBuilder builder, string sql)
		{
			ArgumentValidator.ThrowIfNull(builder, "builder");
			// Null SQL passes this check; only an empty string throws.
			ArgumentValidator.ThrowIfEmpty(sql, "sql");

			// The property is marked as generated on add before the default is set, so EF lets the
			// database supply the value when none is given.
			builder.ValueGeneratedOnAdd();

			builder.Metadata.DB2().DefaultValueSql = sql;

			return builder;
		}

		/// <summary>
		/// Configures the database expression used to set the default value of the column mapped to this property.
		/// </summary>
		/// <param name="builder">The builder for the property being configured.</param>
		/// <param name="sql">The SQL expression.</param>
		/// <returns>A builder to further configure the property.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("Use HasDefaultValueSql() method instead.")]
		public static PropertyBuilder<TProperty> ForDB2HasDefaultValueSql<TProperty>(this PropertyBuilder<TProperty> builder, string sql)
			=> (PropertyBuilder<TProperty>)ForDB2HasDefaultValueSql((PropertyBuilder)builder, sql);
	}
}
