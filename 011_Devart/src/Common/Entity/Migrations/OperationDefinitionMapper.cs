/*
 * Converts Entity Framework Core migration operations for indexes, unique constraints, primary
 * keys and foreign keys into the small definition objects. Each method writes the table as
 * "schema.table" when a schema is set. The index and unique-constraint methods also qualify the
 * name, unless the registered database creator options say index names go without schema. Create
 * and add-unique mappings reject operations that have no columns.
 */
using System;
using Devart.Common.Entity.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;

namespace Devart.Common.Entity.Migrations
{
	internal static class OperationDefinitionMapper
	{
		#region Indexes

		public static IndexDefinition ToCreateIndexDefinition(this CreateIndexOperation operation)
		{
			IndexDefinition eddmcreateindexoperation = new IndexDefinition();
			// Reads the setting through ProviderRegistry on each call rather than caching it.
			if (ProviderRegistry.GetDatabaseCreatorOptions().GetIndexNames().GetWithoutSchema())
			{
				eddmcreateindexoperation.Name = operation.Name;
			}
			else
			{
				// Example: schema "dbo" and name "IX_A" give "dbo.IX_A"; a null or empty schema
				// leaves "IX_A".
				eddmcreateindexoperation.Name = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Name : operation.Name;
			}
			// The table is schema-qualified whenever a schema is present, whatever the index-name
			// setting is.
			eddmcreateindexoperation.Table = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Table : operation.Table;
			// A null or empty column array throws instead of yielding an index with no columns.
			// Otherwise the operation's array is assigned as the same reference.
			if (operation.Columns == null || operation.Columns.Length == 0)
			{
				throw new InvalidOperationException("No columns was specified for CreateIndexOperation.");
			}
			eddmcreateindexoperation.Columns = operation.Columns;
			return eddmcreateindexoperation;
		}

		/// <summary>
		/// Applies the same naming and column rules as the create-index mapping, so a unique
		/// constraint takes the same IndexDefinition shape.
		/// </summary>
		public static IndexDefinition ToAddUniqueConstraintDefinition(this AddUniqueConstraintOperation operation)
		{
			IndexDefinition definition = new IndexDefinition();
			if (ProviderRegistry.GetDatabaseCreatorOptions().GetIndexNames().GetWithoutSchema())
			{
				definition.Name = operation.Name;
			}
			else
			{
				definition.Name = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Name : operation.Name;
			}
			definition.Table = !string.IsNullOrEmpty(operation.Schema) ? $"{operation.Schema}.{operation.Table}" : operation.Table;
			if (operation.Columns == null || operation.Columns.Length == 0)
			{
				throw new InvalidOperationException("No columns was specified for AddUniqueConstraintOperation.");
			}
			definition.Columns = operation.Columns;
			return definition;
		}

		/// <summary>
		/// Qualifies the name and table the same way as create, but sets no columns, so Columns
		/// stays null.
		/// </summary>
		public static IndexDefinition ToDropIndexDefinition(this DropIndexOperation operation)
		{
			return new IndexDefinition
			{
				Name = (!ProviderRegistry.GetDatabaseCreatorOptions().GetIndexNames().GetWithoutSchema()) ? (!string.IsNullOrEmpty(operation.Schema) ? (operation.Schema + "." + operation.Name) : operation.Name) : operation.Name,
				Table = (!string.IsNullOrEmpty(operation.Schema)) ? $"{operation.Schema}.{operation.Table}" : operation.Table
			};
		}

		/// <summary>
		/// Mirrors the drop-index mapping for unique constraints.
		/// </summary>
		public static IndexDefinition ToDropUniqueConstraintDefinition(this DropUniqueConstraintOperation operation)
		{
			return new IndexDefinition
			{
				Name = (!ProviderRegistry.GetDatabaseCreatorOptions().GetIndexNames().GetWithoutSchema()) ? (!string.IsNullOrEmpty(operation.Schema) ? (operation.Schema + "." + operation.Name) : operation.Name) : operation.Name,
				Table = (!string.IsNullOrEmpty(operation.Schema)) ? $"{operation.Schema}.{operation.Table}" : operation.Table
			};
		}
		#endregion

		#region Primary Key

		/// <summary>
		/// Primary key names are never schema-qualified, unlike index names; only the table gets
		/// the schema prefix.
		/// </summary>
		public static PrimaryKeyDefinition ToPrimaryKeyDefinition(this AddPrimaryKeyOperation operation)
		{
			return new PrimaryKeyDefinition
			{
				Name = operation.Name,
				Table = (!string.IsNullOrEmpty(operation.Schema)) ? $"{operation.Schema}.{operation.Table}" : operation.Table
			};
		}

		public static PrimaryKeyDefinition ToDropPrimaryKeyDefinition(this DropPrimaryKeyOperation operation)
		{
			return new PrimaryKeyDefinition
			{
				Name = operation.Name,
				Table = (!string.IsNullOrEmpty(operation.Schema)) ? $"{operation.Schema}.{operation.Table}" : operation.Table
			};
		}
		#endregion

		#region foreign key

		/// <summary>
		/// The principal table uses its own schema, so a key may cross schemas, e.g. sales.Order
		/// referencing dbo.Customer.
		/// </summary>
		public static ForeignKeyDefinition ToForeignKeyDefinition(this AddForeignKeyOperation operation)
		{
			return new ForeignKeyDefinition
			{
				Name = operation.Name,
				Columns = operation.Columns,
				Table = (!string.IsNullOrEmpty(operation.Schema)) ? $"{operation.Schema}.{operation.Table}" : operation.Table,
				PrincipalTable = (!string.IsNullOrEmpty(operation.PrincipalSchema)) ? $"{operation.PrincipalSchema}.{operation.PrincipalTable}" : operation.PrincipalTable
			};
		}

		/// <summary>
		/// A drop carries only the constraint name and its table; the other two fields are nulled
		/// explicitly.
		/// </summary>
		public static ForeignKeyDefinition ToDropForeignKeyDefinition(this DropForeignKeyOperation operation)
		{
			return new ForeignKeyDefinition
			{
				Name = operation.Name,
				Table = (!string.IsNullOrEmpty(operation.Schema)) ? $"{operation.Schema}.{operation.Table}" : operation.Table,
				Columns = null,
				PrincipalTable = null
			};
		}
		#endregion
	}
}
