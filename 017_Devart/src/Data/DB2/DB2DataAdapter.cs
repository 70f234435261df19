using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Devart.Data.DB2188717;

namespace Devart.Data.DB2
{	
	/// <summary>
	///  Represents a set of data commands and a database connection used to fill a DataSet and update a DB2 database.
	/// </summary>
	[DbResDescriptionAttribute("DbDataAdapter_Description")]
	[ToolboxItem(true)]
	[DefaultEvent("RowUpdated")]
	[DesignerSerializer("Devart.Data.DB2.Design.DB2DataAdapterSerializer, Devart.Data.DB2.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer")]
	[DesignerAttribute("Devart.Data.DB2.Design.DB2DataAdapterDesigner, Devart.Data.DB2.Design")]
	public class DB2DataAdapter : BaseDataAdapter, IDbDataAdapter, IDataAdapter, ICloneable
	{
		#region Private vars

		/// <summary>
		/// These objects serve only as keys into the component's Events list; public and internal
		/// handlers are stored under separate keys.
		/// </summary>
		private static readonly object EventRowUpdated = new object();
		private static readonly object EventRowUpdating = new object();
		private static readonly object InternalRowUpdating = new object();
		private static readonly object InternalRowUpdated = new object();

		private DB2Command selectCommand;
		private DB2Command insertCommand;
		private DB2Command updateCommand;
		private DB2Command deleteCommand;

