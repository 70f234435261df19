/*
 * Builds an EF Core scaffolding DatabaseModel from a live database connection and leaves the
 * provider-specific SQL and row reading to subclasses. Both IDatabaseModelFactory.Create entry
 * points check their arguments, wrap the table and schema filters in a TableSelectionSet, and pass
 * into a private Create. That Create runs OnBeforeLoad, reads the database name and runs the
 * tables query. When at least one table passes the filter, it builds a schema-qualified name map
 * and passes it to LoadColumns and then LoadForeignKeys, and it finishes with OnAfterLoad. The
 * protected helpers AddColumn, AddForeignKey, AddIndex and OrderPrimaryKeyColumns attach columns,
 * keys and indexes to tables already in the model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;

namespace Devart.Common.Entity.Design
{
    internal abstract class DatabaseModelFactoryBase2 : IDatabaseModelFactory
    {
        /// <summary>
        /// Assigned once in the constructor through SetLogger and returned by GetLogger.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Throws for a null factory; otherwise creates a logger under the
        /// "Microsoft.EntityFrameworkCore.Tools" category and stores it.
        /// </summary>
        public DatabaseModelFactoryBase2([NotNull] ILoggerFactory loggerFactory)
        {
            ArgumentValidator.ThrowIfNull(loggerFactory, nameof(loggerFactory));

            var tools = loggerFactory.CreateLogger("Microsoft.EntityFrameworkCore.Tools");
            SetLogger(tools);
        }

        /// <summary>
        /// Connection-string path: null or whitespace strings are rejected, then the private
        /// overload creates, opens and disposes its own connection.
        /// </summary>
        DatabaseModel IDatabaseModelFactory.Create([NotNull] string connectionString, [NotNull] IEnumerable<string> tables, [NotNull] IEnumerable<string> schemas)
        {
            ArgumentValidator.ThrowIfNullOrWhiteSpace(connectionString, nameof(connectionString));
            ArgumentValidator.ThrowIfNull(tables, nameof(tables));
            ArgumentValidator.ThrowIfNull(schemas, nameof(schemas));

            var tableSelectionSet = new TableSelectionSet(tables, schemas);

            return Create(connectionString, tableSelectionSet);
        }

        /// <summary>
        /// Caller-supplied connection path: the connection is opened only if it arrives Closed, and
        /// in that case the finally block closes it again even when loading throws; a connection
        /// that was already open is left open for the caller.
        /// </summary>
        DatabaseModel IDatabaseModelFactory.Create([NotNull] DbConnection connection, [NotNull] IEnumerable<string> tables, [NotNull] IEnumerable<string> schemas)
        {
            ArgumentValidator.ThrowIfNull(connection, nameof(connection));
            ArgumentValidator.ThrowIfNull(tables, nameof(tables));
            ArgumentValidator.ThrowIfNull(schemas, nameof(schemas));

            var tableSelectionSet = new TableSelectionSet(tables, schemas);

            var connectionOpen = connection.State == ConnectionState.Closed;
            if (connectionOpen)
                connection.Open();
            try
            {
                return Create(connection, tableSelectionSet);
            }
            finally
            {
                if (connectionOpen)
                    connection.Close();
            }
        }

        /// <summary>
        /// The SQL must suit the default ReadTable, which takes the schema from column 0 (nullable)
        /// and the table name from column 1.
        /// </summary>
        protected abstract string GetTablesCommandText([NotNull] DbConnection connection, [CanBeNull] TableSelectionSet tableSelectionSet);
        /// <summary>
        /// Called only when at least one table was kept; tableMap keys are "schema.name", or the
        /// bare name for tables without a schema.
        /// </summary>
        protected abstract void LoadColumns([NotNull] DatabaseModel result, [NotNull] DbConnection connection, [NotNull] Dictionary<string, DatabaseTable> tableMap);
        protected abstract string GetColumnsCommandText([NotNull] DbConnection connection, [CanBeNull] TableSelectionSet tableSelectionSet);
        /// <summary>
        /// Receives a column that AddColumn has already linked to its table; it is appended to the
        /// table only after this returns.
        /// </summary>
        protected abstract void ReadColumn([NotNull] DatabaseColumn result, [NotNull] DbDataReader dataReader, bool checkDefaultValueSql);
        /// <summary>
        /// AddIndex calls this only for a non-null type value.
        /// </summary>
        protected abstract bool ParseIsUnique([NotNull] object type);
        /// <summary>
        /// Used only by the connection-string path, which sets ConnectionString, opens the returned
        /// connection and disposes it.
        /// </summary>
        protected abstract DbConnection CreateConnection();

        private DatabaseModel Create(string connectionString, TableSelectionSet tableSelectionSet)
        {
            // The using block disposes the connection whether the model is built or loading
            // throws.
            using (var connection = CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                return Create(connection, tableSelectionSet);
            }
        }

        /// <summary>
        /// The order matters: the table map is built after filtering so it holds only kept tables,
        /// and columns load before foreign keys so the key columns can be resolved by name.
        /// </summary>
        private DatabaseModel Create(DbConnection connection, TableSelectionSet tableSelectionSet)
        {
            OnBeforeLoad(connection);
            var result = new DatabaseModel();
            result.DatabaseName = GetDatabaseName(connection);
            AddSchema(result, connection, tableSelectionSet);
            AddTable(result, connection, tableSelectionSet);
            if (result.Tables.Any())
            {
                var tableMap = CreateTableMap(result);
                LoadColumns(result, connection, tableMap);
                LoadForeignKeys(result, connection, tableMap);
            }
            OnAfterLoad(result, connection);
            return result;
        }

        /// <summary>
        /// Empty hook that runs before any query on the open connection.
        /// </summary>
        protected virtual void OnBeforeLoad([NotNull] DbConnection connection)
        {
        }

        /// <summary>
        /// Defaults to the connection's current database name.
        /// </summary>
        protected virtual string GetDatabaseName(DbConnection connection)
        {
            return connection.Database;
        }

        /// <summary>
        /// Empty hook that runs last, after foreign keys, and also runs when no table was kept.
        /// </summary>
        protected virtual void OnAfterLoad(DatabaseModel result, DbConnection connection)
        {
        }

        /// <summary>
        /// Runs the table query and, for each row, creates and reads a table, then filters it. When
        /// schemas were given, the table's schema must equal one of their texts exactly. When
        /// tables were given, its bare name must also equal one of them. Each matching selection
        /// entry gets IsMatched set. With no selection set, or empty lists, every row is kept.
        /// Example: schemas {"HR"} and tables {"EMP"} keep HR.EMP but drop SALES.EMP and HR.DEPT.
        /// </summary>
        private void AddTable(
            [NotNull] DatabaseModel result, [NotNull] DbConnection connection,
            TableSelectionSet tableSelectionSet,
            string commandText,
            Func<DatabaseTable> createTable,
            [NotNull] Action<DatabaseTable, DbDataReader> addTable)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = commandText;
                using (var dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        var table = createTable();
                        addTable(table, dataReader);
                        bool addTableMetadata = true;
                        if (tableSelectionSet != null)
                        {
                            if (tableSelectionSet.Schemas.Any())
                            {
                                var schema = tableSelectionSet.Schemas.FirstOrDefault(w => w.Text == table.GetSchema());
                                if (schema != null)
                                    schema.IsMatched = true;
                                else
                                    addTableMetadata = false;
                            }
                            // The table check runs only after the schema check has passed, so a
                            // table entry is marked matched only by a row in an accepted schema.
                            if (addTableMetadata && tableSelectionSet.Tables.Any())
                            {
                                // The raw selection text is compared, case-sensitively, with the
                                // unqualified table name.
                                var selection = tableSelectionSet.Tables.FirstOrDefault(w => w.Text == table.Name);
                                if (selection != null)
                                    selection.IsMatched = true;
                                else
                                    addTableMetadata = false;
                            }
                        }
                        if (addTableMetadata)
                            result.Tables.Add(table);
                    }
                }
            }
        }

        /// <summary>
        /// Example keys: schema HR with table EMP gives "HR.EMP", and a table LOG with a null or
        /// empty schema gives "LOG". Dictionary.Add throws ArgumentException if two tables produce
        /// the same key.
        /// </summary>
        private Dictionary<string, DatabaseTable> CreateTableMap([NotNull] DatabaseModel result)
        {
            var tableMap = new Dictionary<string, DatabaseTable>(result.Tables.Count);
            foreach (var table in result.Tables)
            {
                var key = (string.IsNullOrEmpty(table.GetSchema()) ? "" : table.GetSchema() + ".") + table.Name;
                tableMap.Add(key, table);
            }
            return tableMap;
        }

        /// <summary>
        /// Default table path: the subclass supplies the SQL, and each row gets a fresh
        /// DatabaseTable filled by ReadTable.
        /// </summary>
        private void AddTable(
            [NotNull] DatabaseModel result, [NotNull] DbConnection connection,
            TableSelectionSet tableSelectionSet)
        {
            var commandText = GetTablesCommandText(connection, tableSelectionSet);

            AddTable(result, connection, tableSelectionSet, commandText, () => new DatabaseTable(), ReadTable);
        }

        /// <summary>
        /// The schema is set only when column 0 is not DBNull, so rows without a schema keep the
        /// table's default; column 1 must hold a non-null string.
        /// </summary>
        protected virtual void ReadTable([NotNull] DatabaseTable result, [NotNull] DbDataReader dataReader)
        {
            if (!dataReader.IsDBNull(0))
                result.SetSchema(dataReader.GetString(0));
            result.Name = dataReader.GetString(1);
        }

        protected virtual bool GetSupportsSchemas()
        {
            return false;
        }

        private void AddSchema([NotNull] DatabaseModel result, [NotNull] DbConnection connection, TableSelectionSet tableSelectionSet)
        {
        }

        protected virtual void ReadTableDetails(
            [NotNull] DatabaseTable result,
            [NotNull] DbDataReader dataReader)
        {
            ReadTable(result, dataReader);
        }

        /// <summary>
        /// Empty by default; it runs after LoadColumns, so overrides can find the key columns among
        /// the loaded ones.
        /// </summary>
        protected virtual void LoadForeignKeys([NotNull] DatabaseModel result, [NotNull] DbConnection connection, [NotNull] Dictionary<string, DatabaseTable> tableMap)
        {
        }

        /// <summary>
        /// Table is set before ReadColumn so the override can reach the owning table; columns are
        /// appended in the order they are read.
        /// </summary>
        protected void AddColumn([NotNull] DatabaseTable result, [NotNull] DbDataReader dataReader, bool checkDefaultValueSql)
        {
            var column = new DatabaseColumn { Table = result };
            ReadColumn(column, dataReader, checkDefaultValueSql);
            result.Columns.Add(column);
        }

        /// <summary>
        /// Sorts each composite key's columns by GetPrimaryKeyOrdinal and rewrites the list only
        /// when the order differs. It then removes the ordinal annotation from every key column. A
        /// column without the annotation sorts by its current position plus one. Example: B with
        /// ordinal 2 and A with ordinal 1, in the order [B, A], become [A, B].
        /// </summary>
        protected void OrderPrimaryKeyColumns(DatabaseModel result)
        {
            foreach (DatabaseTable table in result.Tables)
            {
                if (table.PrimaryKey != null && table.PrimaryKey.Columns.Count > 0)
                {
                    // Single-column keys need no sort, but their annotation is still removed
                    // below.
                    if (table.PrimaryKey.Columns.Count > 1)
                    {
                        List<DatabaseColumn> columns =
                          table.PrimaryKey.Columns.OrderBy(item => item.GetPrimaryKeyOrdinal()).ToList();
                        // The loop compares references and stops at the first position where the
                        // sorted list differs from the current one.
                        Boolean changed = false;
                        for (int i = 0; i < columns.Count; i++)
                        {
                            DatabaseColumn currentColumn = table.PrimaryKey.Columns[i];
                            DatabaseColumn targetColumn = columns[i];
                            if (currentColumn != targetColumn)
                            {
                                changed = true;
                                break;
                            }
                        }
                        if (changed)
                        {
                            // Clearing and re-adding keep the same Columns collection on the key
                            // instead of replacing it.
                            table.PrimaryKey.Columns.Clear();
                            foreach (DatabaseColumn orderedColumn in columns)
                            {
                                table.PrimaryKey.Columns.Add(orderedColumn);
                            }
                        }
                    }
                    foreach (DatabaseColumn primaryKeyColumn in table.PrimaryKey.Columns)
                    {
                        primaryKeyColumn.RemovePrimaryKeyOrdinal();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a foreign key on the dependent table; OnDelete is set only when a non-null code
        /// parses to a known action, otherwise it keeps the DatabaseForeignKey default.
        /// </summary>
        protected DatabaseForeignKey AddForeignKey([NotNull] DatabaseTable result, [NotNull] DatabaseTable principalTable, [NotNull] string name, [CanBeNull] object referentialActionCode)
        {
            var foreignKey = new DatabaseForeignKey
            {
                Name = name,
                Table = result,
                PrincipalTable = principalTable
            };

            if (referentialActionCode != null)
            {
                var referentialAction = ParseReferentialAction(referentialActionCode);
                if (referentialAction != null)
                    foreignKey.OnDelete = referentialAction;
            }

            result.ForeignKeys.Add(foreignKey);
            return foreignKey;
        }

        /// <summary>
        /// Accepts only strings, matched case-insensitively, so "cascade" gives Cascade; non-string
        /// codes and unrecognised text, including other spacing such as "SET  NULL", return null.
        /// </summary>
        protected virtual ReferentialAction? ParseReferentialAction([CanBeNull] object referentialActionCode)
        {
            var code = referentialActionCode as string;
            if (code == null)
            {
                return null;
            }

            switch (code.ToUpperInvariant())
            {
                case "NO ACTION":
                    return ReferentialAction.NoAction;
                case "RESTRICT":
                    return ReferentialAction.Restrict;
                case "CASCADE":
                    return ReferentialAction.Cascade;
                case "SET NULL":
                    return ReferentialAction.SetNull;
                case "SET DEFAULT":
                    return ReferentialAction.SetDefault;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Both columns are looked up by exact name in the already loaded column lists and appended
        /// in call order, so dependent and principal columns pair up by position.
        /// </summary>
        protected void AddForeignKeyColumn([NotNull] DatabaseForeignKey foreignKey, [NotNull] DatabaseTable table, [NotNull] DatabaseTable principalTable, [NotNull] string columnName, [NotNull] string principalColumnName, int ordinal)
        {
            var column = table.Columns.FirstOrDefault(item => item.Name == columnName);
            var principalColumn = principalTable.Columns.FirstOrDefault(item => item.Name == principalColumnName);

            foreignKey.Columns.Add(column);
            foreignKey.PrincipalColumns.Add(principalColumn);
        }

        /// <summary>
        /// IsUnique keeps its default when type is null; otherwise the subclass's ParseIsUnique
        /// decides it.
        /// </summary>
        protected DatabaseIndex AddIndex([NotNull] DatabaseTable result, [NotNull] string name, [CanBeNull] object type)
        {
            var index = new DatabaseIndex
            {
                Name = name,
                Table = result
            };
            if (type != null)
            {
                index.IsUnique = ParseIsUnique(type);
            }
            result.Indexes.Add(index);
            return index;
        }

        /// <summary>
        /// Returns false and leaves the index unchanged when the table has no column with that
        /// exact name; the ordinal and reader are there for overrides to use.
        /// </summary>
        protected virtual bool AddIndexColumn(
            [NotNull] DatabaseIndex result,
            [NotNull] DatabaseTable table,
            [NotNull] string columnName,
            int ordinal,
            [NotNull] DbDataReader dataReader)
        {
            var column = table.Columns.FirstOrDefault(item => item.Name == columnName);
            if (column == null)
            {
                return false;
            }

            result.Columns.Add(column);
            return true;
        }

        public ILogger GetLogger()
        {
            return _logger;
        }

        private void SetLogger(ILogger logger)
        {
            _logger = logger;
        }
    }
}
