/*
 * Tests that EF Core modification commands reach a DB2 database through the provider's batch
 * factory and update SQL generator. Each test builds a bare model, hands `ModificationCommand`
 * objects straight to a batch and runs it on the context's connection, then reads the table back
 * with plain `DB2Command` queries. Switches such as batch updates and `ParametersAsLiterals` live
 * on the process-wide `DB2EntityProviderConfig.Instance`, so each test sets one inside try and
 * resets it in finally. The second test saves the same values twice, once with parameters and once
 * with literals, and expects identical rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Data.DB2.Entity.Configuration;
using Devart.Data.DB2.Tests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Microsoft.EntityFrameworkCore.Update;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class SaveChangesTests
  {
    /// <summary>
    /// One counter is shared by every command this class builds, so parameter names stay unique
    /// across a batch: two inserts get p0 and p1, then p2 and p3, in the order the names are asked
    /// for.
    /// </summary>
    private int parameterIndex;

    /// <summary>
    /// Builds a one- or two-column command for the Id/Name table; the key column gets keyWritten
    /// and its negation, so an insert writes the key while an update or delete finds its row by it.
    /// </summary>
    private ModificationCommand Command(string table, EntityState state, Property id, Property name, int idValue, string nameValue)
    {
      bool keyWritten = state == EntityState.Added;
      List<ColumnModification> columns = new List<ColumnModification>
      {
        new ColumnModification(id, "Id", () => "p" + parameterIndex++, idValue, idValue, false, keyWritten, true, !keyWritten, false)
      };
      // A delete carries only the key, so nameValue is ignored for it.
      if (state != EntityState.Deleted)
        columns.Add(new ColumnModification(name, "Name", () => "p" + parameterIndex++, nameValue, null, false, true, false, false, false));
      // The schema is null, so the table name from `TestDb.CreateTable` is used as given.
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
        // `CreateTable` returns the name of the new table, and every later statement builds its
        // SQL from that name.
        string table = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, \"Name\" varchar(20)");
        EntityType entity = new Model().AddEntityType("Item");
        Property id = entity.AddProperty("Id", typeof(int));
        Property name = entity.AddProperty("Name", typeof(string));
        IModificationCommandBatchFactory factory = db.Get<IModificationCommandBatchFactory>();
        IRelationalConnection connection = db.Get<IRelationalConnection>();
        try
        {
          // The config object is global, so the finally block turns batching off again even if an
          // assertion fails.
          DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.Enabled = true;
          ModificationCommandBatch inserts = factory.Create();
          // `AddCommand` returning true means the batch accepted the command instead of asking for
          // a new batch.
          Assert.True(inserts.AddCommand(Command(table, EntityState.Added, id, name, 1, "one")));
          Assert.True(inserts.AddCommand(Command(table, EntityState.Added, id, name, 2, "two")));
          inserts.Execute(connection);
          ModificationCommandBatch changes = factory.Create();
          // The update and the delete go into one batch, so both statement kinds run together in a
          // single `Execute`.
          Assert.True(changes.AddCommand(Command(table, EntityState.Modified, id, name, 1, "uno")));
          Assert.True(changes.AddCommand(Command(table, EntityState.Deleted, id, name, 2, null)));
          changes.Execute(connection);
        }
        finally
        {
          DB2EntityProviderConfig.Instance.DmlOptions.BatchUpdates.Enabled = false;
        }
        // After the update and delete only row 1 is left, renamed, so the concatenation gives
        // "1:uno".
        Assert.Equal("1:uno", new DB2Command("SELECT CAST(\"Id\" AS varchar(5)) || ':' || \"Name\" FROM " + table, db.Connection).ExecuteScalar());
        // A transaction disposed without a commit takes its insert back.
        using (connection.BeginTransaction())
        {
          // This batch runs on the connection while the transaction is open, so its insert belongs
          // to that transaction.
          ModificationCommandBatch uncommitted = factory.Create();
          Assert.True(uncommitted.AddCommand(Command(table, EntityState.Added, id, name, 3, "three")));
          uncommitted.Execute(connection);
        }
        // Row 3 was rolled back when the transaction was disposed, so the count is still 1.
        Assert.Equal(1L, Convert.ToInt64(new DB2Command("SELECT COUNT(*) FROM " + table, db.Connection).ExecuteScalar()));
        // A null Byte is stored as NULL.
        string bytes = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, \"Name\" smallint");
        ModificationCommandBatch nullByte = factory.Create();
        // The property is a nullable byte over a smallint column; the null value must go out as a
        // typed null, not fail a conversion.
        Assert.True(nullByte.AddCommand(Command(bytes, EntityState.Added, id, entity.AddProperty("Small", typeof(byte?)), 1, null)));
        nullByte.Execute(connection);
        Assert.Equal(DBNull.Value, new DB2Command("SELECT \"Name\" FROM " + bytes, db.Connection).ExecuteScalar());

        // A key whose value is read back after the insert and not written, as for a
        // database-generated Id.
        ColumnModification generatedId = new ColumnModification(id, "Id", () => "p9", null, null, true, false, true, false, false);
        ColumnModification written = new ColumnModification(name, "Name", () => "p10", "x", null, false, true, false, false, false);
        StringBuilder sql = new StringBuilder();
        // `LastInResultSet` tells EF Core that this statement itself returns the generated Id, so
        // no second statement is needed.
        Assert.Equal(ResultSetMapping.LastInResultSet, db.Get<IUpdateSqlGenerator>().AppendInsertOperation(sql, new ModificationCommand("T", null, EntityState.Added, new[] { generatedId, written }), 0));
        Assert.StartsWith("SELECT \"Id\"", sql.ToString());
        Assert.Matches("FROM (FINAL|NEW) TABLE \\(\\s*INSERT INTO T \\(", sql.ToString());
      }
    }

    private enum Crust { Thin = 1, Crisp = 2 }

    /// <summary>
    /// With ParametersAsLiterals a saved row stores what its parameters would store: a null, a
    /// value holding a parameter name, a double or float to its last digit, a fraction below a
    /// millisecond, an empty byte array, an enum by its number or by the property's converter; and
    /// an UPDATE named as EF Core names it (the key @p11 first, the SET columns @p0..@p10) changes
    /// its own row.
    /// </summary>
    [Fact]
    public void ParametersAsLiteralsStoreWhatTheParametersWould()
    {
      using (Db2Context db = new Db2Context())
      {
        string table = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, S varchar(20), N integer, D double, F real, T timestamp, B blob, E integer, C integer, G varchar(20), H varchar(20), K integer");
        EntityType entity = new Model().AddEntityType("Row");
        Property id = entity.AddProperty("Id", typeof(int));
        Type[] types = { typeof(string), typeof(int?), typeof(double), typeof(float), typeof(DateTime), typeof(byte[]), typeof(Crust), typeof(Crust), typeof(string), typeof(string), typeof(int) };
        // Property i is named by the i-th letter of the string, so the properties match the
        // columns S through K in order.
        Property[] properties = types.Select((type, i) => entity.AddProperty("SNDFTBECGHK"[i].ToString(), type)).ToArray();
        // Property 7 (column C) stores a Crust times ten: Crisp (2) is written as 20, and reading
        // 20 back gives Crisp again.
        properties[7]["ValueConverter"] = new ValueConverter<Crust, int>(v => (int)v * 10, v => (Crust)(v / 10));
        // 2500 ticks are 250 microseconds, a fraction below one millisecond that a literal must
        // keep as the parameter does.
        DateTime time = new DateTime(2026, 12, 19, 14, 5, 7).AddTicks(2500);
        // The strings "see @p1" and "mail @p0" hold text that looks like parameter names; turning
        // parameters into literals must not replace inside them.
        object[] inserted = { null, null, 0.84551240822557006, 16777216f, time, new byte[0], Crust.Crisp, Crust.Thin, "see @p1", "mail @p0", 5 };
        object[] updated = { "x", 15, double.MaxValue, 0.1f, time.AddTicks(10), new byte[] { 1 }, Crust.Thin, Crust.Crisp, null, "ann@p1zza.org", 6 };
        // Saves one row under the given state; each call starts its own counter, so every command
        // numbers its parameters from p0 again.
        Action<int, EntityState, object[]> save = (key, state, values) =>
        {
          int index = 0;
          List<ColumnModification> columns = properties.Select((property, i) => new ColumnModification(property, property.Name, () => "p" + index++, values[i], null, false, true, false, false, false)).ToList();
          bool added = state == EntityState.Added;
          // The key goes first in the column list; it is written on Added and serves as the WHERE
          // condition otherwise.
          columns.Insert(0, new ColumnModification(id, "Id", () => "p" + index++, key, key, false, added, true, !added, false));
          ModificationCommandBatch batch = db.Get<IModificationCommandBatchFactory>().Create();
          Assert.True(batch.AddCommand(new ModificationCommand(table, null, state, columns)));
          batch.Execute(db.Get<IRelationalConnection>());
        };
        // Reads every row ordered by Id and asserts the first two match in every column but Id,
        // then returns the second one.
        Func<object[]> rowsAlike = () =>
        {
          List<object[]> rows = new List<object[]>();
          using (System.Data.Common.DbDataReader reader = new DB2Command("SELECT * FROM " + table + " ORDER BY \"Id\"", db.Connection).ExecuteReader())
            while (reader.Read())
            {
              object[] row = new object[reader.FieldCount];
              reader.GetValues(row);
              rows.Add(row);
            }
          Assert.Equal(rows[0].Skip(1), rows[1].Skip(1));
          return rows[1];
        };
        // Row 1 is saved with ordinary parameters and is the reference that the literal save of
        // row 11 must match.
        save(1, EntityState.Added, inserted);
        try
        {
          DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = true;
          save(11, EntityState.Added, inserted);
          rowsAlike();
          save(11, EntityState.Modified, updated);
        }
        finally
        {
          DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = false;
        }
        save(1, EntityState.Modified, updated);
        object[] row = rowsAlike();
        // row[3] is column D; double.MaxValue must survive the literal, written to its last digit,
        // unchanged.
        Assert.Equal(double.MaxValue, row[3]);
        // row[8] is column C, written through the converter: Crust.Crisp (2) times ten gives 20.
        Assert.Equal(20, row[8]);
      }
    }
  }
}
