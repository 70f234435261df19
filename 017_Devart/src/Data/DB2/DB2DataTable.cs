/*
 * DataTable component bound to DB2. It reads rows through its select command and writes changes
 * back through the DB2DataAdapter and DB2CommandBuilder that InitializeAdapter creates. Its
 * connection and command properties are DB2-typed views over the base DbDataTable members, and the
 * ShouldSerialize and Reset methods tell the designer what to persist. When UpdatingTable is set,
 * the adapter's row-updating hook swaps the select command for one over that table and refreshes
 * the builder before user handlers run. Filtering merges a filter into the query's WHERE clause.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

using Devart.Common;

namespace Devart.Data.DB2
{
	[DesignerSerializer("Devart.Data.DB2.Design.DB2DataTableSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("DbDataTable_Description")]
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[Designer("Devart.Data.DB2.Design.DB2DataTableDesigner, Devart.Data.DB2.Design")]
	[Serializable()]
	public class DB2DataTable : DbDataTable
	{
		#region Constructors

		public DB2DataTable()
			: base()
		{
			// Every other constructor chains here, so Initialize(true) runs before any command or
			// connection is assigned.
			this.Initialize(true);
		}
		public DB2DataTable(string tableName) : this()
		{
			TableName = tableName;
		}

		public DB2DataTable(DB2Command command) : this()
		{
			SelectCommand = command; 
		}

		public DB2DataTable(DB2Command command, DB2Connection connection) : this()
		{
			SelectCommand = command;	
			DB2Connection = connection; 
		}

		public DB2DataTable(string text, DB2Connection connection) : this()
		{
			SelectCommand = new DB2Command(text, connection);
			DB2Connection = connection; 
		}

		public DB2DataTable(string text, string connectionString) : this()
		{
			// The connection is created first so that the new command is bound to it.
			DB2Connection = new DB2Connection(connectionString);
			SelectCommand = new DB2Command(text, DB2Connection); 
		}
		#endregion

		protected override void CaptureReaderSource(IDataReader reader)
		{
			// The base schema fill runs first. Then, if no select command is known yet, the
			// command behind a DB2 reader is kept as the select command.
			base.FillSchemaErrorHandled(reader);

			if (iSelectCommand == null && reader is DB2DataReader)
				iSelectCommand = ((DB2DataReader)reader).Command;
		}

		#region Properties

		private bool _connectionSpecified = false;
		private bool _selectCommandSpecified = false;
		private bool _insertCommandSpecified = false;
		private bool _updateCommandSpecified = false;
		private bool _deleteCommandSpecified = false;

		/// <summary>
		/// Each ShouldSerialize method persists its property when its flag is set or the property
		/// has a value.
		/// </summary>
		private bool ShouldSerializeConnection()
		{
			return _connectionSpecified || DB2Connection != null;
		}
		private bool ShouldSerializeSelectCommand()
		{
			return _selectCommandSpecified || SelectCommand != null;
		}
		private bool ShouldSerializeInsertCommand()
		{
			return _insertCommandSpecified || InsertCommand != null;
		}
		private bool ShouldSerializeUpdateCommand()
		{
			return _updateCommandSpecified || UpdateCommand != null;
		}
		private bool ShouldSerializeDeleteCommand()
		{
			return _deleteCommandSpecified || DeleteCommand != null;
		}
		#endregion

		#region Overrided methods

		/// <summary>
		/// Example: SELECT * FROM T WHERE A=1 with filter B=2 gives the where clause (A=1) AND
		/// (B=2). A query without a where clause takes the filter as it is.
		/// </summary>
		protected override string BuildFilteredQuery(string sql, string filter)
		{
			try
			{
				SelectParser parser = SelectParser.Parse(sql, SqlSource.Select);
				parser.WhereClause = parser.WhereClause == string.Empty ? filter : "(" + parser.WhereClause + ") AND (" + filter + ")";
				return parser.ToString();
			}
			catch
			{
				// If parsing fails, the query is wrapped as a derived table aliased a, so the
				// filter applies to its result columns.
				return "select * from (" + sql + ") a where " + filter;
			}
		}
		protected override char ParameterPrefix()
		{
			return '@';
		}

		protected override string MakeParameterName(string name)
		{
			return '@' + name;
		}
		#endregion

		#region Serialization

		protected DB2DataTable(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		protected override void InitializeAdapter()
		{
			// The previous adapter's mappings are cleared and the adapter is disposed before the
			// replacement is made, so a re-initialized table does not keep the old adapter.
			if (iDataAdapter != null)
			{
				iDataAdapter.TableMappings.Clear();
				iDataAdapter.Dispose();
			}
			iDataAdapter = new DB2DataAdapter();
			// The builder is bound to the new adapter, and the table's internal handlers are
			// registered before the base setup runs.
			iAdapter = new DB2CommandBuilder((DB2DataAdapter)iDataAdapter);
			((DB2DataAdapter)iDataAdapter).AddInternalRowUpdatedHandler(new DB2RowUpdatedEventHandler(OnDB2RowUpdated));
			((DB2DataAdapter)iDataAdapter).AddInternalRowUpdatingHandler(new DB2RowUpdatingEventHandler(OnDB2RowUpdating));
			base.InitializeAdapter();
		}

		protected override void NotifyChange(object reader)
		{
			base.CalculateTableInfo(reader);
		}

		/// <summary>
		/// Gets the schema table of the query
		/// </summary>
		/// <returns>Schema of query</returns>
		protected override DataTable ReadSchemaTable()
		{
			// The schema is read once from the current reader and cached. With neither a cached
			// schema nor a reader, null is returned.
			if (iSchema == null)
			{
				if (iReader != null)
					iSchema = iReader.GetSchemaTable();
			}
			return iSchema;
		}

		protected override void UpdateKeyColumns(bool useSchema)
		{
			base.UpdateKeyColumns(useSchema);

			// After the base pass, each key column that the schema marks as allowing DBNull gets
			// AllowDBNull on its mapped DataColumn, so the table accepts nulls in a nullable key.
			// The is bool checks skip rows whose flags are not booleans, such as DBNull.
			foreach (DataRow row in ReadSchemaTable().Rows)
			{
				if (row[SchemaTableColumn.IsKey] is bool &&
						(bool)row[SchemaTableColumn.IsKey] &&
						row[SchemaTableColumn.AllowDBNull] is bool &&
						(bool)row[SchemaTableColumn.AllowDBNull])
				{

					string strColumnName = row[SchemaTableColumn.ColumnName] as string;
					if (strColumnName != null)
					{
						DataColumn dataColumn = MappedColumns[strColumnName] as DataColumn;
						if (dataColumn != null)
							dataColumn.AllowDBNull = true;
					}
				}
			}
		}



		private string GetMapString(TableSource table)
		{
			// Picks the catalog unless it is empty or ".", then the table name, and falls back to
			// Table.
			if (!CommonUtils.IsNullOrEmpty(table.Catalog) && table.Catalog != ".")
				return table.Catalog;
			if (!CommonUtils.IsNullOrEmpty(table.Name))
				return table.Name;
			return "Table";
		}



		#region Worked Events

		/// <summary>
		/// These hold the delegates of the public RowUpdating and RowUpdated events, which the
		/// handlers below invoke after the table's own work.
		/// </summary>
		private DB2RowUpdatedEventHandler _rowUpdated;
		private DB2RowUpdatingEventHandler _rowUpdating;

		private void OnDB2RowUpdating(object sender, DB2RowUpdatingArgs e)
		{
			// With UpdatingTable set, the command builder (whose handler runs next) reads the
			// updating table's key fields and fields instead of the SELECT, which may join tables.
			if (UpdatingTable.Length > 0 && iSelectCommand != null && iDataAdapter.SelectCommand == iSelectCommand)
			{
				// Example: key fields ID and fields NAME;PRICE join to ID, NAME, PRICE, giving
				// SELECT ID, NAME, PRICE FROM the updating table. With both lists empty, the query
				// is SELECT *.
				string fields = string.Join(", ", (UpdatingKeyFields + ";" + UpdatingFields).Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries));
				// The new query runs on the select command's connection, and the next line gives
				// it the same transaction.
				DB2Command source = new DB2Command("SELECT " + (fields.Length > 0 ? fields : "*") + " FROM " + UpdatingTable, SelectCommand.Connection);
				source.Transaction = SelectCommand.Transaction;
				// Once this is assigned, the adapter's select no longer equals iSelectCommand, so
				// the check above fails while the replacement stays in place.
				iDataAdapter.SelectCommand = source;
				// Refreshes the builder's schema after the select changes, before the builder's
				// own row-updating handler runs.
				iAdapter.RefreshSchema();
			}
			// User handlers run only after any select swap.
			if (_rowUpdating != null)
				_rowUpdating(sender, e);
		}

		private void OnDB2RowUpdated(object sender, DB2RowUpdatedArgs e)
		{
			if (_rowUpdated != null)
				_rowUpdated(sender, e);
		}

		#endregion



		#region Properties

		[Editor("Devart.Data.DB2.Design.DB2ConnectionEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public DB2Connection DB2Connection
		{
			// Casts the base connection, so a non-DB2 connection there makes the getter throw.
			get { return (DB2Connection)base.Connection; }
			set { base.Connection = value; }
		}
		/// <summary>
		/// The connection typed for DB2, so generated tables can pass it to a DB2Command.
		/// </summary>
		[Editor("Devart.Data.DB2.Design.DB2ConnectionEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Connection Connection
		{
			get { return DB2Connection; }
			set { DB2Connection = value; }
		}
		[Editor("Devart.Data.DB2.Design.DB2DataTableDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command SelectCommand
		{
			get { return (DB2Command)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}
		[Editor("Devart.Data.DB2.Design.DB2DataTableDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command InsertCommand
		{
			get { return (DB2Command)base.InsertCommand; }
			set { base.InsertCommand = value; }
		}
		[Editor("Devart.Data.DB2.Design.DB2DataTableDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command UpdateCommand
		{
			get { return (DB2Command)base.UpdateCommand; }
			set { base.UpdateCommand = value; }
		}
		[Editor("Devart.Data.DB2.Design.DB2DataTableDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command DeleteCommand
		{
			get { return (DB2Command)base.DeleteCommand; }
			set { base.DeleteCommand = value; }
		}
		/// <summary>
		/// Field lists separated by ';' or ',' that the designer edits; with UpdatingTable they name
		/// the key and the columns that the generated update commands write.
		/// </summary>
		[DefaultValue("")]
		[Editor("Devart.Data.DB2.Design.DB2DataTableUpdatingFieldsEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public string UpdatingFields
		{
			get { return updatingFields; }
			// Null is stored as an empty string, so OnDB2RowUpdating can join and split these
			// lists without null checks.
			set { updatingFields = value ?? string.Empty; }
		}
		[DefaultValue("")]
		[Editor("Devart.Data.DB2.Design.DB2DataTableUpdatingKeyFieldsEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public string UpdatingKeyFields
		{
			get { return updatingKeyFields; }
			set { updatingKeyFields = value ?? string.Empty; }
		}
		[DefaultValue("")]
		[Editor("Devart.Data.DB2.Design.DB2DataTableReturningFieldsEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public string RefreshingFields
		{
			get { return refreshingFields; }
			// Null becomes an empty string here too.
			set { refreshingFields = value ?? string.Empty; }
		}
		private string updatingFields = string.Empty;
		private string updatingKeyFields = string.Empty;
		private string refreshingFields = string.Empty;
		#endregion

		/// <summary>
		/// Fills through FillTableFromCommand on the adapter that GetDataAdapter returns, passing
		/// this table with the paging bounds.
		/// </summary>
		protected override int FillFromCommand(DbCommand command, int startRecord, int maxRecords)
		{
			return GetDataAdapter().FillTableFromCommand(this, startRecord, maxRecords);
		}

		internal static string[] ResolveTableColumnNames(ICollection<string> cols)
		{
			// Delegates to DbDataTable.GetUniqueColumns for the renaming.
			return DbDataTable.GetUniqueColumns(cols);
		}

		#region Events

		public event DB2RowUpdatingEventHandler RowUpdating
		{
			// Handlers are combined into _rowUpdating, which OnDB2RowUpdating calls after its own
			// work.
			add { _rowUpdating = (DB2RowUpdatingEventHandler)System.Delegate.Combine(_rowUpdating, value); }
			remove { _rowUpdating = (DB2RowUpdatingEventHandler)System.Delegate.Remove(_rowUpdating, value); }
		}

		public event DB2RowUpdatedEventHandler RowUpdated
		{
			// Works the same way through _rowUpdated, which OnDB2RowUpdated invokes.
			add { _rowUpdated = (DB2RowUpdatedEventHandler)System.Delegate.Combine(_rowUpdated, value); }
			remove { _rowUpdated = (DB2RowUpdatedEventHandler)System.Delegate.Remove(_rowUpdated, value); }
		}
		#endregion

		#region Mapping

		[Editor("Devart.Data.DB2.Design.DB2DataTableMapppingEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DataTableMapping TableMapping
		{
			get { return base.TableMapping; }
		}
		public new string DataSetTableName
		{
			get { return base.DataSetTableName; }
			set { base.DataSetTableName = value; }
		}
		public new string SourceTableName
		{
			get { return base.SourceTableName; }
			set { base.SourceTableName = value; }
		}
		public new string SourceColumnName
		{
			get { return base.SourceColumnName; }
			set { base.SourceColumnName = value; }
		}
		public new string DataSetName
		{
			get { return base.DataSetName; }
			set { base.DataSetName = value; }
		}

		private bool ShouldSerializeMappings()
		{
			// Mappings are persisted only when a table name or a column mapping is set.
			// ResetMappings returns all three to that empty state.
			return TableMapping.DataSetTable != "" ||
				TableMapping.SourceTable != "" ||
				TableMapping.ColumnMappings.Count > 0;
		}

		private void ResetMappings()
		{
			TableMapping.DataSetTable = "";
			TableMapping.SourceTable = "";
			TableMapping.ColumnMappings.Clear();
		}
		#endregion

		#region State
		public override bool IsFillable
		{
			get
			{
				return base.IsFillable;
			}
		}

		public override void Initialize(bool value)
		{
			base.Initialize(value);
		}
		#endregion
	}
}
