/*
 * Checks whether a DB2 database exists, creates it by running the create script, and deletes it by
 * dropping schemas or their objects, using Entity Framework Core's relational creator
 * dependencies. Existence and table checks build COUNT(*) queries over a system catalog chosen by
 * the server dialect from Context(): SYSCAT for Modern, QSYS2 for Medium and SYSIBM for Legacy.
 * The configured delete behaviour decides which queries run: schema counts only in Schema mode,
 * and whole-schema table counts only in AllSchemaObjects mode. DropTables reads the user tables of
 * the given schemas and queues one drop-table command per table into Commands.
 */
namespace Devart.Data.DB2.Entity
{
    using global::Devart.Common.Entity;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Text;
    using Microsoft.EntityFrameworkCore.Metadata;
    using Microsoft.EntityFrameworkCore.Storage;

    internal class DB2DatabaseCreator : ScriptedDatabaseCreator
    {
        public DB2DatabaseCreator(RelationalDatabaseCreatorDependencies dependencies, IRawSqlCommandBuilder rawSqlCommandBuilder, IRelationalTypeMapper typeMapper)
            : base(dependencies, rawSqlCommandBuilder, typeMapper)
        {
        }

        /// <summary>
        /// Existence depends only on the schema check, so outside Schema delete mode the database
        /// always counts as existing.
        /// </summary>
        public override bool Exists()
        {
            return this.SchemaExists();
        }

        protected override bool HasTables()
        {
            return !HasNoTables();
        }

        public override void Create()
        {
            this.ExecuteCreateScript();
        }

        public override void Delete()
        {
            this.ExecuteDrop();
        }

        /// <summary>
        /// True when the model's schemas are found but none of its tables are.
        /// </summary>
        internal override bool UsesSchemaNames()
        {
            return this.SchemaExists() && this.HasNoTables();
        }

