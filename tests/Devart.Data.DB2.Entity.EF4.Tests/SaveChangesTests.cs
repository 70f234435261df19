/*
 * Insert, update and delete through SaveChanges, on the batch update path (the default) and on
 * single commands with batch updates switched off.
 */
using System;
using System.Data.Objects;
using System.Linq;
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
  }
}
