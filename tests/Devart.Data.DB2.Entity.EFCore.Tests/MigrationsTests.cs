/*
 * Tests that drive the DB2 provider's migration services against a live database opened through
 * Db2Context. Hand-built operation lists go to the migrations SQL generator, and the resulting
 * command texts are compared with expected DB2 text and then executed on the same connection. The
 * history repository and database creator are exercised end to end, with the creator built over a
 * model of the test's own. Tests that change the shared workaround settings set them inside try
 * and put them back in finally, so later tests start from the defaults.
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
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class MigrationsTests
  {
    /// <summary>
    /// The DB2 migrations SQL generator writes table, key, column, index, sequence, data and raw
    /// SQL operations as DB2 statements, one command each, and they run on the database; the
    /// table's key keeps its name.
    /// </summary>
    [Fact]
    public void MigrationOperationsBecomeDB2Statements()
    {
      // The "N" format gives 32 hex digits without hyphens, so ten of them make a short name that
      // is unlikely to clash with tables left by earlier runs.
      string table = "m_" + Guid.NewGuid().ToString("N").Substring(0, 10);
      CreateTableOperation create = new CreateTableOperation { Name = table };
      // No ColumnType is given here, yet the expected CREATE TABLE shows INTEGER, so the generator
      // takes the store type from the CLR type int.
      create.Columns.Add(new AddColumnOperation { Name = "Id", Table = table, ClrType = typeof(int), IsNullable = false });
      // The lower-case varchar(50) is expected back as VARCHAR(50) in the first statement.
      create.Columns.Add(new AddColumnOperation { Name = "Name", Table = table, ClrType = typeof(string), ColumnType = "varchar(50)", IsNullable = false });
      // The primary key set on the create operation is written as an inline CONSTRAINT clause of
      // CREATE TABLE, not as a separate statement.
      create.PrimaryKey = new AddPrimaryKeyOperation { Name = "PK_" + table, Table = table, Columns = new[] { "Id" } };
      // The order matters when the statements run: the rename must come before the raw UPDATE that
      // names Cost, and the sequence is created before it is dropped. Eight operations are
      // expected to give eight commands, so sql[i] belongs to operations[i].
      List<MigrationOperation> operations = new List<MigrationOperation>
      {
        create,
        new AddColumnOperation { Name = "Price", Table = table, ClrType = typeof(decimal), IsNullable = true },
        new CreateIndexOperation { Name = "IX_" + table, Table = table, Columns = new[] { "Name" }, IsUnique = true },
        new RenameColumnOperation { Name = "Price", NewName = "Cost", Table = table },
        new InsertDataOperation { Table = table, Columns = new[] { "Id", "Name" }, Values = new object[,] { { 1, "a'b" } } },
        new CreateSequenceOperation { Name = table + "_seq", ClrType = typeof(long), StartValue = 10, IncrementBy = 5 },
        new SqlOperation { Sql = "UPDATE " + table + " SET \"Cost\" = 2.5" },
        new DropSequenceOperation { Name = table + "_seq" }
      };

      using (Db2Context db = new Db2Context())
      {
        // Generate is called without a model, so only what the operations themselves carry shapes
        // the text.
        List<string> sql = db.Get<IMigrationsSqlGenerator>().Generate(operations).Select(c => c.CommandText).ToList();
        Assert.Equal(8, sql.Count);
        Assert.Equal("CREATE TABLE \"" + table + "\" (\"Id\" INTEGER NOT NULL, \"Name\" VARCHAR(50) NOT NULL, CONSTRAINT \"PK_" + table + "\" PRIMARY KEY (\"Id\"))", sql[0]);
        Assert.StartsWith("ALTER TABLE \"" + table + "\" RENAME COLUMN \"Price\" TO \"Cost\"", sql[3]);
        // The single quote inside the inserted string is doubled in the SQL literal.
        Assert.Contains("VALUES (1, 'a''b')", sql[4]);
        Assert.StartsWith("CREATE SEQUENCE \"" + table + "_seq\" START WITH 10 INCREMENT BY 5", sql[5]);
        // Every statement is executed in order on the test's connection, so each generated text
        // must also be valid DB2 and not just match the expected text.
        foreach (string statement in sql)
          TestDb.Execute(db.Connection, statement);
        // Reading 2.5 from Cost shows that the rename and the raw UPDATE both took effect on the
        // live table.
        Assert.Equal("2.5", new DB2Command("SELECT \"Cost\" FROM " + table, db.Connection).ExecuteScalar().ToString());
      }
    }

    /// <summary>
    /// CREATE TABLE of a model with a generated key and a timestamp with default SQL runs: one
    /// identity clause, also when the key declares its store type in upper case, and the
    /// timestamp's DEFAULT.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("INTEGER")]
    public void CreateTableOfGeneratedColumnsRuns(string keyType)
    {
      // The Theory runs twice, once with no key store type and once with upper-case INTEGER, and
      // each run gets its own table.
      string table = "m_" + Guid.NewGuid().ToString("N").Substring(0, 10);
      Model model = new Model();
      EntityType course = model.AddEntityType("Course");
      Property id = course.AddProperty("Id", typeof(int));
      // OnAdd on the integer key, together with the model passed to Generate below, is what leads
      // the generator to write an identity clause.
      id.ValueGenerated = ValueGenerated.OnAdd;
      id.Relational().ColumnType = keyType;
      Property created = course.AddProperty("Created", typeof(DateTime));
      created.ValueGenerated = ValueGenerated.OnAdd;
      // CURRENT TIMESTAMP is DB2's special register, written as default SQL and not as a value.
      created.Relational().DefaultValueSql = "CURRENT TIMESTAMP";
      course.Relational().TableName = table;
      CreateTableOperation create = new CreateTableOperation { Name = table };
      // The operation repeats the model's columns. The model gives value generation, and the
      // operation gives the columns that are written.
      create.Columns.Add(new AddColumnOperation { Name = "Id", Table = table, ClrType = typeof(int), ColumnType = keyType, IsNullable = false });
      create.Columns.Add(new AddColumnOperation { Name = "Created", Table = table, ClrType = typeof(DateTime), IsNullable = false, DefaultValueSql = "CURRENT TIMESTAMP" });
      create.PrimaryKey = new AddPrimaryKeyOperation { Name = "PK_" + table, Table = table, Columns = new[] { "Id" } };

      using (Db2Context db = new Db2Context())
      {
        // Single requires exactly one command for the one create operation.
        string sql = db.Get<IMigrationsSqlGenerator>().Generate(new MigrationOperation[] { create }, model).Single().CommandText;
        Assert.Contains("NOT NULL DEFAULT CURRENT TIMESTAMP", sql);
        TestDb.Execute(db.Connection, sql);
        // Only Created is named, with DEFAULT, so the key must be produced by the database.
        TestDb.Execute(db.Connection, "INSERT INTO " + table + " (\"Created\") VALUES (DEFAULT)");
        // An Id of 1 is the first generated value, which shows that the identity clause is there
        // and that the timestamp default filled the row.
        Assert.Equal("1", new DB2Command("SELECT \"Id\" FROM " + table + " WHERE \"Created\" IS NOT NULL", db.Connection).ExecuteScalar().ToString());
        // The table is dropped so that no identity table remains after the test.
        TestDb.Execute(db.Connection, "DROP TABLE " + table);
      }
    }

    /// <summary>
    /// The history repository writes the history table and its rows as DB2 SQL that runs, and
    /// then finds the applied migration; the database creator reports the database.
    /// </summary>
    [Fact]
    public void HistoryRepositoryAndDatabaseCreatorWork()
    {
      using (Db2Context db = new Db2Context())
      {
        IHistoryRepository history = db.Get<IHistoryRepository>();
        try
        {
          // The history table is dropped first so Exists starts false whatever earlier runs left.
          // The DbException raised when it is absent is swallowed.
          TestDb.Execute(db.Connection, "DROP TABLE \"__EFMigrationsHistory\"");
        }
        catch (System.Data.Common.DbException)
        {
        }
        Assert.False(history.Exists());
        string create = history.GetCreateScript();
        Assert.StartsWith("CREATE TABLE \"__EFMigrationsHistory\" (\"MigrationId\" ", create);
        TestDb.Execute(db.Connection, create);
        // HistoryRow takes the migration id and the product version text.
        TestDb.Execute(db.Connection, history.GetInsertScript(new HistoryRow("20240101_Init", "2.2.6")));
        Assert.True(history.Exists());
        // The applied migration is read back from the row inserted by the generated script.
        Assert.Equal("20240101_Init", history.GetAppliedMigrations().Single().MigrationId);
        TestDb.Execute(db.Connection, history.GetDeleteScript("20240101_Init"));
        // After the generated delete script runs, no applied migrations remain.
        Assert.Empty(history.GetAppliedMigrations());

        IRelationalDatabaseCreator creator = db.Get<IRelationalDatabaseCreator>();
        // Exists is asked about the database behind the context's open connection.
        Assert.True(creator.Exists());
        Assert.NotNull(creator.GenerateCreateScript());
      }
    }

    /// <summary>
    /// EnsureCreated creates the model's tables only while the database holds none of them;
    /// EnsureDeleted drops them, a referenced table with the foreign key that references it.
    /// </summary>
    [Fact]
    public void EnsureCreatedAndEnsureDeletedFollowTheModelsTables()
    {
      string suffix = Guid.NewGuid().ToString("N").Substring(0, 10);
      Model model = new Model();
      EntityType parent = model.AddEntityType("Parent");
      Key parentKey = parent.SetPrimaryKey(new[] { parent.AddProperty("Id", typeof(int)) });
      parent.Relational().TableName = "p_" + suffix;
      EntityType child = model.AddEntityType("Child");
      child.SetPrimaryKey(new[] { child.AddProperty("Id", typeof(int)) });
      // Child.ParentId references Parent's key, so dropping must deal with the foreign key between
      // the two tables.
      child.AddForeignKey(new[] { child.AddProperty("ParentId", typeof(int)) }, parentKey, parent);
      child.Relational().TableName = "c_" + suffix;

      using (Db2Context db = new Db2Context())
      {
        // The creator is built directly, with dependencies switched by With to this model, so
        // EnsureCreated and EnsureDeleted act on these two tables and not on the context's own
        // model.
        IRelationalDatabaseCreator creator = new DB2DatabaseCreator(db.Get<RelationalDatabaseCreatorDependencies>().With(model), db.Get<IRawSqlCommandBuilder>(), db.Get<IRelationalTypeMapper>());
        Assert.True(creator.EnsureCreated());
        // A row in the parent table means EnsureDeleted has to drop a table that holds data.
        TestDb.Execute(db.Connection, "INSERT INTO p_" + suffix + " VALUES (1)");
        // The tables now exist, so a second EnsureCreated creates nothing and returns false.
        Assert.False(creator.EnsureCreated());
        Assert.True(creator.EnsureDeleted());
        // The catalog is searched with the names exactly as given, in lower case, so a count of 0
        // means both tables are gone.
        Assert.Equal(0, Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM SYSCAT.TABLES WHERE TABNAME IN ('p_" + suffix + "', 'c_" + suffix + "')", db.Connection).ExecuteScalar()));
      }
    }

    /// <summary>
    /// Builds a model of one entity with an int key whose table is in the given schema. A null
    /// schema sets no schema.
    /// </summary>
    private static Model OneTableModel(string schema, string table)
    {
      Model model = new Model();
      EntityType entity = model.AddEntityType("Comet");
      entity.SetPrimaryKey(new[] { entity.AddProperty("Id", typeof(int)) });
      entity.Relational().Schema = schema;
      entity.Relational().TableName = table;
      return model;
    }

    /// <summary>
    /// Counts catalog rows whose TABNAME equals the name exactly, in every schema.
    /// </summary>
    private static int TablesNamed(Db2Context db, string table) =>
      Convert.ToInt32(new DB2Command("SELECT COUNT(*) FROM SYSCAT.TABLES WHERE TABNAME = '" + table + "'", db.Connection).ExecuteScalar());

    /// <summary>
    /// At a first start EnsureDeleted passes over the model's tables that are not there, as DB2's
    /// undefined object (42704); EnsureCreated then finds an unquoted upper-case table by its DB2
    /// name, and each call runs only its own statements.
    /// </summary>
    [Fact]
    public void FirstStartDeletesAndCreatesTheModelsTablesOnce()
    {
      // The name is upper case because, with quoting disabled, DB2 stores an unquoted name in
      // upper case, and TablesNamed compares it exactly.
      string table = "COMET_" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
      using (Db2Context db = new Db2Context())
      {
        DB2DatabaseCreator creator = new DB2DatabaseCreator(db.Get<RelationalDatabaseCreatorDependencies>().With(OneTableModel(null, table)), db.Get<IRawSqlCommandBuilder>(), db.Get<IRelationalTypeMapper>());
        try
        {
          // Quoting is switched off inside try so that finally switches it back on for the other
          // tests.
          DB2EntityProviderConfig.Instance.Workarounds.DisableQuoting = true;
          // The table does not exist yet, and EnsureDeleted is still expected to return true.
          Assert.True(creator.EnsureDeleted());
          Assert.True(creator.EnsureCreated());
          Assert.False(creator.EnsureCreated());
          Assert.Equal(1, TablesNamed(db, table));
          // Two calls give the same drop script, so generating it does not depend on the calls
          // made before it.
          Assert.Equal(creator.GenerateDropScript(), creator.GenerateDropScript());
          Assert.True(creator.EnsureDeleted());
          // A second EnsureDeleted after the table is gone is still expected to return true.
          Assert.True(creator.EnsureDeleted());
        }
        finally
        {
          DB2EntityProviderConfig.Instance.Workarounds.DisableQuoting = false;
        }
        // The count is checked after quoting is restored, using the name as DB2 stored it.
        Assert.Equal(0, TablesNamed(db, table));
      }
    }

    /// <summary>
    /// IgnoreSchemaName leaves the schema off the existence check and the drops as it does off
    /// CREATE TABLE; IgnoreDboSchemaName leaves dbo off the modification statements and the drops.
    /// </summary>
    [Fact]
    public void IgnoredSchemasAreLeftOffEveryStatement()
    {
      using (Db2Context db = new Db2Context())
      {
        DB2EntityProviderWorkaroundConfig workarounds = DB2EntityProviderConfig.Instance.Workarounds;
        try
        {
          // The first pass turns on only IgnoreSchemaName, for STARS, and the second only
          // IgnoreDboSchemaName, for dbo.
          foreach (string schema in new[] { "STARS", "dbo" })
          {
            workarounds.IgnoreSchemaName = schema == "STARS";
            workarounds.IgnoreDboSchemaName = schema == "dbo";
            // Each pass gets a table of its own, so the first pass's create and drop cannot affect
            // the second.
            string table = "c_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            DB2DatabaseCreator creator = new DB2DatabaseCreator(db.Get<RelationalDatabaseCreatorDependencies>().With(OneTableModel(schema, table)), db.Get<IRawSqlCommandBuilder>(), db.Get<IRelationalTypeMapper>());
            Assert.True(creator.EnsureCreated());
            Assert.False(creator.EnsureCreated());
            Assert.True(creator.EnsureDeleted());
            // The drop found the table where CREATE TABLE put it, without the schema.
            Assert.Equal(0, TablesNamed(db, table));
          }
          // One column, Id with value 1 under parameter name p0, is enough for the insert below.
          ColumnModification id = new ColumnModification(new Model().AddEntityType("Log").AddProperty("Id", typeof(int)), "Id", () => "p0", 1, null, false, true, true, false, false);
          StringBuilder sql = new StringBuilder();
          // The loop's last pass left IgnoreDboSchemaName on, so this insert into dbo.OBS_LOG is
          // generated with that setting.
          db.Get<IUpdateSqlGenerator>().AppendInsertOperation(sql, new ModificationCommand("OBS_LOG", "dbo", EntityState.Added, new[] { id }), 0);
          // The table is expected without the dbo prefix and unquoted.
          Assert.StartsWith("INSERT INTO OBS_LOG (", sql.ToString());
        }
        finally
        {
          // Both settings are reset together, even when an assertion failed.
          workarounds.IgnoreSchemaName = workarounds.IgnoreDboSchemaName = false;
        }
      }
    }

    /// <summary>
    /// Alter, drop and rename operations: the column change is one statement per changed part,
    /// keys and indexes are dropped by name, and tables and indexes are renamed with RENAME.
    /// </summary>
    [Fact]
    public void AlterDropAndRenameOperationsBecomeDB2Statements()
    {
      // None of these statements run on the database, so tables T and P need not exist. Only the
      // generated text is compared.
      List<MigrationOperation> operations = new List<MigrationOperation>
      {
        new AlterColumnOperation { Name = "Name", Table = "T", ClrType = typeof(string), ColumnType = "varchar(80)", IsNullable = true,
          OldColumn = new ColumnOperation { ClrType = typeof(string), ColumnType = "varchar(50)", IsNullable = false } },
        new DropColumnOperation { Name = "Cost", Table = "T" },
        new DropIndexOperation { Name = "IX_T", Table = "T" },
        new DropPrimaryKeyOperation { Name = "PK_T", Table = "T" },
        new AddForeignKeyOperation { Name = "FK_T_P", Table = "T", Columns = new[] { "PId" }, PrincipalTable = "P", PrincipalColumns = new[] { "Id" }, OnDelete = ReferentialAction.Cascade },
        new DropForeignKeyOperation { Name = "FK_T_P", Table = "T" },
        new RenameTableOperation { Name = "T", NewName = "T2" },
        new RenameIndexOperation { Name = "IX_A", NewName = "IX_B", Table = "T" }
      };
      using (Db2Context db = new Db2Context())
      {
        List<string> sql = db.Get<IMigrationsSqlGenerator>().Generate(operations).Select(c => c.CommandText).ToList();
        // Assert.Equal compares the two sequences item by item, so the statements must come out in
        // this exact order.
        Assert.Equal(new[]
        {
          "ALTER TABLE T ALTER COLUMN \"Name\" SET DATA TYPE VARCHAR(80)",
          "ALTER TABLE T ALTER COLUMN \"Name\" DROP NOT NULL",
          "ALTER TABLE T DROP COLUMN \"Cost\"",
          "DROP INDEX IX_T",
          "ALTER TABLE T DROP CONSTRAINT PK_T",
          "ALTER TABLE T ADD CONSTRAINT FK_T_P FOREIGN KEY (\"PId\") REFERENCES P (\"Id\") ON DELETE CASCADE",
          "ALTER TABLE T DROP CONSTRAINT FK_T_P",
          "RENAME TABLE T TO T2",
          "RENAME INDEX IX_A TO IX_B"
        }, sql);
      }
    }
  }
}
