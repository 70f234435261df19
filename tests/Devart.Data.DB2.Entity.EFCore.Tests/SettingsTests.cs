/*
 * Tests that the settings on the process-wide `DB2EntityProviderConfig.Instance` change what the
 * provider does. The settings come from code, from the application's configuration file or from a
 * mapped file. Because one instance serves every test in the process, each test that changes a
 * setting restores it in a finally block. One test checks that the naming switches are what the
 * value-converter registry reads, another that configuration attributes, false ones included,
 * reach the instance. The others build select expressions and insert commands by hand and check
 * the SQL the settings produce.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using Devart.Common.Entity;
using Devart.Data.DB2.Entity.Configuration;
using Devart.Data.DB2.Tests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Xunit;
using TableExpression = Microsoft.EntityFrameworkCore.Query.Expressions.TableExpression;

namespace Devart.Data.DB2.Entity.Tests
{
  public class SettingsTests
  {
    /// <summary>
    /// DB2EntityProviderConfig.Instance is one object whose code-first switches are the provider's
    /// naming settings; the application's configuration section loads into it.
    /// </summary>
    [Fact]
    public void ProviderConfigInstanceDrivesTheNamingSettings()
    {
      DB2EntityProviderConfig config = DB2EntityProviderConfig.Instance;
      // Two reads give the same object, so a setting changed here is seen by every context in the
      // process.
      Assert.Same(config, DB2EntityProviderConfig.Instance);
      Assert.True(config.CodeFirstOptions.TruncateLongDefaultNames);
      // The registry's converters read the same switch, so this default shows up in naming.
      Assert.True(ProviderRegistry.GetValueConverters().TruncatesDefaultNames());
      try
      {
        config.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName = true;
        Assert.True(ProviderRegistry.GetValueConverters().GetRemoveSchemaFromDefaultConstraintName());
      }
      finally
      {
        // Reset to false, the value the rest of the tests expect.
        config.CodeFirstOptions.RemoveSchemaFromDefaultConstraintName = false;
      }
      Assert.NotNull(ConfigurationManager.GetSection("Devart.Data.DB2.Entity"));
      // Expects the value the loaded configuration section leaves in place.
      Assert.True(config.CodeFirstOptions.UseNonUnicodeStrings);
    }

    /// <summary>
    /// ParametersAsLiterals writes each parameter's value into the SQL as a literal, in the form of
    /// the connection's server, under the name that the query's SQL gives it, and the rows come back.
    /// </summary>
    [Fact]
    public void ParametersAsLiteralsWritesTheValuesIntoTheSql()
    {
      using (Db2Context db = new Db2Context())
      {
        string table = TestDb.CreateTable(db.Connection, "\"Id\" integer NOT NULL PRIMARY KEY, \"Name\" varchar(20)");
        // Only row 2 satisfies the predicate below: Name = 'two' and Id > 1.
        TestDb.Execute(db.Connection, "INSERT INTO " + table + " VALUES (1, 'one'), (2, 'two')");
        EntityType item = new Model().AddEntityType("Item");
        Property id = item.AddProperty("Id", typeof(int));
        SelectExpression select = db.Get<ISelectExpressionFactory>().Create(null);
        TableExpression t = new TableExpression(table, null, "t", null);
        select.AddTable(t);
        ColumnExpression name = new ColumnExpression("Name", item.AddProperty("Name", typeof(string)), t);
        select.AddToProjection(name);
        select.AddToPredicate(Expression.AndAlso(
          Expression.Equal(name, Expression.Parameter(typeof(string), "__name_0")),
          Expression.GreaterThan(new ColumnExpression("Id", id, t), Expression.Parameter(typeof(int), "__id_1"))));
        Dictionary<string, object> values = new Dictionary<string, object> { { "__name_0", "two" }, { "__id_1", 1 } };
        // The SQL is generated while the switch is still off; with it on, the command built from
        // it must still end with literal values.
        IRelationalCommand query = db.Get<IQuerySqlGeneratorFactory>().CreateDefault(select).GenerateSql(values);
        try
        {
          DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = true;
          using (DbCommand command = db.Get<IRelationalConnection>().DbConnection.CreateCommand())
          {
            command.CommandText = query.CommandText;
            // Each parameter is added with the switch on, and the command text must then hold
            // 'two' and 1 in place of the parameters.
            foreach (IRelationalParameter parameter in query.Parameters)
              parameter.AddDbParameter(command, values);
            Assert.Equal("two", command.ExecuteScalar());
            // The string is quoted and the integer is written bare, under the alias t that the
            // query gives the table.
            Assert.EndsWith("= 'two') AND (\"t\".\"Id\" > 1)", command.CommandText);
          }
        }
        finally
        {
          DB2EntityProviderConfig.Instance.QueryOptions.ParametersAsLiterals = false;
        }
      }
    }

    /// <summary>
    /// An attribute that the configuration file gives reaches its setting whatever its value, a
    /// false one too; the settings that it leaves out keep theirs.
    /// </summary>
    [Fact]
    public void FalseGivenInTheConfigurationFileReachesItsSetting()
    {
      DB2EntityProviderConfig config = DB2EntityProviderConfig.Instance;
      string file = Path.GetTempFileName();
      // The file sets only two attributes, both to false, so a false attribute can be told apart
      // from a default.
      File.WriteAllText(file, "<configuration><configSections><section name=\"Devart.Data.DB2.Entity\" type=\"Devart.Data.DB2.Entity.Configuration.DB2EntityProviderConfigurationSection, Devart.Data.DB2.Entity.EFCore\" /></configSections>" +
        "<Devart.Data.DB2.Entity><SqlFormatting ExtraSpaces=\"false\" /><DmlOptions><BatchUpdates ConcurrencyCheck=\"false\" /></DmlOptions></Devart.Data.DB2.Entity></configuration>");
      try
      {
        // Reading the section from the mapped file loads its attributes into the shared instance.
        ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None).GetSection("Devart.Data.DB2.Entity");
        Assert.False(config.SqlFormatting.ExtraSpaces);
        Assert.False(config.DmlOptions.BatchUpdates.ConcurrencyCheck);
        // `MultilineStatements` is absent from the file, so it keeps its value of true.
        Assert.True(config.SqlFormatting.MultilineStatements);
      }
      finally
      {
        // Both attributes are set back to true so that the other tests see them as before.
        config.SqlFormatting.ExtraSpaces = config.DmlOptions.BatchUpdates.ConcurrencyCheck = true;
        File.Delete(file);
      }
    }

    /// <summary>A DB2 for iSeries V5 server, which reads generated keys back by a second statement.</summary>
    private sealed class ISeriesV5Options : ProviderOptions2
    {
      /// <summary>
      /// The 5.4 iSeries manifest makes the type mapper choose the insert form that reads the key
      /// back with a second statement.
      /// </summary>
      public ProviderVersionBase GetServerVersion() => new Db2ISeriesVersionManifest(new Version(5, 4));
      public void Initialize(IDbContextOptions options) { }
      public void Validate(IDbContextOptions options) { }
    }

    /// <summary>
    /// Query, formatting and workaround settings each reach the SQL on their own:
    /// CaseInsensitiveLike folds the case of LIKE and CaseInsensitiveComparison that of string
    /// equality, DisableQuoting quotes names only where DB2 needs it, IgnoreDboSchemaName leaves
    /// the dbo schema off, and MultilineStatements breaks the line between two statements.
    /// </summary>
    [Fact]
    public void SettingsReachTheGeneratedSql()
    {
      DB2EntityProviderConfig config = DB2EntityProviderConfig.Instance;
      using (Db2Context db = new Db2Context())
      {
        EntityType item = new Model().AddEntityType("Item");
        Property id = item.AddProperty("Id", typeof(int));
        Property nameProperty = item.AddProperty("Name", typeof(string));
        // Each call builds a new select, so every assertion sees the settings that hold at that
        // moment.
        Func<string> query = () =>
        {
          SelectExpression select = db.Get<ISelectExpressionFactory>().Create(null);
          // The table sits in the dbo schema so the quoting and schema switches have a name to
          // change.
          TableExpression t = new TableExpression("ITEMS", "dbo", "t", null);
          select.AddTable(t);
          ColumnExpression name = new ColumnExpression("Name", nameProperty, t);
          select.AddToProjection(new ColumnExpression("Id", id, t));
          // `string.StartsWith("ap")` is translated by the provider into LIKE 'ap%'.
          Expression startsWith = db.Get<ICompositeMethodCallTranslator>().Translate(Expression.Call(name, typeof(string).GetMethod("StartsWith", new[] { typeof(string) }), Expression.Constant("ap")), item.Model);
          select.AddToPredicate(Expression.AndAlso(startsWith, Expression.Equal(name, Expression.Constant("apple"))));
          // The predicate holds only constants, so an empty parameter dictionary is enough.
          return db.Get<IQuerySqlGeneratorFactory>().CreateDefault(select).GenerateSql(new Dictionary<string, object>()).CommandText;
        };
        try
        {
          config.QueryOptions.CaseInsensitiveLike = true;
          // Only the LIKE gets UPPER on both sides; the equality keeps its case.
          Assert.Contains("WHERE (UPPER(\"t\".\"Name\") LIKE UPPER('ap%')) AND (\"t\".\"Name\" = 'apple')", query());
          config.QueryOptions.CaseInsensitiveLike = false;
          config.QueryOptions.CaseInsensitiveComparison = true;
          // Now only the equality is folded to upper case, and LIKE is written as plain.
          Assert.Contains("WHERE (\"t\".\"Name\" LIKE 'ap%') AND ((UPPER(\"t\".\"Name\")) = (UPPER('apple')))", query());
          config.QueryOptions.CaseInsensitiveComparison = false;
          config.Workarounds.DisableQuoting = true;
          // With quoting off, the simple names t, Id and ITEMS appear bare; carriage returns are
          // removed so the newline check works with either line ending.
          Assert.Contains("SELECT t.Id\nFROM dbo.ITEMS t", query().Replace("\r", ""));
          config.Workarounds.IgnoreDboSchemaName = true;
          // `DisableQuoting` is still on here, so this checks that dbo is dropped from the
          // unquoted name.
          Assert.Contains("FROM ITEMS t", query());
        }
        finally
        {
          // Both groups of switches are cleared in finally, so a failed assertion leaves no
          // setting on.
          config.QueryOptions.CaseInsensitiveLike = config.QueryOptions.CaseInsensitiveComparison = false;
          config.Workarounds.DisableQuoting = config.Workarounds.IgnoreDboSchemaName = false;
        }

        ColumnModification generatedId = new ColumnModification(id, "Id", () => "p0", null, null, true, false, true, false, false);
        ColumnModification written = new ColumnModification(nameProperty, "Name", () => "p1", "x", null, false, true, false, false, false);
        // The generator is built by hand over the iSeries options so that only this instance sees
        // the V5 server; the context's own generator is left as it is.
        Db2UpdateSqlGenerator generator = new Db2UpdateSqlGenerator(db.Get<UpdateSqlGeneratorDependencies>(), new DB2TypeMapper(db.Get<RelationalTypeMapperDependencies>(), new ISeriesV5Options()));
        ModificationCommand insert = new ModificationCommand("T", null, EntityState.Added, new[] { generatedId, written });
        StringBuilder sql = new StringBuilder();
        generator.AppendInsertOperation(sql, insert, 0);
        // With `MultilineStatements` on, the insert and the SELECT that reads the key are split by
        // a line break.
        Assert.Contains(";" + Environment.NewLine + "SELECT", sql.ToString());
        try
        {
          config.SqlFormatting.MultilineStatements = false;
          // The builder is cleared so that only the new statement is checked.
          generator.AppendInsertOperation(sql.Clear(), insert, 0);
          // The key is read back with `IDENTITY_VAL_LOCAL()` in a second statement that follows
          // the INSERT on the same line.
          Assert.Contains(";SELECT \"Id\" FROM T WHERE \"Id\" = IDENTITY_VAL_LOCAL()", sql.ToString());
        }
        finally
        {
          config.SqlFormatting.MultilineStatements = true;
        }
      }
    }
  }
}
