/*
 * Bulk-loads rows into one destination table through the driver's bulk copy. Row by row, BeginRow
 * reads the table schema once, and AddCurrentRow queues the filled row and starts another on the
 * same DataTable. With a positive BatchSize each full batch is written at once; otherwise rows
 * wait until the load completes. WriteRows instead loads a row array or a reader in one call. With
 * UseTransaction on, commits happen per batch, per WriteRows call, or once at completion when
 * BatchSize is 0. Any write failure rolls back and resets all loading state.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using IBM.Data.DB2;

using Devart.Common;
using Devart.Common.Devart.Data.InternalHelpers;
using Devart.Data.DB2.Devart.Data.Keywords;

namespace Devart.Data.DB2
{
  /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader"]/*' />
  [ToolboxItem(true)]
  [LocalizedDescription("DbLoader_Description")]
  [Designer("Devart.Data.DB2.Design.DB2LoaderDesigner, Devart.Data.DB2.Design")]
  public sealed class DB2Loader : DataLoader
  {
    /// <summary>
    /// Column schema of the destination table, read by FillDataTable. It is cleared when the table
    /// changes or the load ends.
    /// </summary>
    private DataTable schemaTable;
    /// <summary>
    /// Reused across writes. It is set to null whenever the transaction setup changes, so
    /// BeginWrite builds a new one.
    /// </summary>
    private DB2BulkCopy bulkCopy;
    private bool useTransaction;
    /// <summary>
    /// Transaction that writes use when useTransaction is on. GetTransaction replaces a missing or
    /// detached one.
    /// </summary>
    private DB2Transaction loaderTransaction;
    /// <summary>
    /// Row being filled by SetValue. Its DataTable is shared by every row queued after it.
    /// </summary>
    private BulkRowBuffer currentRow;
    private ArrayList pendingRows;
    /// <summary>
    /// Rows per automatic write and per commit. Zero means a single write and a single commit at
    /// completion.
    /// </summary>
    private int batchSize;
    private DB2BulkCopyOptions copyOptions;
    /// <summary>
    /// Timeout held until a bulk copy object exists, then copied into it.
    /// </summary>
    private int bulkCopyTimeout;

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Ctor"]/*' />
    public DB2Loader() : this(String.Empty) {}

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Ctor_String"]/*' />
    public DB2Loader(String tableName) : this(tableName, null) {}

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Ctor_String_DB2Connection"]/*' />
    public DB2Loader(String tableName, DB2Connection connection)
    {
      // Options stay unset here. Only the four-argument constructor assigns copyOptions.
      pendingRows = new ArrayList();

      SetTableName(tableName);
      SetConnection(connection);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Ctor_String_DB2Connection_DB2BulkCopyOptions"]/*' />
    public DB2Loader(String tableName, DB2Connection connection, DB2BulkCopyOptions options)
    {
      pendingRows = new ArrayList();

      SetTableName(tableName);
      SetConnection(connection);
      copyOptions = options;
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Dispose_Boolean"]/*' />
    protected override void Dispose(Boolean disposing)
    {
      if (disposing)
        Finish();
      base.Dispose(disposing);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_DisposeLoader_Boolean"]/*' />
    public override void CompleteTransaction(Boolean disposing)
    {
      // With disposing true, queued rows are flushed and a batch-size-0 transaction is committed.
      // With false, queued rows are discarded and that transaction is rolled back. DisableWrite
      // resets the state in both cases, even if the flush or commit throws.
      try
      {
        if (disposing)
          BulkCopyWrite();

        // With a positive batch size, each batch was already committed by FinishWrite, so only the
        // batch-size-0 case is settled here.
        if (loaderTransaction != null && useTransaction && batchSize == 0)
        {
          if (disposing)
            loaderTransaction.Commit();
          else
            loaderTransaction.Rollback();
        }
      }
      finally
      {
        DisableWrite();
      }
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_AddRow"]/*' />
    public override void AddCurrentRow()
    {
      // The filled row is queued and a new row is made on the same DataTable. If no row exists
      // yet, this only starts one and queues nothing.
      if (currentRow != null)
      {
        pendingRows.Add(currentRow);
        currentRow = new BulkRowBuffer(currentRow);
      }
      else
        BeginRow();
      // Example: with BatchSize 3, the third queued row makes the count 3 and all three are
      // written together. With BatchSize 0, rows are written only at completion.
      if (batchSize > 0 && pendingRows.Count >= batchSize)
        BulkCopyWrite();
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_CreateRow"]/*' />
    public override void BeginRow()
    {
      Start();
      if (GetConnection() == null)
        CheckConnection();

      // The loader's Columns are rebuilt from the destination schema each time a row is started
      // here.
      currentRow = new BulkRowBuffer(FillDataTable());

      Columns.Clear();
      currentRow.AddColumnsTo(Columns);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_SetValue_Int32_Object"]/*' />
    public override void SetValue(Int32 index, Object value)
    {
      // Null is stored as DBNull.Value. An index outside the row's columns throws from the
      // DataRow.
      if (value != null)
        currentRow.SetValue(index, value);
      else
        currentRow.SetValue(index, DBNull.Value);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_QuoteTableSchema_String"]/*' />
    protected override String GetNativeName(String s)
    {
        return DataTypeHelper.QuoteIdentifier(s);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_NewCollection"]/*' />
    protected override LoaderColumnCollection CreateColumnMappingCollection()
    {
      return new DB2ColumnCollection();
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_NewDataColumn_String_Type"]/*' />
    protected override LoaderColumn CreateColumn(string columnName, Type type)
    {
      // The column name is quoted before it is stored on the loader column.
      return new DB2LoaderColumn(DataTypeHelper.QuoteIdentifier(columnName), type);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_PerformLoad_DataRow_IDataReader_DataColumnCollection_IColumnMappingCollection"]/*' />
    protected override void WriteRows(DataRow[] rows, IDataReader reader, DataColumnCollection shemaColumns, IColumnMappingCollection mappings)
    {
      // Declared outside the try so that the catch can roll it back.
      DB2Transaction transaction = null;
      try
      {
        DB2BulkCopy bulkCopy;
        BeginWrite(out bulkCopy, out transaction);

        // Each mapping's SourceColumn becomes the bulk copy source and its DataSetColumn becomes
        // the destination.
        if (mappings != null)
        {
          foreach (IColumnMapping mapping in mappings)
            bulkCopy.ColumnMappings.Add(mapping.SourceColumn, mapping.DataSetColumn);
        }

        bulkCopy.DestinationTableName = GetDestinationTable();

        // Rows take priority over the reader. With neither, InvalidOperationException is thrown
        // and handled like any other write failure.
        if (rows != null)
          bulkCopy.WriteToServer(rows);
        else if (reader != null)
          bulkCopy.WriteToServer(reader);
        else
          throw new InvalidOperationException();

        // Each WriteRows call commits its own transaction whatever BatchSize is. The next write
        // then begins a fresh one, because the committed wrapper is detached.
        if (useTransaction && transaction != null)
          transaction.Commit();

        // Mappings are cleared only after a successful write, because the cached bulk copy is
        // reused by later writes.
        bulkCopy.ColumnMappings.Clear();
      }
      catch(Exception ex) 
      {
        // Any failure rolls back, resets state through DisableWrite and rethrows.
        if (transaction != null)
          transaction.Rollback();

        DisableWrite();
        throw ex;
      }
    }

    DataTable FillDataTable()
    {
      // A table-direct, schema-only reader returns column metadata without fetching rows. The
      // result stays cached until the table changes or DisableWrite runs.
      if (schemaTable == null)
      {
        DB2Command epc = GetConnection().CreateDB2Command();
        epc.CommandType = CommandType.TableDirect;
        epc.SetCommandText(GetDestinationTable());

        using (DB2DataReader reader = epc.ExecuteReaderWithBehavior(CommandBehavior.SchemaOnly))
          schemaTable = reader.GetSchemaTable();
      }

      return schemaTable;
    }

    void BulkCopyWrite()
    {
      try
      {
        // Queued rows are copied into an array and written in one call. The queue is cleared only
        // after a successful write; after a failure, DisableWrite discards it.
        Int32 size = pendingRows.Count;

        if (size > 0)
        {
          DB2Transaction transaction = null;
          try
          {
            DB2BulkCopy bulkCopy;
            BeginWrite(out bulkCopy, out transaction);

            // The destination is reassigned only when it differs, since the bulk copy object
            // outlives each batch.
            if (bulkCopy.DestinationTableName != GetDestinationTable())
              bulkCopy.DestinationTableName = GetDestinationTable();

            DataRow[] rows = new DataRow[size];

            for (Int32 i = 0; i < pendingRows.Count; i++)
              rows[i] = ((BulkRowBuffer)pendingRows[i]).Row;
            
            bulkCopy.WriteToServer(rows);

            pendingRows.Clear();

            FinishWrite(transaction);
          }
          catch (Exception ex)
          {
            if (transaction != null)
              transaction.Rollback();

            DisableWrite();
            throw ex;
          }
        }
      }
      catch (DB2Exception E)
      { 
        throw DB2BulkException.CreateException(E);
      }
    }

    /// <summary>
    /// Resets everything a load built up: the current row, cached schema, the bulk copy (closed
    /// first), the transaction reference and the queued rows, and ends loading. The transaction is
    /// only dropped here, never committed or rolled back.
    /// </summary>
    void DisableWrite()
    {
      try
      {
        currentRow = null;
        schemaTable = null;

        if (bulkCopy != null)
          bulkCopy.Close();

        bulkCopy = null;
        loaderTransaction = null;
        pendingRows.Clear();
        isLoading = false;
      }
      catch(DB2Exception E)
      {
        throw DB2BulkException.CreateException(E);
      }
    }

    void FinishWrite(DB2Transaction transaction)
    {
      // Per-batch commit, only with useTransaction on and a nonzero batch size. With batch size 0,
      // CompleteTransaction commits once instead.
      if (useTransaction && batchSize != 0 && transaction != null)
        transaction.Commit();
    }

    DB2Transaction GetTransaction()
    {
      // With useTransaction off, this returns whatever loaderTransaction holds, including one set
      // through LoaderTransaction, and starts nothing.
      if (useTransaction)
      {
        // A committed or rolled-back wrapper is detached, so the next write begins a new
        // transaction. The bulk copy is closed and dropped so that it is recreated for that
        // transaction.
        if (loaderTransaction == null || loaderTransaction.IsDetached)
        {
          CommonUtils.NotNull(GetConnection());
          loaderTransaction = GetConnection().BeginDB2Transaction();
          if (bulkCopy != null)
            bulkCopy.Close();
          bulkCopy = null;
        }
      }
      
      return loaderTransaction;
    }

    void BeginWrite(out DB2BulkCopy bulkCopy, out DB2Transaction transaction)
    {
      transaction = GetTransaction();

      if (this.bulkCopy == null)
      {
        // Built over the driver connection beneath the owner's session, with the current copy
        // options and the stored timeout.
        this.bulkCopy = new DB2BulkCopy(GetConnection().GetNativeConnection().GetNativeConnection(), copyOptions);
        this.bulkCopy.BulkCopyTimeout = bulkCopyTimeout;
      }

      bulkCopy = this.bulkCopy;
    }
    
    #region Properties

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_TableName"]/*' />
    public override String GetDestinationTable()
    {
      return base.GetDestinationTable();
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_TableName_Set"]/*' />
    public override void SetDestinationTable(String value)
    {
      // Dropping the cached schema makes the next BeginRow read the new table's columns.
      schemaTable = null;
      base.SetTableName(value);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Connection"]/*' />
    public DB2Connection GetConnection()
    {
      return (DB2Connection)(object)GetDbConnection();
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Connection_Set"]/*' />
    public void SetConnection(DB2Connection value)
    {
      base.SetConnection(value);
    }

    /// <summary>
    /// The connection as a property, for the designer.
    /// </summary>
    [Editor("Devart.Data.DB2.Design.DB2ConnectionEditor, Devart.Data.DB2.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public DB2Connection Connection
    {
      get { return GetConnection(); }
      set { SetConnection(value); }
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Columns"]/*' />
    public DB2ColumnCollection Columns
    {
      get { return (DB2ColumnCollection)(object)GetColumns(); } 
    }

    /// <summary>
    /// The columns typed for DB2, as Columns gives them.
    /// </summary>
    public new DB2ColumnCollection GetColumns()
    {
      return (DB2ColumnCollection)(object)base.GetColumns();
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_ShouldSerializeColumns"]/*' />
    private Boolean ShouldSerializeColumns()
    {
      return (Columns != null && Columns.Count != 0);
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_FBulkCopyOptions"]/*' />
    public DB2BulkCopyOptions CopyOptions
    {
      get { return copyOptions; }
      set { copyOptions = value; }
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_BatchSize"]/*' />
    public Int32 BatchSize
    {
      get { return batchSize; }
      set { batchSize = value; }
    }

    private Boolean ShouldSerializeBatchSize()
    {
      return (BatchSize != 0);
    }

    public Int32 GetBatchSize()
    {
      return BatchSize;
    }

    public void SetBatchSize(Int32 value)
    {
      BatchSize = value;
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Timeout"]/*' />
    public Int32 Timeout
    {
      // Reads and writes go to the bulk copy once it exists. Otherwise they use the stored value
      // that is applied when one is created.
      get { return (bulkCopy != null) ? bulkCopy.BulkCopyTimeout : bulkCopyTimeout; } 
      set 
      { 
        if (bulkCopy != null) 
          bulkCopy.BulkCopyTimeout = value;
        else
          bulkCopyTimeout = value;
      }
    }

    private Boolean ShouldSerializeTimeout()
    {
      return Timeout != 0;
    }

    public Int32 GetTimeout()
    {
      return Timeout;
    }

    public void SetTimeout(Int32 value)
    {
      Timeout = value;
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_BufferSize"]' />
    public Int32 BufferSize
    {
      // Always reads 0, and any assignment throws NotSupportedException.
      get { return 0; }
      set { throw new NotSupportedException(ErrorMessages.GetString("DB2Loader_BufferSizeNotSupported")); }
    }

    private Boolean ShouldSerializeBufferSize()
    {
      return false;
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Local"]/*' />
    public Boolean UseTransaction
    {
      get { return useTransaction; }
      set
      {
        // Transaction settings cannot change while a load is running or a bulk copy exists.
        if (bulkCopy != null || isLoading)
          throw new InvalidOperationException(ErrorMessages.GetString("DB2Loader_CanNotChangeLoaderProperyOpened"));

        // A real change drops the bulk copy so the next write recreates it.
        if (useTransaction != value)
        {
          useTransaction = value;
          bulkCopy = null;
        }
      }
    }

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_Transaction"]/*' />
    public DB2Transaction LoaderTransaction
    {
      get { return loaderTransaction; }
      set
      {
        if (bulkCopy != null || isLoading)
          throw new InvalidOperationException(ErrorMessages.GetString("DB2Loader_CanNotChangeLoaderProperyOpened"));
        // Compared by reference, and only a different object drops the bulk copy.
        if (!ReferenceEquals(loaderTransaction, value))
        {
          loaderTransaction = value;
          bulkCopy = null;
        }
      }
    }
    #endregion

    /// <include file='doc/DB2Loader.xml' path='docs/item[@name="DB2Loader_QuoteColumnSchema_String"]/*' />
    protected override String GetNativeQuotedName(String s)
    {
      // Returns the name with identifier quoting removed.
      return DataTypeHelper.Unquote(s);
    }

    /// <summary>
    /// Holds one DataRow and the DataTable that defines its columns. Buffers copied from another
    /// one share that table, so every queued row has identical columns and the rows can be written
    /// together.
    /// </summary>
    private class BulkRowBuffer
    {
      private DataRow row;
      private DataTable table;

      public BulkRowBuffer(ICollection columns)
      {
        // Each column is added to a new table. Adding a DataColumn that already belongs to another
        // table throws ArgumentException.
        table = new DataTable();
        foreach (DataColumn column in columns)
          table.Columns.Add(column);
        row = table.NewRow();
      }

      public BulkRowBuffer(DataTable schemaTable) : this(CreateColumns(schemaTable)) {}

      public BulkRowBuffer(DB2ColumnCollection columns) : this(CreateColumns(columns)) {}

      public BulkRowBuffer(BulkRowBuffer source)
      {
        // The new row comes from the shared table but is not added to its Rows. Queued rows reach
        // the bulk copy only through the array built in BulkCopyWrite.
        CommonUtils.NotNull(source.Table, "table");
        table = source.Table;
        row = table.NewRow();
      }

      public void SetValue(Int32 index, Object value)
      {
        row[index] = value;
      }

      public void AddColumnsTo(DB2ColumnCollection columns)
      {
        // Names are copied unquoted from the DataTable, whereas CreateColumn quotes them.
        foreach (DataColumn column in row.Table.Columns)
          columns.AddColumn((LoaderColumn)new DB2LoaderColumn(column.ColumnName, column.DataType));
      }

      private static ICollection CreateColumns(DB2ColumnCollection columns)
      {
        ArrayList list = new ArrayList(columns.Count);
        foreach (object item in columns)
        {
          DataColumn column = ((DB2LoaderColumn)item).ToDataColumn();
          list.Add(column);
        }
        return list;
      }

      private static ICollection CreateColumns(DataTable schemaTable)
      {
        ArrayList list = new ArrayList();
        if (schemaTable != null)
        {
          // Sorting by ordinal makes the columns follow table order. A null schema yields an empty
          // list and therefore a row with no columns.
          schemaTable = DataTypeHelper.SortTable(schemaTable, SchemaTableColumn.ColumnOrdinal);
          for (Int32 i = 0; i < schemaTable.Rows.Count; i++)
          {
            DataRow schemaRow = schemaTable.Rows[i];
            Type type = (Type)schemaRow[SchemaTableColumn.DataType];
            String name = (String)schemaRow[SchemaTableColumn.ColumnName];
            list.Add(new DataColumn(name, type));
          }
        }
        return list;
      }

      public DataRow Row
      {
        get { return row; }
        set { row = value; }
      }

      protected DataTable Table
      {
        get { return table; }
      }
    }
  }
}
