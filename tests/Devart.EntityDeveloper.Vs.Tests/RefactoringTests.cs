/* A class renamed in the model is renamed in the generated code when the model is saved
   (ModelObjectsRefactoringConverter family), and the custom tool runs again. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System.IO;
	using Devart.Shell;
	using global::EntityDeveloper.Project;
	using Xunit;

	public class RefactoringTests
	{
		[Fact]
		public void RenamedClassIsCarriedIntoTheCode()
		{
			using (var ws = new Workspace())
			{
				FakeProjectItem item = ws.AddModel("Shop.efml", "FilePerClass=\"true\"");
				var tool = new EFCoreGenerator();
				tool.SetProjectItem(item);
				tool.GenerateCode(item.Path, File.ReadAllText(item.Path), "ShopApp");
				// Each generated child gets a FileCodeModel over its own path, so the generated
				// code has a code model when the model is saved.
				foreach (FakeProjectItem child in item.Children.Items)
					child["FileCodeModel"] = new FakeFileCodeModel(child.Path);

				// The rename option is set before the project is opened and saved.
				ServiceManager.Options.SetValue("GeneralOptions", "RefactoringRenamedObjects", true);
				OrmProject project = ModelProjectManager.Instance.Open(item.Path);
				try
				{
					VsModelProjectManager.Current.AssignFile(project, new FakeHierarchy(ws.Project));
					VsModelProjectManager.Current.AssignFile(project, item, false);

					// Classes[0] is Customer because the model file lists it first; renaming it to
					// Client gives the save a rename to carry into the code.
					project.Model.Classes[0].Name = "Client";
					project.Save();

					// The file keeps the name Customer.cs; only the class declaration inside it
					// must change.
					string code = File.ReadAllText(Path.Combine(ws.Project.Directory, "Customer.cs"));
					Assert.Contains("public partial class Client", code);
					Assert.DoesNotContain("class Customer", code);
					// The item's Object must record exactly one custom tool run caused by the
					// save.
					Assert.Equal(1, ((FakeVSProjectItem)item["Object"]).CustomToolRuns);
				}
				finally
				{
					ModelProjectManager.Instance.Close(project);
				}
			}
		}
	}
}
