/*
 * A DataTable that owns a connection and a SELECT command and fills itself. Open reads the query
 * schema (columns and key columns), optionally counts the rows, and fetches the rows through the
 * provider's adapter (StartRecord and MaxRecords give the page, FetchAll off leaves the rows for a
 * later Fill). Update writes the changes back through the adapter; commands left unset are built
 * by the provider's command builder from the SELECT, or from UpdatingTable and its fields when that
 * is set. With CachedUpdates off each row change is written at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Common
{
	[Serializable()]
	public abstract class DbDataTable : DataTable
	{
		#region Fields

		/// <summary>
		/// The provider's adapter and command builder, made by InitializeAdapter.
		/// </summary>
		protected DbDataAdapter iDataAdapter;
		protected DbCommandBuilder iAdapter;
		protected DbCommand iSelectCommand;
		/// <summary>
		/// Reader whose schema is being read; set only while Open or Load reads a schema.
		/// </summary>
		protected IDataReader iReader;
		/// <summary>
		/// Schema table of the query, cleared before every new schema read.
		/// </summary>
		protected DataTable iSchema;

		private DbConnection connection;
		private DbCommand insertCommand;
		private DbCommand updateCommand;
		private DbCommand deleteCommand;
		private DataTableMapping tableMapping = new DataTableMapping();
		private Hashtable mappedColumns = new Hashtable(StringComparer.OrdinalIgnoreCase);

		private bool active;
		private bool pendingActive;
		private bool initializing;
		private bool filling;
		private bool fetchAll = true;
		private bool cachedUpdates = true;
		private bool queryRecordCount;
		private bool nonBlocking;
		private bool quoted;
		private bool returnProviderSpecificTypes;
		private int startRecord;
		private int maxRecords;
		private int recordCount;
		private string updatingTable = string.Empty;
		private string sourceColumnName = string.Empty;
		private string dataSetName = string.Empty;
		private bool designTimeVisible = true;
		#endregion

		#region Constructors

		protected DbDataTable()
			: base()
		{
		}

		protected DbDataTable(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		#region Initialization

		/// <summary>
		/// With value true the provider's adapter and command builder are (re)created.
		/// </summary>
		public virtual void Initialize(bool value)
		{
			if (value)
				InitializeAdapter();
		}

		/// <summary>
		/// Called by the provider after it has made a new adapter: the table mapping moves to it.
		/// </summary>
		protected virtual void InitializeAdapter()
		{
			if (iDataAdapter != null && !iDataAdapter.TableMappings.Contains(tableMapping))
				iDataAdapter.TableMappings.Add(tableMapping);
		}

		public override void BeginInit()
		{
			base.BeginInit();
			initializing = true;
		}

		/// <summary>
		/// An Active set to true while initializing opens the table here.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			initializing = false;
			if (pendingActive)
			{
				pendingActive = false;
				Open();
			}
		}
		#endregion

		#region Open, fill and close

		[DefaultValue(false)]
		[Browsable(false)]
		public bool Active
		{
			get { return active; }
			set
			{
				if (value)
					Open();
				else
					Close();
			}
		}

		/// <summary>
		/// True when there is a SELECT command with text and a connection to run it on.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsFillable
		{
			get
			{
				return iSelectCommand != null && !CommonUtils.IsNullOrEmpty(iSelectCommand.CommandText) &&
					(iSelectCommand.Connection != null || Connection != null);
			}
		}

		public void Open()
		{
			if (initializing)
			{
				pendingActive = true;
				return;
			}
			if (active)
				return;
			if (!IsFillable)
				throw new InvalidOperationException(ErrorMessages.GetString("DbDataTable_NotFillable"));

			RunOnConnection(delegate
			{
				recordCount = 0;
				if (queryRecordCount)
					recordCount = QueryCount();

				ReadQuerySchema();

				if (fetchAll)
					FillRows();
				active = true;
			});
		}

		/// <summary>
		/// Prepares the commands and runs action on the select command's connection, opening it for
		/// the action when it is closed.
		/// </summary>
		private void RunOnConnection(Action action)
		{
			PrepareCommands();
			DbConnection conn = iSelectCommand.Connection;
			bool openedHere = conn.State == ConnectionState.Closed;
			if (openedHere)
				conn.Open();
			try
			{
				action();
			}
			finally
			{
				if (openedHere)
					conn.Close();
			}
		}

		/// <summary>
		/// Fetches the rows of the query (the page given by StartRecord and MaxRecords) into the
		/// table and returns how many were added or refreshed.
		/// </summary>
		public int Fill()
		{
			if (!IsFillable)
				throw new InvalidOperationException(ErrorMessages.GetString("DbDataTable_NotFillable"));
			PrepareCommands();
			return FillRows();
		}

		/// <summary>
		/// Stops a fetch in progress by cancelling the SELECT command; the rows read so far stay.
		/// </summary>
		public void CancelFetch()
		{
			if (filling && iSelectCommand != null)
				iSelectCommand.Cancel();
		}

		public void Close()
		{
			pendingActive = false;
			if (!active)
				return;
			active = false;
			recordCount = 0;
			Clear();
		}

		/// <summary>
		/// Writes the added, changed and deleted rows back and returns the number of rows written.
		/// </summary>
		public int Update()
		{
			if (Connection == null && (iSelectCommand == null || iSelectCommand.Connection == null))
				throw new InvalidOperationException(ErrorMessages.GetString("DbDataTable_NoConnection"));
			PrepareCommands();
			return iDataAdapter.Update(this);
		}

		private int FillRows()
		{
			filling = true;
			try
			{
				return FillFromCommand(iSelectCommand, startRecord, maxRecords);
			}
			finally
			{
				filling = false;
			}
		}

		/// <summary>
		/// Fills the page through the adapter's select command.
		/// </summary>
		protected virtual int FillFromCommand(DbCommand command, int startRecord, int maxRecords)
		{
			return iDataAdapter.Fill(startRecord, maxRecords, this);
		}

		/// <summary>
		/// Runs the query for its schema only, creates the columns when the table has none and works
		/// out the mapped and key columns.
		/// </summary>
		private void ReadQuerySchema()
		{
			iSchema = null;
			using (DbDataReader reader = iSelectCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
			{
				iReader = reader;
				try
				{
					if (Columns.Count == 0)
						CreateColumns();
					NotifyChange(reader);
				}
				finally
				{
					iReader = null;
				}
			}
		}

		/// <summary>
		/// Counts the rows of the query with the select command's parameters.
		/// </summary>
		private int QueryCount()
		{
			DbCommand command = iSelectCommand.Connection.CreateCommand();
			command.CommandText = "SELECT COUNT(*) FROM (" + iSelectCommand.CommandText + ") t";
			command.Transaction = iSelectCommand.Transaction;
			foreach (DbParameter parameter in iSelectCommand.Parameters)
			{
				ICloneable cloneable = parameter as ICloneable;
				if (cloneable != null)
					command.Parameters.Add(cloneable.Clone());
			}
			return Convert.ToInt32(command.ExecuteScalar());
		}

		/// <summary>
		/// Binds every command without a connection to the table's connection and hands the commands
		/// to the adapter. Commands left null are built by the command builder during Update.
		/// </summary>
		private void PrepareCommands()
		{
			if (iDataAdapter == null)
				InitializeAdapter();
			DbConnection conn = Connection;
			foreach (DbCommand command in new DbCommand[] { iSelectCommand, insertCommand, updateCommand, deleteCommand })
			{
				if (command != null && command.Connection == null)
					command.Connection = conn;
			}
			IDbDataAdapter adapter = iDataAdapter;
			adapter.SelectCommand = iSelectCommand;
			adapter.InsertCommand = insertCommand;
			adapter.UpdateCommand = updateCommand;
			adapter.DeleteCommand = deleteCommand;
			iDataAdapter.ReturnProviderSpecificTypes = returnProviderSpecificTypes;
		}

		internal BaseDataAdapter GetDataAdapter()
		{
			PrepareCommands();
			return (BaseDataAdapter)iDataAdapter;
		}
		#endregion

		#region Schema

		/// <summary>
		/// Columns of a table opened without columns are made from the query schema, in ordinal
		/// order, with unique names and the table mapping applied. Called with no reader at hand (the
		/// designer's Create columns), it runs the query for its schema on the table's connection.
		/// </summary>
		protected virtual void CreateColumns()
		{
			if (iReader == null)
			{
				if (IsFillable)
					RunOnConnection(ReadQuerySchema);
				return;
			}
			DataTable schema = ReadSchemaTable();
			if (schema == null)
				return;
			List<string> names = new List<string>();
			foreach (DataRow row in schema.Rows)
				names.Add(row[SchemaTableColumn.ColumnName] as string);
			string[] uniqueNames = GetUniqueColumns(names);
			for (int i = 0; i < schema.Rows.Count; i++)
			{
				string name = uniqueNames[i];
				if (tableMapping.ColumnMappings.Contains(name))
					name = tableMapping.ColumnMappings[name].DataSetColumn;
				Type type = schema.Rows[i][SchemaTableColumn.DataType] as Type;
				if (Columns[name] == null)
					Columns.Add(name, type ?? typeof(object));
			}
		}

		/// <summary>
		/// Reads the reader's schema and works out the column information; a failure leaves the
		/// table as it is, so the load still runs.
		/// </summary>
		protected void FillSchemaErrorHandled(IDataReader reader)
		{
			iSchema = null;
			iReader = reader;
			try
			{
				if (Columns.Count == 0)
					CreateColumns();
				NotifyChange(reader);
			}
			catch (Exception)
			{
			}
			finally
			{
				iReader = null;
			}
		}

		/// <summary>
		/// Gives a DataTable.Load the provider's schema handling first.
		/// </summary>
		public override void Load(IDataReader reader, LoadOption loadOption, FillErrorEventHandler errorHandler)
		{
			CaptureReaderSource(reader);
			filling = true;
			try
			{
				base.Load(reader, loadOption, errorHandler);
			}
			finally
			{
				filling = false;
			}
		}

		protected virtual void CaptureReaderSource(IDataReader reader)
		{
			FillSchemaErrorHandled(reader);
		}

		protected virtual void NotifyChange(object reader)
		{
			CalculateTableInfo(reader);
		}

		/// <summary>
		/// Maps every schema column to its DataColumn (through the table mapping) and sets the keys.
		/// </summary>
		protected void CalculateTableInfo(object reader)
		{
			DataTable schema = ReadSchemaTable();
			mappedColumns.Clear();
			if (schema == null)
				return;
			foreach (DataRow row in schema.Rows)
			{
				string name = row[SchemaTableColumn.ColumnName] as string;
				if (name == null)
					continue;
				string columnName = tableMapping.ColumnMappings.Contains(name) ? tableMapping.ColumnMappings[name].DataSetColumn : name;
				DataColumn column = Columns[columnName];
				if (column != null && !mappedColumns.ContainsKey(name))
					mappedColumns[name] = column;
			}
			UpdateKeyColumns(true);
		}

		protected virtual DataTable ReadSchemaTable()
		{
			if (iSchema == null && iReader != null)
				iSchema = iReader.GetSchemaTable();
			return iSchema;
		}

		/// <summary>
		/// A table without a primary key gets the schema's key columns as its key, when all of them
		/// are mapped.
		/// </summary>
		protected virtual void UpdateKeyColumns(bool useSchema)
		{
			DataTable schema = ReadSchemaTable();
			if (!useSchema || schema == null || PrimaryKey.Length > 0)
				return;
			List<DataColumn> keys = new List<DataColumn>();
			foreach (DataRow row in schema.Rows)
			{
				if (row[SchemaTableColumn.IsKey] is bool && (bool)row[SchemaTableColumn.IsKey])
				{
					DataColumn column = mappedColumns[row[SchemaTableColumn.ColumnName] as string ?? string.Empty] as DataColumn;
					if (column == null)
						return;
					keys.Add(column);
				}
			}
			if (keys.Count > 0 && Rows.Count == 0)
				PrimaryKey = keys.ToArray();
		}

		/// <summary>
		/// Source column name to DataColumn, filled from the last schema read.
		/// </summary>
		protected Hashtable MappedColumns
		{
			get { return mappedColumns; }
		}

		/// <summary>
		/// Returns a name for each column in order, unique ignoring case: empty names become Column1,
		/// Column2..., and a repeated name gets the next free number, so "ID","id" gives "ID","id1".
		/// </summary>
		protected internal static string[] GetUniqueColumns(ICollection<string> cols)
		{
			string[] result = new string[cols.Count];
			HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			int i = 0;
			foreach (string col in cols)
			{
				string name = col;
				string root = CommonUtils.IsNullOrEmpty(col) ? "Column" : col;
				int n = 1;
				if (CommonUtils.IsNullOrEmpty(name))
					name = root + n++;
				while (used.Contains(name))
					name = root + n++;
				used.Add(name);
				result[i++] = name;
			}
			return result;
		}

		/// <summary>
		/// Query text that keeps only the rows matching filter; the provider can edit the WHERE
		/// clause instead.
		/// </summary>
		protected virtual string BuildFilteredQuery(string sql, string filter)
		{
			return "SELECT * FROM (" + sql + ") t WHERE " + filter;
		}

		protected virtual char ParameterPrefix()
		{
			return ':';
		}

		protected virtual string MakeParameterName(string name)
		{
			return ParameterPrefix() + name;
		}
		#endregion

		#region Immediate updates

		/// <summary>
		/// With CachedUpdates off, a row added or changed by the user is written at once.
		/// </summary>
		protected override void OnRowChanged(DataRowChangeEventArgs e)
		{
			base.OnRowChanged(e);
			if ((e.Action == DataRowAction.Add || e.Action == DataRowAction.Change) && NeedsImmediateUpdate(e.Row))
				iDataAdapter.Update(new DataRow[] { e.Row });
		}

		protected override void OnRowDeleted(DataRowChangeEventArgs e)
		{
			base.OnRowDeleted(e);
			if (NeedsImmediateUpdate(e.Row))
				iDataAdapter.Update(new DataRow[] { e.Row });
		}

		private bool NeedsImmediateUpdate(DataRow row)
		{
			if (cachedUpdates || filling || !active || row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Detached)
				return false;
			PrepareCommands();
			return true;
		}
		#endregion

		/// <summary>
		/// Copies the schema with the table's own connection and copies of its commands, so that a
		/// copy opened for a preview fills without touching this table's rows.
		/// </summary>
		public override DataTable Clone()
		{
			DbDataTable clone = (DbDataTable)base.Clone();
			CopyCommandsTo(clone);
			return clone;
		}

		/// <summary>
		/// Gives a copy of this table (DataSet.Clone copies tables without Clone) the connection and
		/// copies of the commands.
		/// </summary>
		internal void CopyCommandsTo(DbDataTable clone)
		{
			clone.connection = connection;
			clone.iSelectCommand = CloneCommand(iSelectCommand);
			clone.insertCommand = CloneCommand(insertCommand);
			clone.updateCommand = CloneCommand(updateCommand);
			clone.deleteCommand = CloneCommand(deleteCommand);
		}

		private static DbCommand CloneCommand(DbCommand command)
		{
			ICloneable cloneable = command as ICloneable;
			return cloneable == null ? command : (DbCommand)cloneable.Clone();
		}

		#region Properties

		/// <summary>
		/// The table's own connection, or the data set's when the table has none.
		/// </summary>
		public DbConnection Connection
		{
			get
			{
				if (connection == null && DataSet is DbDataSet)
					return ((DbDataSet)DataSet).GetConnection();
				return connection;
			}
			set { connection = value; }
		}

		public DbCommand SelectCommand
		{
			get { return iSelectCommand; }
			set { iSelectCommand = value; }
		}

		public DbCommand InsertCommand
		{
			get { return insertCommand; }
			set { insertCommand = value; }
		}

		public DbCommand UpdateCommand
		{
			get { return updateCommand; }
			set { updateCommand = value; }
		}

		public DbCommand DeleteCommand
		{
			get { return deleteCommand; }
			set { deleteCommand = value; }
		}

		[DefaultValue(true)]
		public bool FetchAll
		{
			get { return fetchAll; }
			set { fetchAll = value; }
		}

		[DefaultValue(true)]
		public bool CachedUpdates
		{
			get { return cachedUpdates; }
			set { cachedUpdates = value; }
		}

		[DefaultValue(false)]
		public bool QueryRecordCount
		{
			get { return queryRecordCount; }
			set { queryRecordCount = value; }
		}

		/// <summary>
		/// The row count of the query when QueryRecordCount was on at Open; otherwise the rows held.
		/// </summary>
		[Browsable(false)]
		public int RecordCount
		{
			get { return queryRecordCount && active ? recordCount : Rows.Count; }
		}

		[DefaultValue(0)]
		public int StartRecord
		{
			get { return startRecord; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value");
				startRecord = value;
			}
		}

		/// <summary>
		/// Page size of a fill; 0 fetches every row.
		/// </summary>
		[DefaultValue(0)]
		public int MaxRecords
		{
			get { return maxRecords; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value");
				maxRecords = value;
			}
		}

		[DefaultValue(false)]
		public bool NonBlocking
		{
			get { return nonBlocking; }
			set { nonBlocking = value; }
		}

		[DefaultValue(false)]
		public bool Quoted
		{
			get { return quoted; }
			set { quoted = value; }
		}

		[DefaultValue(false)]
		public bool ReturnProviderSpecificTypes
		{
			get { return returnProviderSpecificTypes; }
			set { returnProviderSpecificTypes = value; }
		}

		[DefaultValue("")]
		public string UpdatingTable
		{
			get { return updatingTable; }
			set { updatingTable = value ?? string.Empty; }
		}

		/// <summary>
		/// False hides the table's designer verbs, as for a table nested in a data set.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(true)]
		public bool DesignTimeVisible
		{
			get { return designTimeVisible; }
			set { designTimeVisible = value; }
		}

		/// <summary>
		/// The name the designers give the table's component: its TableName.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get { return TableName; }
		}

		#endregion

		#region Mapping

		public DataTableMapping TableMapping
		{
			get { return tableMapping; }
		}

		public string DataSetTableName
		{
			get { return tableMapping.DataSetTable; }
			set { tableMapping.DataSetTable = value; }
		}

		public string SourceTableName
		{
			get { return tableMapping.SourceTable; }
			set { tableMapping.SourceTable = value; }
		}

		public string SourceColumnName
		{
			get { return sourceColumnName; }
			set { sourceColumnName = value ?? string.Empty; }
		}

		public string DataSetName
		{
			get { return dataSetName; }
			set { dataSetName = value ?? string.Empty; }
		}
		#endregion
	}
}
