/* The five custom tools regenerate code from a model file through GenerateCode and their ORM's
   code generation service: the code comes back as the tool's output, the connection string and
   the ORM's configuration go to app.config (appsettings.json for .NET Core), and the references,
   the DB2 provider's among them, go to the project. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System.IO;
	using System.Text;
	using Xunit;

	public class CustomToolTests
	{
		private static EntityDeveloperCodeGenerator CreateTool(string kind)
		{
			switch (kind)
			{
				case "ef": return new EntityGenerator();
				case "efcore": return new EFCoreGenerator();
				case "linq": return new LinqToSqlGenerator();
				case "hibernate": return new HibernateGenerator();
				default: return new DataAccessGenerator();
			}
		}

		[Theory]
		[InlineData("ef", "Shop.edml", "app.config", "provider=Devart.Data.DB2;provider connection string=", "EntityFramework")]
		[InlineData("efcore", "Shop.efml", "appsettings.json", "\"ShopContextConnectionString\": \"Server=db2host:50000", "Devart.Data.DB2.Entity.EFCore")]
		[InlineData("linq", "Shop.lqml", "app.config", "connectionString=\"Server=db2host:50000", "System.Configuration")]
		[InlineData("hibernate", "Shop.hbml", "app.config", "<property name=\"dialect\">NHibernate.Dialect.DB2Dialect</property>", "NHibernate")]
		[InlineData("daml", "Shop.daml", "app.config", "backend=\"db2\" providerName=\"Devart.Data.DB2\"", "System.Runtime.Serialization")]
		public void GeneratorWritesCodeConfigurationAndReferences(string kind, string modelFile, string configFile, string configText, string reference)
		{
			// The EF Core model is in a .NET 6 project, whose connection strings go to appsettings.json.
			using (var ws = new Workspace(kind == "efcore" ? ".NETCoreApp,Version=v6.0" : ".NETFramework,Version=v4.8"))
			{
				FakeProjectItem item = ws.AddModel(modelFile);
				EntityDeveloperCodeGenerator tool = CreateTool(kind);
				tool.SetProjectItem(item);

				string code = Encoding.UTF8.GetString(tool.GenerateCode(item.Path, File.ReadAllText(item.Path), "ShopApp"));

				Assert.True(code.Contains("public partial class Customer"), code);
				Assert.Equal(".Designer.cs", tool.GetDefaultExtension());
				Assert.Contains(configText, ws.ReadFile(configFile));
				Assert.Contains(reference, ws.Project.VSProject.References.Names);
			}
		}
	}
}
