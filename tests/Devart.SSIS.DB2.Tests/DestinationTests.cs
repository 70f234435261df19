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

        /// <summary>
        /// Reads ssis_dst_source (ids 10, 11, 12 named a, b, c) into a buffer through a DB2 source.
        /// </summary>
        private static PipelineBuffer ReadSource(ConnectionManager manager, IDTSBufferManager100 bufferManager, out IDTSOutput100 output)
        {
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_dst_source");
            SsisHost.Execute("CREATE TABLE ssis_dst_source (id INTEGER NOT NULL, name VARCHAR(20))");
            SsisHost.Execute("INSERT INTO ssis_dst_source VALUES (10, 'a'), (11, 'b'), (12, 'c')");
            DB2Source source = new DB2Source();
            IDTSComponentMetaData100 sourceMeta = SsisHost.Create(source, "Source", manager, bufferManager);
            sourceMeta.CustomPropertyCollection[SourceComponentBase.SqlCommandProperty].Value = "SELECT id, name FROM ssis_dst_source";
            PipelineBuffer rows = SsisHost.RunSource(source, bufferManager);
            output = sourceMeta.OutputCollection[0];
            return rows;
        }

        private static List<string> ReadTable(string table)
        {
            List<string> rows = new List<string>();
            using (DB2Connection connection = SsisHost.OpenConnection())
            using (DB2DataReader reader = new DB2Command("SELECT id, name FROM " + table + " ORDER BY id", connection).ExecuteDb2Reader())
            {
                while (reader.Read())
                    rows.Add(reader.GetInt32(0) + ":" + reader.GetString(1));
            }
            return rows;
        }

        [Fact]
        public void BulkLoadLeavesIdentityToTheTableWithoutKeepIdentity()
        {
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_dst_generated");
            SsisHost.Execute("CREATE TABLE ssis_dst_generated (id INTEGER GENERATED ALWAYS AS IDENTITY PRIMARY KEY, name VARCHAR(20))");
            Connections connections = new Connections();
            ConnectionManager manager = SsisHost.CreateConnectionManager(connections);
            IDTSBufferManager100 bufferManager = new IDTSBufferManager100();
            IDTSOutput100 output;
            PipelineBuffer rows = ReadSource(manager, bufferManager, out output);

            DB2Destination destination = new DB2Destination();
            IDTSComponentMetaData100 meta = SsisHost.Create(destination, "Destination", manager, bufferManager);
            meta.CustomPropertyCollection[DestinationComponentBase.TableNameProperty].Value = "ssis_dst_generated";
            SsisHost.RunDestination(destination, output, rows);

            Assert.Equal(new[] { "1:a", "2:b", "3:c" }, ReadTable("ssis_dst_generated"));
        }

        [Fact]
        public void BulkLoadRedirectsRowsWithTheErrorOfTheRowThatFailed()
        {
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_dst_keys");
            SsisHost.Execute("CREATE TABLE ssis_dst_keys (id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(20))");
            SsisHost.Execute("INSERT INTO ssis_dst_keys VALUES (11, 'old')");
            Connections connections = new Connections();
            ConnectionManager manager = SsisHost.CreateConnectionManager(connections);
            IDTSBufferManager100 bufferManager = new IDTSBufferManager100();
            IDTSOutput100 output;
            PipelineBuffer read = ReadSource(manager, bufferManager, out output).AsInput(true);

            DB2Destination destination = new DB2Destination();
            IDTSComponentMetaData100 meta = SsisHost.Create(destination, "Destination", manager, bufferManager);
            meta.CustomPropertyCollection[DestinationComponentBase.TableNameProperty].Value = "ssis_dst_keys";
            meta.InputCollection[0].ErrorRowDisposition = DTSRowDisposition.RD_RedirectRow;
            // The buffer also carries the error output's description column, after the source's.
            bufferManager.RegisterBuffer(1, new[] { output.OutputColumnCollection[0].LineageID, output.OutputColumnCollection[1].LineageID,
                meta.OutputCollection[0].OutputColumnCollection[0].LineageID });
            PipelineBuffer rows = new PipelineBuffer(3);
            while (read.NextRow())
            {
                rows.AddRow();
                rows[0] = read[0];
                rows[1] = read[1];
            }
            PipelineBuffer written = SsisHost.RunDestination(destination, output, rows);

            // Row 2 (id 11) failed: it carries the server's error, the others none.
            List<string> errors = new List<string>();
            for (written.CurrentRow = 0; written.CurrentRow < rows.RowCount; written.CurrentRow++)
            {
                Assert.Equal(meta.OutputCollection[0].ID, written.GetDirectedOutput(written.CurrentRow));
                errors.Add((string)written[2]);
            }
            Assert.Equal("", errors[0]);
            Assert.Contains("23505", errors[1]);
            Assert.Equal("", errors[2]);
        }
    }
}
