/*
 * Describes a table by name, column list, primary and unique keys, schema, catalog and comment, on
 * top of the name and string item list it inherits. It also implements IDescribedAction
 * explicitly, routing that interface's three getter and setter pairs to the same fields the public
 * accessors use. A write through either path is therefore visible through the other. Unlike the
 * inherited item list, which starts empty, the columns and both keys start null.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class TableDefinition : StringListEntity, IDescribedAction
  {
    private string tableName;
    /// <summary>
    /// Kept apart from the inherited item list, and null rather than empty until SetColumns is
    /// called.
    /// </summary>
    private List<string> columns;
    private KeyDefinition primaryKey;
    private KeyDefinition uniqueKey;
    private string schemaName;
    private string catalogName;
    private string comment;

    protected TableDefinition()
    {
    }

    [Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
    public static TableDefinition Create()
    {
      return new TableDefinition();
    }

    /// <summary>
    /// The table name is its own field, separate from the inherited GetName value; setting one
    /// leaves the other unchanged.
    /// </summary>
    public string GetTableName()
    {
      return this.tableName;
    }

    public void SetTableName(string value)
    {
      this.tableName = value;
    }

    public List<string> GetColumns()
    {
      return this.columns;
    }

    public void SetColumns(List<string> value)
    {
      this.columns = value;
    }

    public KeyDefinition GetPrimaryKey()
    {
      return this.primaryKey;
    }

    public void SetPrimaryKey(KeyDefinition value)
    {
      this.primaryKey = value;
    }

    public KeyDefinition GetUniqueKey()
    {
      return this.uniqueKey;
    }

    public void SetUniqueKey(KeyDefinition value)
    {
      this.uniqueKey = value;
    }

    public string GetSchemaName()
    {
      return this.schemaName;
    }

    /// <summary>
    /// Explicit interface members GetQuotedSchema, GetSchema and GetObjectName (and their setters)
    /// map to schema, catalog and comment; keep each getter paired with its setter when editing.
    /// </summary>
    string IDescribedAction.GetQuotedSchema()
    {
      return this.GetSchemaName();
    }

    public void SetSchemaName(string value)
    {
      this.schemaName = value;
    }

    /// <summary>
    /// A write through the interface's quoted-schema setter changes the value that the public
    /// GetSchemaName returns.
    /// </summary>
    void IDescribedAction.SetQuotedSchema(string value)
    {
      this.SetSchemaName(value);
    }

    public string GetCatalogName()
    {
      return this.catalogName;
    }

    string IDescribedAction.GetSchema()
    {
      return this.GetCatalogName();
    }

    public void SetCatalogName(string value)
    {
      this.catalogName = value;
    }

    void IDescribedAction.SetSchema(string value)
    {
      this.SetCatalogName(value);
    }

    public string GetComment()
    {
      return this.comment;
    }

    /// <summary>
    /// Through the interface, the object name is the table's comment. GetObjectName therefore stays
    /// null until SetComment or SetObjectName is called, even after SetTableName has set the table
    /// name.
    /// </summary>
    string IDescribedAction.GetObjectName()
    {
      return this.GetComment();
    }

    public void SetComment(string value)
    {
      this.comment = value;
    }

    void IDescribedAction.SetObjectName(string value)
    {
      this.SetComment(value);
    }
  }
}
