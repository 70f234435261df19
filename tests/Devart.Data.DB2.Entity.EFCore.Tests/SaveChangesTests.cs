using System.Collections.Generic;
using System.Text;
using Devart.Data.DB2.Entity.Configuration;
using Devart.Data.DB2.Tests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class SaveChangesTests
  {
    private int parameterIndex;

    private ModificationCommand Command(string table, EntityState state, Property id, Property name, int idValue, string nameValue)
    {
      bool keyWritten = state == EntityState.Added;
      List<ColumnModification> columns = new List<ColumnModification>
      {
        new ColumnModification(id, "Id", () => "p" + parameterIndex++, idValue, idValue, false, keyWritten, true, !keyWritten, false)
      };
      if (state != EntityState.Deleted)
        columns.Add(new ColumnModification(name, "Name", () => "p" + parameterIndex++, nameValue, null, false, true, false, false, false));
      return new ModificationCommand(table, null, state, columns);
    }

    /// <summary>
    /// Insert, update and delete commands go out in DB2 batches and change the rows; an insert
    /// that reads generated values back is written as SELECT ... FROM FINAL/NEW TABLE (INSERT ...).
    /// </summary>
    [Fact]
    public void ModificationCommandsRunInBatches()
    {
      using (Db2Context db = new Db2Context())
      {
        string table = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, \"Name\" varchar(20)");
        EntityType entity = new Model().AddEntityType("Item");
        Property id = entity.AddProperty("Id", typeof(int));
        Property name = entity.AddProperty("Name", typeof(string));
        IModificationCommandBatchFactory factory = db.Get<IModificationCommandBatchFactory>();
        IRelationalConnection connection = db.Get<IRelationalConnection>();
        try
        {
          DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.Enabled = true;
          ModificationCommandBatch inserts = factory.Create();
          Assert.True(inserts.AddCommand(Command(table, EntityState.Added, id, name, 1, "one")));
          Assert.True(inserts.AddCommand(Command(table, EntityState.Added, id, name, 2, "two")));
          inserts.Execute(connection);
          ModificationCommandBatch changes = factory.Create();
          Assert.True(changes.AddCommand(Command(table, EntityState.Modified, id, name, 1, "uno")));
          Assert.True(changes.AddCommand(Command(table, EntityState.Deleted, id, name, 2, null)));
          changes.Execute(connection);
        }
        finally
        {
          DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.Enabled = false;
        }
        Assert.Equal("1:uno", new DB2Command("SELECT CAST(\"Id\" AS varchar(5)) || ':' || \"Name\" FROM " + table, db.Connection).ExecuteScalar());

        ColumnModification generatedId = new ColumnModification(id, "Id", () => "p9", null, null, true, false, true, false, false);
        ColumnModification written = new ColumnModification(name, "Name", () => "p10", "x", null, false, true, false, false, false);
        StringBuilder sql = new StringBuilder();
        Assert.Equal(ResultSetMapping.LastInResultSet, db.Get<IUpdateSqlGenerator>().AppendInsertOperation(sql, new ModificationCommand("T", null, EntityState.Added, new[] { generatedId, written }), 0));
        Assert.StartsWith("SELECT \"Id\"", sql.ToString());
        Assert.Matches("FROM (FINAL|NEW) TABLE \\(\\s*INSERT INTO T \\(", sql.ToString());
      }
    }
  }
}
