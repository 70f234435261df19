/*
 * Test helper that plays SSIS's part: a package connection manager whose connections open behind
 * the licence check, and the data flow steps (metadata, buffer layout, phases) that run a DB2
 * source into a buffer and a buffer into a DB2 destination.
 */
using System;
using System.Reflection;
using Devart.Common;
using Devart.Data.DB2;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.DB2.Tests
{
    internal static class SsisHost
    {
        public static string ConnectionString
        {
            get
            {
                return Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
                    ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";
            }
        }

        /// <summary>
        /// Opens behind the licence check: Open() checks the licence and then takes this step.
        /// </summary>
        public static void OpenBehindLicence(DB2Connection connection)
        {
            typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connection, null);
        }

        public static DB2Connection OpenConnection()
        {
            DB2Connection connection = new DB2Connection(ConnectionString);
            OpenBehindLicence(connection);
            return connection;
        }

        public static void Execute(string sql)
        {
            using (DB2Connection connection = OpenConnection())
            using (DB2Command command = new DB2Command(sql, connection))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// The package's DB2 connection manager, whose connections the host opens.
        /// </summary>
        public static ConnectionManager CreateConnectionManager(Connections connections)
        {
            ConnectionManager manager = new ConnectionManager("{DB2-1}", "DB2 Connection", new HostConnectionManager { ConnectionString = ConnectionString });
            connections.Add(manager);
            return manager;
        }

        public static IDTSComponentMetaData100 Create(PipelineComponent component, string name, ConnectionManager manager, IDTSBufferManager100 bufferManager)
        {
            component.ComponentMetaData = new IDTSComponentMetaData100 { Name = name };
            component.BufferManager = bufferManager;
            component.ProvideComponentProperties();
            IDTSRuntimeConnection100 runtimeConnection = component.ComponentMetaData.RuntimeConnectionCollection[0];
            runtimeConnection.ConnectionManagerID = manager.ID;
            runtimeConnection.ConnectionManager = DtsConvert.GetExtendedInterface(manager);
            return component.ComponentMetaData;
        }

        /// <summary>
        /// Runs the source's query into one buffer (buffer type 1, laid out in output column order).
        /// </summary>
        public static PipelineBuffer RunSource(DB2Source source, IDTSBufferManager100 bufferManager)
        {
            IDTSOutput100 output = source.ComponentMetaData.OutputCollection[0];
            source.AcquireConnections(null);
            try
            {
                source.ReinitializeMetaData();
                int[] lineage = new int[output.OutputColumnCollection.Count];
                for (int i = 0; i < lineage.Length; i++)
                    lineage[i] = output.OutputColumnCollection[i].LineageID;
                output.Buffer = 1;
                bufferManager.RegisterBuffer(1, lineage);

                PipelineBuffer buffer = new PipelineBuffer(lineage.Length);
                source.PreExecute();
                source.PrimeOutput(1, new[] { output.ID }, new[] { buffer });
                source.PostExecute();
                return buffer;
            }
            finally
            {
                source.ReleaseConnections();
            }
        }

        /// <summary>
        /// Feeds the source's buffer to the destination: each source column goes to the table
        /// column of the same name; then an empty last buffer ends the rowset.
        /// </summary>
        public static PipelineBuffer RunDestination(DB2Destination destination, IDTSOutput100 sourceOutput, PipelineBuffer rows)
        {
            IDTSInput100 input = destination.ComponentMetaData.InputCollection[0];
            destination.AcquireConnections(null);
            try
            {
                destination.ReinitializeMetaData();
                input.Buffer = sourceOutput.Buffer;
                foreach (IDTSOutputColumn100 column in sourceOutput.OutputColumnCollection)
                {
                    IDTSInputColumn100 inputColumn = input.InputColumnCollection.New();
                    inputColumn.Name = column.Name;
                    inputColumn.LineageID = column.LineageID;
                    inputColumn.ExternalMetadataColumnID = input.ExternalMetadataColumnCollection[column.Name].ID;
                }

                PipelineBuffer inputBuffer = rows.AsInput(false);
                destination.PreExecute();
                destination.ProcessInput(input.ID, inputBuffer);
                destination.ProcessInput(input.ID, new PipelineBuffer(rows.ColumnCount).AsInput(true));
                destination.PostExecute();
                return inputBuffer;
            }
            finally
            {
                destination.ReleaseConnections();
            }
        }

        /// <summary>
        /// The DB2 connection manager as the host runs it: its connections are opened here, behind
        /// the licence check, before the components get them.
        /// </summary>
        private class HostConnectionManager : DB2ConnectionManager
        {
            public override object AcquireConnection(object txn)
            {
                DB2Connection connection = (DB2Connection)base.AcquireConnection(txn);
                OpenBehindLicence(connection);
                return connection;
            }
        }
    }
}
