/*
 * Adapts the generic synchronization connection to DB2. It supplies DB2 quoting, the name length
 * limit, parameter types and GUID literals. It answers existence, column and key lookups against
 * the DB2 catalog, and it shapes the SQL type text and templates used to build sync objects. Each
 * catalog lookup follows the same path: strip double quotes, split the name into schema and
 * object, default an empty schema to the upper-cased user id, then run a parameterized query
 * between BeginConnection and EndConnection. A sequence is created alongside the store objects; it
 * supplies peer timestamps and is handed to the insert procedure template.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Devart.Data.Synchronization;
using Microsoft.Synchronization.Data;
using Microsoft.Synchronization;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.DB2.Synchronization
{
    internal class DB2SyncConnection : SyncConnection
    {
        public DB2SyncConnection(DbConnection dbConnection)
            : base(dbConnection)
        {
        }

        /// <summary>
        /// The double quote delimits identifiers, and GetColumnName(DbSyncColumnDescription) and
        /// RemoveQuotes rely on this same character.
        /// </summary>
        public override string Quote
        {
            get
            {
                return "\"";
            }
        }

        /// <summary>
        /// Reported to the base class as the longest allowed object name, 128 characters.
        /// </summary>
        protected override int MaxNameLength
        {
            get
            {
                return 128;
            }
        }

        public override DbParameter CreateParameter()
        {
            return new DB2Parameter();
        }

        /// <summary>
        /// Writes a GUID as a DB2 binary string literal. The 16 bytes from ToByteArray become 32
        /// hex digits once the hyphens from BitConverter.ToString are removed, wrapped in x'...'.
        /// The bytes follow ToByteArray order, where the first three fields are little-endian, so
        /// the hex does not read like the Guid's usual string form.
        /// </summary>
        public override string EscapeGuid(Guid guid)
        {
            return string.Format(@"x'{0}'", BitConverter.ToString(guid.ToByteArray()).Replace("-", ""));
        }

        /// <summary>
        /// Each existence check passes its own catalog query with two ? markers: schema first,
        /// object name second. This matches the order in which ShemaObjectExists adds its
        /// parameters.
        /// </summary>
        public override bool SequenceExists(string name)
        {
            return ShemaObjectExists(name, "SELECT 1 FROM SYSIBM.SYSSEQUENCES WHERE SEQSCHEMA=? AND SEQNAME=?");
        }

        public override bool TriggerExists(string name)
        {
            return ShemaObjectExists(name, "SELECT 1 FROM SYSIBM.SYSTRIGGERS WHERE SCHEMA=? AND NAME=?");
        }

        public override bool TableExists(string name)
        {
            return ShemaObjectExists(name, "SELECT 1 FROM SYSCAT.TABLES WHERE TABSCHEMA=? AND TABNAME=?");
        }

        public override bool ProcedureExists(string name)
        {
            return ShemaObjectExists(name, "SELECT 1 FROM SYSCAT.PROCEDURES WHERE PROCSCHEMA=? AND PROCNAME=?");
        }

        /// <summary>
        /// Returns the key column names in key order. Only key columns have KEYSEQ &gt; 0, and
        /// ORDER BY KEYSEQ keeps a composite key in its declared order. A table with no key gives
        /// an empty list. The schema is matched against TBCREATOR.
        /// </summary>
        protected override List<string> GetPrimaryKeys(string tableName)
        {
            this.BeginConnection();
            try
            {
                List<string> pkColumns = new List<string>();

                string objectSchema, objectName;
                ParseObjectName(RemoveQuotes(tableName), out objectSchema, out objectName);

                DbCommand command = DbConnection.CreateCommand();
                command.CommandTimeout = this.CommandTimeout;
                command.CommandText = "SELECT Name FROM SYSIBM.SYSCOLUMNS WHERE TBNAME = ? AND TBCREATOR = ? AND KEYSEQ > 0  ORDER BY KEYSEQ ASC";
                // Parameters are added table first, then schema, to match the order of the ?
                // markers in the query.
                command.Parameters.Add(new DB2Parameter("table", objectName));
                command.Parameters.Add(new DB2Parameter("schema", GetSchema(objectSchema)));
                using (DbDataReader r = command.ExecuteReader())
                    while (r.Read())
                        pkColumns.Add(r["Name"].ToString());

                return pkColumns;
            }
            finally
            {
                // EndConnection runs even when the query throws, so every BeginConnection is
                // paired.
                this.EndConnection();
            }
        }

        /// <summary>
        /// Calls the SYSIBM.SQLCOLUMNS procedure with schema and table from the parsed name, and
        /// null for catalog, column name and options. Rows of the filled table are later read
        /// through GetColumnName(DataRow) and GetDataType.
        /// </summary>
        protected override DataTable GetSchemaColumns(string name)
        {
            this.BeginConnection();
            try
            {
                string objectSchema, objectName;
                ParseObjectName(RemoveQuotes(name), out objectSchema, out objectName);

                DB2Command command = new DB2Command("CALL SYSIBM.SQLCOLUMNS(?,?,?,?,?)", (DB2Connection)DbConnection);
                command.Parameters.Add(new DB2Parameter("catalog", null));
                command.Parameters.Add(new DB2Parameter("schema", GetSchema(objectSchema)));
                command.Parameters.Add(new DB2Parameter("table", objectName));
                command.Parameters.Add(new DB2Parameter("columnName", null));
                command.Parameters.Add(new DB2Parameter("options", null));

                DataTable result = new DataTable("Columns");
                DB2DataAdapter adapter = new DB2DataAdapter(command);
                adapter.Fill(result);
                return result;
            }
            finally
            {
                this.EndConnection();
            }
        }

        /// <summary>
        /// The sequence is created before the base store objects, and DropStoreObjects drops it
        /// after them, so it exists for as long as those objects do.
        /// </summary>
        public override void CreateStoreObjects()
        {
            CreateObject(SyncObjectType.Sequence);
            base.CreateStoreObjects();
        }

        public override void DropStoreObjects()
        {
            base.DropStoreObjects();
            DropObject(SyncObjectType.Sequence);
        }

        /// <summary>
        /// Delete and insert procedures get DB2-specific template values in place of the caller's
        /// parameters: the full scope-info name as TableName, or the full sequence name as
        /// SequenceName. Every other type, ScopeInfo and Trigger included, passes the caller's
        /// values through unchanged.
        /// </summary>
        public override void CreateObject(SyncObjectType type, string name, object parameters)
        {
            switch (type)
            {
                case SyncObjectType.ScopeInfo:
                    base.CreateObject(type, name, parameters);
                    break;
                case SyncObjectType.Trigger:
                    base.CreateObject(SyncObjectType.Trigger, name, parameters);
                    break;
                case SyncObjectType.DeleteProcedure:
                    base.CreateObject(type, name, new { TableName = GetFullName(SyncObjectType.ScopeInfo) });
                    break;
                case SyncObjectType.InsertProcedure:
                    base.CreateObject(type, name, new { SequenceName = GetFullName(SyncObjectType.Sequence) });
                    break;
                default:
                    base.CreateObject(type, name, parameters);
                    break;
            }
        }



        /// <summary>
        /// Names the key column of the SQLCOLUMNS result, the same column that
        /// GetColumnName(DataRow) reads.
        /// </summary>
        protected override string KeyColumnName
        {
            get { return "Column_Name"; }
        }

        /// <summary>
        /// Opens the connection if needed and leaves it open. DB2CommandBuilder then fills in the
        /// procedure's parameters, and their names are normalized: lower-cased, with a leading p_
        /// removed, so P_SYNC_INITIALIZE becomes sync_initialize. That parameter is replaced with a
        /// SmallInt DB2SyncParameter, so a boolean given to it is stored as 1 or 0.
        /// </summary>
        protected override void DeriveParameters(IDbCommand command)
        {
            if (command.Connection.State != ConnectionState.Open)
                command.Connection.Open();

            DB2CommandBuilder.DeriveParameters((DB2Command)command);

            for (int i = 0; i < command.Parameters.Count; i++)
            {
                DbParameter parameter = (DbParameter)command.Parameters[i];
                parameter.ParameterName = parameter.ParameterName.ToLower();
                if (parameter.ParameterName.StartsWith("p_"))
                    parameter.ParameterName = parameter.ParameterName.Substring(2);
                if (parameter.ParameterName == "sync_initialize")
                {
                    command.Parameters[i] = new DB2SyncParameter("sync_initialize", DB2Type.SmallInt);
                }
            }
        }

        /// <summary>
        /// Peer timestamps come from the store's sequence, so each evaluation of this expression in
        /// SQL yields a new number.
        /// </summary>
        protected override string LocalCreatePeerTimestamp
        {
            get { return "NEXT VALUE FOR " + GetFullName(SyncObjectType.Sequence); }
        }

        protected override string GetColumnName(DataRow columnDesc)
        {
            return (string)columnDesc["Column_Name"];
        }

        protected override void GetDataType(DataRow columnDesc, out string type, out int length, out int precision, out int scale, out bool nullable)
        {
            type = columnDesc["type_name"].ToString();
            // Null catalog values become 0; the casts assume SQLCOLUMNS returns int and short for
            // these columns. Precision is COLUMN_SIZE (NUM_PREC_RADIX is only the radix, 10 or 2).
            length = columnDesc.IsNull("char_octet_length") ? 0 : (int)columnDesc["char_octet_length"];
            precision = columnDesc.IsNull("column_size") ? 0 : (int)columnDesc["column_size"];
            scale = columnDesc.IsNull("decimal_digits") ? 0 : (short)columnDesc["decimal_digits"];
            // Only the exact text YES counts as nullable; NO, an empty value or anything else
            // gives false.
            nullable = columnDesc["is_nullable"].ToString() == "YES";
        }

        protected override string GetColumnTypeDefinition(DbSyncColumnDescription column)
        {
            string length = string.Empty;
            // Only the switch compares in lower case; the type is written back with its original
            // spelling. For example, varchar with Size 50 and IsNullable false gives varchar(50)
            // NOT NULL.
            switch (column.Type.ToLowerInvariant())
            {
                case "numeric":
                case "decimal":
                    // Only numeric and decimal get precision and scale, for example "DECIMAL(10,2)";
                    // types other than the ones listed get no length.
                    length = string.Format("({0},{1})", column.Precision, column.Scale);
                    break;
                case "character varying":
                case "varchar":
                case "character":
                case "char":
                    length = string.Format("({0})", column.Size);
                    break;
            }
            var nullable = string.Empty;
            if (!column.IsNullable)
                nullable = " NOT NULL";
            return string.Format("{0}{1}{2}", column.Type, length, nullable);
        }



        protected override string GetColumnTypeParameterDefinition(DbSyncColumnDescription column)
        {
            // Numeric and decimal take precision and scale, for example "DECIMAL(10,2)"; else a
            // size that is empty or "0" gives the bare type, for example "integer"; otherwise
            // "varchar(50)".
            string type = column.Type.ToLowerInvariant();
            if (type == "numeric" || type == "decimal")
                return string.Format("{0}({1},{2})", column.Type, column.Precision, column.Scale);
            if (string.IsNullOrEmpty(column.Size) || column.Size == "0")
                return column.Type;
            return string.Format("{0}({1})", column.Type, column.Size);
        }

        /// <summary>
        /// Declares a filter parameter using its DB2Type enum name. Character, graphic and binary
        /// types add the size, for example region VarChar(50); any other type is written bare after
        /// the parameter name.
        /// </summary>
        protected override string GetFilterParameterDefinition(DbParameter filterParameter)
        {
            DB2Parameter p = (DB2Parameter)filterParameter;
            if (p.DB2Type == DB2Type.VarChar ||
                    p.DB2Type == DB2Type.Char ||
                    p.DB2Type == DB2Type.VarGraphic ||
                    p.DB2Type == DB2Type.Graphic ||
                    p.DB2Type == DB2Type.Binary ||
                    p.DB2Type == DB2Type.VarBinary)
                return string.Format("{0} {1}({2})", filterParameter.ParameterName, p.DB2Type.ToString(), p.Size);

            return string.Format("{0} {1}", p.ParameterName, p.DB2Type.ToString());
        }

        /// <summary>
        /// Fills the template's Name placeholder with objectName, then passes the parameters object
        /// to Inject. This lets the anonymous objects built in CreateObject supply their property
        /// values when they reach this method.
        /// </summary>
        protected override string GenerateTemplate(string tempalteName, string objectName, object parameters)
        {
            return GetTemplate(tempalteName).InjectSingleValue("Name", objectName).Inject(parameters);
        }

        /// <summary>
        /// Puts Quote on both sides of the unquoted name, so ID becomes "ID".
        /// </summary>
        protected override string GetColumnName(DbSyncColumnDescription column)
        {
            return string.Format("{1}{0}{1}", column.UnquotedName, Quote);
        }

        /// <summary>
        /// Builds an UPDATE that copies filter column values from the base table into the tracking
        /// table, matching rows on every primary key column. Filter columns that are also key
        /// columns, as judged by TrakingTableColumnComparer, are skipped. For key ID and filters ID
        /// and Region this gives UPDATE trk t SET (t."Region") = ( Select "Region" FROM tbl m WHERE
        /// m."ID" = t."ID" ).
        /// </summary>
        public override string PopulateTrackingTableNewFilterColumns(string tableName, string trackingTableName, IEnumerable<DbSyncColumnDescription> primaryKey, IEnumerable<DbSyncColumnDescription> filterColumns)
        {
            StringBuilder trackingTableSetPart = new StringBuilder();
            StringBuilder primaryKeyWherePart = new StringBuilder();
            StringBuilder selectListPart = new StringBuilder();

            bool first = true;
            foreach (DbSyncColumnDescription column in primaryKey)
            {
                if (!first)
                    primaryKeyWherePart.Append(" AND ");

                primaryKeyWherePart.Append(string.Format("m.{0} = t.{0}", GetColumnName(column)));

                first = false;
            }

            first = true;
            foreach (DbSyncColumnDescription column in filterColumns)
            {
                if (!primaryKey.Contains(column, new TrakingTableColumnComparer()))
                {
                    if (!first)
                    {
                        trackingTableSetPart.Append(", ");
                        selectListPart.Append(", ");
                    }

                    // The SET list and the select list are appended in step, so the nth target
                    // column receives the nth selected value.
                    trackingTableSetPart.Append(string.Format("t.{0}", GetColumnName(column)));
                    selectListPart.Append(GetColumnName(column));

                    first = false;
                }
            }

            return string.Format(@"UPDATE {0} t
SET ({2}) = ( Select {4}
FROM {1} m
WHERE {3} )", trackingTableName, tableName, trackingTableSetPart, primaryKeyWherePart, selectListPart);
        }

        #region Internal
        private string[] GetArgumentsConstraints(string name)
        {
            string objectSchema, objectName;
            ParseObjectName(name, out objectSchema, out objectName);

            return new[] { objectSchema, objectName, null, null, null };
        }

        /// <summary>
        /// Returns true when the catalog query yields a row, because ExecuteScalar gives null for
        /// an empty result. The name is matched exactly as written once quotes are removed; no case
        /// folding is done here.
        /// </summary>
        private bool ShemaObjectExists(string name, string script)
        {
            this.BeginConnection();
            try
            {
                string objectSchema, objectName;
                ParseObjectName(RemoveQuotes(name), out objectSchema, out objectName);

                DbCommand command = DbConnection.CreateCommand();
                command.CommandTimeout = this.CommandTimeout;
                command.CommandText = script;
                command.Parameters.Add(new DB2Parameter("schema", GetSchema(objectSchema)));
                command.Parameters.Add(new DB2Parameter("name", objectName));

                return command.ExecuteScalar() != null;
            }
            finally
            {
                this.EndConnection();
            }
        }

        /// <summary>
        /// Strips every double quote, so "S"."T" becomes S.T before ParseObjectName splits it.
        /// </summary>
        private string RemoveQuotes(string input)
        {
            return input.Replace("\"", "");
        }

        /// <summary>
        /// A null or empty schema falls back to the connection's user id in upper case, so db2admin
        /// becomes DB2ADMIN. That value is then used as the schema in catalog lookups.
        /// </summary>
        private string GetSchema(string schema)
        {
            if (string.IsNullOrEmpty(schema))
                schema = ((DB2Connection)DbConnection).UserId.ToUpperInvariant();
            return schema;
        }
        #endregion
    }
}
