/* Example: Visual Studio's part for the model designer's package. A stand-in IDE gets a solution
   with one project in a folder beside the model file; the model is put into the project and its
   custom tool (chosen by the model's extension, as Visual Studio does) runs through the package.
   The tool's output goes to <model>.Designer.cs; the files the model's templates write, the
   configuration and the project's references are shown. Run it again after editing a generated
   file that the template merges (OverwriteMode="ForceMerge"): the edit is kept.

   Usage: mono EntityDeveloperVsExample.exe [model file] [solution folder]
   With no model file, a small DB2 model (Shop.efml) is written and used. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;

	internal static class Program
	{
		private const string SampleModel =
			"<Model Name=\"ShopContext\" Namespace=\"Shop.Data\" Provider=\"Devart.Data.DB2\" ConnectionString=\"Server=db2host:50000;Database=SHOP;User Id=shop\">\n" +
			"  <Class Name=\"Customer\"><Property Name=\"Id\" Type=\"int\" PrimaryKey=\"true\"/><Property Name=\"Name\" Type=\"string\"/></Class>\n" +
			"  <Class Name=\"Order\"><Property Name=\"Id\" Type=\"int\" PrimaryKey=\"true\"/><Property Name=\"Total\" Type=\"decimal\"/></Class>\n" +
			"  <Template Name=\"DbContext\" FilePerClass=\"true\" OverwriteMode=\"ForceMerge\"/>\n" +
			"</Model>\n";

		private static int Main(string[] args)
		{
			string modelFile = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(Path.GetTempPath(), "EntityDeveloperVsExample", "Shop.efml");
			if (args.Length == 0)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(modelFile));
				if (!File.Exists(modelFile))
					File.WriteAllText(modelFile, SampleModel);
			}
			if (!File.Exists(modelFile))
			{
				Console.Error.WriteLine("No model file " + modelFile);
				return 2;
			}
			string solutionFolder = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(Path.GetDirectoryName(modelFile), "ExampleSolution");

			// The IDE: a solution with a .NET Framework 4.8 project (a .NET 6 one for EF Core models,
			// whose connection strings go to appsettings.json).
			bool efCore = string.Equals(Path.GetExtension(modelFile), ".efml", StringComparison.OrdinalIgnoreCase);
			var dte = new FakeDte(solutionFolder);
			FakeProject project = dte.AddProject("ExampleProject", efCore ? ".NETCoreApp,Version=v6.0" : ".NETFramework,Version=v4.8");
			var shell = new FakeVsShell();
			dte.AddService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsQueryEditQuerySave), shell);
			dte.AddService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell), shell);
			dte.AddService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShell), shell);

			// The project's files: the model (copied in when it changed) and what earlier runs wrote.
			string projectModel = Path.Combine(project.Directory, Path.GetFileName(modelFile));
			if (!File.Exists(projectModel) || File.ReadAllText(projectModel) != File.ReadAllText(modelFile))
				File.Copy(modelFile, projectModel, true);
			FakeProjectItem item = project.Items.Add(projectModel, false);
			foreach (string file in Directory.GetFiles(project.Directory).Where(f => f != projectModel && !f.EndsWith(".csproj")))
				project.Items.Add(file, false);

			// Visual Studio loads the package, then runs the item's custom tool.
			EntityDeveloperPackage.Connect(dte);
			EntityDeveloperCodeGenerator tool = CreateTool(Path.GetExtension(modelFile));
			if (tool == null)
			{
				Console.Error.WriteLine("No custom tool for " + Path.GetExtension(modelFile) + " files.");
				return 2;
			}
			tool.SetProjectItem(item);
			byte[] output = tool.GenerateCode(projectModel, File.ReadAllText(projectModel), "ExampleProject");
			string outputFile = Path.ChangeExtension(projectModel, null) + tool.GetDefaultExtension();
			File.WriteAllBytes(outputFile, output);

			Console.WriteLine("Custom tool output: " + outputFile);
			Console.WriteLine(Encoding.UTF8.GetString(output).TrimStart('\uFEFF'));
			Console.WriteLine("Project files:");
			foreach (string file in Directory.GetFiles(project.Directory).OrderBy(f => f))
				Console.WriteLine("  " + Path.GetFileName(file));
			foreach (string config in new[] { "app.config", "appsettings.json" })
			{
				string path = Path.Combine(project.Directory, config);
				if (File.Exists(path))
					Console.WriteLine(config + ":\n" + File.ReadAllText(path));
			}
			Console.WriteLine("References: " + string.Join(", ", project.VSProject.References.Names));
			foreach (var entry in global::EntityDeveloper.ErrorList.Entries)
				Console.WriteLine(entry.Category + ": " + entry.Message);
			return Encoding.UTF8.GetString(output).Contains("failed.") ? 1 : 0;
		}

		private static EntityDeveloperCodeGenerator CreateTool(string extension)
		{
			switch (extension.ToLowerInvariant())
			{
				case ".edml": return new EntityGenerator();
				case ".efml": return new EFCoreGenerator();
				case ".lqml": return new LinqToSqlGenerator();
				case ".hbml": return new HibernateGenerator();
				case ".daml": return new DataAccessGenerator();
				default: return null;
			}
		}
	}
}
