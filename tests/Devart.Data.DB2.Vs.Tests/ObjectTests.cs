/* Server Explorer's object listing of a schema of the database: tables, views, columns, stored
   procedures and functions with their parameters, primary and foreign keys; the items that the
   object support reads are served; and the order of identifier parts. */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Devart.Data.DB2.Tests;
using Devart.Data.DB2.Vs.DDEX;
using Microsoft.VisualStudio.Data;
using Xunit;

namespace Devart.Data.DB2.Vs.Tests
{
  public sealed class VsSchema : IDisposable
  {
    /// <summary>
    /// Unquoted names, which PostgreSQL keeps in lower case.
    /// </summary>
    public readonly string Name = "vs_" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public VsSchema()
    {
      using (DB2Connection connection = TestDb.Open())
      {
        TestDb.Execute(connection, "CREATE SCHEMA " + Name);
        TestDb.Execute(connection, "CREATE TABLE " + Name + ".CUSTOMERS (ID INT PRIMARY KEY, NAME VARCHAR(40))");
        TestDb.Execute(connection, "CREATE TABLE " + Name + ".ORDERS (ID INT PRIMARY KEY, CUSTOMER_ID INT CONSTRAINT FK_ORDERS_CUSTOMERS REFERENCES " + Name + ".CUSTOMERS (ID))");
        TestDb.Execute(connection, "CREATE VIEW " + Name + ".CUSTOMER_NAMES AS SELECT NAME FROM " + Name + ".CUSTOMERS");
        TestDb.Execute(connection, "CREATE PROCEDURE " + Name + ".ADD_CUSTOMER (IN P_ID INT, IN P_NAME VARCHAR(40)) LANGUAGE SQL AS 'INSERT INTO " + Name + ".CUSTOMERS VALUES (P_ID, P_NAME)'");
        TestDb.Execute(connection, "CREATE FUNCTION " + Name + ".TWICE (P_VALUE INT) RETURNS INT LANGUAGE SQL AS 'SELECT P_VALUE * 2'");
      }
    }

    public void Dispose()
    {
      using (DB2Connection connection = TestDb.Open())
        TestDb.Execute(connection, "DROP SCHEMA " + Name + " CASCADE");
    }
  }

  public class ObjectTests : IClassFixture<VsSchema>
  {
    private readonly VsSchema schema;

    public ObjectTests(VsSchema schema)
    {
      this.schema = schema;
    }

    private static List<string> List(DB2DataObjectEnumerator enumerator, string typeName, string column, params object[] restrictions)
    {
      List<string> names = new List<string>();
      using (DataReader reader = enumerator.EnumerateObjects(typeName, null, restrictions, null, null))
        while (reader.Read())
          names.Add(Convert.ToString(reader.GetItem(column)));
      names.Sort(StringComparer.Ordinal);
      return names;
    }

    private static DB2DataObjectEnumerator CreateEnumerator(out DataConnection connection, string options = "")
    {
      DataConnectionSupport support = (DataConnectionSupport)new DB2ProviderObjectFactory().CreateObject(typeof(DataConnectionSupport));
      connection = new DataConnection(support);
      support.ConnectionString = TestDb.ConnectionString + options;
      return new DB2DataObjectEnumerator { Site = connection };
    }

    [Fact]
    public void EnumeratorListsTheRootAndTheFunctionsAndTheComparerOrdersNames()
    {
      DataConnection connection;
      DB2DataObjectEnumerator enumerator = CreateEnumerator(out connection);
      DB2ConnectionStringBuilder builder = new DB2ConnectionStringBuilder(TestDb.ConnectionString);
      using (DataReader root = enumerator.EnumerateObjects("", null, new object[0], null, null))
      {
        Assert.True(root.Read());
        Assert.Equal(builder.Server, root.GetItem("Server"));
        Assert.Equal(builder.Database.ToUpperInvariant(), root.GetItem("Database"));
        Assert.Equal(builder.UserID.ToUpperInvariant(), root.GetItem("Schema"));
      }
      Assert.Equal(new[] { "twice" }, List(enumerator, "StoredFunction", "FUNCTION_NAME", schema.Name));
      Assert.Equal(new[] { "IN" }, List(enumerator, "StoredFunctionParameter", "Direction", schema.Name, "twice"));
      Assert.Throws<Exception>(() => enumerator.EnumerateObjects("Trigger", null, new object[] { schema.Name }, null, null));

      DB2DataObjectItemComparer comparer = new DB2DataObjectItemComparer(connection);
      Assert.True(comparer.Compare("Table", new object[] { schema.Name, "customers" }, 1, "orders") < 0);
      Assert.Equal(0, comparer.Compare("Table", new object[] { schema.Name, "orders" }, 1, "orders"));
      connection.ConnectionSupport.Close();
    }

