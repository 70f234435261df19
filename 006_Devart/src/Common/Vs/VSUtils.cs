/* Project helpers of Devart.Common.Vs that the package's code generation services call: the
   startup project's configuration file, its references and its web-site kind. */
namespace Devart.Common.Vs
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.IO;
	using System.Linq;
	using EnvDTE;
	using VSLangProj;
	using Devart.EntityDeveloper.Vs;

	/// <summary>
	/// A reference of a project by name, full name and version, as resolved by the project system.
	/// </summary>
	internal sealed class ReferenceInfo : IReferenceInfo
	{
		public ReferenceInfo(string name, string fullName, Version version)
		{
			Name = name;
			FullName = fullName;
			Version = version;
		}

		public string Name { get; private set; }
		public string FullName { get; private set; }
		public Version Version { get; private set; }
	}

	/// <summary>
	/// An assembly a project references, with the file it resolves to.
	/// </summary>
	public class l
	{
		public l(string name, string fullName, string location)
		{
			Name = name;
			FullName = fullName;
			Location = location;
		}

		public string Name { get; private set; }
		public string FullName { get; private set; }
		public string Location { get; private set; }
	}

	/// <summary>
	/// A project item as a project context sees it: its file and its item type.
	/// </summary>
	public class f
	{
		public f(string fileName, string itemType)
		{
			FileName = fileName;
			ItemType = itemType;
		}

		public string FileName { get; private set; }
		public string ItemType { get; private set; }
	}

	/// <summary>
	/// A project's app.config (web.config for web projects) opened as a configuration.
	/// </summary>
	internal sealed class ConfigurationFile
	{
		public ConfigurationFile(string fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; private set; }

		public System.Configuration.Configuration Configuration
		{
			get { return VSUtils.OpenConfiguration(FileName); }
		}
	}

	/// <summary>
	/// The project's references through the VSLangProj automation model.
	/// </summary>
	internal sealed class VisualStudioProject
	{
		private readonly VSProject project;

		public VisualStudioProject(VSProject project)
		{
			this.project = project;
		}

		public IEnumerable<string> GetAssemlyReferences()
		{
			foreach (Reference reference in project.References)
				yield return reference.Name;
		}

		/// <summary>
		/// Adds a reference by assembly name or by the path of an assembly file.
		/// </summary>
		public void AddAssemlyReference(string reference)
		{
			project.References.Add(reference);
		}
	}

	/// <summary>
	/// The references and configuration of a project.
	/// </summary>
	internal sealed class ProjectContext : IProjectContext, IReferenceCollection
	{
		private readonly Project project;

		public ProjectContext(Project project)
		{
			this.project = project;
		}

		public IReferenceCollection GetReferences()
		{
			return this;
		}

		public f GetItem(ProjectItem projectItem)
		{
			object itemType = null;
			try
			{
				itemType = projectItem.Properties.Item("ItemType").Value;
			}
			catch (ArgumentException)
			{
			}
			return new f(projectItem.get_FileNames(1), itemType as string);
		}

		/// <summary>
		/// The project's default namespace.
		/// </summary>
		public string GetValue()
		{
			return project.Properties.Item("DefaultNamespace").Value as string;
		}

		public System.Configuration.Configuration GetConfiguration()
		{
			return project.GetAppConfig().Configuration;
		}

		public string[] GetNames()
		{
			var vsProject = project.Object as VSProject;
			return vsProject == null ? new string[0] : vsProject.References.Cast<Reference>().Select(r => r.Name).ToArray();
		}

		public void Add(string name)
		{
			var vsProject = project.Object as VSProject;
			if (vsProject != null)
				vsProject.References.Add(name);
		}

		public IReferenceInfo[] GetReferenceInfos()
		{
			var vsProject = project.Object as VSProject;
			return vsProject == null ? new IReferenceInfo[0] : vsProject.References.GetResolvedReferences().ToArray();
		}
	}

	/// <summary>
	/// A project as the NHibernate configuration writer uses it.
	/// </summary>
	internal sealed class VsProject
	{
		private readonly Project project;

		public VsProject(Project project)
		{
			this.project = project;
		}

		public System.Configuration.Configuration GetCurrentConfiguration()
		{
			return project.GetAppConfig().Configuration;
		}
	}

	/// <summary>
	/// The reference settings of a project: its .NET Framework assemblies and its configuration file.
	/// </summary>
	internal sealed class ProjectReferencesSettings
	{
		private readonly Project project;

		public ProjectReferencesSettings(Project project)
		{
			this.project = project;
		}

		public l[] GetNetFxAssemblies()
		{
			var vsProject = project.Object as VSProject;
			if (vsProject == null)
				return new l[0];
			return vsProject.References.Cast<Reference>()
				.Where(r => r.Type == prjReferenceType.prjReferenceTypeAssembly && !string.IsNullOrEmpty(r.Path))
				.Select(r => new l(r.Name, r.Identity, r.Path)).ToArray();
		}

		public string ConfigurationFile()
		{
			return project.GetAppConfig().FileName;
		}
	}

	internal static class VSUtils
	{
		public static VsProject GetProject(Project project)
		{
			return new VsProject(project);
		}

		public static bool IsWebSiteProject(Project project)
		{
			return project.IsWebSite();
		}

		internal static System.Configuration.Configuration OpenConfiguration(string fileName)
		{
			return System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = fileName }, ConfigurationUserLevel.None);
		}
	}

	internal static class DteExtensions
	{
		/// <summary>
		/// Turns the integer a project's TargetFramework property holds (major in the high word,
		/// minor in the low word, 0x00040005 for 4.5) into the 0.major.minor.build form the wizards
		/// compare against; a two-digit minor carries the build ("4.61" gives 0.4.6.1).
		/// </summary>
		public static Version ToFrameworkVersion(int targetFramework)
		{
			int major = (targetFramework >> 16) & 0xFFFF;
			int minor = targetFramework & 0xFFFF;
			int build = 0;
			if (minor >= 10)
			{
				build = minor % 10;
				minor /= 10;
			}
			return new Version(0, major, minor, build);
		}
	}

	/// <summary>
	/// An item of a web site with the language its code is written in.
	/// </summary>
	internal sealed class WebItem
	{
		public WebItem(ProjectItem item, ClrLanguage language)
		{
			Item = item;
			Language = language;
		}

		public ProjectItem Item { get; private set; }
		public ClrLanguage Language { get; private set; }
	}

	/// <summary>
	/// Web-site information of a project: the language of its items.
	/// </summary>
	internal sealed class WebExtender
	{
		private readonly Project project;

		public WebExtender(Project project)
		{
			this.project = project;
		}

		/// <summary>
		/// The item's web-site information, or null when the project is not a web site; the language
		/// comes from the project's code model.
		/// </summary>
		public WebItem GetWebItem(ProjectItem item)
		{
			if (item == null || !project.IsWebSite())
				return null;
			ClrLanguage language = ClrLanguage.Undefined;
			try
			{
				string codeLanguage = project.CodeModel != null ? project.CodeModel.Language : null;
				if (codeLanguage == CodeModelLanguageConstants.vsCMLanguageCSharp)
					language = ClrLanguage.CSharp;
				else if (codeLanguage == CodeModelLanguageConstants.vsCMLanguageVB)
					language = ClrLanguage.Vb;
			}
			catch (NotImplementedException)
			{
			}
			return new WebItem(item, language);
		}
	}
}
