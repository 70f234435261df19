/*
 * Builds a column property on an entity type from a column spec. The name and CLR type come from
 * the spec, and nullability, maximum length and identity-driven value generation are copied across
 * as explicit settings only when the spec supplies them. For nullable value-type columns, the
 * property type is widened to Nullable<T>.
 */
using System;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Devart.Common.Entity.Migrations
{
	internal class Db2ScaffoldingCodeGenerator : ColumnProperty
	{
		private ColumnSpec column;

		public Db2ScaffoldingCodeGenerator(ColumnSpec column, EntityType entityType)
			: base(column.GetName(), GetPropertyType(column), entityType, ConfigurationSource.Convention)
		{
			this.column = column;

			if (column.GetNullable().HasValue)
			{
				SetIsNullable(column.GetNullable().Value, ConfigurationSource.Explicit);
			}

			if (column.GetMaxLength().HasValue)
			{
				this.SetMaxLength(column.GetMaxLength(), ConfigurationSource.Explicit);
			}

			if (column.GetIsIdentity())
			{
				SetValueGenerated(ValueGenerated.OnAdd, ConfigurationSource.Explicit);
			}
		}

		private static Type GetPropertyType(ColumnSpec column)
		{
			Type type = column.GetClrType();
			if (type.GetTypeInfo().IsValueType)
			{
				if (column.GetNullable().HasValue && column.GetNullable().Value)
				{
					// Skips the wrap when the type is already Nullable<T>, so int? stays int?
					// rather than being passed back to MakeGenericType.
					if (!type.GetTypeInfo().IsGenericType || type.GetGenericTypeDefinition() != typeof(Nullable<>))
					{
						type = typeof(Nullable<>).MakeGenericType(new Type[] { type });
					}
				}
			}
			return type;
		}
	}
}
