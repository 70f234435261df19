/*
 * Shared base of the destination adapters. The TableName and Operation custom properties choose
 * the table and how rows reach it: BulkInsert through the provider's loader (initializeLoader),
 * or Insert, Update and Delete through one parameterized command. ReinitializeMetaData reads the
 * table's columns into the input's external metadata; PreExecute joins each mapped input column
 * to its table column and buffer index (columnsInfo). Output 0 is the error output and output 1
 * the written rows; the subclass's ProcessInput directs each row to one of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// How a destination writes its rows.
  /// </summary>
  public enum DestinationOperation
  {
    BulkInsert,
    Insert,
    Update,
    Delete
  }

  /// <summary>
  /// One mapped input column: the table column, where its value sits in the buffer, its .NET type,
  /// whether it belongs to the primary key and the name of its command parameter.
  /// </summary>
  internal class ColumnInfo
  {
    public string ColumnName;
    public int BufferColumnIndex;
    public Type RecordType;
    public bool PrimaryKey;
    public string ParameterName;
  }

  /// <summary>
  /// Reads buffer values the way commands and loaders take them.
  /// </summary>
  internal static class BufferValueReader
  {
    /// <summary>
    /// A null buffer value is returned as DBNull.Value.
    /// </summary>
    public static object GetValue(PipelineBuffer buffer, int columnIndex)
    {
      return buffer.IsNull(columnIndex) ? DBNull.Value : buffer[columnIndex];
    }
  }

  public abstract class DestinationComponentBase : PipelineComponent
  {
    internal const string TableNameProperty = "TableName";
    internal const string OperationProperty = "Operation";
    private const string ErrorDescriptionColumn = "ErrorDescription";

    protected IDbConnection connection;
    protected string tableName;
    internal ColumnInfo[] columnsInfo;
    /// <summary>
    /// Columns whose values an insert returns, copied back into the buffer; null when the insert
    /// returns none.
    /// </summary>
    internal ColumnInfo[] keysInfo;
    /// <summary>
    /// Buffer index of the error output's description column, or -1.
    /// </summary>
    protected int errorDescIdx = -1;
    protected DbCommand command;
    protected DataLoader loader;

    internal abstract ComponentHelper Helper
    {
      get;
    }

    protected abstract DbProviderFactory ProviderFactory
    {
      get;
    }

    /// <summary>
    /// Creates the loader for tableName and columnsInfo, on connection.
    /// </summary>
    protected abstract DataLoader initializeLoader();

    protected DestinationOperation Operation
    {
      get { return (DestinationOperation)ComponentMetaData.CustomPropertyCollection[OperationProperty].Value; }
    }

    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      IDTSRuntimeConnection100 runtimeConnection = ComponentMetaData.RuntimeConnectionCollection.New();
      runtimeConnection.Name = "Connection";

      IDTSInput100 input = ComponentMetaData.InputCollection.New();
      input.Name = "Input";
      input.ExternalMetadataColumnCollection.IsUsed = true;
      input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
      input.HasSideEffects = true;

      // Both outputs are synchronous with the input and exclusive, so each row goes to exactly
      // one of them.
      IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection.New();
      errorOutput.Name = "Error Output";
      errorOutput.IsErrorOut = true;
      errorOutput.SynchronousInputID = input.ID;
      errorOutput.ExclusionGroup = 1;
      IDTSOutputColumn100 errorDescription = errorOutput.OutputColumnCollection.New();
      errorDescription.Name = ErrorDescriptionColumn;
      errorDescription.SetDataTypeProperties(DataType.DT_WSTR, 4000, 0, 0, 0);

      IDTSOutput100 writtenRows = ComponentMetaData.OutputCollection.New();
      writtenRows.Name = "Written Rows";
      writtenRows.SynchronousInputID = input.ID;
      writtenRows.ExclusionGroup = 1;

      IDTSCustomProperty100 table = ComponentMetaData.CustomPropertyCollection.New();
      table.Name = TableNameProperty;
      table.Value = string.Empty;
      table.Description = "The name of the table the rows are written to.";

      IDTSCustomProperty100 operation = ComponentMetaData.CustomPropertyCollection.New();
      operation.Name = OperationProperty;
      operation.Value = DestinationOperation.BulkInsert;
      operation.Description = "How the rows are written: BulkInsert, Insert, Update or Delete.";
    }

    public override DTSValidationStatus Validate()
    {
      if (ComponentMetaData.RuntimeConnectionCollection.Count == 0 || string.IsNullOrEmpty(ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManagerID))
        return DTSValidationStatus.VS_ISBROKEN;
      if (string.IsNullOrEmpty(TableName))
        return DTSValidationStatus.VS_ISBROKEN;
      if (ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection.Count == 0)
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      return DTSValidationStatus.VS_ISVALID;
    }

    public override void AcquireConnections(object transaction)
    {
      connection = ComponentHelper.AcquireConnection(ComponentMetaData, transaction);
    }

    public override void ReleaseConnections()
    {
      ComponentHelper.ReleaseConnection(ComponentMetaData, connection);
      connection = null;
    }

    /// <summary>
    /// Rebuilds the input's external metadata columns from the table's columns.
    /// </summary>
    public override void ReinitializeMetaData()
    {
      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      input.ExternalMetadataColumnCollection.RemoveAll();
      foreach (DataRow row in Helper.GetSchemaTable(TableName, connection, true).Rows)
      {
        string columnName;
        DataType dataType;
        int length, scale, precision, codePage;
        Helper.MapColumnType(out columnName, out dataType, out length, out scale, out precision, out codePage, row);

        IDTSExternalMetadataColumn100 column = input.ExternalMetadataColumnCollection.New();
        column.Name = columnName;
        column.DataType = dataType;
        column.Length = length;
        column.Precision = precision;
        column.Scale = scale;
        column.CodePage = codePage;
      }
    }

    /// <summary>
    /// Joins the mapped input columns to the table's columns and prepares the loader or the
    /// command of the operation. Input columns mapped to no external column are not written.
    /// </summary>
    public override void PreExecute()
    {
      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      tableName = TableName;

      Dictionary<string, DataRow> tableColumns = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
      foreach (DataRow row in Helper.GetSchemaTable(tableName, connection, true).Rows)
        tableColumns[(string)row[SchemaTableColumn.ColumnName]] = row;

      List<ColumnInfo> columns = new List<ColumnInfo>();
      foreach (IDTSInputColumn100 inputColumn in input.InputColumnCollection)
      {
        if (inputColumn.ExternalMetadataColumnID == 0)
          continue;
        IDTSExternalMetadataColumn100 external = input.ExternalMetadataColumnCollection.GetObjectByID(inputColumn.ExternalMetadataColumnID);
        DataRow schemaRow;
        if (!tableColumns.TryGetValue(external.Name, out schemaRow))
          throw new InvalidOperationException(ComponentHelper.FormatMessage("The column {0} is not found in the table {1}.", external.Name, tableName));

        ColumnInfo info = new ColumnInfo();
        info.ColumnName = external.Name;
        info.BufferColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, inputColumn.LineageID);
        info.RecordType = (Type)schemaRow[SchemaTableColumn.DataType];
        info.PrimaryKey = schemaRow[SchemaTableColumn.IsKey] is bool && (bool)schemaRow[SchemaTableColumn.IsKey];
        info.ParameterName = "p" + columns.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
        columns.Add(info);
      }
      columnsInfo = columns.ToArray();

      errorDescIdx = -1;
      IDTSOutputColumnCollection100 errorColumns = ComponentMetaData.OutputCollection[0].OutputColumnCollection;
      foreach (IDTSOutputColumn100 column in errorColumns)
      {
        if (column.Name == ErrorDescriptionColumn)
        {
          try
          {
            errorDescIdx = BufferManager.FindColumnByLineageID(input.Buffer, column.LineageID);
          }
          catch (ArgumentException)
          {
            // The error output is not attached, so there is no column to describe errors in.
          }
        }
      }

      if (Operation == DestinationOperation.BulkInsert)
        loader = initializeLoader();
      else
        command = CreateCommand(Operation);
    }

    public override void PostExecute()
    {
      if (loader != null)
        loader.Dispose();
      loader = null;
      if (command != null)
        command.Dispose();
      command = null;
    }

    private string TableName
    {
      get { return (string)ComponentMetaData.CustomPropertyCollection[TableNameProperty].Value; }
    }

    /// <summary>
    /// The INSERT, UPDATE or DELETE statement over columnsInfo. Values go in as parameters named
    /// by ParameterName; key columns of UPDATE and DELETE as Original_ plus that name.
    /// </summary>
    private DbCommand CreateCommand(DestinationOperation operation)
    {
      DbCommand result = ProviderFactory.CreateCommand();
      result.Connection = (DbConnection)connection;

      StringBuilder sql = new StringBuilder();
      StringBuilder values = new StringBuilder();
      StringBuilder where = new StringBuilder();
      foreach (ColumnInfo column in columnsInfo)
      {
        string name = Helper.QuoteIdentifier(column.ColumnName);
        if (operation != DestinationOperation.Insert && column.PrimaryKey)
        {
          where.Append(where.Length == 0 ? " WHERE " : " AND ").Append(name).Append(" = :Original_").Append(column.ParameterName);
          AddParameter(result, "Original_" + column.ParameterName);
        }
        else if (operation == DestinationOperation.Insert)
        {
          sql.Append(sql.Length == 0 ? string.Empty : ", ").Append(name);
          values.Append(values.Length == 0 ? ":" : ", :").Append(column.ParameterName);
          AddParameter(result, column.ParameterName);
        }
        else if (operation == DestinationOperation.Update)
        {
          sql.Append(sql.Length == 0 ? string.Empty : ", ").Append(name).Append(" = :").Append(column.ParameterName);
          AddParameter(result, column.ParameterName);
        }
      }

      // Without a key column an update or delete would touch every row.
      if (operation != DestinationOperation.Insert && where.Length == 0)
        throw new InvalidOperationException(ComponentHelper.FormatMessage("The table {0} has no mapped key column to find the rows by.", tableName));

      switch (operation)
      {
        case DestinationOperation.Insert:
          result.CommandText = "INSERT INTO " + tableName + " (" + sql + ") VALUES (" + values + ")";
          break;
        case DestinationOperation.Update:
          result.CommandText = "UPDATE " + tableName + " SET " + sql + where;
          break;
        default:
          result.CommandText = "DELETE FROM " + tableName + where;
          break;
      }
      return result;
    }

    private static void AddParameter(DbCommand command, string name)
    {
      DbParameter parameter = command.CreateParameter();
      parameter.ParameterName = name;
      command.Parameters.Add(parameter);
    }
  }
}
