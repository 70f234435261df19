/*
 * Queries GetSchema for its collection list and for objects created by the test: a table, a
 * function and a procedure, each under a random name in the current schema. A restriction array
 * holds catalog, schema, object name and, for parameters, a parameter name; the catalog is left
 * null. The asserts pin how names match: quoted restrictions exactly, unquoted ones regardless of
 * case.
 */
using System;
using System.Data;
using Devart.Data.DB2;
using Xunit;

namespace Devart.Data.DB2.Tests
{
  public class MetadataTests
  {
    [Fact]
    public void ListsCollectionsAndReturnsServerObjects()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        DataTable collections = connection.GetSchema();
        foreach (string name in new[] { "Tables", "Columns", "Functions", "FunctionParameters" })
          Assert.Single(collections.Select("CollectionName = '" + name + "'"));

        string table = TestDb.CreateTable(connection, "id INTEGER, name VARCHAR(20)");
        string function = "mf_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        TestDb.Execute(connection, "CREATE FUNCTION " + function + "(a INTEGER) RETURNS INTEGER AS 'SELECT a' LANGUAGE SQL");
        string procedure = "mp_" + Guid.NewGuid().ToString("N").Substring(0, 10);
        TestDb.Execute(connection, "CREATE PROCEDURE " + procedure + "(a INTEGER) LANGUAGE SQL AS 'SELECT 1'");
        // The current schema becomes the schema restriction, so only the test's own objects match.
        string schema = (string)new DB2Command("SELECT CURRENT SCHEMA FROM SYSIBM.SYSDUMMY1", connection).ExecuteScalar();

        Assert.Equal(1, connection.GetSchema("Tables", new[] { null, schema, table }).Rows.Count);
        Assert.Equal(2, connection.GetSchema("Columns", new[] { null, schema, table }).Rows.Count);
        // A quoted restriction matches the name exactly, an unquoted one whatever the case.
        TestDb.Execute(connection, "CREATE TABLE \"" + table.ToUpperInvariant() + "\" (id INTEGER)");
        Assert.Equal(table, Assert.Single(connection.GetSchema("Tables", new[] { null, "\"" + schema + "\"", "\"" + table + "\"" }).Select())["TABLE_NAME"]);
        Assert.Equal(2, connection.GetSchema("Tables", new[] { null, schema, table }).Rows.Count);
        Assert.Equal(1, connection.GetSchema("Procedures", new[] { null, schema, procedure }).Rows.Count);
        Assert.Equal(1, connection.GetSchema("Functions", new[] { null, schema, function }).Rows.Count);
        Assert.NotEmpty(connection.GetSchema("FunctionParameters", new[] { null, schema, function }).Rows);
        Assert.Equal(1, connection.GetSchema("Functions", new[] { null, schema.ToUpperInvariant(), function.ToUpperInvariant() }).Rows.Count);
        Assert.NotEmpty(connection.GetSchema("FunctionParameters", new[] { null, schema.ToUpperInvariant(), function.ToUpperInvariant() }).Rows);
        // The fourth restriction narrows the parameters to a, and the upper-case A still finds it.
        Assert.Single(connection.GetSchema("FunctionParameters", new[] { null, schema, function, "A" }).Rows);
        DataRow integer = Assert.Single(connection.GetSchema("DataTypes").Select("TypeName = 'INTEGER'"));
        Assert.Equal("System.Int32", integer["DataType"]);
        // An unknown collection name is rejected with ArgumentException or a subclass of it.
        Assert.ThrowsAny<ArgumentException>(() => connection.GetSchema("NoSuchCollection"));
      }
    }
  }
}
