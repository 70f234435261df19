/*
 * Supplies the DB2 catalog queries and row parsing that the relational model factory runs during
 * scaffolding. Table and view lists come from SYSCAT.TABLES and SYSCAT.VIEWS, and columns come
 * from SYSCAT.COLUMNS. Foreign keys come from SYSCAT.REFERENCES joined twice to SYSCAT.KEYCOLUSE,
 * and indexes from SYSCAT.INDEXES joined to SYSCAT.INDEXCOLUSE. The column, key and index queries
 * name each table as TABSCHEMA || '.' || TABNAME and are narrowed by a DB2TableFilter's
 * WhereCondition. The table and view lists are narrowed from the TableSelectionSet using quoted
 * literals.
 */
using System;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;
using Devart.Common.Entity;
using Devart.Common.Entity.Design;

namespace Devart.Data.DB2.Entity.Design
{
  internal class DB2DatabaseModelFactory : RelationalDatabaseModelFactory
  {
    public DB2DatabaseModelFactory(ILoggerFactory loggerFactory)
      : base(loggerFactory)
    {
    }
    /// <summary>
    /// Doubles any single quote and wraps the result in quotes, e.g. O'Brien becomes 'O''Brien'; a
    /// null value yields ''.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
      return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
    }
    protected override string GetTablesSql(DbConnection connection, TableSelectionSet tableFilter)
    {
      string text = "SELECT RTRIM(T.TABSCHEMA) AS TABLE_SCHEMA,\r\n         RTRIM(T.TABNAME) AS TABLE_NAME\r\n    FROM SYSCAT.TABLES T\r\n   WHERE T.TYPE = 'T' AND\r\n         T.TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')";
      // With no selection at all, only the current schema is listed and __EFMigrationsHistory is
      // left out; once any schema or table is selected, that exclusion is not added.
      if (tableFilter == null || (!tableFilter.Schemas.Any<TableSelectionSet.Selection>() && !tableFilter.Tables.Any<TableSelectionSet.Selection>()))
      {
        return text + " AND RTRIM(T.TABSCHEMA) = CURRENT SCHEMA AND RTRIM(T.TABNAME) <> '__EFMigrationsHistory'";
      }
      // Listed schemas replace the current-schema restriction, so a selection made only of tables
      // is still confined to the current schema.
      if (tableFilter.Schemas.Any<TableSelectionSet.Selection>())
      {
        text = text + " AND RTRIM(T.TABSCHEMA) IN (" + string.Join(",", tableFilter.Schemas.Select(selection => QuoteLiteral(selection.Text))) + ")";
      }
      else
      {
        text += " AND T.TABSCHEMA = CURRENT SCHEMA";
      }
      // The schema and table conditions are joined with AND, so a table must appear in both lists
      // when both are given.
      if (tableFilter.Tables.Any<TableSelectionSet.Selection>())
      {
        text = text + " AND RTRIM(T.TABNAME) IN (" + string.Join(",", tableFilter.Tables.Select(selection => QuoteLiteral(selection.Text))) + ")";
      }
      return text;
    }
    /// <summary>
    /// Uses the same filter rules as GetTablesSql, applied to SYSCAT.VIEWS.
    /// </summary>
    protected override string GetViewsSql(DbConnection connection, TableSelectionSet tableFilter)
    {
      string text = "SELECT RTRIM(V.VIEWSCHEMA) AS TABLE_SCHEMA,\r\n         RTRIM(V.VIEWNAME) AS TABLE_NAME\r\n    FROM SYSCAT.VIEWS V\r\n   WHERE V.VIEWSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')";
      if (tableFilter == null || (!tableFilter.Schemas.Any<TableSelectionSet.Selection>() && !tableFilter.Tables.Any<TableSelectionSet.Selection>()))
      {
        return text + " AND RTRIM(V.VIEWSCHEMA) = CURRENT SCHEMA AND RTRIM(V.VIEWNAME) <> '__EFMigrationsHistory'";
      }
      if (tableFilter.Schemas.Any<TableSelectionSet.Selection>())
      {
        text = text + " AND RTRIM(V.VIEWSCHEMA) IN (" + string.Join(",", tableFilter.Schemas.Select(selection => QuoteLiteral(selection.Text))) + ")";
      }
      else
      {
        text += " AND V.VIEWSCHEMA = CURRENT SCHEMA";
      }
      if (tableFilter.Tables.Any<TableSelectionSet.Selection>())
      {
        text = text + " AND RTRIM(V.VIEWNAME) IN (" + string.Join(",", tableFilter.Tables.Select(selection => QuoteLiteral(selection.Text))) + ")";
      }
      return text;
    }
    /// <summary>
    /// The unnamed first column is the identifier that ReadTableName reads, and ORDINAL_POSITION
    /// subtracts 1 from COLNO so positions start at 0. DATA_TYPE appends " for bit data" to char,
    /// varchar and long varchar when CODEPAGE is 0. DECIMAL precision is its LENGTH, while DECFLOAT
    /// length 8 gives 16, length 16 gives 34, and any other length gives NULL.
    /// </summary>
    protected override string GetColumnsSql(DbConnection connection, TableFilter schemaScope)
    {
      return "SELECT C.TABSCHEMA || '.' || C.TABNAME,\r\n         RTRIM(C.COLNAME) AS COLUMN_NAME,\r\n         C.COLNO - 1 AS ORDINAL_POSITION,\r\n         C.NULLS AS IS_NULLABLE,\r\n         CASE\r\n           WHEN C.TYPENAME = 'CHARACTER' THEN\r\n             CASE C.CODEPAGE \r\n               WHEN 0 THEN 'char for bit data'\r\n               ELSE 'char'\r\n             END\r\n           WHEN C.TYPENAME IN ('VARCHAR', 'LONG VARCHAR') AND C.CODEPAGE = 0 THEN LOWER(C.TYPENAME) || ' for bit data'\r\n           ELSE LOWER(C.TYPENAME)\r\n         END AS DATA_TYPE,\r\n         C.LENGTH AS CHARACTER_MAXIMUM_LENGTH,\r\n         CASE C.TYPENAME\r\n           WHEN 'DECIMAL' THEN C.LENGTH\r\n           WHEN 'DECFLOAT' THEN\r\n             CASE C.LENGTH\r\n               WHEN 8 THEN 16\r\n               WHEN 16 THEN 34\r\n             END\r\n           ELSE CAST(NULL AS INTEGER)\r\n         END AS NUMERIC_PRECISION,\r\n         C.SCALE AS NUMERIC_SCALE,\r\n         C.DEFAULT AS COLUMN_DEFAULT,\r\n         C.KEYSEQ AS PK_ORDINAL,\r\n         C.IDENTITY\r\n    FROM SYSCAT.COLUMNS c\r\n   WHERE C.TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n     AND " + schemaScope.WhereCondition("C.TABSCHEMA", "C.TABNAME");
    }
    protected override string GetColumnsSqlAlt(DbConnection connection, TableFilter schemaScope)
    {
      return this.GetColumnsSql(connection, schemaScope);
    }
    /// <summary>
    /// Reads fields by alias, so it depends on the names in GetColumnsSql and on the reader being a
    /// DB2DataReader, since the cast throws for any other reader type.
    /// </summary>
    protected override void PopulateColumn(ColumnModel column, DbDataReader dr, bool ordinal)
    {
      DB2DataReader dataReader = (DB2DataReader)dr;
      column.Name = dataReader.GetString("COLUMN_NAME");
      // When ordinal is true, the column's ordinal number is left as it is.
      if (!ordinal)
      {
        column.SetOrdinalNumber(dataReader.GetInt32("ORDINAL_POSITION"));
      }
      column.SetStoreTypeName(this.FunnyTypeName(dataReader.GetString("DATA_TYPE")));
      int num = 0;
      if (!dataReader.IsDBNull("PK_ORDINAL"))
      {
        num = dataReader.GetInt32("PK_ORDINAL");
      }
      if (!dataReader.IsDBNull("COLUMN_DEFAULT"))
      {
        string defaultValue = dataReader.GetString("COLUMN_DEFAULT");
        // An empty default string is treated as having no default.
        if (defaultValue.Length > 0)
        {
          column.SetDefaultValue(defaultValue);
        }
      }
      // A nonzero KEYSEQ marks a primary-key column, which is forced non-nullable and gets
      // ValueGenerated.OnAdd when IDENTITY is "Y". Other columns take IsNullable from IS_NULLABLE,
      // and a NULL there leaves it unchanged.
      if (num != 0)
      {
        column.SetPrimaryKeyOrdinal(num);
        column.IsNullable = false;
        if (!dataReader.IsDBNull("IDENTITY") && dataReader.GetString("IDENTITY") == "Y")
        {
          column.ValueGenerated = new ValueGenerated?(ValueGenerated.OnAdd);
        }
      }
      else if (!dataReader.IsDBNull("IS_NULLABLE"))
      {
        string @string = dataReader.GetString("IS_NULLABLE");
        column.IsNullable = @string == "Y";
      }
      string a2 = column.StoreTypeName();
      // Only character, graphic and bit-data types receive a maximum length, and the comparisons
      // use the lowercase names set just above.
      if (a2 == "varchar" || a2 == "char" || a2 == "vargraphic" || a2 == "graphic" || a2 == "varchar for bit data" || a2 == "char for bit data")
      {
        if (!dataReader.IsDBNull("CHARACTER_MAXIMUM_LENGTH"))
        {
          column.SetMaxLength(dataReader.GetInt32("CHARACTER_MAXIMUM_LENGTH"));
        }
      }
      a2 = column.StoreTypeName();
      // Precision and scale are applied only to decimal and numeric columns.
      if (a2 == "decimal" || a2 == "numeric")
      {
        if (!dataReader.IsDBNull("NUMERIC_PRECISION"))
        {
          column.SetPrecision(dataReader.GetInt32("NUMERIC_PRECISION"));
        }
        if (!dataReader.IsDBNull("NUMERIC_SCALE"))
        {
          column.SetDecimals(dataReader.GetInt32("NUMERIC_SCALE"));
        }
      }
    }
    private string FunnyTypeName(string typeName)
    {
      return typeName.ToLowerInvariant();
    }
    /// <summary>
    /// Returns one row per key column pair, matched on COLSEQ, in the column order LoadForeignKeys
    /// reads. Ordering by dependent table, constraint and COLSEQ makes each key's columns arrive in
    /// sequence.
    /// </summary>
    protected override string GetForeignKeysSql(DbConnection connection, TableFilter schemaScope)
    {
      return "SELECT RTRIM(ForeignCols.CONSTNAME),\r\n         ForeignCols.TABSCHEMA || '.' || ForeignCols.TABNAME,\r\n         ForeignCols.COLNAME,\r\n         PrimaryCols.TABSCHEMA || '.' || PrimaryCols.TABNAME,\r\n         PrimaryCols.COLNAME,\r\n         ForeignCols.COLSEQ,\r\n         DELETERULE\r\n  FROM SYSCAT.REFERENCES FK\r\n       INNER JOIN SYSCAT.KEYCOLUSE PrimaryCols ON (FK.REFTABSCHEMA = PrimaryCols.TABSCHEMA AND\r\n                                                   FK.REFKEYNAME = PrimaryCols.CONSTNAME)\r\n       INNER JOIN SYSCAT.KEYCOLUSE ForeignCols ON (FK.TABSCHEMA = ForeignCols.TABSCHEMA AND\r\n                                                   FK.CONSTNAME = ForeignCols.CONSTNAME AND\r\n                                                   PrimaryCols.COLSEQ = ForeignCols.COLSEQ)\r\n WHERE " + schemaScope.WhereCondition("FK.TABSCHEMA", "FK.TABNAME") + "\r\nORDER BY 2, 1, 6";
    }
    /// <summary>
    /// Maps the DELETERULE codes A, C, N and R; a null or any other value gives no action.
    /// </summary>
    protected override ReferentialAction? ParseReferentialAction(object value)
    {
      string text = value as string;
      if (text == null)
      {
        return null;
      }
      string text2 = text;
      string text3 = text2;
      switch (text3)
      {
        case "A":
          return new ReferentialAction?(ReferentialAction.NoAction);
        case "C":
          return new ReferentialAction?(ReferentialAction.Cascade);
        case "N":
          return new ReferentialAction?(ReferentialAction.SetNull);
        case "R":
          return new ReferentialAction?(ReferentialAction.Restrict);
      }
      return null;
    }
    protected override string GetIndexesSql(DbConnection connection, TableFilter schemaScope)
    {
      // Rows with UNIQUERULE 'P' are excluded, and UNIQUERULE is passed to CreateIndex; rows are
      // ordered by table, index and COLSEQ.
      return "SELECT RTRIM(i.INDNAME),\r\n         i.TABSCHEMA || '.' || i.TABNAME,\r\n         c.COLNAME,\r\n         c.COLSEQ,\r\n         i.UNIQUERULE\r\n    FROM SYSCAT.INDEXES i\r\n         INNER JOIN SYSCAT.INDEXCOLUSE c ON (i.INDSCHEMA = c.INDSCHEMA AND\r\n                                             i.INDNAME = c.INDNAME)\r\n   WHERE i.UNIQUERULE != 'P'\r\n     AND " + schemaScope.WhereCondition("i.TABSCHEMA", "i.TABNAME") + "\r\nORDER BY 2, 1, 4";
    }
    /// <summary>
    /// Only the exact string "U" counts as a user table.
    /// </summary>
    protected override bool IsUserTable(object obj)
    {
      return (obj as string) == "U";
    }
    protected override DbConnection CreateConnection()
    {
      return new DB2Connection();
    }
    /// <summary>
    /// Supplies the filter that PopulateDatabaseModel fills with table names and whose
    /// WhereCondition narrows the column, key and index queries.
    /// </summary>
    protected override TableFilter CreateTableFilter()
    {
      return new DB2TableFilter();
    }
  }
}
