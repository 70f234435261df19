/*
 * Tests the provider's design-time services as EF Core scaffolding uses them. The services are
 * registered into a plain `ServiceCollection`, and the same provider then supplies both the code
 * generator for the `UseDB2` call and the database model factory. Two related tables and an index
 * are created on a live connection, then read back through the model factory.
 */
using System.Linq;
using Devart.Data.DB2;
using Devart.Data.DB2.Entity.Design;
using Devart.Data.DB2.Tests;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Devart.Data.DB2.Entity.Tests
{
  public class ScaffoldingTests
  {
    /// <summary>
    /// The design-time services read the tables, columns, keys and indexes of a database and
    /// write the UseDB2 call of the scaffolded context.
    /// </summary>
    [Fact]
    public void DatabaseModelFactoryReadsTablesKeysAndIndexes()
    {
      ServiceCollection services = new ServiceCollection();
      // A logger factory is registered here because the design-time services are resolved from
      // this bare collection.
      services.AddSingleton<ILoggerFactory, LoggerFactory>();
      new DB2DesignTimeServices().ConfigureDesignTimeServices(services);
      ServiceProvider provider = services.BuildServiceProvider();
      // The connection string is copied as given into the generated C# call.
      Assert.Equal(".UseDB2(\"Server=s\")", provider.GetService<IScaffoldingProviderCodeGenerator>().GenerateUseProvider("Server=s", "CSharp"));

      using (DB2Connection connection = TestDb.Open())
      {
        string parent = TestDb.CreateTable(connection, "id integer NOT NULL PRIMARY KEY, name varchar(30) NOT NULL");
        // The child's foreign key and the index on it give the model factory a relation and an
        // index to report.
        string child = TestDb.CreateTable(connection, "id integer NOT NULL PRIMARY KEY, parent_id integer REFERENCES " + parent + " (id)");
        TestDb.Execute(connection, "CREATE INDEX ix_" + child + " ON " + child + " (parent_id)");

        // Only the two named tables are read, and the empty schema list adds no further filter.
        DatabaseModel model = provider.GetService<IDatabaseModelFactory>().Create(connection, new[] { parent, child }, new string[0]);

        // Names are lowered before comparing, since DB2 keeps unquoted identifiers in upper case.
        DatabaseTable parentTable = model.Tables.Single(t => t.Name.ToLowerInvariant() == parent);
        DatabaseTable childTable = model.Tables.Single(t => t.Name.ToLowerInvariant() == child);
        Assert.Equal(new[] { "id", "name" }, parentTable.Columns.Select(c => c.Name.ToLowerInvariant()));
        // Column 1 is "name", declared NOT NULL.
        Assert.False(parentTable.Columns[1].IsNullable);
        Assert.Equal("id", parentTable.PrimaryKey.Columns.Single().Name.ToLowerInvariant());
        // The foreign key must point to the same table object the model lists, not to a copy.
        Assert.Same(parentTable, childTable.ForeignKeys.Single().PrincipalTable);
        Assert.Contains(childTable.Indexes, i => i.Columns.Single().Name.ToLowerInvariant() == "parent_id");
      }
    }
  }
}