        /// <summary>
        /// Queries only in Schema delete mode, with at least one entity type and at least one
        /// schema besides DefaultSchema; in every other case it returns true. For example, with
        /// schemas {DefaultSchema, "S1"}, only S1 is counted, and a count of 0 gives false. On the
        /// Legacy dialect, BuildSchemaCountSql throws NotSupportedException.
        /// </summary>
        internal bool SchemaExists()
        {
            //checking schemas
            if (ProviderRegistry.GetDatabaseCreatorOptions().GetDeleteOptions().GetDeleteBehaviour() == DeleteDatabaseBehaviour.Schema)
            {
                List<IEntityType> types = this.GetEntityTypes2();
                if (types.Count > 0)
                {
                    List<string> schemas = this.b(types);
                    if (schemas.Contains(ObjectFilter.DefaultSchema))
                        schemas.Remove(ObjectFilter.DefaultSchema);

                    if (schemas.Count > 0)
                    {
                        var schemaCondition = new Db2SqlSyntax();
                        // A single count covers all listed schemas, so finding any one of them is
                        // enough to return true.
                        schemaCondition.AddSchemas(schemas);
                        string schemaSql = this.BuildSchemaCountSql(schemaCondition);
                        var res = this.ExecuteScalar2(schemaSql);
                        return Convert.ToInt32(res) > 0;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the count query finds no tables; an empty model outside
        /// AllSchemaObjects mode skips the query and returns true.
        /// </summary>
        internal bool HasNoTables()
        {
            List<IEntityType> types = this.GetEntityTypes2();
            var allObjectsFromSchema = types.Count == 0;
            if (allObjectsFromSchema && ProviderRegistry.GetDatabaseCreatorOptions().GetDeleteOptions().GetDeleteBehaviour() != DeleteDatabaseBehaviour.AllSchemaObjects)
                return true; // no check of tables from nameless schema
            // With an empty model, which can only reach this line in AllSchemaObjects mode, the
            // condition matches whole schemas instead of named tables.
            string sql = this.BuildTableListSql(types, allObjectsFromSchema);
            var res = this.ExecuteScalar2(sql);
            // A null scalar converts to 0 and counts as no tables.
            return Convert.ToInt32(res) <= 0;
        }

        /// <summary>
        /// The FROM and WHERE clauses are chosen by the same dialect switch, because the catalog's
        /// column names differ. On Modern this gives "SELECT COUNT(*)", "  FROM SYSCAT.TABLES", "
        /// WHERE " followed by a condition on TABSCHEMA and TABNAME. Legacy uses CREATOR as its
        /// schema column.
        /// </summary>
        protected override string BuildTableListSql(IEnumerable<IEntityType> innerTypes, bool useAllTablesFromSchemaMode)
        {
            ObjectFilter condition;
            this.BuildTableCondition(innerTypes, useAllTablesFromSchemaMode, out condition);

            var sql = new StringBuilder(200);

            sql.AppendLine("SELECT COUNT(*)");

            sql.Append("  FROM ");
            switch (Context().Dialect)
            {
                case ColumnSizeKind.Modern:
                    sql.AppendLine("SYSCAT.TABLES"); break;
                case ColumnSizeKind.Medium:
                    sql.AppendLine("QSYS2.SYSTABLES"); break;
                case ColumnSizeKind.Legacy:
                    sql.AppendLine("SYSIBM.SYSTABLES"); break;
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType value.");
            }
            sql.Append(" WHERE ");
            switch (Context().Dialect)
            {
                case ColumnSizeKind.Modern:
                    //condition schemas
                    if (useAllTablesFromSchemaMode) sql.Append(condition.GetSchemaCondition("TABSCHEMA"));
                    else sql.Append(condition.GetTableCondition("TABSCHEMA", "TABNAME"));
                    break;
                case ColumnSizeKind.Medium:
                    if (useAllTablesFromSchemaMode) sql.Append(condition.GetSchemaCondition("TABLE_SCHEMA"));
                    else sql.Append(condition.GetTableCondition("TABLE_SCHEMA", "TABLE_NAME"));
                    break;
                case ColumnSizeKind.Legacy:
                    if (useAllTablesFromSchemaMode) sql.Append(condition.GetSchemaCondition("CREATOR"));
                    else sql.Append(condition.GetTableCondition("CREATOR", "TABNAME"));
                    break;
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType value.");
            }
            return sql.ToString();
        }

        private void BuildTableCondition(IEnumerable<IEntityType> innerTypes, bool useAllTablesFromSchemaMode, out ObjectFilter condition)
        {
            condition = CreateSqlSyntax();
            // All-tables mode is set before any table is added, so the condition knows its mode
            // while tables are added.
            if (useAllTablesFromSchemaMode)
            {
                condition.SetAllTablesMode();
            }
            foreach (IEntityType entityType in innerTypes)
            {
                // The schema that the SQL generators leave out is looked for as the current one.
                string schemaName = EntitySqlGenerationHelper.WrittenSchema(GetSchemaName(entityType));
                string tableName = GetTableName(entityType);
                // An entity with no written schema is recorded under DefaultSchema, the same name
                // that SchemaExists removes before counting schemas.
                if (string.IsNullOrEmpty(schemaName))
                {
                    schemaName = ObjectFilter.DefaultSchema;
                }
                condition.AddTable(schemaName, tableName);
            }
        }

        /// <summary>
        /// The WHERE clause only tests the schema-name column, so the count is the number of listed
        /// schemas that the catalog holds.
        /// </summary>
        private string BuildSchemaCountSql(ObjectFilter schemaCondition)
        {
            var sql = new StringBuilder(250);

            sql.AppendLine("SELECT COUNT(*)");

            sql.Append("  FROM ");
            switch (Context().Dialect)
            {
                case ColumnSizeKind.Modern:
                    sql.AppendLine("SYSCAT.SCHEMATA"); break;
                case ColumnSizeKind.Medium:
                    sql.AppendLine("QSYS2.SYSSCHEMAS"); break;
                case ColumnSizeKind.Legacy:
                    // There is no schema catalog query for Legacy.
                    throw new NotSupportedException();
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType value.");
            }
            sql.Append(" WHERE ");
            switch (Context().Dialect)
            {
                case ColumnSizeKind.Modern:
                    //schema condition
                    sql.Append(schemaCondition.GetSchemaCondition("SCHEMANAME")); break;
                case ColumnSizeKind.Medium:
                    sql.Append(schemaCondition.GetSchemaCondition("SCHEMA_NAME")); break;
                case ColumnSizeKind.Legacy:
                    throw new NotSupportedException();
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType value.");
            }
            return sql.ToString();
        }

        protected override void DropForeignKeys()
        {
        }

        /// <summary>
        /// The ignored names are the values of the TABLE_SCHEMA column in the Schemas metadata
        /// collection.
        /// </summary>
        protected override List<string> GetIgnoredTableNames()
        {
            return ReadSchemaColumn(DB2MetaDataCollectionNames.Schemas, "TABLE_SCHEMA");
        }

        protected override string TableDropComment()
        {
            return "Creating all schemas";
        }

        protected override string SchemaDropComment()
        {
            return "Deleting all schemas";
        }

        protected override void DropSchemas(List<string> commands)
        {
            // The commands from DropAllObjects are queued before the ones the base class adds for
            // the schemas.
            this.DropAllObjects(commands);
            base.DropSchemas(commands);
        }

        public override string AllObjectsDropComment()
        {
            return "Deleting all schema objects";
        }

        protected override void DropTables(List<string> schemas)
        {
            // Without a connection, no tables are read and no commands are queued.
            if (Connection() == null) return;

            var schemaCondition = new Db2SqlSyntax();
            schemaCondition.AddSchemas(schemas);

            List<string> tables = new List<string>();

            string GET_ALL_USER_TABLES_SQL;
            switch (Context().Dialect)
            {
                case ColumnSizeKind.Modern:
                    // TYPE 'T' limits each query to tables; Medium also excludes system tables
                    // through SYSTEM_TABLE = 'N'.
                    GET_ALL_USER_TABLES_SQL = "SELECT T.TABSCHEMA, T.TABNAME FROM SYSCAT.TABLES T WHERE T.TYPE = 'T' AND " + schemaCondition.GetSchemaCondition("T.TABSCHEMA"); break;
                case ColumnSizeKind.Medium:
                    GET_ALL_USER_TABLES_SQL = "SELECT T.TABLE_SCHEMA, T.TABLE_NAME FROM QSYS2.SYSTABLES T WHERE T.TYPE = 'T' AND T.SYSTEM_TABLE = 'N' AND " + schemaCondition.GetSchemaCondition("T.TABLE_SCHEMA"); break;
                case ColumnSizeKind.Legacy:
                    GET_ALL_USER_TABLES_SQL = "SELECT T.CREATOR, T.TABNAME FROM SYSIBM.SYSTABLES T WHERE T.TYPE = 'T' AND " + schemaCondition.GetSchemaCondition("T.CREATOR"); break;
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType.");
            }
            // The reader is closed before any command is built; the identifiers are gathered into
            // a list first.
            using (DbDataReader r = this.ExecuteReader(GET_ALL_USER_TABLES_SQL))
            {
                while (r.Read())
                {
                    string schemaName = r.GetString(0);
                    string tableName = r.GetString(1);
                    // TrimEnd with an empty array removes trailing white space, and only the
                    // schema name is trimmed. For example, "APP  " and "ORDERS" become
                    // QuoteIdentifier("APP") + "." + QuoteIdentifier("ORDERS").
                    string tableIdentifier = QuoteIdentifier(schemaName.TrimEnd(Array.Empty<char>())) + "." + QuoteIdentifier(tableName);
                    tables.Add(tableIdentifier);
                }
            }
            if (tables.Count > 0)
            {
                foreach (string t in tables)
                {
                    // Each table gets its own drop command, added to Commands in the order the
                    // catalog returned the tables.
                    ThreeLabelBoolAction command = CommandFactory.NewDropTable();
                    command.SetName(t);
                    Commands.Add(command);
                }
            }
        }

        protected override string QuoteIdentifier(string identifier)
        {
            return Db2NameHelper.FormatIdentifier(identifier);
        }

        protected override string QuoteObjectName(string name)
        {
            return Db2NameHelper.UnquoteIdentifier(name);
        }

        protected override EntityMetadataReader CreateSettings()
        {
            return new DB2SqlProvider(this.Context());
        }

        protected override ObjectFilter CreateSqlSyntax()
        {
            return new Db2SqlSyntax();
        }

        protected override EntityTypeMapper CreateScriptWriterFactory()
        {
            return new DB2DatabaseInspector(this.Context());
        }

        protected override EntityScriptBuilder CreateCommandSink()
        {
            // Settings must be a DB2SqlProvider, like the one CreateSettings returns, or this cast
            // throws.
            return new DB2ScriptGenerator((DB2SqlProvider)this.Settings);
        }

        protected override EntitySqlGenerator CreateScriptFactory()
        {
            return DB2EntityMetadata.Instance;
        }

        protected override EntityProviderInfo CreateCommandFactory()
        {
            return DB2ProviderServices.Instance;
        }

        /// <summary>
        /// TypeMappings is cast to Db2VersionInfo, and its Dialect selects the catalog in every SQL
        /// builder here; an unexpected value throws InvalidOperationException.
        /// </summary>
        protected Db2VersionInfo Context()
        {
            return (Db2VersionInfo)this.TypeMappings;
        }

        /// <summary>
        /// DbConnection is cast to DB2Connection; DropTables relies on a null result to skip its
        /// work.
        /// </summary>
        protected DB2Connection Connection()
        {
            return (DB2Connection)this.DbConnection;
        }
    }
}
