/* A throw-away solution folder with one stand-in project, a model file in it and the package
   connected to the stand-in IDE, as the tests and the example use it. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System;
	using System.IO;
	using Devart.Shell;
	using global::EntityDeveloper;

	public sealed class Workspace : IDisposable
	{
		private static readonly object sync = new object();

		public Workspace(string moniker = ".NETFramework,Version=v4.8")
		{
			Root = Path.Combine(Path.GetTempPath(), "edvs-" + Guid.NewGuid().ToString("N"));
			Dte = new FakeDte(Root);
			Project = Dte.AddProject("ShopApp", moniker);
			Shell = new FakeVsShell();
			Dte.AddService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsQueryEditQuerySave), Shell);
			Dte.AddService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell), Shell);
			Dte.AddService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShell), Shell);
			EntityDeveloperPackage.Connect(Dte);

			// Provider assemblies as an installed DB2 provider lays them out.
			ProvidersFolder = Path.Combine(Root, "providers", "Devart.Data.DB2");
			Directory.CreateDirectory(Path.Combine(ProvidersFolder, "Entity", "EFCore2"));
			File.WriteAllText(Path.Combine(ProvidersFolder, "Entity", "EFCore2", "Devart.Data.DB2.Entity.EFCore.dll"), "");
			ProvidersManager.RegisterProviderFolder("Devart.Data.DB2", ProvidersFolder);
		}

		public string Root { get; private set; }
		public FakeDte Dte { get; private set; }
		public FakeProject Project { get; private set; }
		public FakeVsShell Shell { get; private set; }
		public string ProvidersFolder { get; private set; }

		/// <summary>
		/// Writes a model file of two classes mapped to the DB2 provider into the project.
		/// </summary>
		public FakeProjectItem AddModel(string fileName, string templateAttributes = "")
		{
			return Project.AddFile(fileName,
				"<Model Name=\"ShopContext\" Namespace=\"Shop.Data\" Provider=\"Devart.Data.DB2\" ConnectionString=\"Server=db2host:50000;Database=SHOP;User Id=shop\">\n" +
				"  <Class Name=\"Customer\"><Property Name=\"Id\" Type=\"int\" PrimaryKey=\"true\"/><Property Name=\"Name\" Type=\"string\"/></Class>\n" +
				"  <Class Name=\"Order\"><Property Name=\"Id\" Type=\"int\" PrimaryKey=\"true\"/><Property Name=\"Total\" Type=\"decimal\"/></Class>\n" +
				"  <Template Name=\"DbContext\" " + templateAttributes + "/>\n" +
				"  <Configuration Save=\"true\" Xml=\"true\"/>\n" +
				"</Model>");
		}

		public string ReadFile(string name)
		{
			return File.ReadAllText(Path.Combine(Project.Directory, name));
		}

		public void Dispose()
		{
			try
			{
				Directory.Delete(Root, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
