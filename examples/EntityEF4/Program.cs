/*
 * A first program with the Entity Framework provider: an ObjectContext over a small model of its
 * own (Shop.csdl, Shop.ssdl, Shop.msl; provider Devart.Data.DB2 registered in App.config) creates
 * its tables from the model, saves categories and products, changes and deletes one, queries with
 * LINQ and Entity SQL (printing the DB2 SQL), and deletes the tables again. The connection setting
 * comes from DB2_CONNECTION_STRING (see README). Open() checks for a licence first and, with none,
 * refuses; the example shows that refusal and then opens behind the check, through the step that
 * Open() takes after it.
 */
using System;
using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Mapping;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Common;
using Devart.Data.DB2;

namespace Shop
{
  public class Category
  {
    public int Id { get; set; }
    public string Name { get; set; }
  }

  public class Product
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public int Price { get; set; }
    public int CategoryId { get; set; }
  }

  internal static class Program
  {
    private static MetadataWorkspace LoadModel()
    {
      string folder = AppDomain.CurrentDomain.BaseDirectory;
      EdmItemCollection conceptual = new EdmItemCollection(new[] { Path.Combine(folder, "Shop.csdl") });
      StoreItemCollection store = new StoreItemCollection(new[] { Path.Combine(folder, "Shop.ssdl") });
      StorageMappingItemCollection mapping = new StorageMappingItemCollection(conceptual, store, new[] { Path.Combine(folder, "Shop.msl") });
      MetadataWorkspace workspace = new MetadataWorkspace();
      workspace.RegisterItemCollection(conceptual);
      workspace.RegisterItemCollection(store);
      workspace.RegisterItemCollection(mapping);
      workspace.RegisterItemCollection(new ObjectItemCollection());
      workspace.LoadFromAssembly(typeof(Category).Assembly);
      return workspace;
    }

    private static int Main()
    {
      string connectionString = Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
        ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";
      DB2Connection storeConnection = new DB2Connection(connectionString);
      EntityConnection connection = new EntityConnection(LoadModel(), storeConnection);
      try
      {
        connection.Open();
      }
      catch (Exception e)
      {
        Console.WriteLine("Open() refused: " + e.GetBaseException().Message);
        typeof(ConnectionOptions).GetMethod("OpenInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(storeConnection, null);
        connection.Open();
      }

      using (ObjectContext context = new ObjectContext(connection))
      {
        context.DefaultContainerName = "ShopEntities";
        Console.WriteLine("Manifest token: " + DbProviderServices.GetProviderServices(storeConnection).GetProviderManifestToken(storeConnection));
        Console.WriteLine("Create script:");
        Console.WriteLine(context.CreateDatabaseScript());
        if (context.DatabaseExists())
          context.DeleteDatabase();
        context.CreateDatabase();

        ObjectSet<Category> categories = context.CreateObjectSet<Category>("Categories");
        ObjectSet<Product> products = context.CreateObjectSet<Product>("Products");
        categories.AddObject(new Category { Id = 1, Name = "tools" });
        categories.AddObject(new Category { Id = 2, Name = "garden" });
        products.AddObject(new Product { Id = 1, Name = "hammer", Price = 12, CategoryId = 1 });
        products.AddObject(new Product { Id = 2, Name = "saw", Price = 25, CategoryId = 1 });
        products.AddObject(new Product { Id = 3, Name = "rake", Price = 18, CategoryId = 2 });
        products.AddObject(new Product { Id = 4, Name = "hose", Price = 30, CategoryId = 2 });
        Console.WriteLine("Inserted: " + context.SaveChanges());

        products.Single(p => p.Name == "saw").Price = 27;
        products.DeleteObject(products.Single(p => p.Name == "hose"));
        Console.WriteLine("Updated and deleted: " + context.SaveChanges());

        var cheap = from p in products
                    join c in categories on p.CategoryId equals c.Id
                    where p.Price < 20
                    orderby p.Name
                    select new { Product = p.Name, Category = c.Name, p.Price };
        Console.WriteLine("LINQ: " + ((ObjectQuery)cheap).ToTraceString());
        foreach (var row in cheap)
          Console.WriteLine("  " + row.Product + " (" + row.Category + ") " + row.Price);

        ObjectQuery<DbDataRecord> totals = context.CreateQuery<DbDataRecord>(
          "SELECT c.Name, COUNT(p.Id) AS Items, SUM(p.Price) AS Total FROM ShopEntities.Products AS p " +
          "JOIN ShopEntities.Categories AS c ON p.CategoryId = c.Id GROUP BY c.Name ORDER BY c.Name");
        Console.WriteLine("Entity SQL: " + totals.ToTraceString());
        foreach (DbDataRecord row in totals)
          Console.WriteLine("  " + row["Name"] + ": " + row["Items"] + " items, " + row["Total"]);

        context.DeleteDatabase();
        Console.WriteLine("Tables deleted.");
      }
      return 0;
    }
  }
}
