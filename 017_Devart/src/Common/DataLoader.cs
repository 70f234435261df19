/*
 * Base of the bulk loaders. It holds the connection, the destination table and the loader
 * columns. Rows are loaded one by one (Open, SetValue for each column, NextRow, Close) or a whole
 * DataTable or IDataReader at a time (LoadTable); the provider writes them. CreateColumns fills
 * the columns from the destination table's schema.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
	public abstract class DataLoader : Component
	{
		private DbConnection connection;
		private string tableName = string.Empty;
		private LoaderColumnCollection columns;
		/// <summary>
		/// True from the first row started until the load is completed or discarded.
		/// </summary>
		protected bool isLoading;

		protected DataLoader()
		{
		}

		#region Provider members

		public abstract void BeginRow();

		public abstract void AddCurrentRow();

		public abstract void SetValue(int index, object value);

		/// <summary>
		/// With true the queued rows are written and the load committed; with false they are
		/// discarded. Either way loading ends.
		/// </summary>
		public abstract void CompleteTransaction(bool disposing);

		protected abstract LoaderColumnCollection CreateColumnMappingCollection();

		protected abstract LoaderColumn CreateColumn(string columnName, Type type);

		protected abstract void WriteRows(DataRow[] rows, IDataReader reader, DataColumnCollection shemaColumns, IColumnMappingCollection mappings);

		/// <summary>
		/// Quotes a name for the server.
		/// </summary>
		protected abstract string GetNativeName(string s);

		/// <summary>
		/// Returns a loader column name as the server reports it, without quotes.
		/// </summary>
		protected abstract string GetNativeQuotedName(string s);
		#endregion

		#region Loading

		/// <summary>
		/// Starts a row-by-row load: the first row is ready for SetValue.
		/// </summary>
		public void Open()
		{
			CheckConnection();
			BeginRow();
		}

		/// <summary>
		/// Sets a value of the current row by column name.
		/// </summary>
		public void SetValue(string name, object value)
		{
			int index = GetColumns().IndexOfName(name);
			if (index < 0)
				throw new ArgumentException(string.Format(ErrorMessages.GetString("DbLoader_ColumnNotFound"), name));
			SetValue(index, value);
		}

		/// <summary>
		/// Queues the current row and starts the next one.
		/// </summary>
		public void NextRow()
		{
			if (!isLoading)
				throw new InvalidOperationException(ErrorMessages.GetString("DbLoader_NotOpened"));
			AddCurrentRow();
		}

		/// <summary>
		/// Writes the queued rows and ends the load. A row started after the last NextRow is not
		/// written.
		/// </summary>
		public void Close()
		{
			Close(true);
		}

		public void Close(bool write)
		{
			if (isLoading)
				CompleteTransaction(write);
		}

		/// <summary>
		/// Open and Close under the names of a load that is begun and ended.
		/// </summary>
		public void BeginLoad()
		{
			Open();
		}

		public void EndLoad()
		{
			Close();
		}

		protected void Finish()
		{
			Close(true);
		}

		/// <summary>
		/// Marks the load as running.
		/// </summary>
		protected void Start()
		{
			isLoading = true;
		}

		/// <summary>
		/// Writes every current row of the table. Loader columns, when defined, pick the table
		/// columns by name; otherwise the driver maps them.
		/// </summary>
		public void LoadTable(DataTable table)
		{
			CommonUtils.NotNull(table, "table");
			CheckConnection();
			List<string> names = new List<string>();
			foreach (DataColumn column in table.Columns)
				names.Add(column.ColumnName);
			WriteRows(table.Select(), null, table.Columns, CreateMappings(names));
		}

		/// <summary>
		/// Writes every row that the reader returns, mapped like LoadTable(DataTable).
		/// </summary>
		public void LoadTable(IDataReader reader)
		{
			CommonUtils.NotNull(reader, "reader");
			CheckConnection();
			List<string> names = new List<string>();
			for (int i = 0; i < reader.FieldCount; i++)
				names.Add(reader.GetName(i));
			WriteRows(null, reader, null, CreateMappings(names));
		}

		private IColumnMappingCollection CreateMappings(IList<string> sourceNames)
		{
			LoaderColumnCollection loaderColumns = GetColumns();
			if (loaderColumns.Count == 0)
				return null;
			DataColumnMappingCollection mappings = new DataColumnMappingCollection();
			foreach (LoaderColumn column in loaderColumns)
			{
				string destination = GetNativeQuotedName(column.GetName());
				foreach (string source in sourceNames)
				{
					if (string.Compare(source, destination, StringComparison.OrdinalIgnoreCase) == 0 || source == column.GetName())
					{
						mappings.Add(source, destination);
						break;
					}
				}
			}
			return mappings;
		}

		/// <summary>
		/// Replaces the loader columns with the destination table's columns, in table order.
		/// </summary>
		public void CreateColumns()
		{
			CheckConnection();
			DbCommand command = connection.CreateCommand();
			command.CommandType = CommandType.TableDirect;
			command.CommandText = GetDestinationTable();
			DataTable schema;
			using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
				schema = reader.GetSchemaTable();

			LoaderColumnCollection loaderColumns = GetColumns();
			loaderColumns.Clear();
			DataView view = new DataView(schema);
			view.Sort = SchemaTableColumn.ColumnOrdinal;
			foreach (DataRowView row in view)
			{
				LoaderColumn column = CreateColumn((string)row[SchemaTableColumn.ColumnName], (Type)row[SchemaTableColumn.DataType]);
				if (row[SchemaTableColumn.ColumnSize] != DBNull.Value)
					column.SetSize(Convert.ToInt32(row[SchemaTableColumn.ColumnSize]));
				if (row[SchemaTableColumn.NumericPrecision] != DBNull.Value)
					column.SetPrecision(Convert.ToInt32(row[SchemaTableColumn.NumericPrecision]));
				column.SetOrdinal(Convert.ToInt32(row[SchemaTableColumn.ColumnOrdinal]));
				loaderColumns.AddColumn(column);
			}
		}

		/// <summary>
		/// Throws unless an open connection is set.
		/// </summary>
		protected void CheckConnection()
		{
			if (connection == null)
				throw new InvalidOperationException(ErrorMessages.GetString("DbLoader_NoConnection"));
			if (connection.State != ConnectionState.Open)
				throw new InvalidOperationException(ErrorMessages.GetString("DbLoader_ConnectionNotOpened"));
		}
		#endregion

		#region Properties

		protected DbConnection GetDbConnection()
		{
			return connection;
		}

		protected void SetConnection(DbConnection value)
		{
			if (isLoading)
				throw new InvalidOperationException(ErrorMessages.GetString("DbLoader_CanNotChangeWhileLoading"));
			connection = value;
		}

		protected void SetTableName(string value)
		{
			if (isLoading)
				throw new InvalidOperationException(ErrorMessages.GetString("DbLoader_CanNotChangeWhileLoading"));
			tableName = value ?? string.Empty;
		}

		public virtual string GetDestinationTable()
		{
			return tableName;
		}

		public virtual void SetDestinationTable(string value)
		{
			SetTableName(value);
		}

		public LoaderColumnCollection GetColumns()
		{
			if (columns == null)
				columns = CreateColumnMappingCollection();
			return columns;
		}
		#endregion
	}
}
