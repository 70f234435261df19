/*
 * Fills in the columns, primary key order, foreign keys and indexes of tables already in a
 * scaffolding DatabaseModel, using catalog queries that a database-specific subclass supplies.
 * LoadColumns registers every model table in an ObjectFilter and passes that filter to each query
 * builder. It then reads columns, orders primary keys, and reads foreign keys and indexes, in that
 * order. Each read streams rows and matches them to tables through tablesByName by a string key
 * taken from the row; rows whose key has no table are skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;

namespace Devart.Common.Entity.Design {
	internal abstract class DatabaseModelFactoryBase : DatabaseModelFactoryBase2 {
		public DatabaseModelFactoryBase(ILoggerFactory loggerFactory) : base(loggerFactory) {
		}

		protected override void LoadColumns( DatabaseModel model, DbConnection connection, Dictionary<string, DatabaseTable> tablesByName ) {
			ObjectFilter filter = this.CreateTableFilter();
			IList<DatabaseTable> tables = model.Tables;
			// With no tables, no query is built or run, so an empty model makes no database calls.
			if (!tables.Any<DatabaseTable>()) {
				return;
			}
			foreach (DatabaseTable table in tables) {
				filter.AddTable(DatabaseTableExtensions.GetSchema(table), table.Name);
			}
			string commandText = this.GetColumnsQuery(connection, filter);
			// Passes false as skipOrdinal, so every column row is added with its ordinal read.
			this.ReadColumns(model, connection, filter, tablesByName, commandText, false);
			this.OrderPrimaryKeyColumns(model);
			this.ReadForeignKeys(model, connection, filter, tablesByName);
			this.ReadIndexes(model, connection, filter, tablesByName);
		}

		private void ReadColumns( DatabaseModel model, DbConnection connection, ObjectFilter filter, Dictionary<string, DatabaseTable> tablesByName, string commandText, bool skipOrdinal ) {
			using (DbCommand command = connection.CreateCommand()) {
				command.CommandText = commandText;
				using (DbDataReader reader = command.ExecuteReader()) {
					while (reader.Read()) {
						// The key must have the same form as the keys of tablesByName; by default
						// it is the row's first column.
						string tableKey = this.ReadTableKey(reader);
						DatabaseTable table;
						if (tablesByName.TryGetValue(tableKey, out table)) {
							this.AddColumn(table, reader, skipOrdinal);
						}
					}
				}
			}
		}

		protected virtual string ReadTableKey( DbDataReader reader ) {
			return reader.GetString(0);
		}

		protected abstract string GetColumnsQuery( DbConnection connection, ObjectFilter filter );

		protected abstract string GetColumnsFallbackQuery( DbConnection connection, ObjectFilter filter );

		private void ReadForeignKeys( DatabaseModel model, DbConnection connection, ObjectFilter filter, Dictionary<string, DatabaseTable> tablesByName ) {
			using (DbCommand command = connection.CreateCommand()) {
				command.CommandText = this.GetForeignKeysQuery(connection, filter);
				using (DbDataReader reader = command.ExecuteReader()) {
					// Rows are grouped by dependent table key plus constraint name, so a
					// constraint spread over several rows becomes one foreign key. The query's
					// column positions are fixed by the reads below: 0 name, 1 table key, 2
					// column, 3 principal key, 4 principal column, 5 ordinal, 6 delete rule.
					Dictionary<string, DatabaseForeignKey> foreignKeys = new Dictionary<string, DatabaseForeignKey>();
					while (reader.Read()) {
						string constraintName = reader.GetString(0);
						string tableKey = reader.GetString(1);
						string principalTableKey = reader.GetString(3);
						DatabaseTable table, principalTable;
						// A row is used only when both the dependent and the principal table are
						// in the model.
						if (tablesByName.TryGetValue(tableKey, out table) && tablesByName.TryGetValue(principalTableKey, out principalTable)) {
							string foreignKeyKey = tableKey + "." + constraintName;
							DatabaseForeignKey foreignKey;
							foreignKeys.TryGetValue(foreignKeyKey, out foreignKey);
							if (foreignKey == null) {
								// The delete rule comes from the first row of a constraint only;
								// later rows just add columns, and a null ordinal is passed as -1.
								object deleteRule = reader.IsDBNull(6) ? null : reader.GetValue(6);
								foreignKey = this.AddForeignKey(table, principalTable, constraintName, deleteRule);
								foreignKeys.Add(foreignKeyKey, foreignKey);
							}
							string columnName = reader.GetString(2);
							string principalColumnName = reader.GetString(4);
							int ordinal = reader.IsDBNull(5) ? -1 : reader.GetInt32(5);
							this.AddForeignKeyColumn(foreignKey, table, principalTable, columnName, principalColumnName, ordinal);
						}
					}
				}
			}
		}

		protected abstract string GetForeignKeysQuery( DbConnection connection, ObjectFilter filter );

		protected abstract string GetIndexesQuery( DbConnection connection, ObjectFilter filter );

		protected virtual void ReadIndexes( DatabaseModel model, DbConnection connection, ObjectFilter filter, Dictionary<string, DatabaseTable> tablesByName ) {
			using (DbCommand command = connection.CreateCommand()) {
				command.CommandText = this.GetIndexesQuery(connection, filter);
				// Created only when a first index column is rejected.
				List<DatabaseIndex> rejectedIndexes = null;
				using (DbDataReader reader = command.ExecuteReader()) {
					Dictionary<string, DatabaseIndex> indexes = new Dictionary<string, DatabaseIndex>();
					while (reader.Read()) {
						string indexName = reader.GetString(0);
						string tableKey = reader.GetString(1);
						DatabaseTable table = null;
						if (tablesByName.TryGetValue(tableKey, out table)) {
							string indexKey = tableKey + "." + indexName;
							DatabaseIndex index;
							indexes.TryGetValue(indexKey, out index);
							if (index == null) {
								object uniqueRule = reader.IsDBNull(4) ? null : reader.GetValue(4);
								index = this.AddIndex(table, indexName, uniqueRule);
								indexes.Add(indexKey, index);
							}
							string columnName = reader.GetString(2);
							int ordinal = reader.IsDBNull(3) ? -1 : reader.GetInt32(3);
							// When AddIndexColumn refuses a column, the whole index is marked;
							// Contains keeps an index listed once even if several of its columns
							// fail.
							if (!this.AddIndexColumn(index, table, columnName, ordinal, reader)) {
								if (rejectedIndexes == null) {
									rejectedIndexes = new List<DatabaseIndex>();
								}
								if (!rejectedIndexes.Contains(index)) {
									rejectedIndexes.Add(index);
								}
							}
						}
					}
				}
				// Removal waits until the reader is done, so later rows of a rejected index still
				// find it in the dictionary and it is dropped once.
				if (rejectedIndexes != null) {
					foreach (DatabaseIndex rejectedIndex in rejectedIndexes) {
						rejectedIndex.Table.Indexes.Remove(rejectedIndex);
					}
				}
			}
		}

		protected abstract ObjectFilter CreateTableFilter();
	}
}
