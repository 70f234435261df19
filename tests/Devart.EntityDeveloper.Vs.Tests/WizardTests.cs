/* The Add New Item wizards set the new model's target framework, ORM version and namespace from
   the project it is added to, and write the model into the new item. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System.Collections.Generic;
	using System.IO;
	using Microsoft.VisualStudio.TemplateWizard;
	using Xunit;
	using EFCore = global::EntityDeveloper.EntityFrameworkCore;
	using EF = global::EntityDeveloper.EntityFramework;

	public class WizardTests
	{
		/// <summary>
		/// Run calls the wizard steps in the order Visual Studio does, RunStarted and then
		/// ProjectItemFinishedGenerating. The replacement dictionary supplies $safeitemname$ as
		/// Model1, and no custom parameters are passed.
		/// </summary>
		private static void Run(AddItemWizard wizard, Workspace ws, FakeProjectItem item)
		{
			wizard.RunStarted(ws.Dte, new Dictionary<string, string> { { "$safeitemname$", "Model1" } }, WizardRunKind.AsNewItem, new object[0]);
			wizard.ProjectItemFinishedGenerating(item);
		}

		[Fact]
		public void WizardsTakeFrameworkVersionAndNamespaceFromTheProject()
		{
			using (var ws = new Workspace(".NETCoreApp,Version=v6.0"))
			{
				// The hyphen makes this namespace invalid as written, and the test expects
				// "My-Shop.Data" to become "My_Shop.Data" in both the model and the file.
				ws.Project.Properties.Add("DefaultNamespace", "My-Shop.Data");
				// The item starts empty, so any model text found in it afterwards was written by
				// the wizard.
				FakeProjectItem item = ws.Project.AddFile("Model1.efml", "");
				var wizard = new EFCoreAddItemWizard();
				Run(wizard, ws, item);

				var model = (EFCore.EntityContextModel)wizard.Model;
				// A .NET 6 project must give a Net60 model with EF Core 6.0.
				Assert.Equal(global::EntityDeveloper.TargetFramework.Net60, model.Settings.TargetFramework);
				Assert.Equal(EFCore.EntityFrameworkCoreVersion.Core60, model.Settings.EntityFrameworkCoreVersion);
				Assert.Equal("My_Shop.Data", model.DefaultNamespace);
				// The wizard must also attach the EF Core custom tool to the new item.
				Assert.Equal("DevartEFCoreGenerator", item.GetProperty("CustomTool"));
				Assert.Contains("Namespace=\"My_Shop.Data\"", File.ReadAllText(item.Path));
			}
			using (var ws = new Workspace(".NETFramework,Version=v4.8"))
			{
				FakeProjectItem item = ws.Project.AddFile("Model1.edml", "");
				var wizard = new EfAddItemWizard();
				Run(wizard, ws, item);

				// A .NET Framework 4.8 project gets a NetFx40 model with Entity Framework 5.0, and
				// the model's name comes from $safeitemname$.
				var model = (EF.EntityContextModel)wizard.Model;
				Assert.Equal(global::EntityDeveloper.TargetFramework.NetFx40, model.Settings.TargetFramework);
				Assert.Equal(EF.EntityFrameworkVersion.Version50, model.Settings.EntityFrameworkVersion);
				Assert.Equal("Model1", model.Name);
			}

			// A .NET Framework 4.0 project gets a 4.0 model with Entity Framework 4.1.
			using (var ws = new Workspace(".NETFramework,Version=v4.0"))
			{
				// Besides the moniker, the project's TargetFramework property is set, and the
				// wizard is expected to read the project's framework from one or both of them.
				ws.Project.Properties.Add("TargetFramework", 0x40000);
				FakeProjectItem item = ws.Project.AddFile("Model1.edml", "");
				var wizard = new EfAddItemWizard();
				Run(wizard, ws, item);

				var model = (EF.EntityContextModel)wizard.Model;
				Assert.Equal(global::EntityDeveloper.TargetFramework.NetFx40, model.Settings.TargetFramework);
				// Unlike the 4.8 project above, this project must get Version41 rather than
				// Version50.
				Assert.Equal(EF.EntityFrameworkVersion.Version41, model.Settings.EntityFrameworkVersion);
			}
		}
	}
}
