/* The source-control gate asks the IDE before the configuration file is written, and a refused
   checkout leaves the file as it was. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System.IO;
	using System.Text;
	using Xunit;

	public class SourceControlTests
	{
		[Fact]
		public void RefusedCheckoutStopsTheWrite()
		{
			using (var ws = new Workspace())
			{
				FakeProjectItem item = ws.AddModel("Shop.efml");
				FakeProjectItem config = ws.Project.AddFile("app.config", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n</configuration>");
				ws.Shell.AllowEdits = false;
				var tool = new EFCoreGenerator();
				tool.SetProjectItem(item);

				string output = Encoding.UTF8.GetString(tool.GenerateCode(item.Path, File.ReadAllText(item.Path), "ShopApp"));

				Assert.Contains(config.Path, ws.Shell.QueriedFiles);
				Assert.DoesNotContain("ShopContextConnectionString", File.ReadAllText(config.Path));
				Assert.Contains("File checkout was canceled.", output);
			}
		}
	}
}
