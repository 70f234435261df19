/*
 * Fills the tables already listed in a scaffolding DatabaseModel with their columns, foreign keys
 * and indexes, while subclasses supply the SQL text and how each row is read.
 * PopulateDatabaseModel builds one TableFilter from the model's tables. It then runs the column,
 * foreign-key and index queries in that order over the same connection. Each result row names its
 * table by an identifier string, which is looked up in the shared tables dictionary. Rows whose
 * table is not in the dictionary are skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;

namespace Devart.Common.Entity.Design
{
  internal abstract class RelationalDatabaseModelFactory : DatabaseModelFactory
  {
    protected abstract string GetColumnsSql(DbConnection connection, TableFilter schemaScope);
    protected abstract string GetColumnsSqlAlt(DbConnection connection, TableFilter schemaScope);
    protected abstract string GetForeignKeysSql(DbConnection connection, TableFilter schemaScope);
    protected abstract string GetIndexesSql(DbConnection connection, TableFilter schemaScope);
    protected abstract TableFilter CreateTableFilter();
    public RelationalDatabaseModelFactory(ILoggerFactory loggerFactory)
      : base(loggerFactory)
    {
    }
    protected override void PopulateDatabaseModel(DatabaseModel databaseModel, DbConnection connection, Dictionary<string, TableModel> tables)
    {
      // The filter is given the schema and name of every table in the model before any query text
      // is built from it.
      TableFilter schemaScope = CreateTableFilter();
      ICollection<TableModel> tables2 = databaseModel.Tables;
      // With no tables there is nothing to scope the queries to, so none of them is run.
      if (!tables2.Any())
      {
        return;
      }
      foreach (TableModel table in tables2)
      {
        schemaScope.SetTableName(table.Schema(), table.Name);
      }
      // Columns are loaded first; the false argument tells SetupColumn that these rows describe
      // tables, not views.
      string text = this.GetColumnsSql(connection, schemaScope);
      this.LoadTables(databaseModel, connection, schemaScope, tables, text, false);
      this.LoadForeignKeys(databaseModel, connection, schemaScope, tables);
      this.ReadIndexes(databaseModel, connection, schemaScope, tables);
    }
    private void LoadTables(DatabaseModel databaseModel, DbConnection connection, TableFilter schemaScope, Dictionary<string, TableModel> tables, string query, bool isView)
    {
      using (DbCommand dbCommand = connection.CreateCommand())
      {
        dbCommand.CommandText = query;
        using (DbDataReader dbDataReader = dbCommand.ExecuteReader())
        {
          while (dbDataReader.Read())
          {
            // The identifier must equal a key of tables exactly, and rows that do not match are
            // ignored rather than raising an error.
            string tableIdentifier = this.ReadTableName(dbDataReader);
            TableModel table;
            if (tables.TryGetValue(tableIdentifier, out table))
            {
              this.SetupColumn(table, dbDataReader, isView);
            }
          }
        }
      }
    }
    /// <summary>
    /// By default the identifier is the string in the first result column; override this when a
    /// provider returns it differently.
    /// </summary>
    protected virtual string ReadTableName(DbDataReader dr)
    {
      return dr.GetString(0);
    }
    private void LoadForeignKeys(DatabaseModel databaseModel, DbConnection connection, TableFilter schemaScope, Dictionary<string, TableModel> tables)
    {
      using (DbCommand dbCommand = connection.CreateCommand())
      {
        dbCommand.CommandText = this.GetForeignKeysSql(connection, schemaScope);
        using (DbDataReader dbDataReader = dbCommand.ExecuteReader())
        {
          // Keys combine the dependent table identifier and the constraint name, so a multi-column
          // key spread over several rows becomes one ForeignKeyModel; e.g. two rows for FK1 on
          // S.ORDERS share the key "S.ORDERS.FK1" and add two column pairs.
          var dictionary = new Dictionary<string, ForeignKeyModel>();
          while (dbDataReader.Read())
          {
            // Column 0 is the constraint name, column 1 the dependent table and column 3 the
            // principal table; both tables must be in the dictionary or the row is dropped.
            string value = dbDataReader.GetString(0);
            string @string = dbDataReader.GetString(1);
            string string2 = dbDataReader.GetString(3);
            TableModel tableModel;
            TableModel tableModel2;
            if (tables.TryGetValue(@string, out tableModel) && tables.TryGetValue(string2, out tableModel2))
            {
              string text = @string + "." + value;
              ForeignKeyModel foreignKeyModel;
              dictionary.TryGetValue(text, out foreignKeyModel);
              if (foreignKeyModel == null)
              {
                // Column 6 is read only for the first row of each constraint, and a database NULL
                // is passed on as null.
                object value2 = dbDataReader.IsDBNull(6) ? null : dbDataReader.GetValue(6);
                foreignKeyModel = base.CreateForeignKey(tableModel, tableModel2, value, value2);
                dictionary.Add(text, foreignKeyModel);
              }
              string string3 = dbDataReader.GetString(2);
              string string4 = dbDataReader.GetString(4);
              // A NULL sequence in column 5 becomes -1.
              int ordinal = dbDataReader.IsDBNull(5) ? (-1) : dbDataReader.GetInt32(5);
              this.SetupForeignKeyColumn(foreignKeyModel, tableModel, tableModel2, string3, string4, ordinal);
            }
          }
        }
      }
    }
    protected virtual void ReadIndexes(DatabaseModel databaseModel, DbConnection connection, TableFilter schemaScope, Dictionary<string, TableModel> tables)
    {
      using (DbCommand dbCommand = connection.CreateCommand())
      {
        dbCommand.CommandText = this.GetIndexesSql(connection, schemaScope);
        // Holds indexes with at least one column that SetupIndexColumn rejected; it is created on
        // first use and stays null when every column is accepted.
        List<IndexModel> list = null;
        using (DbDataReader dbDataReader = dbCommand.ExecuteReader())
        {
          // The same table-plus-name keying groups multi-column indexes, and column 4 supplies the
          // value for CreateIndex the first time an index is seen.
          var dictionary = new Dictionary<string, IndexModel>();
          while (dbDataReader.Read())
          {
            string @string = dbDataReader.GetString(0);
            string string2 = dbDataReader.GetString(1);
            TableModel table = null;
            if (tables.TryGetValue(string2, out table))
            {
              string text = string2 + "." + @string;
              IndexModel indexModel;
              dictionary.TryGetValue(text, out indexModel);
              if (indexModel == null)
              {
                object value = dbDataReader.IsDBNull(4) ? null : dbDataReader.GetValue(4);
                indexModel = this.CreateIndex(table, @string, value);
                dictionary.Add(text, indexModel);
              }
              string string3 = dbDataReader.GetString(2);
              int ordinal = dbDataReader.IsDBNull(3) ? (-1) : dbDataReader.GetInt32(3);
              if (!this.SetupIndexColumn(indexModel, table, string3, ordinal, dbDataReader))
              {
                if (list == null)
                {
                  list = new List<IndexModel>();
                }
                // An index with several rejected columns is listed only once, so it is removed
                // only once.
                if (!list.Contains(indexModel))
                {
                  list.Add(indexModel);
                }
              }
            }
          }
        }
        // Removal waits until the reader is finished, then takes each rejected index out of its
        // table's Indexes collection, so an index stays in the model only when all of its columns
        // were accepted.
        if (list != null)
        {
          foreach (IndexModel indexModel2 in list)
          {
            indexModel2.Table.Indexes.Remove(indexModel2);
          }
        }
      }
    }
  }
}
