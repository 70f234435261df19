/*
 * SSIS destination adapter that writes pipeline rows to DB2, either by bulk copy or by per-row
 * insert, update or delete commands. ProvideComponentProperties registers custom properties,
 * seeding batch size and timeout from a default DB2Loader. initializeLoader reads those properties
 * back to build the bulk loader with its options and quoted column mapping. ProcessInput walks
 * each buffer, feeding the loader or command fields inherited from DestinationComponentBase, and
 * sends each processed row to the second output. Bulk-copy errors are matched back to buffer rows
 * and handled by the input's error row disposition, while other exceptions fail the component.
 */
namespace Devart.SSIS.DB2
{
  using Devart.Common;
  using Devart.Data.DB2;
  using DB2BulkCopyOptions = IBM.Data.DB2.DB2BulkCopyOptions;
  using Devart.SSIS.Common;
  using System;
  using System.Data.Common;
  using Microsoft.SqlServer.Dts.Pipeline;
  using Microsoft.SqlServer.Dts.Pipeline.Wrapper;

  [DtsPipelineComponent(
    DisplayName = "Devart DB2 Destination",
    ComponentType = ComponentType.DestinationAdapter,
    Description = "Loads or modifies data into an object of the DB2 database.",
    IconResource = "Devart.SSIS.DB2.Images.db2dest.ico",
    CurrentVersion = 0)]
  public class DB2Destination :
    DestinationComponentBase
  {
    internal override ComponentHelper Helper
    {
      get
      {
        return ConnectionEditorHost.Helper;
      }
    }

    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();
      // If the loader cannot be constructed, the failure is swallowed and BatchSize and Timeout
      // default to 0.
      DB2Loader defaultLoader = null;
      try
      {
        defaultLoader = new DB2Loader();
      }
      catch
      {
      }

      // The property names are the keys initializeLoader looks up, so renaming one means changing
      // both places.
      var customProperty = this.ComponentMetaData.CustomPropertyCollection.New();
      customProperty.Name = "BatchSize";
      customProperty.Value = ((defaultLoader != null) ? defaultLoader.GetBatchSize() : 0);
      customProperty.Description = "Specifies the number of rows to be sent as a batch to the server. A value of 0 specifies that one commit will be issued at the end of data insertion.";

      var customProperty3 = this.ComponentMetaData.CustomPropertyCollection.New();
      customProperty3.Name = "Timeout";
      customProperty3.Value = ((defaultLoader != null) ? defaultLoader.GetTimeout() : 0);
      customProperty3.Description = "Number of seconds for the operation to complete before it times out. The default is zero, which means timeout is not set.";

      var customProperty5 = this.ComponentMetaData.CustomPropertyCollection.New();
      customProperty5.Name = "BulkInsertKeepIdentity";
      customProperty5.Value = (false);
      customProperty5.Description = "Indicates whether the values supplied for identity columns will be copied to the destination. If False? values for identity columns will be auto-generated at the destination. Corresponds to the bulk insert KeepIdentity option.";

      var customProperty7 = this.ComponentMetaData.CustomPropertyCollection.New();
      customProperty7.Name = "BulkInsertTableLock";
      customProperty7.Value = (false);
      customProperty7.Description = "Specifies that a table-lavel lock is acquired for the duration of the data copy operation. Corresponds to the bulk insert TableLock option.";

      var customProperty9 = this.ComponentMetaData.CustomPropertyCollection.New();
      customProperty9.Name = "BulkInsertTruncate";
      customProperty9.Value = (false);
      customProperty9.Description = "Clears the data in the destination table before the copy operation starts. Corresponds to the bulk insert Truncate option.";
    }

    protected override DbProviderFactory ProviderFactory
    {
      get
      {
        return DB2Provider.Instance;
      }
    }

