/*
 * Supplies the DB2-specific parts of the provider services that create and drop database objects
 * for an entity model. Each catalog query first picks the system table and column names for the
 * connected server kind, then appends a WHERE clause built by a schema filter. The filter is built
 * from entity-set schema and name pairs, or from a list of schema names. HasExistingTables turns a
 * COUNT(*) over the catalog into a yes or no. PopulateTables reads the qualified names of user
 * tables in the given schemas and queues one action per table in nd. The remaining overrides
 * return DB2-specific helpers such as the data table, schema filter, table builder, name mapper
 * and action factory.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Data.EntityClient;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Transactions;
using System.Xml.Schema;
using System.Xml.XPath;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
    internal class DB2ProviderServices : DbProviderServicesBase
    {
        /// <summary>
        /// Chains to the full constructor with no connection and no timeout.
        /// </summary>
        internal DB2ProviderServices(StoreItemCollection storeItems, ProviderManifestBase2 manifest)
            : this(storeItems, default(DbConnection), default(int?), manifest)
        {
        }

        internal DB2ProviderServices(StoreItemCollection storeItems, DbConnection connection, int? timeout, ProviderManifestBase2 manifest)
            : base(storeItems, connection, timeout, manifest)
        {
        }

        protected override void InitializeEntitySet(EntitySet entitySet)
        {
            base.InitializeEntitySet(entitySet);
            // Base initialization runs first, then the extra step e runs on the same entity set.
            this.e(entitySet);
        }

        protected override bool SupportsTableColumns(StoreContext context, TableDefinition2 table)
        {
            // Only descriptors from table.e() whose m() value is in context.i() are checked.
            // ToArray materializes them before the loop. The server type is lowercased, so "BLOB"
            // and "Blob" both match "blob" and return false. An empty selection returns true.
            foreach (TableDescriptor each in Enumerable.ToArray(from item in table.e() where context.i().Contains(item.m()) select item))
            {
                string type = each.ServerType.ToLowerInvariant();

                if (type == "clob" || type == "dbclob" || type == "blob")
                {
                    return false;
                }
            }

            return true;
        }

        protected override Devart.Common.DbDataTable CreateDataTable()
        {
            return new DB2DataTable();
        }

        internal override bool CanDropDatabase()
        {
            // SupportsSchemas always returns true, so the result rests only on HasExistingTables.
            return this.SupportsSchemas() && this.HasExistingTables();
        }

        internal bool SupportsSchemas()
        {
            return true;
        }

        internal bool HasExistingTables()
        {
            List<EntitySet> entitySets = this.w();
            // With no entity sets, the table count covers whole schemas rather than named tables.
            bool deleteAllSchemaObjects = (entitySets.Count == 0);
            // If there are no entity sets and the configured delete behaviour is not
            // AllSchemaObjects, this returns true without running any query.
            if ((deleteAllSchemaObjects) && (ProviderServices.Validator().b().a() != DeleteDatabaseBehaviour.AllSchemaObjects))
            {
                return true;
            }

            string q = this.BuildTableCountQuery(entitySets, deleteAllSchemaObjects);
            // h runs the count query and returns a scalar, which Convert.ToInt32 converts. Any
            // count above zero means tables exist.
            int objectsCount = Convert.ToInt32(this.h(q));
            return (objectsCount > 0);
        }

        protected override string BuildTableCountQuery(IEnumerable<EntitySet> entitySets, bool allSchemas)
        {
            SchemaFilterBase condition;
            // The filter must be filled before the WHERE clause is written, because BuildFilter
            // reads its keys and values.
            this.CreateTableFilter(entitySets, allSchemas, out condition);

            StringBuilder q = new StringBuilder(200);
            q.AppendLine("SELECT COUNT(*)");
            q.Append("  FROM ");

            // Each server kind has its own catalog table. Any other kind throws before a query is
            // built.
            switch (ConnectionInfo.GetServerType())
            {
                case Db2IdentityKind.a:
                    q.AppendLine("SYSCAT.TABLES");
                    break;
                case Db2IdentityKind.b:
                    q.AppendLine("QSYS2.SYSTABLES");
                    break;
                case Db2IdentityKind.c:
                    q.AppendLine("SYSIBM.SYSTABLES");
                    break;
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType value.");
            }

            q.Append(" WHERE ");

            // This switch must follow the same cases as the one above, so the column names belong
            // to the catalog table already chosen. For example, kind a with allSchemas false
            // yields SELECT COUNT(*) FROM SYSCAT.TABLES WHERE followed by BuildFilter("TABSCHEMA",
            // "TABNAME").
            switch (ConnectionInfo.GetServerType())
            {
                case Db2IdentityKind.a:
                    if (allSchemas)
                    {
                        q.Append(condition.BuildFilter("TABSCHEMA"));
                    }
                    else
                    {
                        q.Append(condition.BuildFilter("TABSCHEMA", "TABNAME"));
                    }
                    break;
                case Db2IdentityKind.b:
                    if (allSchemas)
                    {
                        q.Append(condition.BuildFilter("TABLE_SCHEMA"));
                    }
                    else
                    {
                        q.Append(condition.BuildFilter("TABLE_SCHEMA", "TABLE_NAME"));
                    }
                    
                    break;
                case Db2IdentityKind.c:
                    if (allSchemas)
                    {
                        q.Append(condition.BuildFilter("CREATOR"));
                    }
                    else
                    {
                        q.Append(condition.BuildFilter("CREATOR", "TABNAME"));
                    }
                    break;
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType value.");
            }

            return q.ToString();
        }

        private void CreateTableFilter(IEnumerable<EntitySet> entitySets, bool allSchemas, out SchemaFilterBase filter)
        {
            filter = this.CreateScriptBuilder();
            if (allSchemas)
            {
                // The default key is added only when whole schemas are counted.
                filter.AddDefaultKey();
            }

            foreach (EntitySet each in entitySets)
            {
                string schema = this.i(each);
                string name = this.g(each);
                // A null or empty schema is stored under SchemaFilterBase.CurrentSchemaKey rather
                // than as an empty string.
                if (string.IsNullOrEmpty(schema))
                {
                    schema = SchemaFilterBase.CurrentSchemaKey;
                }

                filter.AddValue(schema, name);
            }
        }

        /// <summary>
        /// No schema state is kept here, so there is nothing to reset.
        /// </summary>
        protected override void ResetSchemaState()
        {
        }

        protected override List<string> GetSchemaNames()
        {
            // Schema names are taken from the TABLE_SCHEMA column of the Schemas metadata
            // collection.
            return this.a(DB2MetaDataCollectionNames.Schemas, "TABLE_SCHEMA");
        }

        protected override string CreateAllSchemasDescription
        {
            get
            {
                return "Creating all schemas";
            }
        }
        protected override string DeleteAllSchemasDescription
        {
            get
            {
                return "Deleting all schemas";
            }
        }
        protected override void ApplySchemaNames(List<string> schemaNames)
        {
            // e processes the list before the base class applies the names.
            this.e(schemaNames);
            base.ApplySchemaNames(schemaNames);
        }

        public override string DeleteAllSchemaObjectsDescription
        {
            get
            {
                return "Deleting all schema objects";
            }
        }

        protected override void PopulateTables(List<string> schemaNames)
        {
            // Without a DB2 connection, no tables are read and nd is left unchanged.
            if (this.Connection == null)
            {
                return;
            }

            // The filter holds the schema names only, so the query matches every table in those
            // schemas.
            Db2SchemaFilter condition = new Db2SchemaFilter();
            condition.AddKeys(schemaNames);

            List<string> names = new List<string>();

            string q;
            switch (ConnectionInfo.GetServerType())
            {
                case Db2IdentityKind.a:
                    // Each kind keeps only rows with TYPE 'T'. The query for kind b also drops
                    // rows where SYSTEM_TABLE is not 'N'.
                    q = "SELECT T.TABSCHEMA, T.TABNAME FROM SYSCAT.TABLES T WHERE T.TYPE = 'T' AND " + condition.BuildFilter("T.TABSCHEMA");
                    break;
                case Db2IdentityKind.b:
                    q = "SELECT T.TABLE_SCHEMA, T.TABLE_NAME FROM QSYS2.SYSTABLES T WHERE T.TYPE = 'T' AND T.SYSTEM_TABLE = 'N' AND " + condition.BuildFilter("T.TABLE_SCHEMA");
                    break;
                case Db2IdentityKind.c:
                    q = "SELECT T.CREATOR, T.TABNAME FROM SYSIBM.SYSTABLES T WHERE T.TYPE = 'T' AND " + condition.BuildFilter("T.CREATOR");
                    break;
                default:
                    throw new InvalidOperationException("Unexpected DB2ServerType.");
            }

            // The reader is disposed once all names are collected, before any action is created.
            using (DbDataReader reader = this.g(q))
            {
                while (reader.Read())
                {
                    string schema = reader.GetString(0);
                    string table = reader.GetString(1);

                    // TrimEnd with an empty array strips trailing white space from the schema
                    // only, and the table name is not trimmed. For example, schema "S1  " and
                    // table "T" give QuoteIdentifier("S1") + "." + QuoteIdentifier("T").
                    string name = this.QuoteIdentifier(schema.TrimEnd(new char[0])) + "." + this.QuoteIdentifier(table);
                    names.Add(name);
                }
            }

            if (names.Count > 0)
            {
                foreach (string each in names)
                {
                    // Each qualified table name gets its own action from x(), which is set by e
                    // and appended to nd in read order.
                    LabeledAction deleteCommand = this.x().CreateRoutineDefinition();
                    deleteCommand.e(each);
                    nd.Add(deleteCommand);
                }
            }
        }

        protected override string QuoteIdentifier(string name)
        {
            // Identifiers are quoted only as far as IdentifierQuoter is configured to quote them.
            return IdentifierQuoter.QuoteIfConfigured(name);
        }

        protected override string EscapeValue(string value)
        {
            // Values have their quotes removed rather than escaped.
            return IdentifierQuoter.RemoveQuotes(value);
        }

        protected override ProviderCapabilities CreateMetadataLoader()
        {
            return new Db2ProviderManifest(this.ConnectionInfo);
        }

        protected override SchemaFilterBase CreateScriptBuilder()
        {
            return new Db2SchemaFilter();
        }

        protected override b2 CreateTableBuilder()
        {
            return new j(this.ConnectionInfo);
        }

        protected override bm CreateDataAccessor()
        {
            // The manifest from y() is cast to Db2ProviderManifest, so any other manifest type
            // throws InvalidCastException.
            return new Db2EntityNameMapper((Db2ProviderManifest)this.y());
        }

        protected override cn GetSyntaxProvider()
        {
            return fv.nw;
        }

        protected override DbActionFactory GetDialect()
        {
            return Db2ActionFactory.Instance;
        }

        /// <summary>
        /// Hides the base ConnectionInfo with a typed view. A base value of another type makes the
        /// getter throw.
        /// </summary>
        protected new Db2ServerVersion ConnectionInfo
        {
            get
            {
                return (Db2ServerVersion)base.ConnectionInfo;
            }
        }

        protected DB2Connection Connection
        {
            get
            {
                // aj() is cast to DB2Connection, so a connection of another type throws here
                // rather than yielding null.
                return (DB2Connection)this.aj();
            }
        }
    }
}
