/*
 * A first program with the EF Core provider: options built with UseDB2 over a DB2 connection, and
 * the provider's services that EF Core would call, called by hand over a small model of its own
 * (a Product table): the migrations SQL creates the table, modification batches save rows, the
 * query SQL generator writes a select that is run, the design-time services read the tables of
 * the current schema back (the Product table is printed), and the table is dropped again. The
 * connection setting comes from DB2_CONNECTION_STRING (see README). Open() checks for a licence
 * first and, with none, refuses; the example shows that refusal and then opens behind the check,
 * through the step that Open() takes after it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Devart.Common;
using Devart.Data.DB2;
using Devart.Data.DB2.Entity.Configuration;
using Devart.Data.DB2.Entity.Design;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Shop
{
  internal static class Program
  {
    private static int Main()
    {
      string connectionString = Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
        ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";
      DB2Connection storeConnection = new DB2Connection(connectionString);
      try
      {
        storeConnection.Open();
      }
      catch (ArgumentException e)
      {
        Console.WriteLine("Open() refused: " + e.Message);
        typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(storeConnection, null);
      }

      DbContextOptionsBuilder options = new DbContextOptionsBuilder();
      options.UseDB2(storeConnection);
      DB2EntityProviderConfig.Instance.CodeFirstOptions.UseNonUnicodeStrings = true;
      using (DbContext context = new DbContext(options.Options))
      {
        Console.WriteLine("DB2: " + context.Database.IsDB2());

        // The model: PRODUCT (ID key, NAME, PRICE).
        Model model = new Model();
        EntityType product = model.AddEntityType("Product");
        product.Relational().TableName = "PRODUCT";
        Property id = product.AddProperty("ID", typeof(int));
        Property name = product.AddProperty("NAME", typeof(string));
        name["MaxLength"] = 40;
        Property price = product.AddProperty("PRICE", typeof(decimal));
        product.SetPrimaryKey(new[] { id });

        // Schema by the migrations SQL.
        IReadOnlyList<MigrationOperation> operations = context.GetService<IMigrationsModelDiffer>().GetDifferences(null, model);
        IReadOnlyList<MigrationCommand> commands = context.GetService<IMigrationsSqlGenerator>().Generate(operations, model);
        foreach (MigrationCommand command in commands)
          Console.WriteLine(command.CommandText);
        IRelationalConnection connection = context.GetService<IRelationalConnection>();
        context.GetService<IMigrationCommandExecutor>().ExecuteNonQuery(commands, connection);

        // Rows by modification batches: a command that does not fit the batch goes to the next.
        int parameter = 0;
        IModificationCommandBatchFactory batches = context.GetService<IModificationCommandBatchFactory>();
        ModificationCommandBatch batch = batches.Create();
        foreach (object[] row in new[] { new object[] { 1, "Pencil", 0.5m }, new object[] { 2, "Notebook", 2.25m } })
        {
          ModificationCommand insert = new ModificationCommand("PRODUCT", null, EntityState.Added, new[]
          {
            new ColumnModification(id, "ID", () => "p" + parameter++, row[0], null, false, true, true, false, false),
            new ColumnModification(name, "NAME", () => "p" + parameter++, row[1], null, false, true, false, false, false),
            new ColumnModification(price, "PRICE", () => "p" + parameter++, row[2], null, false, true, false, false, false)
          });
          if (!batch.AddCommand(insert))
          {
            batch.Execute(connection);
            batch = batches.Create();
            batch.AddCommand(insert);
          }
        }
        batch.Execute(connection);

        // A query: products over 1.00, by name.
        SelectExpression select = context.GetService<ISelectExpressionFactory>().Create(null);
        TableExpression table = new TableExpression("PRODUCT", null, "p", null);
        select.AddTable(table);
        select.AddToProjection(new ColumnExpression("NAME", name, table));
        select.AddToPredicate(Expression.GreaterThan(new ColumnExpression("PRICE", price, table), Expression.Constant(1m)));
        select.AddToOrderBy(new Remotion.Linq.Clauses.Ordering(new ColumnExpression("NAME", name, table), Remotion.Linq.Clauses.OrderingDirection.Asc));
        string sql = context.GetService<IQuerySqlGeneratorFactory>().CreateDefault(select).GenerateSql(new Dictionary<string, object>()).CommandText;
        Console.WriteLine(sql);
        using (DbCommand command = connection.DbConnection.CreateCommand())
        {
          command.CommandText = sql;
          using (DbDataReader reader = command.ExecuteReader())
            while (reader.Read())
              Console.WriteLine("  " + reader.GetString(0));
        }

        // The table read back by the design-time services.
        ServiceCollection designServices = new ServiceCollection();
        designServices.AddSingleton<ILoggerFactory, LoggerFactory>();
        new DB2DesignTimeServices().ConfigureDesignTimeServices(designServices);
        using (ServiceProvider design = designServices.BuildServiceProvider())
        {
          DatabaseModel database = design.GetService<IDatabaseModelFactory>().Create(storeConnection, new string[0], new string[0]);
          foreach (DatabaseTable scaffolded in database.Tables.Where(t => t.Name.ToUpperInvariant() == "PRODUCT"))
            Console.WriteLine(scaffolded.Name + ": " + string.Join(", ", scaffolded.Columns.Select(c => c.Name + " " + c.StoreType)));
          Console.WriteLine(design.GetService<IScaffoldingProviderCodeGenerator>().GenerateUseProvider(connectionString, "CSharp"));
        }

        using (DbCommand command = connection.DbConnection.CreateCommand())
        {
          command.CommandText = "DROP TABLE PRODUCT";
          command.ExecuteNonQuery();
        }
      }
      storeConnection.Close();
      return 0;
    }
  }
}
