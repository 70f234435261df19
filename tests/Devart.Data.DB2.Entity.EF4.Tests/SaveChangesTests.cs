/*
 * Insert, update and delete through SaveChanges, on the batch update path (the default) and on
 * single commands with batch updates switched off; a batch gathers statements up to BatchSize; the
 * DML options InsertNullBehaviour and EmptyUpdates shape the statements.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Devart.Common;
using Devart.Data.DB2.Entity.Configuration;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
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
  }
}