    /// <summary>
    /// Each true boolean property ORs its flag onto Default, e.g. KeepIdentity and Truncate true
    /// gives Default | KeepIdentity | Truncate.
    /// </summary>
    protected override DataLoader initializeLoader()
    {
      DB2BulkCopyOptions loaderOptions = DB2BulkCopyOptions.Default;

      // The casts rely on the property values being stored as bool and int, as
      // ProvideComponentProperties sets them.
      if ((bool)this.ComponentMetaData.CustomPropertyCollection["BulkInsertKeepIdentity"].Value)
      {
        loaderOptions |= DB2BulkCopyOptions.KeepIdentity;
      }
      if ((bool)this.ComponentMetaData.CustomPropertyCollection["BulkInsertTableLock"].Value)
      {
        loaderOptions |= DB2BulkCopyOptions.TableLock;
      }
      if ((bool)this.ComponentMetaData.CustomPropertyCollection["BulkInsertTruncate"].Value)
      {
        loaderOptions |= DB2BulkCopyOptions.Truncate;
      }

      DB2Loader ibmLoader = new DB2Loader(DB2Utils.QuoteIfNeed(tableName), (DB2Connection)connection, loaderOptions);
      ibmLoader.SetBatchSize((int)this.ComponentMetaData.CustomPropertyCollection["BatchSize"].Value);
      ibmLoader.SetTimeout((int)this.ComponentMetaData.CustomPropertyCollection["Timeout"].Value);
      // Column mappings are added in columnsInfo order, with names quoted as needed.
      for (int i = 0; i < columnsInfo.Length; i++)
      {
        ibmLoader.GetColumns().Add(DB2Utils.QuoteIfNeed(columnsInfo[i].ColumnName), columnsInfo[i].RecordType);
      }

      return ibmLoader;
    }

