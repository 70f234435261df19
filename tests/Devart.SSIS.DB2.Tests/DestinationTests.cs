using System;
using System.Collections.Generic;
using Devart.Data.DB2;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Xunit;

namespace Devart.SSIS.DB2.Tests
{
    public class DestinationTests
    {
        [Fact]
        public void BulkLoadsBufferHonouringLoaderOptions()
        {
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_dst_source");
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_dst_target");
            SsisHost.Execute("CREATE TABLE ssis_dst_source (id INTEGER NOT NULL, name VARCHAR(20))");
            SsisHost.Execute("INSERT INTO ssis_dst_source VALUES (10, 'a'), (11, 'b'), (12, 'c')");
            SsisHost.Execute("CREATE TABLE ssis_dst_target (id INTEGER GENERATED ALWAYS AS IDENTITY PRIMARY KEY, name VARCHAR(20))");
            SsisHost.Execute("INSERT INTO ssis_dst_target (name) VALUES ('old')");

            Connections connections = new Connections();
            ConnectionManager manager = SsisHost.CreateConnectionManager(connections);
            IDTSBufferManager100 bufferManager = new IDTSBufferManager100();
            DB2Source source = new DB2Source();
            IDTSComponentMetaData100 sourceMeta = SsisHost.Create(source, "Source", manager, bufferManager);
            sourceMeta.CustomPropertyCollection[SourceComponentBase.SqlCommandProperty].Value = "SELECT id, name FROM ssis_dst_source";
            PipelineBuffer rows = SsisHost.RunSource(source, bufferManager);

            DB2Destination destination = new DB2Destination();
            IDTSComponentMetaData100 meta = SsisHost.Create(destination, "Destination", manager, bufferManager);
            meta.CustomPropertyCollection[DestinationComponentBase.TableNameProperty].Value = "ssis_dst_target";
            // Two batches of at most two rows; source ids kept in the identity column; the old row
            // truncated away; the table locked for the copy.
            meta.CustomPropertyCollection["BatchSize"].Value = 2;
            meta.CustomPropertyCollection["Timeout"].Value = 60;
            meta.CustomPropertyCollection["BulkInsertKeepIdentity"].Value = true;
            meta.CustomPropertyCollection["BulkInsertTableLock"].Value = true;
            meta.CustomPropertyCollection["BulkInsertTruncate"].Value = true;

            PipelineBuffer written = SsisHost.RunDestination(destination, sourceMeta.OutputCollection[0], rows);

            int writtenRowsOutput = meta.OutputCollection[1].ID;
            for (int i = 0; i < rows.RowCount; i++)
                Assert.Equal(writtenRowsOutput, written.GetDirectedOutput(i));
            List<string> table = new List<string>();
            using (DB2Connection connection = SsisHost.OpenConnection())
            using (DB2DataReader reader = new DB2Command("SELECT id, name FROM ssis_dst_target ORDER BY id", connection).ExecuteDb2Reader())
            {
                while (reader.Read())
                    table.Add(reader.GetInt32(0) + ":" + reader.GetString(1));
            }
            Assert.Equal(new[] { "10:a", "11:b", "12:c" }, table);
        }
    }
}
