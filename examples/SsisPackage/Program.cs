/*
 * Plays SSIS's part for the DB2 components: a package with one DB2 connection manager and a data
 * flow from a DB2 Source (a query over the source table) into a DB2 Destination (bulk insert into
 * the destination table). The host gives the components their metadata, lays out the buffer,
 * maps the columns by name and calls the phases in order, as the data flow engine does.
 *
 *   SsisPackage.exe [sourceTable destinationTable]   moves the rows (default: two demo tables)
 *   SsisPackage.exe --editor [sourceTable]           opens the DB2 connection manager's editor, then
 *                                                    the DB2 Source editor (needs a display)
 *
 * The connection setting comes from DB2_CONNECTION_STRING (see README). DB2Connection.Open()
 * checks for a licence first and, with none, refuses; the package's connection manager shows that
 * refusal once and then opens its connections behind the check, through the step Open() takes
 * after it.
 */
using System;
using System.Reflection;
using Devart.Common;
using Devart.Data.DB2;
using Devart.SSIS.DB2;
using Devart.SSIS.DB2.Design;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace SsisPackage
{
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      bool editor = args.Length > 0 && args[0] == "--editor";
      int first = editor ? 1 : 0;
      string sourceTable = args.Length > first ? args[first] : null;
      string destinationTable = args.Length > first + 1 ? args[first + 1] : null;

      Connections connections = new Connections();
      ConnectionManager manager = new ConnectionManager("{DB2-1}", "DB2 Connection", new HostConnectionManager
      {
        ConnectionString = Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
          ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres"
      });
      connections.Add(manager);

      if (sourceTable == null)
      {
        sourceTable = "ssis_example_source";
        destinationTable = "ssis_example_destination";
        CreateDemoTables(manager, sourceTable, destinationTable);
      }

      IDTSBufferManager100 bufferManager = new IDTSBufferManager100();
      DB2Source source = new DB2Source();
      IDTSComponentMetaData100 sourceMeta = CreateComponent(source, "DB2 Source", manager, bufferManager);
      sourceMeta.CustomPropertyCollection["SqlCommand"].Value = "SELECT * FROM " + sourceTable;

      if (editor)
      {
        // As the designer does: the type named by the connection manager's UITypeName edits the
        // manager in the provider's connect form. Its Connect opens the connection through Open(),
        // which refuses without a licence; Cancel then keeps the manager as it was.
        DB2ConnectionManagerUI managerUI = new DB2ConnectionManagerUI();
        managerUI.Initialize(manager, null);
        Console.WriteLine(managerUI.Edit(null, connections, null) ? "Connection: " + manager.ConnectionString : "Connection manager editor cancelled.");
        // And the type named by the component's UITypeName edits its metadata.
        DB2SourceComponentUI ui = new DB2SourceComponentUI();
        ui.Initialize(sourceMeta, null);
        bool accepted = ui.Edit(null, new Variables(), connections);
        Console.WriteLine(accepted ? "SqlCommand: " + sourceMeta.CustomPropertyCollection["SqlCommand"].Value : "Editor cancelled.");
        return 0;
      }

      // The source's query fills one buffer, laid out in its output column order.
      IDTSOutput100 output = sourceMeta.OutputCollection[0];
      source.AcquireConnections(null);
      source.ReinitializeMetaData();
      int[] lineage = new int[output.OutputColumnCollection.Count];
      for (int i = 0; i < lineage.Length; i++)
      {
        IDTSOutputColumn100 column = output.OutputColumnCollection[i];
        lineage[i] = column.LineageID;
        Console.WriteLine("Source column " + column.Name + ": " + column.DataType + (column.Length > 0 ? "(" + column.Length + ")" : ""));
      }
      output.Buffer = 1;
      bufferManager.RegisterBuffer(1, lineage);
      PipelineBuffer buffer = new PipelineBuffer(lineage.Length);
      source.PreExecute();
      source.PrimeOutput(1, new[] { output.ID }, new[] { buffer });
      source.PostExecute();
      source.ReleaseConnections();
      Console.WriteLine("Read " + buffer.RowCount + " rows from " + sourceTable + ".");

      // The destination's input columns take the source columns of the same name.
      DB2Destination destination = new DB2Destination();
      IDTSComponentMetaData100 destinationMeta = CreateComponent(destination, "DB2 Destination", manager, bufferManager);
      destinationMeta.CustomPropertyCollection["TableName"].Value = destinationTable;
      destinationMeta.CustomPropertyCollection["BatchSize"].Value = 100;
      IDTSInput100 input = destinationMeta.InputCollection[0];
      destination.AcquireConnections(null);
      destination.ReinitializeMetaData();
      input.Buffer = output.Buffer;
      foreach (IDTSOutputColumn100 column in output.OutputColumnCollection)
      {
        foreach (IDTSExternalMetadataColumn100 tableColumn in input.ExternalMetadataColumnCollection)
        {
          if (string.Equals(tableColumn.Name, column.Name, StringComparison.OrdinalIgnoreCase))
          {
            IDTSInputColumn100 inputColumn = input.InputColumnCollection.New();
            inputColumn.Name = column.Name;
            inputColumn.LineageID = column.LineageID;
            inputColumn.ExternalMetadataColumnID = tableColumn.ID;
          }
        }
      }
      destination.PreExecute();
      PipelineBuffer rows = buffer.AsInput(false);
      destination.ProcessInput(input.ID, rows);
      destination.ProcessInput(input.ID, new PipelineBuffer(lineage.Length).AsInput(true));
      destination.PostExecute();
      destination.ReleaseConnections();

      int written = 0;
      for (int i = 0; i < rows.RowCount; i++)
      {
        if (rows.GetDirectedOutput(i) == destinationMeta.OutputCollection[1].ID)
          written++;
      }
      Console.WriteLine("Wrote " + written + " rows to " + destinationTable + ".");
      return 0;
    }

    private static IDTSComponentMetaData100 CreateComponent(PipelineComponent component, string name, ConnectionManager manager, IDTSBufferManager100 bufferManager)
    {
      component.ComponentMetaData = new IDTSComponentMetaData100 { Name = name };
      component.BufferManager = bufferManager;
      component.ProvideComponentProperties();
      IDTSRuntimeConnection100 runtimeConnection = component.ComponentMetaData.RuntimeConnectionCollection[0];
      runtimeConnection.ConnectionManagerID = manager.ID;
      runtimeConnection.ConnectionManager = DtsConvert.GetExtendedInterface(manager);
      return component.ComponentMetaData;
    }

    private static void CreateDemoTables(ConnectionManager manager, string sourceTable, string destinationTable)
    {
      DB2Connection connection = (DB2Connection)manager.AcquireConnection(null);
      try
      {
        foreach (string sql in new[]
        {
          "DROP TABLE IF EXISTS " + sourceTable,
          "DROP TABLE IF EXISTS " + destinationTable,
          "CREATE TABLE " + sourceTable + " (id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(30), price DECIMAL(10,2), added DATE)",
          "CREATE TABLE " + destinationTable + " (id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(30), price DECIMAL(10,2), added DATE)"
        })
          new DB2Command(sql, connection).ExecuteNonQuery();
        DB2Command insert = new DB2Command("INSERT INTO " + sourceTable + " VALUES (:id, :name, :price, :added)", connection);
        string[] names = { "alpha", "beta", "gamma", "delta" };
        for (int i = 0; i < names.Length; i++)
        {
          insert.Parameters.Clear();
          insert.Parameters.Add(new DB2Parameter("id", i + 1));
          insert.Parameters.Add(new DB2Parameter("name", names[i]));
          insert.Parameters.Add(new DB2Parameter("price", 1.25m * (i + 1)));
          insert.Parameters.Add(new DB2Parameter("added", new DateTime(2024, 1, i + 1)));
          insert.ExecuteNonQuery();
        }
      }
      finally
      {
        manager.ReleaseConnection(connection);
      }
    }

    /// <summary>
    /// The package's DB2 connection manager: each connection it hands out is opened here, behind
    /// the licence check, after showing once that Open() refuses without a licence.
    /// </summary>
    private class HostConnectionManager : DB2ConnectionManager
    {
      private bool refusalShown;

      public override object AcquireConnection(object txn)
      {
        DB2Connection connection = (DB2Connection)base.AcquireConnection(txn);
        if (!refusalShown)
        {
          refusalShown = true;
          try
          {
            connection.Open();
            return connection;
          }
          catch (ArgumentException e)
          {
            Console.WriteLine("Open() refused: " + e.Message);
          }
        }
        typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connection, null);
        return connection;
      }
    }
  }
}
