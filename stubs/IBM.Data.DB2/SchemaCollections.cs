// Stand-in for IBM's DB2 .NET driver that hands the work to PostgreSQL through Npgsql.
// The driver's own schema collections (DB2Connection.GetSchema): MetaDataCollections and
// Restrictions describe the collections below, which are read from the SYSCAT catalog views
// (stubs/db2-catalog.sql). Restrictions are (catalog, schema, name[, sub-name]) in the order that
// Restrictions lists; null or empty means no filter. A restriction is a LIKE pattern: a quoted one
// ("Name") is unquoted and matched as written, an unquoted one matches whatever the case, as DB2
// folds unquoted names (PostgreSQL folds them the other way, so callers that pass the name they
// created a table with, e.g. webpages_Membership, still find it).
using System;
using System.Data;
using System.Globalization;
using System.Text;
using Npgsql;

namespace IBM.Data.DB2
{
  internal static class SchemaCollections
  {
    /// <summary>
    /// A collection served from the catalog: the query gives the collection's columns (quoted
    /// upper-case names), the restrictions name the columns they filter, in restriction order.
    /// </summary>
    private sealed class Collection
    {
      internal readonly string Name;
      internal readonly int IdentifierParts;
      internal readonly string[] Restrictions;
      internal readonly string Query;
      internal readonly string OrderBy;

      internal Collection(string name, int identifierParts, string[] restrictions, string query, string orderBy)
      {
        Name = name;
        IdentifierParts = identifierParts;
        Restrictions = restrictions;
        Query = query;
        OrderBy = orderBy;
      }
    }