    [Fact]
    public void EnumeratorListsTheTablesViewsProceduresAndKeysOfASchema()
    {
      DataConnection connection;
      DB2DataObjectEnumerator enumerator = CreateEnumerator(out connection);
      Assert.Equal(new[] { "customers", "orders" }, List(enumerator, "Table", "TABLE_NAME", schema.Name));
      Assert.Equal(new[] { "customer_names" }, List(enumerator, "View", "TABLE_NAME", schema.Name));
      Assert.Equal(new[] { "id", "name" }, List(enumerator, "Column", "COLUMN_NAME", schema.Name, "customers"));
      Assert.Equal(new[] { "add_customer" }, List(enumerator, "StoredProcedure", "PROCEDURE_NAME", schema.Name));
      Assert.Equal(new[] { "IN", "IN" }, List(enumerator, "StoredProcedureParameter", "Direction", schema.Name, "add_customer"));
      Assert.Equal(new[] { "True" }, List(enumerator, "Index", "IsPrimary", schema.Name, "orders"));
      Assert.Equal(new[] { "customers" }, List(enumerator, "ForeignKey", "PKTABLE_NAME", schema.Name, "orders"));
      connection.ConnectionSupport.Close();
    }

    [Fact]
    public void EnumeratorServesEveryItemThatTheObjectSupportReads()
    {
      // The parent object of each type's listing; null lists the schema's objects.
      Dictionary<string, string> parents = new Dictionary<string, string>
      {
        { "Table", null }, { "View", null }, { "Column", "customers" }, { "ViewColumn", "customer_names" },
        { "StoredProcedure", null }, { "StoredProcedureParameter", "add_customer" }, { "StoredFunction", null },
        { "StoredFunctionParameter", "twice" }, { "Index", "orders" }, { "ForeignKey", "orders" }
      };
      DataConnection connection;
      DB2DataObjectEnumerator enumerator = CreateEnumerator(out connection);
      XDocument support = SupportTests.Load(new DB2DataObjectSupport().GetSupportStream(null));
      foreach (XElement type in support.Descendants(SupportTests.ObjectNs + "Type"))
        using (DataReader reader = enumerator.EnumerateObjects((string)type.Attribute("name"), null,
          new object[] { schema.Name, parents[(string)type.Attribute("name")] }, null, null))
        {
          Assert.True(reader.Read());
          foreach (XAttribute item in type.Descendants().Attributes("itemName"))
            Assert.NotNull(reader.GetItem(item.Value));
        }
      connection.ConnectionSupport.Close();
    }

    /// <summary>
    /// Without a schema the Tables and Views lists take the connection's current schema, also one
    /// that does not exist, which lists nothing.
    /// </summary>
    [Fact]
    public void ListsWithoutASchemaTakeTheCurrentSchema()
    {
      DataConnection connection;
      DB2DataObjectEnumerator enumerator = CreateEnumerator(out connection, ";Current Schema=" + schema.Name);
      Assert.Equal(new[] { "customers", "orders" }, List(enumerator, "Table", "TABLE_NAME", new object[] { null }));
      // The connection is free again for another thread once the list is made.
      System.Threading.Thread other = new System.Threading.Thread(() =>
      {
        connection.GetLockedProviderObject();
        connection.UnlockProviderObject();
      });
      other.IsBackground = true;
      other.Start();
      Assert.True(other.Join(5000));
      connection.ConnectionSupport.Close();
      enumerator = CreateEnumerator(out connection, ";Current Schema=Lamp7");
      Assert.Empty(List(enumerator, "Table", "TABLE_NAME", new object[] { null }));
      Assert.Empty(List(enumerator, "View", "TABLE_NAME", new object[] { null }));
      connection.ConnectionSupport.Close();
    }
  }
}