		#endregion	

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2DataAdapter" /> class.
		/// </summary>
		public DB2DataAdapter()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2DataAdapter" /> class.
		/// </summary>
		/// <param name="selectCommand">The select command.</param>
		public DB2DataAdapter(DB2Command selectCommand)
		{
			this.SetSelectCommand(selectCommand);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2DataAdapter" /> class.
		/// </summary>
		/// <param name="selectCommandText">The select command text.</param>
		/// <param name="connectionString">The connection string.</param>
		public DB2DataAdapter(string selectCommandText, string connectionString)
		{
			this.SetSelectCommand(new DB2Command(selectCommandText, new DB2Connection(connectionString)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DB2DataAdapter" /> class.
		/// </summary>
		/// <param name="selectCommandText">The select command text.</param>
		/// <param name="selectConnection">The select connection.</param>
		public DB2DataAdapter(string selectCommandText, DB2Connection selectConnection)
		{
			this.SetSelectCommand(new DB2Command(selectCommandText, selectConnection));
		}
		#endregion

		#region Destroy

		/// <summary>
		/// Releases the references to the select, insert, update and delete commands.
		/// </summary>
		/// <param name="disposing">Indicate whether object is beeng disposed</param>
		protected override void Dispose(bool disposing)
		{
			// The commands are only dereferenced, not disposed; the caller still owns them and
			// their connections.
			if (disposing)
			{
				selectCommand = null;
				insertCommand = null;
				updateCommand = null;
				deleteCommand = null;
			}
			base.Dispose (disposing);
		}
		#endregion
			
		#region Event support
		/// <summary>
		/// Raises the row updating handlers.
		/// </summary>
		/// <param name="value">The event data.</param>
		private void OnRowUpdating(DB2RowUpdatingArgs value)
		{
			// Internal handlers, such as the command builder's, run before public ones, so user
			// handlers see any changes the builder made.
			DB2RowUpdatingEventHandler handler = (DB2RowUpdatingEventHandler)Events[DB2DataAdapter.InternalRowUpdating];
			if (null != handler)
			{
				handler(this, value);
			}

			if ((null != (handler = (DB2RowUpdatingEventHandler)Events[DB2DataAdapter.EventRowUpdating])))
			{
				handler(this, value);
			}
		}

		/// <summary>
		/// Raises the row updated handlers.
		/// </summary>
		/// <param name="value">The event data.</param>
		private void OnRowUpdated(DB2RowUpdatedArgs value)
		{
			DB2RowUpdatedEventHandler handler = (DB2RowUpdatedEventHandler)Events[DB2DataAdapter.InternalRowUpdated];
			if (null != handler)
			{
				handler(this, value);
			}

			if ((null != (handler = (DB2RowUpdatedEventHandler)Events[DB2DataAdapter.EventRowUpdated])))
			{
				handler(this, value);
			}
		}
		#endregion

		#region ICloneable support
		/// <summary>
		/// Only the select command is cloned; insert, update, delete commands and table mappings
		/// are not carried over to the clone.
		/// </summary>
		object ICloneable.Clone()
		{
			DB2DataAdapter clone = new DB2DataAdapter();
			if (this.GetSelectCommand() != null)
				clone.SetSelectCommand((DB2Command)((ICloneable)this.GetSelectCommand()).Clone());
			return clone;
		}
		#endregion

		#region Fill various support

		/// <summary>
		/// Adds or refreshes rows in the DataSet to match those in the IDataReader supplied using the DataSet name.
		/// </summary>
		/// <param name="dataSet">The dataset.</param>
		/// <param name="srcTable">The src table.</param>
		/// <param name="dataReader">The data reader.</param>
		/// <param name="startRecord">The start record.</param>
		/// <param name="maxRecords">The max records.</param>
		/// <returns>The number of rows successfully added to or refreshed in the DataSet.</returns>
		protected override int Fill(DataSet dataSet, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
		{
			return FillInternal(dataSet, srcTable, dataReader, startRecord, maxRecords);
		}

		/// <summary>
		/// Adds or refreshes rows in a DataTable to match those in the supplied IDataReader using the supplied DataTable name.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <param name="dataReader">The data reader.</param>
		/// <returns>The number of rows successfully added to or refreshed in the DataTable.</returns>
		protected override int Fill(DataTable table, IDataReader dataReader)
		{
			// With no DataSet and no source table name, FillProviderData falls back to the first
			// table mapping, if one exists.
			return FillInternal(new DataTable[] { table }, dataReader, null, null, 0, 0);
		}

		private int FillInternal(DataSet dataset, string srcTable, IDataReader dataReader, int startRecord, int maxRecords)
		{
			DB2DataReader dr = dataReader as DB2DataReader;
			if (dr != null)
			{
				string tableName = srcTable;

				// A table mapping redirects the source table name to its DataSet table, so that
				// table is found or created under the mapped name.
				if (GetTableMappings().Contains(srcTable))
					tableName = GetTableMappings()[srcTable].DataSetTable;

				DataTable dataTable = dataset.Tables[tableName];
				if (dataTable == null)
				{
					// A DB2DataSet gets provider-specific DB2DataTable instances; any other
					// DataSet gets plain tables.
					if (dataset is DB2DataSet)
					{
						dataTable = new DB2DataTable(tableName);
						dataset.Tables.Add(dataTable);
					} 
					else
					{
						dataTable = dataset.Tables.Add(tableName);
					}
				}

				DataTable[] dataTables = new DataTable[] { dataTable };
				return FillProviderData(dataTables, dr, dataset, srcTable, startRecord, maxRecords);
			}
			else
				return base.Fill(dataset, srcTable, dataReader, startRecord, maxRecords);
		}

		private int FillInternal(DataTable[] dataTables, IDataReader dataReader, DataSet dataset, string srcTable, int startRecord, int maxRecords)
		{
			if (dataReader is DB2DataReader)
				return FillProviderData(dataTables, (DB2DataReader)dataReader, null, null, startRecord, maxRecords);
			else
				return base.Fill(dataTables, dataReader, startRecord, maxRecords);
		}

		private int FillProviderData(DataTable[] dataTables, DB2DataReader dataReader, DataSet dataset, string srcTable, int startRecord, int maxRecords)
		{
			int fillRet = 0;
			DataTable dataTable = null;

			// The reader must be told about provider-specific types before the columns are
			// created, so column types and values agree.
			dataReader.ReturnProviderSpecificTypes = ReturnProviderSpecificTypes;

			if (dataTables != null && dataTables.Length != 0 && dataTables[0] != null)
			{
				dataTable = dataTables[0];
				DataTableMapping mapping = null;
				// Without a source table name the first mapping is used; with a name, only a
				// mapping registered under that name applies.
				if (srcTable == null && GetTableMappings().Count > 0)
					mapping = GetTableMappings()[0];
				if (mapping == null && GetTableMappings().Contains(srcTable))
					mapping = GetTableMappings()[srcTable];
				
				// Columns are created up front with types taken from the reader, so the base Fill
				// adds rows into them instead of inferring a schema of its own.
				CreateDataTable(dataTable, dataReader, mapping, ReturnProviderSpecificTypes);
			}

			if (dataset != null)
			{
				fillRet = base.Fill(dataset, srcTable, dataReader, startRecord, maxRecords);
			}
			else
			{
				fillRet = base.Fill(dataTables, dataReader, startRecord, maxRecords);
			}

			if (dataTable != null)
			{
				// An empty Begin/End load pair forces index and constraint rebuilding once after
				// the bulk fill.
				dataTable.BeginLoadData();
				dataTable.EndLoadData();
			}

			return fillRet;
		}

		internal static void CreateDataTable(DataTable dataTable, DB2DataReader dataReader, DataTableMapping mapping, bool returnProviderSpecificTypes)
		{
			// Only visible fields become columns; hidden key columns the reader may carry are left
			// out.
			int columnsCount = dataReader.VisibleFieldCount;
			List<string> columnNames = new List<string>(columnsCount);
			Type[] columnTypes = new Type[columnsCount];

			for (int i = 0; i < columnsCount; i++)
			{
				Type fieldType = returnProviderSpecificTypes ? dataReader.GetProviderSpecificFieldType(i) : dataReader.GetFieldType(i);
				columnNames.Add(dataReader.GetName(i));
				columnTypes[i] = fieldType;
			}

			// Reader column names may repeat, as in a join; they are made unique first so that
			// each one maps to its own DataColumn.
			string[] uniqueColumnNames = DB2DataTable.ResolveTableColumnNames(columnNames);

			for (int i = 0 ; i < columnsCount; i++)
			{
				string columnName = uniqueColumnNames[i];
				if (mapping != null && mapping.ColumnMappings.Contains(columnName))
					columnName = mapping.ColumnMappings[columnName].DataSetColumn;

				// Existing columns are kept with their current type; a second fill adds only the
				// columns that are missing.
				if (dataTable.Columns[columnName] == null)
					dataTable.Columns.Add(columnName, columnTypes[i]);
			}
		}
			
		#endregion

		/// <summary>
		/// Gets a collection that provides the master mapping between the returned records and a DataSet.
		/// </summary>
		/// <returns> A <see cref="System.Data.Common.DataTableMappingCollection"/> to use for table mapping.</returns>
		public DataTableMappingCollection GetTableMappings()
		{
			return this.TableMappings;
		}

		/// <summary>
		/// The designer serializer calls this by name, which is why it looks unused; mappings are
		/// written out only when at least one exists.
		/// </summary>
		private bool ShouldSerializeTableMappings()
		{
			return ((null != this.GetTableMappings()) && (0 < this.GetTableMappings().Count));
		}

		private void ResetTableMappings()
		{
			GetTableMappings().Clear();
		}

		#region IDbDataAdapter support

		IDbCommand IDbDataAdapter.SelectCommand
		{
			get { return GetSelectCommand(); }
			// The cast throws if a command from another provider is assigned through the
			// interface.
			set { SetSelectCommand((DB2Command)value); }
		}

		/// <summary>
		/// Gets the command used to select records in the data source.
		/// </summary>
		/// <returns>The select command.</returns>
		public DB2Command GetSelectCommand()
		{
			return selectCommand;
		}

		/// <summary>
		/// Sets the command used to select records in the data source.
		/// </summary>
		/// <param name="value">The select command.</param>
		public void SetSelectCommand(DB2Command value)
		{
			selectCommand = value;
		}

		IDbCommand IDbDataAdapter.InsertCommand
		{
			get { return GetInsertCommand(); }
			set { SetInsertCommand((DB2Command)value); }
		}

		/// <summary>
		/// Gets the command used to insert new records into the data source.
		/// </summary>
		/// <returns>The insert command.</returns>
		public DB2Command GetInsertCommand()
		{
			return insertCommand;
		}

		/// <summary>
		/// Sets the command used to insert new records into the data source.
		/// </summary>
		/// <param name="value">The insert command.</param>
		public void SetInsertCommand(DB2Command value)
		{
			insertCommand = value;
		}

		IDbCommand IDbDataAdapter.UpdateCommand
		{
			get { return GetUpdateCommand(); }
			set { SetUpdateCommand((DB2Command)value); }
		}

		/// <summary>
		/// Gets the command used to update records in the data source.
		/// </summary>
		/// <returns>The update command.</returns>
		public DB2Command GetUpdateCommand()
		{
			return updateCommand;
		}

		/// <summary>
		/// Sets the command used to update records in the data source.
		/// </summary>
		/// <param name="value">The update command.</param>
		public void SetUpdateCommand(DB2Command value)
		{
			updateCommand = value;
		}

		IDbCommand IDbDataAdapter.DeleteCommand
		{
			get { return GetDeleteCommand(); }
			set { SetDeleteCommand((DB2Command)value); }
		}

		/// <summary>
		/// Gets the command used to delete records from the data source.
		/// </summary>
		/// <returns>The delete command.</returns>
		public DB2Command GetDeleteCommand()
		{
			return deleteCommand;
		}

		/// <summary>
		/// Sets the command used to delete records from the data source.
		/// </summary>
		/// <param name="value">The delete command.</param>
		public void SetDeleteCommand(DB2Command value)
		{
			deleteCommand = value;
		}

		/// <summary>
		/// The command used to select records in the data source, as the designer and its serializer see it.
		/// </summary>
		[DefaultValue(null)]
		[Editor("Devart.Data.DB2.Design.DB2DataAdapterDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command SelectCommand
		{
			get { return GetSelectCommand(); }
			set { SetSelectCommand(value); }
		}

		/// <summary>
		/// The command used to insert new records into the data source, as the designer and its serializer see it.
		/// </summary>
		[DefaultValue(null)]
		[Editor("Devart.Data.DB2.Design.DB2DataAdapterDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command InsertCommand
		{
			get { return GetInsertCommand(); }
			set { SetInsertCommand(value); }
		}

		/// <summary>
		/// The command used to update records in the data source, as the designer and its serializer see it.
		/// </summary>
		[DefaultValue(null)]
		[Editor("Devart.Data.DB2.Design.DB2DataAdapterDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command UpdateCommand
		{
			get { return GetUpdateCommand(); }
			set { SetUpdateCommand(value); }
		}

		/// <summary>
		/// The command used to delete records from the data source, as the designer and its serializer see it.
		/// </summary>
		[DefaultValue(null)]
		[Editor("Devart.Data.DB2.Design.DB2DataAdapterDB2CommandEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public new DB2Command DeleteCommand
		{
			get { return GetDeleteCommand(); }
			set { SetDeleteCommand(value); }
		}
		#endregion

		/// <summary>
		/// Adds a handler that is called when a row is updating.
		/// </summary>
		public void AddRowUpdatingHandler(DB2RowUpdatingEventHandler value)
		{
			Events.AddHandler(DB2DataAdapter.EventRowUpdating, value);
		}

		/// <summary>
		/// Removes a handler that is called when a row is updating.
		/// </summary>
		public void RemoveRowUpdatingHandler(DB2RowUpdatingEventHandler value)
		{
			Events.RemoveHandler(DB2DataAdapter.EventRowUpdating, value);
		}

		/// <summary>
		/// Adds a handler that is called when a row was updated.
		/// </summary>
		public void AddRowUpdatedHandler(DB2RowUpdatedEventHandler value)
		{
			Events.AddHandler(DB2DataAdapter.EventRowUpdated, value);
		}

		/// <summary>
		/// Removes a handler that is called when a row was updated.
		/// </summary>
		public void RemoveRowUpdatedHandler(DB2RowUpdatedEventHandler value)
		{
			Events.RemoveHandler(DB2DataAdapter.EventRowUpdated, value);
		}

		/// <summary>
		/// The internal events let the command builder hook updates without showing up among, or
		/// being removed by, public subscribers.
		/// </summary>
		internal void AddInternalRowUpdatingHandler(DB2RowUpdatingEventHandler value)
		{
			Events.AddHandler(DB2DataAdapter.InternalRowUpdating, value);
		}

		internal void RemoveInternalRowUpdatingHandler(DB2RowUpdatingEventHandler value)
		{
			Events.RemoveHandler(DB2DataAdapter.InternalRowUpdating, value);
		}

		internal void AddInternalRowUpdatedHandler(DB2RowUpdatedEventHandler value)
		{
			Events.AddHandler(DB2DataAdapter.InternalRowUpdated, value);
		}

		internal void RemoveInternalRowUpdatedHandler(DB2RowUpdatedEventHandler value)
		{
			Events.RemoveHandler(DB2DataAdapter.InternalRowUpdated, value);
		}

		/// <summary>
		/// Initializes a RowUpdatingEventArgs for the provider.
		/// </summary>
		/// <param name="dataRow">The dataRow.</param>
		/// <param name="dbCommand">The command.</param>
		/// <param name="statementType">StatementType.</param>
		/// <param name="tableMapping">DataTableMapping</param>
		/// <returns></returns>
		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand dbCommand, StatementType statementType, DataTableMapping tableMapping)
		{
			return new DB2RowUpdatingArgs(dataRow, dbCommand, statementType, tableMapping);
		}

		/// <summary>
		/// Initializes a RowUpdatedEventArgs for the provider.
		/// </summary>
		/// <param name="dataRow">DataRow</param>
		/// <param name="dbCommand">IDbCommand</param>
		/// <param name="statementType">StatementType</param>
		/// <param name="tableMapping">DataTableMapping</param>
		/// <returns></returns>
		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand dbCommand, StatementType statementType, DataTableMapping tableMapping)
		{
			return new DB2RowUpdatedArgs(dataRow, dbCommand, statementType, tableMapping);
		}

		/// <summary>
		/// Raises the internal and public row updating handlers.
		/// </summary>
		/// <param name="value"><see cref="RowUpdatingEventArgs"/> class instance.</param>
		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
			// Event args from other sources are ignored, so only DB2RowUpdatingArgs reach the
			// handlers.
			DB2RowUpdatingArgs db2Value = value as DB2RowUpdatingArgs;

			if (null != db2Value)
			{
				OnRowUpdating(db2Value);
			}
		}

		/// <summary>
		/// Raises the internal and public row updated handlers.
		/// </summary>
		/// <param name="value"><see cref="RowUpdatedEventArgs"/> class instance.</param>
		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
			DB2RowUpdatedArgs db2Value = value as DB2RowUpdatedArgs;

			if (null != db2Value)
			{
				OnRowUpdated(db2Value);
			}
		}
	}
}
