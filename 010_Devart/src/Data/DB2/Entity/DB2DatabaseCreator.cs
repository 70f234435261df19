/*
 * Checks whether, and drops where asked, the DB2 objects behind an Entity Framework model, picking
 * catalog tables and column names from the server kind that GetServerContext reports.
 * DatabaseExists goes through HasSchemaTables, which either returns early or runs a COUNT query
 * that BuildTableCountQuery builds from a restriction set filled by ExtractSampleParts. Dropping
 * schemas removes foreign keys before the schemas themselves. DeleteTables reads table names from
 * the catalog and queues one delete-table task per table on ExecutionList. The helper overrides
 * give the base class DB2-specific factories, name quoting and typed access to the connection and
 * version info.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Metadata.Edm;
using Devart.Common.Entity;
using System.Linq;
using System.Text;
using Devart.Common;

namespace Devart.Data.DB2.Entity
{
	internal class DB2DatabaseCreator : DatabaseCreatorBase
	{
		internal DB2DatabaseCreator(StoreItemCollection storeItemCollection, ProviderManifest providerManifest)
			: this(storeItemCollection, null, null, providerManifest)
		{
		}

		internal DB2DatabaseCreator(StoreItemCollection storeItemCollection, DbConnection connection, int? commandTimeout, ProviderManifest providerManifest)
			: base(storeItemCollection, connection, commandTimeout, providerManifest)
		{
		}

		#region Overrides

		/// <summary>
		/// Runs the base creation first, then AddEntitySetObjects for the same entity set.
		/// </summary>
		protected override void CreateEntitySet(EntitySet entitySet)
		{
			base.CreateEntitySet(entitySet);
			AddEntitySetObjects(entitySet);
		}

		/// <summary>
		/// Only columns named in the spec are checked, and a single clob, dbclob or blob column
		/// makes the whole table unsupported. The type is lowered before comparing, so "BLOB" also
		/// gives false. With no matching columns the loop never runs and the result is true.
		/// </summary>
		protected override bool IsSupported(TableSpec tableSpec, ObjectCollection table)
		{
			var columns = table.Columns.Where(x => tableSpec.ColumnNames.Contains(x.Name)).ToArray();

			foreach (var col in columns)
			{
				string serverTypeText = col.ServerType.ToLowerInvariant();
				if (serverTypeText == "clob" || serverTypeText == "dbclob" || serverTypeText == "blob")
					return false;
			}

			return true;
		}

		protected override DbDataTable CreateDataTable()
		{
			return new DB2DataTable();
		}

		#endregion Overrides

		/// <summary>
		/// The database exists when HasSchemaTables finds at least one matching table, or
		/// returns true early without querying.
		/// </summary>
		internal override bool DatabaseExists()
		{
			return IsCreationSupported() && HasSchemaTables();
		}

		/// <summary>
		/// This always returns true, so DatabaseExists depends only on HasSchemaTables.
		/// </summary>
		internal bool IsCreationSupported()
		{
			return true;
		}

		#region Virtual method overrides

		internal bool HasSchemaTables()
		{
			List<EntitySet> entitySets = GetModelSets();
			// With no entity sets in the model, forAll switches the query from matching named
			// tables to counting tables across schemas.
			bool forAll = entitySets.Count == 0;

			// Avoid expensive SQL statement when possible.
			if (forAll && EntityProviderConfig.GetCurrent().GetDatabaseScript().GetDeleteDatabaseBehaviour() !=
				DeleteDatabaseBehaviour.AllSchemaObjects)
				return true;

			string sql = BuildTableCountQuery(entitySets, forAll);
			// Any positive count means the database is taken to exist.
			return Convert.ToInt32(GetValue(sql)) > 0;
		}

		#endregion Virtual method overrides

		#region GetSchemasExistSql

		protected override string BuildTableCountQuery(IEnumerable<EntitySet> entitySets, bool forAll)
		{
			RestrictionSet samples;
			ExtractSampleParts(entitySets, forAll, out samples);

			StringBuilder sql = new StringBuilder(200);

			sql.AppendLine("SELECT COUNT(*)");
			sql.Append("  FROM ");

			// Default reads SYSCAT.TABLES, Identity reads QSYS2.SYSTABLES and Sequence reads
			// SYSIBM.SYSTABLES. Any other value throws.
			switch (GetServerContext().ServerType)
			{
				case Db2TargetKind.Default:
					sql.AppendLine("SYSCAT.TABLES");
					break;
				case Db2TargetKind.Identity:
					sql.AppendLine("QSYS2.SYSTABLES");
					break;
				case Db2TargetKind.Sequence:
					sql.AppendLine("SYSIBM.SYSTABLES");
					break;
				default:
					throw new InvalidOperationException("Unexpected DB2ServerType value.");
			}

			sql.Append(" WHERE ");

			// This switch must stay in step with the one above, because the field names belong to
			// the catalog table picked there. With forAll only the schema column is filtered.
			// Otherwise the filter uses schema and table name pairs.
			switch (GetServerContext().ServerType)
			{
				case Db2TargetKind.Default:
					if (forAll)
						sql.Append(samples.GetSampleByFields("TABSCHEMA"));
					else
						sql.Append(samples.GetSampleByFields("TABSCHEMA", "TABNAME"));
					break;
				case Db2TargetKind.Identity:
					if (forAll)
						sql.Append(samples.GetSampleByFields("TABLE_SCHEMA"));
					else
						sql.Append(samples.GetSampleByFields("TABLE_SCHEMA", "TABLE_NAME"));
					break;
				case Db2TargetKind.Sequence:
					if (forAll)
						sql.Append(samples.GetSampleByFields("CREATOR"));
					else
						sql.Append(samples.GetSampleByFields("CREATOR", "TABNAME"));
					break;
				default:
					throw new InvalidOperationException("Unexpected DB2ServerType value.");
			}

			return sql.ToString();
		}

		/// <summary>
		/// With forAll an exclude part is added before any include parts. Each entity set then adds
		/// its schema and table name.
		/// </summary>
		private void ExtractSampleParts(IEnumerable<EntitySet> entitySets, bool forAll, out RestrictionSet samples)
		{
			samples = CreateRestrictionSet();

			if (forAll)
				samples.AddExcludePart();

			foreach (EntitySet entitySet in entitySets)
			{

				string schemaName = GetSchemaName(entitySet);
				string tableName = GetObjectName(entitySet);

				// A null or empty schema name is replaced by RestrictionSet.ExcludeChar, so the
				// pair is still added.
				if (String.IsNullOrEmpty(schemaName))
					schemaName = RestrictionSet.ExcludeChar;

				samples.AddIncludePart(schemaName, tableName);
			}
		}
		#endregion GetSchemasExistSql

		#region GetExistsChildObjectsSql

		/// <summary>
		/// There is no schema cache here, so the override does nothing.
		/// </summary>
		protected override void ClearSchemaCache()
		{
		}

		protected override List<string> ListSchemaNames()
		{
			return GetStringColumnValues(DB2MetaDataCollectionNames.Schemas, "TABLE_SCHEMA");
		}

		protected override string GetCreatingSchemasDescription()
		{
			return "Creating all schemas";
		}

		protected override string GetDeletingSchemasDescription()
		{
			return "Deleting all schemas";
		}

		/// <summary>
		/// Foreign keys are deleted before the base deletes the schemas. Keep this order.
		/// </summary>
		protected override void DropSchemas(List<string> schemaNames)
		{
			DeleteForeignKeys(schemaNames);
			base.DeleteSchemas(schemaNames);
		}

		public override string GetDeletingSchemaObjectsDescription()
		{
			return "Deleting all schema objects";
		}

		protected override void DeleteTables(List<string> schemaNames)
		{
			// Without a DB2 connection nothing is queried or queued.
			if (GetConnection() == null)
				return;

			// Create sample parts
			DB2RestrictionSet samples = new DB2RestrictionSet();
			samples.AddIncludePart(schemaNames);

			List<string> tableNames = new List<string>();

			string sql;
			Db2TargetKind serverType = GetServerContext().ServerType;
			switch (serverType)
			{
				case Db2TargetKind.Default:
					// TYPE = 'T' limits the rows to tables. The Identity query also drops system
					// tables through SYSTEM_TABLE = 'N'.
					sql = "SELECT T.TABSCHEMA, T.TABNAME FROM SYSCAT.TABLES T WHERE T.TYPE = 'T' AND " +
						samples.GetSampleByFields("T.TABSCHEMA");
					break;
				case Db2TargetKind.Identity:
					sql = "SELECT T.TABLE_SCHEMA, T.TABLE_NAME FROM QSYS2.SYSTABLES T WHERE T.TYPE = 'T' AND T.SYSTEM_TABLE = 'N' AND " +
						samples.GetSampleByFields("T.TABLE_SCHEMA");
					break;
				case Db2TargetKind.Sequence:
					sql = "SELECT T.CREATOR, T.TABNAME FROM SYSIBM.SYSTABLES T WHERE T.TYPE = 'T' AND " +
						samples.GetSampleByFields("T.CREATOR");
					break;
				default:
					throw new InvalidOperationException("Unexpected DB2ServerType.");
			}

			using (DbDataReader dataReader = ExecUserQueries(sql))
			{
				while (dataReader.Read())
				{
					string schemaName = dataReader.GetString(0);
					string tableName = dataReader.GetString(1);
					// Trailing blanks are trimmed from the schema name only. Both parts are then
					// quoted through NormalizeName and joined with a dot. For example, schema "APP
					// " and table ORDERS become the quoted APP and ORDERS joined by ".".
					string tableFullName = String.Concat(NormalizeName(schemaName.TrimEnd()), ".", NormalizeName(tableName));
					tableNames.Add(tableFullName);
				}
			}

			if (tableNames.Count > 0)
			{
				foreach (string tableName in tableNames)
				{
					// Tasks are only added to ExecutionList here. They are not executed in this
					// method.
					DbTableNode task = DBActionProvider.CreateDeleteTableTask();
					task.SetAlias(tableName);
					ExecutionList.Add(task);
				}
			}
		}

		#endregion GetExistsChildObjectsSql

		#region Helpers
		/// <summary>
		/// NormalizeName and DenormalizeName are inverse steps through IdentifierQuoter: one quotes
		/// a qualified name, the other removes the quotes.
		/// </summary>
		protected override string NormalizeName(string name)
		{
			return IdentifierQuoter.QuoteQualifiedName(name);
		}

		protected override string DenormalizeName(string name)
		{
			return IdentifierQuoter.RemoveQuotes(name);
		}

		protected override ProviderCapabilities CreateCommandBuilder()
		{
			return new Db2ProviderCapabilities(GetServerContext());
		}

		protected override RestrictionSet CreateRestrictionSet()
		{
			return new DB2RestrictionSet();
		}

		protected override SqlGeneratorBase CreateObjectFactory()
		{
			return new Db2SqlGenerator2(GetServerContext());
		}

		protected override global::Devart.Common.Entity.SchemaProviderBase CreateSchemaProvider()
		{
			// The cast assumes GetCapabilities returns the Db2ProviderCapabilities that
			// CreateCommandBuilder creates.
			return new Db2IdentifierFormatter((Db2ProviderCapabilities)GetCapabilities());
		}

		protected override DbObjectBase GetDefaultOptions()
		{
			return Db2ObjectFactory.Instance;
		}

		protected override DbActionFactory GetTypeMapper()
		{
			return Db2ActionFactory.Instance;
		}

		protected Db2VersionInfo GetServerContext()
		{
			// The cast throws if the base holds version info of another type. The same holds for
			// the connection cast below.
			return (Db2VersionInfo)GetVersionInfo();
		}

		protected DB2Connection GetConnection()
		{
			return (DB2Connection)GetDbConnection();
		}

		#endregion Helpers
	}
}