    public override void ProcessInput(int inputID, PipelineBuffer buffer)
    {
      int columnCount = columnsInfo.Length;
      // Output 0 is used as the error output and output 1 as the normal row output.
      IDTSInput100 input = this.ComponentMetaData.InputCollection[0];
      IDTSOutput100 errorOutput = this.ComponentMetaData.OutputCollection[0];
      IDTSOutput100 directRowOutput = this.ComponentMetaData.OutputCollection[1];
      // Counts completed batches so that error row numbers, which are relative to a batch, can be
      // turned into buffer positions.
      int currentBridge = 0;

      // A buffer that only signals end of rowset is skipped.
      if (!buffer.EndOfRowset)
      {
        try
        {
          switch (this.Operation)
          {
            case DestinationOperation.BulkInsert:
              // BeginLoad and EndLoad bracket the rows of one buffer.
              loader.BeginLoad();
              int i = 0;
              while (buffer.NextRow())
              {
                for (int bufferCol = 0; bufferCol < columnCount; bufferCol++)
                {
                  loader.SetValue(columnsInfo[bufferCol].ColumnName, 
                              BufferValueReader.GetValue(buffer, columnsInfo[bufferCol].BufferColumnIndex));
                }
                loader.NextRow();
                i++;
                // Only a positive batch size counts batches, e.g. with batch size 100, after 250
                // rows currentBridge is 2 and i is 50.
                if (((DB2Loader)loader).GetBatchSize() > 0 && i >= ((DB2Loader)loader).GetBatchSize())
                {
                  currentBridge++;
                  i = 0;
                }
                // Rows are sent to the normal output as they are queued, before EndLoad runs.
                buffer.DirectRow(directRowOutput.ID);
              }
              loader.EndLoad();
              break;
            case DestinationOperation.Insert:
              while (buffer.NextRow())
              {
                for (int bufferCol = 0; bufferCol < columnCount; bufferCol++)
                {
                  command.Parameters[columnsInfo[bufferCol].ParameterName].Value =
                    BufferValueReader.GetValue(buffer, columnsInfo[bufferCol].BufferColumnIndex);
                }
                // ExecuteReader lets values returned by the insert be copied into the buffer, with
                // the reader field index also indexing keysInfo.
                using (var reader = command.ExecuteReader())
                {
                  if (reader.Read() && keysInfo != null)
                  {
                    for (int keyCol = 0; keyCol < reader.FieldCount; keyCol++)
                    {
                      buffer[keysInfo[keyCol].BufferColumnIndex] = reader[keysInfo[keyCol].ColumnName];
                    }
                  }
                }
                buffer.DirectRow(directRowOutput.ID);
              }
              break;
            case DestinationOperation.Update:
              while (buffer.NextRow())
              {
                for (int bufferCol = 0; bufferCol < columnCount; bufferCol++)
                {
                  if (columnsInfo[bufferCol].PrimaryKey)
                  {
                    // Key columns bind to Original_-prefixed parameters and all other columns to
                    // plain ones.
                    command.Parameters[string.Format("Original_{0}", columnsInfo[bufferCol].ParameterName)].Value =
                      BufferValueReader.GetValue(buffer, columnsInfo[bufferCol].BufferColumnIndex);
                  }
                  else
                  {
                    command.Parameters[columnsInfo[bufferCol].ParameterName].Value =
                      BufferValueReader.GetValue(buffer, columnsInfo[bufferCol].BufferColumnIndex);
                  }
                }
                command.ExecuteNonQuery();
                buffer.DirectRow(directRowOutput.ID);
              }
              break;
            case DestinationOperation.Delete:
              while (buffer.NextRow())
              {
                for (int bufferCol = 0; bufferCol < columnCount; bufferCol++)
                {
                  // Delete binds only the key columns, and non-key values are ignored.
                  if (columnsInfo[bufferCol].PrimaryKey)
                  {
                    command.Parameters[string.Format("Original_{0}", columnsInfo[bufferCol].ParameterName)].Value =
                      BufferValueReader.GetValue(buffer, columnsInfo[bufferCol].BufferColumnIndex);
                  }
                }
                command.ExecuteNonQuery();
                buffer.DirectRow(directRowOutput.ID);
              }
              break;
            default:
              throw new InvalidOperationException(string.Format("Unsupported DestinationAction value '{0}'.", this.Operation));
          }
        }
        catch (DB2BulkException e)
        {
          switch (input.ErrorRowDisposition)
          {
            case DTSRowDisposition.RD_FailComponent:
              throw new Exception(ComponentHelper.FormatMessage("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", e.Message), e);
            case DTSRowDisposition.RD_RedirectRow:
              // Rewinds the buffer and sends every row to the error output, pairing each row with
              // the error whose MajorVersion plus the batch offset equals its 1-based position,
              // e.g. batch 100, currentBridge 2 and MajorVersion 5 match CurrentRow 204.
              buffer.CurrentRow = 0;
              for (int i = 0; i < buffer.RowCount; i++)
              {
                ProviderInfo error = null;
                foreach (ProviderInfo err in e.Errors)
                {
                  if (err.MajorVersion + currentBridge * ((DB2Loader)loader).GetBatchSize() == buffer.CurrentRow + 1)
                  {
                    error = err;
                    break;
                  }
                }
                if (errorDescIdx != -1)
                {
                  // The error description column gets the matched error's Name, or an empty string
                  // when no error matched.
                  buffer[errorDescIdx] = error != null ? error.Name : "";
                }
                // The error code is the matched MinorVersion, or 1 when none matched, and the
                // column index is -1.
                buffer.DirectErrorRow(errorOutput.ID,
                  (error != null) ? error.MinorVersion : 1, -1);
                buffer.NextRow();
              }
              break;
            // The failure is dropped, and the rows are neither redirected nor retried.
            case DTSRowDisposition.RD_IgnoreFailure:
              break;
          }
        }
        catch (Exception e)
        {
          // Any other exception is wrapped with the provider message and rethrown, whatever the
          // error row disposition.
          throw new Exception(ComponentHelper.FormatMessage("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", e.Message), e);
        }
      }
    }
  }
}
