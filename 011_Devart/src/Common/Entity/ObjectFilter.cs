/*
 * ObjectFilter: the set of schemas or schema-qualified tables that a catalog query is limited
 * to, written as a WHERE condition over the catalog's own schema and table columns. A missing
 * schema (the marker DefaultSchema) stands for the connection's current schema, whose SQL the provider's
 * subclass gives (Db2SqlSyntax: CURRENT SCHEMA).
 */
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
  internal class ObjectFilter
  {
    /// <summary>
    /// Marker of "no schema given": the object lives in the current schema. It is the schema
    /// entry of objects that name no schema.
    /// </summary>
    internal static readonly string DefaultSchema = string.Empty;

    private readonly List<string> schemas = new List<string>();
    private readonly List<KeyValuePair<string, string>> tables = new List<KeyValuePair<string, string>>();
    private bool allTables;

    public ObjectFilter()
    {
    }

    /// <summary>
    /// The SQL expression of the current schema; null when the server has none, and then a
    /// schema-less object is matched by name only.
    /// </summary>
    internal virtual string GetCurrentSchemaSql
    {
      get { return null; }
    }

    protected virtual bool SupportsDropSchema
    {
      get { return true; }
    }

    /// <summary>
    /// Adds schemas; duplicates are kept once.
    /// </summary>
    public void AddSchemas(IEnumerable<string> schemaNames)
    {
      foreach (string schema in schemaNames)
      {
        string name = schema ?? DefaultSchema;
        if (!this.schemas.Contains(name))
          this.schemas.Add(name);
      }
    }

    /// <summary>
    /// Adds one table of a schema (null or empty schema: the current schema).
    /// </summary>
    public void AddTable(string schema, string table)
    {
      if (this.allTables)
        this.AddSchemas(new string[] { schema });
      else
        this.tables.Add(new KeyValuePair<string, string>(schema ?? DefaultSchema, table));
    }

    /// <summary>
    /// Switches to all-tables mode: a table added later adds its whole schema.
    /// </summary>
    public void SetAllTablesMode()
    {
      this.allTables = true;
    }

    /// <summary>
    /// The condition "schema column is one of the schemas", e.g. (T.TABSCHEMA IN ('A', 'B')).
    /// With no schema added it is a condition that is never true.
    /// </summary>
    public string GetSchemaCondition(string schemaColumn)
    {
      if (this.schemas.Count == 0)
        return "1 = 0";
      StringBuilder sql = new StringBuilder("(");
      List<string> named = new List<string>();
      bool current = false;
      foreach (string schema in this.schemas)
      {
        if (schema.Length == 0)
          current = true;
        else
          named.Add(Literal(schema));
      }
      if (named.Count > 0)
        sql.Append(schemaColumn).Append(" IN (").Append(string.Join(", ", named.ToArray())).Append(")");
      if (current && this.GetCurrentSchemaSql != null)
      {
        if (named.Count > 0)
          sql.Append(" OR ");
        sql.Append(schemaColumn).Append(" = ").Append(this.GetCurrentSchemaSql);
      }
      else if (named.Count == 0)
        sql.Append("1 = 1");
      return sql.Append(")").ToString();
    }

    /// <summary>
    /// The condition "schema and table column name one of the tables", e.g.
    /// ((C.TABSCHEMA = 'S' AND C.TABNAME = 'T') OR ...). With no table added it is never true.
    /// </summary>
    public string GetTableCondition(string schemaColumn, string tableColumn)
    {
      if (this.tables.Count == 0)
        return "1 = 0";
      StringBuilder sql = new StringBuilder("(");
      for (int i = 0; i < this.tables.Count; i++)
      {
        if (i > 0)
          sql.Append(" OR ");
        KeyValuePair<string, string> table = this.tables[i];
        sql.Append("(");
        if (table.Key.Length > 0)
          sql.Append(schemaColumn).Append(" = ").Append(Literal(table.Key)).Append(" AND ");
        else if (this.GetCurrentSchemaSql != null)
          sql.Append(schemaColumn).Append(" = ").Append(this.GetCurrentSchemaSql).Append(" AND ");
        sql.Append(tableColumn).Append(" = ").Append(Literal(table.Value)).Append(")");
      }
      return sql.Append(")").ToString();
    }

    /// <summary>
    /// A catalog name as an SQL string literal; quotes inside it are doubled.
    /// </summary>
    private static string Literal(string value)
    {
      return "'" + value.Replace("'", "''") + "'";
    }
  }
}
