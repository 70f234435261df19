/*
 * Insert, update and delete through SaveChanges, on the batch update path (the default) and on
 * single commands with batch updates switched off; a batch gathers statements up to BatchSize and
 * merges several deletes into one; the DML options InsertNullBehaviour and EmptyUpdates shape the
 * statements; inserts mapped to a stored procedure call it one by one, or in a batch with
 * BatchStoredProcedures.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.EntityClient;
using System.Data.Mapping;
using System.Data.Metadata.Edm;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Devart.Common;
using Devart.Data.DB2.Entity.Configuration;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class Room
  {
    public int Id { get; set; }
    public string Name { get; set; }
  }

  [Collection(TestModel.Collection)]
  public class SaveChangesTests
  {
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void InsertUpdateDeleteThroughSaveChanges(bool batchUpdates)
    {
      string suffix = TestModel.NewSuffix();
      DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.Enabled = batchUpdates;
      try
      {
        using (ObjectContext context = TestModel.CreateContext(suffix))
        {
          context.CreateDatabase();
          ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");
          ObjectSet<Emp> emps = context.CreateObjectSet<Emp>("Emps");
          depts.AddObject(new Dept { Id = 1, Name = "sales" });
          emps.AddObject(new Emp { Id = 1, Name = "ann", Salary = 100, DeptId = 1, Hired = new DateTime(2020, 1, 2) });
          emps.AddObject(new Emp { Id = 2, Name = "bob", Salary = 200, DeptId = 1, Hired = new DateTime(2021, 3, 4) });
          Assert.Equal(3, context.SaveChanges());

          Emp bob = emps.Single(e => e.Name == "bob");
          bob.Salary = 250;
          emps.DeleteObject(emps.Single(e => e.Name == "ann"));
          Assert.Equal(2, context.SaveChanges());
        }
        using (ObjectContext context = TestModel.CreateContext(suffix))
        {
          Emp stored = context.CreateObjectSet<Emp>("Emps").Single();
          Assert.Equal("bob", stored.Name);
          Assert.Equal(250, stored.Salary);
          context.DeleteDatabase();
        }
      }
      finally
      {
        DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.Enabled = true;
      }
    }

    [Fact]
    public void SeveralDeletesWithAConcurrencyTokenDeleteEachRow()
    {
      string suffix = TestModel.NewSuffix();
      using (ObjectContext context = TestModel.CreateContext(suffix))
      {
        context.CreateDatabase();
        ObjectSet<Dept> depts = context.CreateObjectSet<Dept>("Depts");
        for (int i = 1; i <= 3; i++)
          depts.AddObject(new Dept { Id = i, Name = "d" + i });
        context.SaveChanges();
        // The token (Name) keeps the deletes from an IN list: they are merged into one statement.
        foreach (Dept dept in depts.ToList())
          depts.DeleteObject(dept);
        Assert.Equal(3, context.SaveChanges());
        Assert.Equal(0, depts.Count());
        context.DeleteDatabase();
      }
    }

    /// <summary>
    /// Collects the statements the provider has run (Statements: those with their row counts), as its
    /// monitor traces them.
    /// </summary>
    private sealed class StatementListener : TraceListener
    {
      public readonly List<string> Statements = new List<string>();
      public readonly List<string> Commands = new List<string>();

      public override void Write(string message)
      {
      }

      public override void WriteLine(string message)
      {
        if (message.StartsWith("AfterEvent DB2Command: "))
          Commands.Add(message);
        if (message.StartsWith("AfterEvent DB2Command: ") && Regex.IsMatch(message, @"\(\d+\)$"))
          Statements.Add(message);
      }
    }

    [Fact]
    public void BatchUpdatesGatherStatementsUpToBatchSize()
    {
      string suffix = TestModel.NewSuffix();
      StatementListener listener = new StatementListener();
      int batchSize = DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.BatchSize;
      DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.BatchSize = 2;
      try
      {
        using (ObjectContext context = TestModel.CreateContext(suffix))
        {
          context.CreateDatabase();
          context.CreateObjectSet<Dept>("Depts").AddObject(new Dept { Id = 1, Name = "sales" });
          for (int i = 1; i <= 2; i++)
            context.CreateObjectSet<Emp>("Emps").AddObject(new Emp { Id = i, Name = "e" + i, DeptId = 1, Hired = DateTime.Today });
          Trace.Listeners.Add(listener);
          ProviderMonitor.Instance.IsActive = true;
          Assert.Equal(3, context.SaveChanges());
          ProviderMonitor.Instance.IsActive = false;
          Assert.Equal(new[] { 2, 1 }, listener.Statements.Select(s => Regex.Matches(s, "INSERT INTO").Count).Where(n => n > 0));
          Assert.Equal(2, context.CreateObjectSet<Emp>("Emps").Count());
          context.DeleteDatabase();
        }
      }
      finally
      {
        ProviderMonitor.Instance.IsActive = false;
        Trace.Listeners.Remove(listener);
        DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.BatchSize = batchSize;
      }
    }

    [Fact]
    public void InsertNullBehaviourAndEmptyUpdatesShapeStatements()
    {
      string suffix = TestModel.NewSuffix();
      StatementListener listener = new StatementListener();
      DB2EntityProviderDmlConfig dml = DB2EntityProviderConfig.Instance.DmlOptions;
      InsertNullBehaviour insertNullBehaviour = dml.InsertNullBehaviour;
      bool emptyUpdates = dml.EmptyUpdates;
      bool concurrencyCheck = dml.BatchUpdates.ConcurrencyCheck;
      dml.InsertNullBehaviour = InsertNullBehaviour.InsertDefaultOrOmit;
      dml.EmptyUpdates = false;
      // The read counts no rows, which the batch's row check would refuse.
      dml.BatchUpdates.ConcurrencyCheck = false;
      try
      {
        using (ObjectContext context = TestModel.CreateContext(suffix))
        {
          context.CreateDatabase();
          Dept dept = new Dept { Id = 1, Name = "sales" };
          context.CreateObjectSet<Dept>("Depts").AddObject(dept);
          context.SaveChanges();
          // A null takes the column default of the store model.
          Assert.Equal(7, context.CreateObjectSet<Dept>("Depts").Select(d => d.Budget).Single());

          // A row touched only for its concurrency check is read, not updated.
          context.ObjectStateManager.GetObjectStateEntry(dept).SetModified();
          Trace.Listeners.Add(listener);
          ProviderMonitor.Instance.IsActive = true;
          Assert.Equal(1, context.SaveChanges());
          ProviderMonitor.Instance.IsActive = false;
          Assert.Contains(listener.Commands, s => s.Contains("SELECT 1"));
          Assert.DoesNotContain(listener.Commands, s => s.Contains("UPDATE"));
          context.DeleteDatabase();
        }
      }
      finally
      {
        ProviderMonitor.Instance.IsActive = false;
        Trace.Listeners.Remove(listener);
        dml.InsertNullBehaviour = insertNullBehaviour;
        dml.EmptyUpdates = emptyUpdates;
        dml.BatchUpdates.ConcurrencyCheck = concurrencyCheck;
      }
    }

    private const string RoomCsdl = @"<Schema Namespace='RoomModel' xmlns='http://schemas.microsoft.com/ado/2008/09/edm'>
  <EntityContainer Name='RoomEntities'><EntitySet Name='Rooms' EntityType='RoomModel.Room' /></EntityContainer>
  <EntityType Name='Room'><Key><PropertyRef Name='Id' /></Key>
    <Property Name='Id' Type='Int32' Nullable='false' /><Property Name='Name' Type='String' Nullable='false' MaxLength='50' /></EntityType>
</Schema>";

    private const string RoomSsdl = @"<Schema Namespace='RoomModel.Store' Provider='Devart.Data.DB2' ProviderManifestToken='DB2 for LUW, 9.7' xmlns='http://schemas.microsoft.com/ado/2009/02/edm/ssdl'>
  <EntityContainer Name='RoomStore'><EntitySet Name='ROOM' EntityType='RoomModel.Store.ROOM' Table='EF4_ROOM_{0}' /></EntityContainer>
  <EntityType Name='ROOM'><Key><PropertyRef Name='ID' /></Key>
    <Property Name='ID' Type='integer' Nullable='false' /><Property Name='NAME' Type='varchar' Nullable='false' MaxLength='50' /></EntityType>
  <Function Name='INS' StoreFunctionName='EF4_ROOM_INS_{0}' IsComposable='false'><Parameter Name='ID' Type='integer' Mode='In' /><Parameter Name='NAME' Type='varchar' Mode='In' /></Function>
  <Function Name='UPD' StoreFunctionName='EF4_ROOM_INS_{0}' IsComposable='false'><Parameter Name='ID' Type='integer' Mode='In' /><Parameter Name='NAME' Type='varchar' Mode='In' /></Function>
  <Function Name='DEL' StoreFunctionName='EF4_ROOM_INS_{0}' IsComposable='false'><Parameter Name='ID' Type='integer' Mode='In' /></Function>
</Schema>";

    private const string RoomMsl = @"<Mapping Space='C-S' xmlns='http://schemas.microsoft.com/ado/2008/09/mapping/cs'>
  <EntityContainerMapping StorageEntityContainer='RoomStore' CdmEntityContainer='RoomEntities'><EntitySetMapping Name='Rooms'>
    <EntityTypeMapping TypeName='RoomModel.Room'><MappingFragment StoreEntitySet='ROOM'>
      <ScalarProperty Name='Id' ColumnName='ID' /><ScalarProperty Name='Name' ColumnName='NAME' /></MappingFragment></EntityTypeMapping>
    <EntityTypeMapping TypeName='RoomModel.Room'><ModificationFunctionMapping>
      <InsertFunction FunctionName='RoomModel.Store.INS'><ScalarProperty Name='Id' ParameterName='ID' /><ScalarProperty Name='Name' ParameterName='NAME' /></InsertFunction>
      <UpdateFunction FunctionName='RoomModel.Store.UPD'><ScalarProperty Name='Id' ParameterName='ID' Version='Current' /><ScalarProperty Name='Name' ParameterName='NAME' Version='Current' /></UpdateFunction>
      <DeleteFunction FunctionName='RoomModel.Store.DEL'><ScalarProperty Name='Id' ParameterName='ID' /></DeleteFunction>
    </ModificationFunctionMapping></EntityTypeMapping>
  </EntitySetMapping></EntityContainerMapping>
</Mapping>";

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void InsertsMappedToAProcedureCallIt(bool batchStoredProcedures)
    {
      string suffix = TestModel.NewSuffix();
      StatementListener listener = new StatementListener();
      DB2EntityProviderBatchUpdateConfig batch = DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates;
      bool concurrencyCheck = batch.ConcurrencyCheck;
      batch.BatchStoredProcedures = batchStoredProcedures;
      // A CALL counts no rows, which the batch's row check would refuse.
      batch.ConcurrencyCheck = false;
      DB2Connection store = new DB2Connection(TestModel.ConnectionString);
      try
      {
        EdmItemCollection edm = new EdmItemCollection(new[] { XmlReader.Create(new StringReader(RoomCsdl)) });
        StoreItemCollection ssdl = new StoreItemCollection(new[] { XmlReader.Create(new StringReader(string.Format(RoomSsdl, suffix))) });
        MetadataWorkspace workspace = new MetadataWorkspace();
        workspace.RegisterItemCollection(edm);
        workspace.RegisterItemCollection(ssdl);
        workspace.RegisterItemCollection(new StorageMappingItemCollection(edm, ssdl, new[] { XmlReader.Create(new StringReader(RoomMsl)) }));
        workspace.RegisterItemCollection(new ObjectItemCollection());
        workspace.LoadFromAssembly(typeof(Room).Assembly);
        EntityConnection connection = new EntityConnection(workspace, store);
        TestModel.OpenBehindLicence(store);
        new DB2Command(string.Format("CREATE TABLE \"EF4_ROOM_{0}\" (\"ID\" INTEGER NOT NULL PRIMARY KEY, \"NAME\" VARCHAR(50) NOT NULL)", suffix), store).ExecuteNonQuery();
        new DB2Command(string.Format("CREATE PROCEDURE \"EF4_ROOM_INS_{0}\" (\"ID\" INTEGER, \"NAME\" VARCHAR) LANGUAGE SQL AS $$ INSERT INTO \"EF4_ROOM_{0}\" VALUES (\"ID\", \"NAME\") $$", suffix), store).ExecuteNonQuery();
        connection.Open();
        using (ObjectContext context = new ObjectContext(connection))
        {
          context.DefaultContainerName = "RoomEntities";
          context.CreateObjectSet<Room>("Rooms").AddObject(new Room { Id = 1, Name = "hall" });
          context.CreateObjectSet<Room>("Rooms").AddObject(new Room { Id = 2, Name = "attic" });
          Trace.Listeners.Add(listener);
          ProviderMonitor.Instance.IsActive = true;
          Assert.Equal(2, context.SaveChanges());
          ProviderMonitor.Instance.IsActive = false;
          Assert.Equal(new[] { "attic", "hall" }, context.CreateObjectSet<Room>("Rooms").OrderBy(r => r.Name).Select(r => r.Name).ToArray());
          Assert.Equal(batchStoredProcedures, listener.Commands.Any(c => Regex.Matches(c, "CALL").Count == 2));
        }
      }
      finally
      {
        ProviderMonitor.Instance.IsActive = false;
        Trace.Listeners.Remove(listener);
        batch.BatchStoredProcedures = false;
        batch.ConcurrencyCheck = concurrencyCheck;
        new DB2Command(string.Format("DROP PROCEDURE \"EF4_ROOM_INS_{0}\"", suffix), store).ExecuteNonQuery();
        new DB2Command(string.Format("DROP TABLE \"EF4_ROOM_{0}\"", suffix), store).ExecuteNonQuery();
        store.Close();
      }
    }
  }
}
