using System;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Xunit;

namespace Devart.SSIS.DB2.Tests
{
    public class SourceTests
    {
        [Fact]
        public void ReadsTableRowsIntoBufferWithMappedTypes()
        {
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_src_types");
            SsisHost.Execute("CREATE TABLE ssis_src_types (id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(30), amount DECIMAL(10,2), born DATE)");
            SsisHost.Execute("INSERT INTO ssis_src_types VALUES (1, 'first', 10.50, DATE '2020-01-02'), (2, NULL, 3.25, NULL)");

            Connections connections = new Connections();
            ConnectionManager manager = SsisHost.CreateConnectionManager(connections);
            IDTSBufferManager100 bufferManager = new IDTSBufferManager100();
            DB2Source source = new DB2Source();
            IDTSComponentMetaData100 metaData = SsisHost.Create(source, "Source", manager, bufferManager);
            metaData.CustomPropertyCollection[SourceComponentBase.SqlCommandProperty].Value = "SELECT id, name, amount, born FROM ssis_src_types ORDER BY id";

            PipelineBuffer buffer = SsisHost.RunSource(source, bufferManager);

            IDTSOutputColumnCollection100 columns = metaData.OutputCollection[0].OutputColumnCollection;
            Assert.Equal(DataType.DT_I4, columns["id"].DataType);
            Assert.Equal(DataType.DT_WSTR, columns["name"].DataType);
            Assert.Equal(30, columns["name"].Length);
            Assert.Equal(DataType.DT_NUMERIC, columns["amount"].DataType);
            Assert.Equal(10, columns["amount"].Precision);
            Assert.Equal(2, columns["amount"].Scale);
            Assert.Equal(DataType.DT_DBTIMESTAMP, columns["born"].DataType);

            Assert.True(buffer.EndOfRowset);
            Assert.Equal(2, buffer.RowCount);
            PipelineBuffer rows = buffer.AsInput(true);
            Assert.True(rows.NextRow());
            Assert.Equal(new object[] { 1, "first", 10.50m, new DateTime(2020, 1, 2) }, new[] { rows[0], rows[1], rows[2], rows[3] });
            Assert.True(rows.NextRow());
            Assert.True(rows.IsNull(1));
            Assert.True(rows.IsNull(3));
            Assert.Equal(3.25m, rows[2]);
        }

        [Fact]
        public void ReadsLargeObjectColumns()
        {
            SsisHost.Execute("DROP TABLE IF EXISTS ssis_src_lobs");
            SsisHost.Execute("CREATE TABLE ssis_src_lobs (label CLOB(1M), note DBCLOB(1M), picture BLOB(1M))");
            SsisHost.Execute("INSERT INTO ssis_src_lobs VALUES ('label text', 'note text', CAST('AB' AS BLOB))");

            Connections connections = new Connections();
            ConnectionManager manager = SsisHost.CreateConnectionManager(connections);
            IDTSBufferManager100 bufferManager = new IDTSBufferManager100();
            DB2Source source = new DB2Source();
            IDTSComponentMetaData100 metaData = SsisHost.Create(source, "Source", manager, bufferManager);
            metaData.CustomPropertyCollection[SourceComponentBase.SqlCommandProperty].Value = "SELECT label, note, picture FROM ssis_src_lobs";

            PipelineBuffer rows = SsisHost.RunSource(source, bufferManager).AsInput(true);

            IDTSOutputColumnCollection100 columns = metaData.OutputCollection[0].OutputColumnCollection;
            Assert.Equal(new[] { DataType.DT_NTEXT, DataType.DT_NTEXT, DataType.DT_IMAGE }, new[] { columns["label"].DataType, columns["note"].DataType, columns["picture"].DataType });
            Assert.True(rows.NextRow());
            Assert.Equal(new object[] { "label text", "note text", new byte[] { 65, 66 } }, new[] { rows[0], rows[1], rows[2] });
        }
    }
}
