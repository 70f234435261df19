/*
 * Shared base of the source adapters. The SqlCommand custom property holds the query (or a table
 * name read directly); ReinitializeMetaData turns the query's column schema into the output
 * columns through the provider's MapColumnType, and PrimeOutput runs the query and adds one buffer
 * row per result row, each value converted to the .NET type of its column's pipeline data type.
 */
using System;
using System.Data;
using System.Globalization;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
  public abstract class SourceComponentBase : PipelineComponent
  {
    internal const string SqlCommandProperty = "SqlCommand";

    private IDbConnection connection;
    private IDbCommand command;
    /// <summary>
    /// Buffer index of each output column, filled by PreExecute.
    /// </summary>
    private int[] bufferIndexes;

    internal abstract ComponentHelper Helper
    {
      get;
    }

    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      IDTSRuntimeConnection100 runtimeConnection = ComponentMetaData.RuntimeConnectionCollection.New();
      runtimeConnection.Name = "Connection";

      IDTSOutput100 output = ComponentMetaData.OutputCollection.New();
      output.Name = "Output";

      IDTSCustomProperty100 sqlCommand = ComponentMetaData.CustomPropertyCollection.New();
      sqlCommand.Name = SqlCommandProperty;
      sqlCommand.Value = string.Empty;
      sqlCommand.Description = "The SQL command that returns the rows, or the name of a table.";
    }

    public override DTSValidationStatus Validate()
    {
      // A missing query or connection cannot be fixed by new metadata; an output without columns
      // can.
      if (ComponentMetaData.RuntimeConnectionCollection.Count == 0 || string.IsNullOrEmpty(ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManagerID))
        return DTSValidationStatus.VS_ISBROKEN;
      if (string.IsNullOrEmpty(SqlCommand))
        return DTSValidationStatus.VS_ISBROKEN;
      if (ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0)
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
    /// Rebuilds the output columns from the query's schema; hidden key columns that the provider
    /// adds are left out.
    /// </summary>
    public override void ReinitializeMetaData()
    {
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      output.OutputColumnCollection.RemoveAll();

      DataTable schema = Helper.GetSchemaTable(SqlCommand, connection, false);
      foreach (DataRow row in schema.Rows)
      {
        if (schema.Columns.Contains("IsHidden") && row["IsHidden"] is bool && (bool)row["IsHidden"])
          continue;

        string columnName;
        DataType dataType;
        int length, scale, precision, codePage;
        Helper.MapColumnType(out columnName, out dataType, out length, out scale, out precision, out codePage, row);

        IDTSOutputColumn100 column = output.OutputColumnCollection.New();
        column.Name = columnName;
        column.SetDataTypeProperties(dataType, length, precision, scale, codePage);
      }
    }

    public override void PreExecute()
    {
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      command = connection.CreateCommand();
      command.CommandText = SqlCommand;

      bufferIndexes = new int[output.OutputColumnCollection.Count];
      for (int i = 0; i < bufferIndexes.Length; i++)
        bufferIndexes[i] = BufferManager.FindColumnByLineageID(output.Buffer, output.OutputColumnCollection[i].LineageID);
    }

    public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
    {
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      PipelineBuffer buffer = buffers[0];
      using (IDataReader reader = command.ExecuteReader())
      {
        // Output columns are found in the reader by name, so their order may differ from the
        // query's.
        int[] readerOrdinals = new int[bufferIndexes.Length];
        for (int i = 0; i < readerOrdinals.Length; i++)
          readerOrdinals[i] = reader.GetOrdinal(output.OutputColumnCollection[i].Name);

        while (reader.Read())
        {
          buffer.AddRow();
          for (int i = 0; i < bufferIndexes.Length; i++)
          {
            object value = reader.GetValue(readerOrdinals[i]);
            if (value == null || value == DBNull.Value)
              buffer.SetNull(bufferIndexes[i]);
            else
              buffer[bufferIndexes[i]] = ToBufferValue(value, output.OutputColumnCollection[i].DataType);
          }
        }
      }
      buffer.SetEndOfRowset();
    }

    public override void PostExecute()
    {
      if (command != null)
        command.Dispose();
      command = null;
    }

    private string SqlCommand
    {
      get { return (string)ComponentMetaData.CustomPropertyCollection[SqlCommandProperty].Value; }
    }

    /// <summary>
    /// The value in the .NET type that a buffer column of the data type holds.
    /// </summary>
    private static object ToBufferValue(object value, DataType dataType)
    {
      switch (dataType)
      {
        case DataType.DT_I2:
          return Convert.ToInt16(value, CultureInfo.InvariantCulture);
        case DataType.DT_I4:
          return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        case DataType.DT_I8:
          return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        case DataType.DT_R4:
          return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        case DataType.DT_R8:
          return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        case DataType.DT_NUMERIC:
          return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        case DataType.DT_WSTR:
        case DataType.DT_NTEXT:
          return value is byte[] ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
        case DataType.DT_DBTIMESTAMP:
          return value is DateTimeOffset ? ((DateTimeOffset)value).DateTime : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        case DataType.DT_DBTIME:
          return value is DateTime ? ((DateTime)value).TimeOfDay : value;
        default:
          return value;
      }
    }
  }
}