    private static readonly Collection[] collections = new Collection[]
    {
      new Collection("Schemas", 1,
        new[] { "TABLE_CATALOG", "TABLE_SCHEMA" },
        "SELECT current_database()::varchar AS \"TABLE_CATALOG\", s.schemaname AS \"TABLE_SCHEMA\", s.owner AS \"OWNER\", " +
        "s.definertype AS \"DEFINER_TYPE\", s.remarks AS \"REMARKS\" FROM syscat.schemata s",
        "\"TABLE_SCHEMA\""),
      new Collection("Tables", 2,
        new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE" },
        "SELECT current_database()::varchar AS \"TABLE_CATALOG\", t.tabschema AS \"TABLE_SCHEMA\", t.tabname AS \"TABLE_NAME\", " +
        "(CASE t.type WHEN 'V' THEN 'VIEW' WHEN 'S' THEN 'MATERIALIZED QUERY TABLE' WHEN 'N' THEN 'NICKNAME' ELSE 'TABLE' END)::varchar AS \"TABLE_TYPE\", " +
        "t.remarks AS \"REMARKS\" FROM syscat.tables t",
        "\"TABLE_SCHEMA\", \"TABLE_NAME\""),
      new Collection("Views", 2,
        new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" },
        "SELECT current_database()::varchar AS \"TABLE_CATALOG\", v.viewschema AS \"TABLE_SCHEMA\", v.viewname AS \"TABLE_NAME\", " +
        "v.readonly::varchar AS \"READ_ONLY\", v.text AS \"VIEW_DEFINITION\", t.remarks AS \"REMARKS\" FROM syscat.views v " +
        "JOIN syscat.tables t ON t.tabschema = v.viewschema AND t.tabname = v.viewname",
        "\"TABLE_SCHEMA\", \"TABLE_NAME\""),
      new Collection("Columns", 3,
        new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME" },
        "SELECT current_database()::varchar AS \"TABLE_CATALOG\", c.tabschema AS \"TABLE_SCHEMA\", c.tabname AS \"TABLE_NAME\", " +
        "c.colname AS \"COLUMN_NAME\", (c.colno + 1)::integer AS \"ORDINAL_POSITION\", c.typename AS \"DATA_TYPE_NAME\", " +
        "c.length AS \"COLUMN_SIZE\", c.scale::integer AS \"DECIMAL_DIGITS\", " +
        "(CASE c.nulls WHEN 'Y' THEN 'YES' ELSE 'NO' END)::varchar AS \"IS_NULLABLE\", c.\"default\" AS \"COLUMN_DEFAULT\", " +
        "c.remarks AS \"REMARKS\" FROM syscat.columns c",
        "\"TABLE_SCHEMA\", \"TABLE_NAME\", \"ORDINAL_POSITION\""),
      new Collection("Procedures", 2,
        new[] { "PROCEDURE_CATALOG", "PROCEDURE_SCHEMA", "PROCEDURE_NAME" },
        "SELECT current_database()::varchar AS \"PROCEDURE_CATALOG\", p.procschema AS \"PROCEDURE_SCHEMA\", p.procname AS \"PROCEDURE_NAME\", " +
        "p.specificname AS \"SPECIFIC_NAME\", p.remarks AS \"REMARKS\" FROM syscat.procedures p",
        "\"PROCEDURE_SCHEMA\", \"PROCEDURE_NAME\", \"SPECIFIC_NAME\""),
      // COLUMN_NAME is the parameter's name, as IBM's driver names it; COLUMN_TYPE: 1 input, 2
      // input/output, 4 output, 0 a result column.
      new Collection("ProcedureParameters", 3,
        new[] { "PROCEDURE_CATALOG", "PROCEDURE_SCHEMA", "PROCEDURE_NAME", "COLUMN_NAME" },
        "SELECT current_database()::varchar AS \"PROCEDURE_CATALOG\", p.routineschema AS \"PROCEDURE_SCHEMA\", p.routinename AS \"PROCEDURE_NAME\", " +
        "p.parmname AS \"COLUMN_NAME\", p.ordinal::integer AS \"ORDINAL_POSITION\", " +
        "(CASE p.rowtype WHEN 'P' THEN 1 WHEN 'B' THEN 2 WHEN 'O' THEN 4 ELSE 0 END)::integer AS \"COLUMN_TYPE\", " +
        "p.typename AS \"DATA_TYPE_NAME\", p.length AS \"COLUMN_SIZE\", p.scale::integer AS \"DECIMAL_DIGITS\", " +
        "p.specificname AS \"SPECIFIC_NAME\" FROM syscat.routineparms p " +
        "JOIN syscat.procedures r ON r.specificname = p.specificname AND r.procschema = p.routineschema",
        "\"PROCEDURE_SCHEMA\", \"PROCEDURE_NAME\", \"SPECIFIC_NAME\", \"ORDINAL_POSITION\""),
      new Collection("PrimaryKeys", 3,
        new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME" },
        "SELECT current_database()::varchar AS \"TABLE_CATALOG\", k.tabschema AS \"TABLE_SCHEMA\", k.tabname AS \"TABLE_NAME\", " +
        "k.colname AS \"COLUMN_NAME\", k.colseq::integer AS \"KEY_SEQ\", k.constname AS \"PK_NAME\" FROM syscat.keycoluse k " +
        "JOIN syscat.tabconst c ON c.constname = k.constname AND c.tabschema = k.tabschema AND c.tabname = k.tabname AND c.type = 'P'",
        "\"TABLE_SCHEMA\", \"TABLE_NAME\", \"KEY_SEQ\""),
      // The foreign key's n-th column refers to the n-th column of the parent key.
      new Collection("ForeignKeys", 3,
        new[] { "PKTABLE_CATALOG", "PKTABLE_SCHEMA", "PKTABLE_NAME", "FKTABLE_CATALOG", "FKTABLE_SCHEMA", "FKTABLE_NAME" },
        "SELECT current_database()::varchar AS \"PKTABLE_CATALOG\", r.reftabschema AS \"PKTABLE_SCHEMA\", r.reftabname AS \"PKTABLE_NAME\", " +
        "pk.colname AS \"PKCOLUMN_NAME\", current_database()::varchar AS \"FKTABLE_CATALOG\", r.tabschema AS \"FKTABLE_SCHEMA\", " +
        "r.tabname AS \"FKTABLE_NAME\", fk.colname AS \"FKCOLUMN_NAME\", fk.colseq::integer AS \"KEY_SEQ\", " +
        "r.updaterule::varchar AS \"UPDATE_RULE\", r.deleterule::varchar AS \"DELETE_RULE\", " +
        "r.constname AS \"FK_NAME\", r.refkeyname AS \"PK_NAME\" FROM syscat.\"references\" r " +
        "JOIN syscat.keycoluse fk ON fk.constname = r.constname AND fk.tabschema = r.tabschema AND fk.tabname = r.tabname " +
        "LEFT JOIN syscat.keycoluse pk ON pk.constname = r.refkeyname AND pk.tabschema = r.reftabschema AND pk.tabname = r.reftabname " +
        "AND pk.colseq = fk.colseq",
        "\"FKTABLE_SCHEMA\", \"FKTABLE_NAME\", \"FK_NAME\", \"KEY_SEQ\""),
      // UNIQUE_RULE: P primary key, U unique, D duplicates allowed.
      new Collection("Indexes", 2,
        new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "INDEX_NAME" },
        "SELECT current_database()::varchar AS \"TABLE_CATALOG\", i.tabschema AS \"TABLE_SCHEMA\", i.tabname AS \"TABLE_NAME\", " +
        "i.indschema AS \"INDEX_SCHEMA\", i.indname AS \"INDEX_NAME\", i.uniquerule::varchar AS \"UNIQUE_RULE\", " +
        "i.colcount::integer AS \"COLUMN_COUNT\", i.remarks AS \"REMARKS\" FROM syscat.indexes i",
        "\"TABLE_SCHEMA\", \"TABLE_NAME\", \"INDEX_NAME\""),
      // ASC_OR_DESC: A ascending, D descending.
      new Collection("IndexColumns", 3,
        new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "INDEX_NAME", "COLUMN_NAME" },
        "SELECT current_database()::varchar AS \"TABLE_CATALOG\", i.tabschema AS \"TABLE_SCHEMA\", i.tabname AS \"TABLE_NAME\", " +
        "i.indschema AS \"INDEX_SCHEMA\", i.indname AS \"INDEX_NAME\", u.colname AS \"COLUMN_NAME\", " +
        "u.colseq::integer AS \"ORDINAL_POSITION\", u.colorder::varchar AS \"ASC_OR_DESC\" FROM syscat.indexcoluse u " +
        "JOIN syscat.indexes i ON i.indschema = u.indschema AND i.indname = u.indname",
        "\"TABLE_SCHEMA\", \"TABLE_NAME\", \"INDEX_NAME\", \"ORDINAL_POSITION\"")
    };

    /// <summary>
    /// The collections that Npgsql's own tables serve (reshaped by DB2Connection.GetSchema).
    /// </summary>
    private static readonly string[] nativeCollections = new[] { "DataSourceInformation", "DataTypes", "ReservedWords" };

    internal static bool IsNative(string collectionName)
    {
      foreach (string name in nativeCollections)
        if (string.Equals(name, collectionName, StringComparison.OrdinalIgnoreCase))
          return true;
      return false;
    }

    /// <summary>
    /// The collection's table; an unknown collection or too many restrictions throw ArgumentException.
    /// </summary>
    internal static DataTable Get(NpgsqlConnection connection, string collectionName, string[] restrictionValues)
    {
      if (string.Equals(collectionName, "MetaDataCollections", StringComparison.OrdinalIgnoreCase))
      {
        CheckNoRestrictions(collectionName, restrictionValues);
        return GetMetaDataCollections();
      }
      if (string.Equals(collectionName, "Restrictions", StringComparison.OrdinalIgnoreCase))
      {
        CheckNoRestrictions(collectionName, restrictionValues);
        return GetRestrictions();
      }
      Collection collection = Find(collectionName);
      if (collection == null)
        throw new ArgumentException("The requested collection (" + collectionName + ") is not defined.", "collectionName");
      // Callers pass trailing null restrictions beyond a collection's own (Procedures gets four),
      // so only a value in an extra place is refused.
      int count = restrictionValues == null ? 0 : restrictionValues.Length;
      for (; count > collection.Restrictions.Length; count--)
        if (!string.IsNullOrEmpty(restrictionValues[count - 1]))
          throw new ArgumentException("More restrictions were provided than the requested collection (" + collection.Name + ") supports.", "restrictionValues");

      StringBuilder sql = new StringBuilder("SELECT * FROM (").Append(collection.Query).Append(") AS s");
      using (NpgsqlCommand command = new NpgsqlCommand())
      {
        command.Connection = connection;
        string separator = " WHERE ";
        for (int i = 0; i < count; i++)
        {
          string value = restrictionValues[i];
          if (string.IsNullOrEmpty(value))
            continue;
          string parameter = "@r" + i.ToString(CultureInfo.InvariantCulture);
          string column = "\"" + collection.Restrictions[i] + "\"";
          sql.Append(separator);
          separator = " AND ";
          if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
          {
            // As text: SYSCAT.TABLES reports its names as citext, whose LIKE ignores case.
            sql.Append(column).Append("::text LIKE ").Append(parameter);
            value = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
          }
          else
            sql.Append("upper(").Append(column).Append(") LIKE upper(").Append(parameter).Append(')');
          command.Parameters.AddWithValue(parameter.Substring(1), value);
        }
        sql.Append(" ORDER BY ").Append(collection.OrderBy);
        command.CommandText = sql.ToString();
        DataTable table = new DataTable(collection.Name);
        table.Locale = CultureInfo.InvariantCulture;
        using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
          adapter.Fill(table);
        return table;
      }
    }

    private static Collection Find(string collectionName)
    {
      foreach (Collection collection in collections)
        if (string.Equals(collection.Name, collectionName, StringComparison.OrdinalIgnoreCase))
          return collection;
      return null;
    }

    private static void CheckNoRestrictions(string collectionName, string[] restrictionValues)
    {
      if (restrictionValues != null && Array.Exists(restrictionValues, value => !string.IsNullOrEmpty(value)))
        throw new ArgumentException("More restrictions were provided than the requested collection (" + collectionName + ") supports.", "restrictionValues");
    }

    /// <summary>
    /// The catalog collections above, then the collections that describe them and Npgsql's ones.
    /// </summary>
    private static DataTable GetMetaDataCollections()
    {
      DataTable table = new DataTable("MetaDataCollections");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("CollectionName", typeof(string));
      table.Columns.Add("NumberOfRestrictions", typeof(int));
      table.Columns.Add("NumberOfIdentifierParts", typeof(int));
      table.Rows.Add("MetaDataCollections", 0, 0);
      table.Rows.Add("Restrictions", 0, 0);
      foreach (string name in nativeCollections)
        table.Rows.Add(name, 0, 0);
      foreach (Collection collection in collections)
        table.Rows.Add(collection.Name, collection.Restrictions.Length, collection.IdentifierParts);
      return table;
    }

    /// <summary>
    /// One row per restriction of each catalog collection, numbered from 1; none has a default.
    /// </summary>
    private static DataTable GetRestrictions()
    {
      DataTable table = new DataTable("Restrictions");
      table.Locale = CultureInfo.InvariantCulture;
      table.Columns.Add("CollectionName", typeof(string));
      table.Columns.Add("RestrictionName", typeof(string));
      table.Columns.Add("RestrictionDefault", typeof(string));
      table.Columns.Add("RestrictionNumber", typeof(int));
      foreach (Collection collection in collections)
        for (int i = 0; i < collection.Restrictions.Length; i++)
          table.Rows.Add(collection.Name, collection.Restrictions[i], null, i + 1);
      return table;
    }
  }
}
