/*
 * Renames and sorts schema tables returned by the provider so the wizard sees uniform column names
 * such as Name. A static registry maps collection names to shared mapper instances, and
 * MapTableByName picks one. Each mapper lists its renames in ConfigureMappings; MapTable applies
 * them in place, then PostProcess may return a copy sorted on the renamed columns.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Devart.Data.DB2.Design
{
	internal class SchemaMapper
	{
		/// <summary>
		/// Shared by all callers: one instance per collection name, with Views pointing at the same
		/// TablesMapper as Tables.
		/// </summary>
		private static Hashtable m_mappings;

		static SchemaMapper()
		{
			m_mappings = DB2Utils.CreateCaseInsensitiveTable();

			// Finishing initialization
			m_mappings.Add("Tables", new TablesMapper());
			m_mappings.Add("Views", m_mappings["Tables"]);
			m_mappings.Add("Columns", new ColumnsMapper());
			m_mappings.Add("Procedures", new ProceduresMapper());
			m_mappings.Add("Functions", new FunctionsMapper());
			m_mappings.Add("ForeignKeys", new ForeignKeysMapper());
			m_mappings.Add("ForeignKeyColumns", new ForeignKeyColumnsMapper());
			m_mappings.Add("IndexColumns", new IndexColumnsMapper());
		}

		/// <summary>
		/// Renames columns of the given table in place and returns PostProcess's result, which may
		/// be a new sorted copy. Every source column must exist, since a missing name yields a null
		/// column and the rename throws.
		/// </summary>
		public DataTable MapTable(DataTable table)
		{
			// Mappings can be described by inheritors
			DataColumnMappingCollection mappings = GetMappings();

			// Renames columns
			foreach (DataColumnMapping mapping in mappings)
			{
				table.Columns[mapping.SourceColumn].ColumnName = mapping.DataSetColumn;
			}

			return PostProcess(table);
		}

		protected virtual DataTable PostProcess(DataTable table)
		{
			return table;
		}

		public static DataTable MapTableByName(DataTable schema, string mappingName)
		{
			SchemaMapper mapping = GetSchemaMapping(mappingName);
			return mapping.MapTable(schema);
		}

		protected virtual void ConfigureMappings(DataColumnMappingCollection collection)
		{
		}

		/// <summary>
		/// Built fresh on each call, so the shared mapper instances keep no per-call state.
		/// </summary>
		private DataColumnMappingCollection GetMappings()
		{
			DataColumnMappingCollection mappings = new DataColumnMappingCollection();
			ConfigureMappings(mappings);
			return mappings;
		}

		/// <summary>
		/// An unknown name gets a plain SchemaMapper, which renames nothing and returns the table
		/// unchanged.
		/// </summary>
		private static SchemaMapper GetSchemaMapping(string mappingName)
		{
			SchemaMapper mapping = (SchemaMapper)m_mappings[mappingName];
			if (mapping != null)
				return mapping;
			else
				return new SchemaMapper();
		}

	}


	internal class TablesMapper : SchemaMapper
	{
		protected override void ConfigureMappings(DataColumnMappingCollection collection)
		{
			collection.Add(new DataColumnMapping("TABLE_NAME", "Name"));
		}

		/// <summary>
		/// Sorting runs after the renames, which is why the sort key uses Name rather than
		/// TABLE_NAME.
		/// </summary>
		protected override DataTable PostProcess(DataTable table)
		{
			return DB2Utils.SortedCopy(table, "TABLE_CATALOG, TABLE_SCHEMA, Name");
		}

	}

	internal class ColumnsMapper : SchemaMapper
	{
		protected override void ConfigureMappings(DataColumnMappingCollection collection)
		{
			collection.Add(new DataColumnMapping("COLUMN_NAME", "Name"));
		}
	}

	internal class ProceduresMapper : SchemaMapper
	{
		protected override void ConfigureMappings(DataColumnMappingCollection collection)
		{
			collection.Add(new DataColumnMapping("PROCEDURE_NAME", "Name"));
		}

		protected override DataTable PostProcess(DataTable table)
		{
			return DB2Utils.SortedCopy(table, "PROCEDURE_CATALOG, PROCEDURE_SCHEMA, Name");
		}

	}

	internal class FunctionsMapper : SchemaMapper
	{
		protected override void ConfigureMappings(DataColumnMappingCollection collection)
		{
			collection.Add(new DataColumnMapping("FUNCTION_NAME", "Name"));
		}

		protected override DataTable PostProcess(DataTable table)
		{
			return DB2Utils.SortedCopy(table, "FUNCTION_CATALOG, FUNCTION_SCHEMA, Name");
		}
	}

	internal class ForeignKeysMapper : SchemaMapper
	{
		protected override void ConfigureMappings(DataColumnMappingCollection collection)
		{
			collection.Add(new DataColumnMapping("FK_NAME", "Name"));
			collection.Add(new DataColumnMapping("FKTABLE_NAME", "Table"));
			collection.Add(new DataColumnMapping("PKTABLE_NAME", "ReferencedTable"));
			collection.Add(new DataColumnMapping("PK_NAME", "ReferencedKey"));
		}
	}

	internal class ForeignKeyColumnsMapper : SchemaMapper
	{
		protected override void ConfigureMappings(DataColumnMappingCollection collection)
		{
			collection.Add(new DataColumnMapping("FK_NAME", "ForeignKey"));
			collection.Add(new DataColumnMapping("FKCOLUMN_NAME", "Name"));
		}
	}

	internal class IndexColumnsMapper : SchemaMapper
	{
		protected override void ConfigureMappings(DataColumnMappingCollection collection)
		{
			// Pairs with the PrimaryKeys query that GetSchema issues for IndexColumns, so the key
			// name becomes the Index column.
			collection.Add(new DataColumnMapping("PK_NAME", "Index"));
			collection.Add(new DataColumnMapping("COLUMN_NAME", "Name"));
		}
	}
}
