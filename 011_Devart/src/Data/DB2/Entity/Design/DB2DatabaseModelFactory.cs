/*
 * Supplies the DB2 side of scaffolding: SQL over the SYSCAT catalog views that selects tables,
 * views, columns, foreign keys and indexes, and the conversion of their rows into column settings,
 * referential actions and index uniqueness. The column, foreign key and index queries each return
 * a TABSCHEMA || '.' || TABNAME key that the shared reader code looks up in tablesByName. Each
 * also appends the WHERE fragment produced by the filter from CreateTableFilter. Their column
 * positions must stay in step with the positions read by DatabaseModelFactoryBase, while
 * ReadColumn reads by alias.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Common.Entity;
using Devart.Common.Entity.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;

namespace Devart.Data.DB2.Entity.Design {
	internal class DB2DatabaseModelFactory : DatabaseModelFactoryBase {
		public DB2DatabaseModelFactory(ILoggerFactory loggerFactory) : base(loggerFactory) {
		}

		/// <summary>
		/// Selects ordinary tables (TYPE 'T') outside the listed system schemas. With no selection
		/// set, or one with neither schemas nor tables, it keeps the current schema and drops
		/// __EFMigrationsHistory. Otherwise schemas and tables are added as IN lists, and with
		/// tables but no schemas the current schema still applies.
		/// </summary>
		protected override string GetTablesCommandText( DbConnection connection, TableSelectionSet tableSelectionSet ) {
			string sql = "SELECT RTRIM(T.TABSCHEMA) AS TABLE_SCHEMA,\r\n" +
				"         RTRIM(T.TABNAME) AS TABLE_NAME\r\n" +
				"    FROM SYSCAT.TABLES T\r\n" +
				"   WHERE T.TYPE = 'T' AND\r\n" +
				"         T.TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')";
			if (tableSelectionSet == null || (!(tableSelectionSet.Schemas.Any<TableSelectionSet.Selection>() || tableSelectionSet.Tables.Any<TableSelectionSet.Selection>()))) {
				return sql + " AND RTRIM(T.TABSCHEMA) = CURRENT SCHEMA AND RTRIM(T.TABNAME) <> '__EFMigrationsHistory'";
			}
			if (tableSelectionSet.Schemas.Any<TableSelectionSet.Selection>()) {
				// For schemas S1 and A'B this appends AND RTRIM(T.TABSCHEMA) IN ('S1','A''B').
				sql = sql + " AND RTRIM(T.TABSCHEMA) IN (" + string.Join(",", Enumerable.Select<TableSelectionSet.Selection, string>(tableSelectionSet.Schemas, (Func<TableSelectionSet.Selection, string>) (selection => {
					return ToSqlLiteral(selection.Text);
				}))) + ")";
			}
			else {
				sql += " AND T.TABSCHEMA = CURRENT SCHEMA";
			}
			if (tableSelectionSet.Tables.Any<TableSelectionSet.Selection>()) {
				sql = sql + " AND RTRIM(T.TABNAME) IN (" + string.Join(",", Enumerable.Select<TableSelectionSet.Selection, string>(tableSelectionSet.Tables, (Func<TableSelectionSet.Selection, string>) (selection => {
					return ToSqlLiteral(selection.Text);
				}))) + ")";
			}
			return sql;
		}

		/// <summary>
		/// Builds the same schema and name conditions as GetTablesCommandText, but over
		/// SYSCAT.VIEWS, so it returns view schemas and names under the TABLE_SCHEMA and TABLE_NAME
		/// aliases.
		/// </summary>
		protected override string GetColumnsCommandText( DbConnection connection, TableSelectionSet tableSelectionSet ) {
			string sql = "SELECT RTRIM(V.VIEWSCHEMA) AS TABLE_SCHEMA,\r\n" +
				"         RTRIM(V.VIEWNAME) AS TABLE_NAME\r\n" +
				"    FROM SYSCAT.VIEWS V\r\n" +
				"   WHERE V.VIEWSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')";
			if (tableSelectionSet == null || (!(tableSelectionSet.Schemas.Any<TableSelectionSet.Selection>() || tableSelectionSet.Tables.Any<TableSelectionSet.Selection>()))) {
				return sql + " AND RTRIM(V.VIEWSCHEMA) = CURRENT SCHEMA AND RTRIM(V.VIEWNAME) <> '__EFMigrationsHistory'";
			}
			if (tableSelectionSet.Schemas.Any<TableSelectionSet.Selection>()) {
				sql = sql + " AND RTRIM(V.VIEWSCHEMA) IN (" + string.Join(",", Enumerable.Select<TableSelectionSet.Selection, string>(tableSelectionSet.Schemas, (Func<TableSelectionSet.Selection, string>) (selection => {
					return ToSqlLiteral(selection.Text);
				}))) + ")";
			}
			else {
				sql += " AND V.VIEWSCHEMA = CURRENT SCHEMA";
			}
			if (tableSelectionSet.Tables.Any<TableSelectionSet.Selection>()) {
				sql = sql + " AND RTRIM(V.VIEWNAME) IN (" + string.Join(",", Enumerable.Select<TableSelectionSet.Selection, string>(tableSelectionSet.Tables, (Func<TableSelectionSet.Selection, string>) (selection => {
					return ToSqlLiteral(selection.Text);
				}))) + ")";
			}
			return sql;
		}

		/// <summary>
		/// Wraps a value in single quotes and doubles any quote inside, so a'b becomes 'a''b' and
		/// null becomes an empty quoted literal.
		/// </summary>
		private static string ToSqlLiteral( string value ) {
			return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
		}

		/// <summary>
		/// Column 0 is the key read by ReadTableKey. DATA_TYPE turns CHARACTER into char, or char
		/// for bit data when CODEPAGE is 0. It appends for bit data to VARCHAR and LONG VARCHAR
		/// with CODEPAGE 0, and lowercases other type names. NUMERIC_PRECISION is LENGTH for
		/// DECIMAL, 16 or 34 for a DECFLOAT of LENGTH 8 or 16, and null otherwise.
		/// </summary>
		protected override string GetColumnsQuery(System.Data.Common.DbConnection connection, ObjectFilter filter) {
			return
				"SELECT C.TABSCHEMA || '.' || C.TABNAME,\r\n" +
				"         RTRIM(C.COLNAME) AS COLUMN_NAME,\r\n" +
				"         C.COLNO - 1 AS ORDINAL_POSITION,\r\n" +
				"         C.NULLS AS IS_NULLABLE,\r\n" +
				"         CASE\r\n" +
				"           WHEN C.TYPENAME = 'CHARACTER' THEN\r\n" +
				"             CASE C.CODEPAGE \r\n" +
				"               WHEN 0 THEN 'char for bit data'\r\n" +
				"               ELSE 'char'\r\n" +
				"             END\r\n" +
				"           WHEN C.TYPENAME IN ('VARCHAR', 'LONG VARCHAR') AND C.CODEPAGE = 0 THEN LOWER(C.TYPENAME) || ' for bit data'\r\n" +
				"           ELSE LOWER(C.TYPENAME)\r\n" +
				"         END AS DATA_TYPE,\r\n" +
				"         C.LENGTH AS CHARACTER_MAXIMUM_LENGTH,\r\n" +
				"         CASE C.TYPENAME\r\n" +
				"           WHEN 'DECIMAL' THEN C.LENGTH\r\n" +
				"           WHEN 'DECFLOAT' THEN\r\n" +
				"             CASE C.LENGTH\r\n" +
				"               WHEN 8 THEN 16\r\n" +
				"               WHEN 16 THEN 34\r\n" +
				"             END\r\n" +
				"           ELSE CAST(NULL AS INTEGER)\r\n" +
				"         END AS NUMERIC_PRECISION,\r\n" +
				"         C.SCALE AS NUMERIC_SCALE,\r\n" +
				"         C.DEFAULT AS COLUMN_DEFAULT,\r\n" +
				"         C.KEYSEQ AS PK_ORDINAL,\r\n" +
				"         C.IDENTITY\r\n" +
				"    FROM SYSCAT.COLUMNS c\r\n" +
				"   WHERE C.TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n" +
				"     AND " + filter.GetTableCondition("C.TABSCHEMA", "C.TABNAME");
		}

		protected override string GetColumnsFallbackQuery( DbConnection connection, ObjectFilter filter ) {
			return this.GetColumnsQuery(connection, filter);
		}

		/// <summary>
		/// Requires a DB2DataReader, since values are fetched by alias. A non-null PK_ORDINAL
		/// creates the table's primary key object on first use, but only a nonzero value makes the
		/// column a key column. A key column is then marked not nullable, added to the key, and
		/// given ValueGenerated.OnAdd when IDENTITY is Y. Other columns take nullability from
		/// IS_NULLABLE, where Y or YES means nullable, and keep their setting when it is null.
		/// </summary>
		protected override void ReadColumn( DatabaseColumn column, System.Data.Common.DbDataReader reader, bool skipOrdinal ) {
			DB2DataReader db2Reader = (DB2DataReader)reader;
			column.Name = db2Reader.GetString("COLUMN_NAME");
			// ORDINAL_POSITION is COLNO minus one and is stored through SetPrimaryKeyOrdinal.
			if (!skipOrdinal) {
				DatabaseColumnExtensions.SetPrimaryKeyOrdinal(column, db2Reader.GetInt32("ORDINAL_POSITION"));
			}
			DatabaseColumnExtensions.SetStoreType(column, this.NormalizeDataType(db2Reader.GetString("DATA_TYPE")));
			int primaryKeyOrdinal = 0;
			if (!db2Reader.IsDBNull("PK_ORDINAL")) {
				if (column.Table.PrimaryKey == null) {
					column.Table.PrimaryKey = new DatabasePrimaryKey { Table = column.Table };
				}
				// The ordinal follows the catalog KEYSEQ, not read order.
				primaryKeyOrdinal = Convert.ToInt32(db2Reader["PK_ORDINAL"]);
			}
			if (!db2Reader.IsDBNull("COLUMN_DEFAULT")) {
				string defaultValue = db2Reader.GetString("COLUMN_DEFAULT");
				// An empty default string sets no default SQL.
				if (defaultValue.Length > 0) {
					DatabaseColumnExtensions.SetDefaultValueSql(column, defaultValue);
				}
			}
			if (primaryKeyOrdinal != 0) {
				DatabaseColumnExtensions.AddPrimaryKeyOrdinal(column, primaryKeyOrdinal);
				column.IsNullable = false;
				column.Table.PrimaryKey.Columns.Add(column);
				if (!db2Reader.IsDBNull("IDENTITY") && db2Reader.GetString("IDENTITY") == "Y") {
					column.ValueGenerated = new Microsoft.EntityFrameworkCore.Metadata.ValueGenerated?(Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.OnAdd);
				}
			}
			else if (!db2Reader.IsDBNull("IS_NULLABLE")) {
				string nullable = db2Reader.GetString("IS_NULLABLE");
				column.IsNullable = nullable == "Y" || nullable == "YES";
			}
			string storeType = DatabaseColumnExtensions.GetStoreType(column);
			// Max length is set only for these six types; long varchar and others get none.
			if ((storeType == "varchar") || (storeType == "char") || (storeType == "vargraphic") || (storeType == "graphic") || (storeType == "varchar for bit data") || (storeType == "char for bit data")) {
				if (!db2Reader.IsDBNull("CHARACTER_MAXIMUM_LENGTH")) {
					DatabaseColumnExtensions.SetMaxLength(column, db2Reader.GetInt32("CHARACTER_MAXIMUM_LENGTH"));
				}
			}
			storeType = DatabaseColumnExtensions.GetStoreType(column);
			// A decimal row with LENGTH 10 and SCALE 2 gets precision 10 and scale 2.
			if (storeType == "decimal" || storeType == "numeric") {
				if (!db2Reader.IsDBNull("NUMERIC_PRECISION")) {
					DatabaseColumnExtensions.SetPrecision(column, db2Reader.GetInt32("NUMERIC_PRECISION"));
				}
				if (!db2Reader.IsDBNull("NUMERIC_SCALE")) {
					DatabaseColumnExtensions.SetScale(column, db2Reader.GetInt32("NUMERIC_SCALE"));
				}
			}
		}

		private string NormalizeDataType( string dataType ) {
			return dataType.ToLowerInvariant();
		}

		/// <summary>
		/// Columns follow the positions ReadForeignKeys reads. Key columns of both sides are paired
		/// by equal COLSEQ, and ORDER BY 2, 1, 6 keeps each constraint's rows together in column
		/// order.
		/// </summary>
		protected override string GetForeignKeysQuery( DbConnection connection, ObjectFilter filter ) {
			return
				"SELECT RTRIM(ForeignCols.CONSTNAME),\r\n" +
				"         ForeignCols.TABSCHEMA || '.' || ForeignCols.TABNAME,\r\n" +
				"         ForeignCols.COLNAME,\r\n" +
				"         PrimaryCols.TABSCHEMA || '.' || PrimaryCols.TABNAME,\r\n" +
				"         PrimaryCols.COLNAME,\r\n" +
				"         ForeignCols.COLSEQ,\r\n" +
				"         DELETERULE\r\n" +
				"  FROM SYSCAT.REFERENCES FK\r\n" +
				"       INNER JOIN SYSCAT.KEYCOLUSE PrimaryCols ON (FK.REFTABSCHEMA = PrimaryCols.TABSCHEMA AND\r\n" +
				"                                                   FK.REFKEYNAME = PrimaryCols.CONSTNAME)\r\n" +
				"       INNER JOIN SYSCAT.KEYCOLUSE ForeignCols ON (FK.TABSCHEMA = ForeignCols.TABSCHEMA AND\r\n" +
				"                                                   FK.CONSTNAME = ForeignCols.CONSTNAME AND\r\n" +
				"                                                   PrimaryCols.COLSEQ = ForeignCols.COLSEQ)\r\n" +
				" WHERE " + filter.GetTableCondition("FK.TABSCHEMA", "FK.TABNAME") + "\r\n" +
				"ORDER BY 2, 1, 6";
		}

		/// <summary>
		/// Maps DELETERULE codes A, C, N and R to NoAction, Cascade, SetNull and Restrict; null,
		/// non-string values and other codes give no action.
		/// </summary>
		protected override System.Nullable<Microsoft.EntityFrameworkCore.Migrations.ReferentialAction> ParseReferentialAction( object value ) {
			string rule = value as string;
			if (rule == null) {
				return default(Microsoft.EntityFrameworkCore.Migrations.ReferentialAction?);
			}
			switch (rule) {
				case "A":
					return Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.NoAction;
				case "C":
					return Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade;
				case "N":
					return Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.SetNull;
				case "R":
					return Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict;
				default:
					return default(Microsoft.EntityFrameworkCore.Migrations.ReferentialAction?);
			}
		}

		/// <summary>
		/// Columns follow the positions ReadIndexes reads, indexes with UNIQUERULE P are excluded,
		/// and rows come ordered by table, index and column sequence.
		/// </summary>
		protected override string GetIndexesQuery( System.Data.Common.DbConnection connection, ObjectFilter filter ) {
			return
				"SELECT RTRIM(i.INDNAME),\r\n" +
				"         i.TABSCHEMA || '.' || i.TABNAME,\r\n" +
				"         c.COLNAME,\r\n" +
				"         c.COLSEQ,\r\n" +
				"         i.UNIQUERULE\r\n" +
				"    FROM SYSCAT.INDEXES i\r\n" +
				"         INNER JOIN SYSCAT.INDEXCOLUSE c ON (i.INDSCHEMA = c.INDSCHEMA AND\r\n" +
				"                                             i.INDNAME = c.INDNAME)\r\n" +
				"   WHERE i.UNIQUERULE != 'P'\r\n" +
				"     AND " + filter.GetTableCondition("i.TABSCHEMA", "i.TABNAME") + "\r\n" +
				"ORDER BY 2, 1, 4";
		}

		/// <summary>
		/// Only the code U is unique; null or any other value is not.
		/// </summary>
		protected override bool ParseIsUnique( object value ) {
			return value as string == "U";
		}

		protected override DbConnection CreateConnection() {
			return new DB2Connection();
		}

		/// <summary>
		/// This filter collects the model's tables in LoadColumns and supplies the WHERE fragments
		/// of the column, foreign key and index queries.
		/// </summary>
		protected override ObjectFilter CreateTableFilter() {
			return new Db2SqlSyntax();
		}
	}
}
