/* EnvDTE project helpers the package calls: the project's kind and target framework, its
   configuration file and references, its folders and files. */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Web.Script.Serialization;
	using EnvDTE;
	using VSLangProj;
	using Devart.Common.Vs;
	using global::EntityDeveloper;

	internal static class ProjectExtensions
	{
		internal const string CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		internal const string VbProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		internal const string WebSiteProjectKind = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";
		internal const string WebApplicationProjectKind = "{349C5851-65DF-11DA-9384-00065B846F21}";
		internal const string SilverlightProjectKind = "{A1591282-1198-4647-A2B1-27E5FF5F6F3B}";
		internal const string WindowsPhoneProjectKind = "{C089C8C0-30E0-4E22-80C0-CE093F111A43}";
		internal const string UniversalProjectKind = "{A5A43C5B-DE2A-4C0C-9213-0A381AF9435A}";
		internal const string MicroFrameworkProjectKind = "{B69E3092-B931-443C-ABE7-7E7B65F2A37F}";
		internal const string NetCoreProjectKind = "{9A19103F-16F7-4668-BE54-9A1E7A4F7556}";
		internal const string FolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";

		/// <summary>
		/// The project's kind GUID together with its flavour GUIDs (ProjectTypeGuids), so a test
		/// for a flavour also matches a flavoured project.
		/// </summary>
		public static string GetKind(this Project project)
		{
			string kind = project.Kind ?? string.Empty;
			string flavours = GetStringProperty(project, "ProjectTypeGuids");
			return string.IsNullOrEmpty(flavours) ? kind : flavours + ";" + kind;
		}

		private static bool HasKind(Project project, string kind)
		{
			return project.GetKind().IndexOf(kind, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		public static bool IsWebSite(this Project project)
		{
			return HasKind(project, WebSiteProjectKind);
		}

		public static bool IsWebSiteType(this Project project)
		{
			return project.IsWebSite();
		}

		public static bool IsWebType(this Project project)
		{
			return HasKind(project, WebApplicationProjectKind);
		}

		public static bool IsSilverlightProject(this Project project)
		{
			return HasKind(project, SilverlightProjectKind);
		}

		public static bool IsSilverlight(this Project project)
		{
			return project.IsSilverlightProject();
		}

		/// <summary>
		/// True for a Silverlight project, which then always targets Silverlight 5; otherwise the
		/// framework is the project's own.
		/// </summary>
		public static bool IsSilverlight(Project project, out TargetFramework targetFramework)
		{
			if (project.IsSilverlightProject())
			{
				targetFramework = TargetFramework.SilverlightV50;
				return true;
			}
			targetFramework = project.GetTargetFramework();
			return false;
		}

		/// <summary>
		/// A Silverlight application (one that is started, with an XAP output) rather than a
		/// library.
		/// </summary>
		public static bool IsSiverlightAppProject(this Project project)
		{
			return project.IsSilverlightProject() && string.Equals(GetStringProperty(project, "SilverlightProject.SilverlightApplication"), "True", StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsSilverlightLibraryProject(this Project project)
		{
			return project.IsSilverlightProject() && !project.IsSiverlightAppProject();
		}

		public static bool IsWindowsPhone7Project(this Project project)
		{
			return HasKind(project, WindowsPhoneProjectKind);
		}

		public static bool IsUniversalApplication(this Project project)
		{
			return HasKind(project, UniversalProjectKind);
		}

		public static bool IsNetMicroFrameworkProject(this Project project)
		{
			return HasKind(project, MicroFrameworkProjectKind);
		}

		/// <summary>
		/// True for a .NET Core or .NET 5+ project: one with a TargetFrameworkMoniker of
		/// ".NETCoreApp", or of the old project.json kind.
		/// </summary>
		public static bool IsCoreCLR(this Project project)
		{
			string moniker = GetStringProperty(project, "TargetFrameworkMoniker");
			return HasKind(project, NetCoreProjectKind) || (moniker != null && moniker.StartsWith(".NETCoreApp", StringComparison.OrdinalIgnoreCase));
		}

		public static bool IsDotNetCore(this Project project)
		{
			return project.IsCoreCLR();
		}

		public static bool IsNetCoreApplication(this Project project)
		{
			return project.IsCoreCLR();
		}

		/// <summary>
		/// An SDK-style project (not the old project.json kind).
		/// </summary>
		public static bool IsNetCoreSdkBasedProject(this Project project)
		{
			return !HasKind(project, NetCoreProjectKind);
		}

		/// <summary>
		/// True when the project turns nullable reference types on (Nullable = enable).
		/// </summary>
		public static bool HasNullableTypes(this Project project)
		{
			return string.Equals(GetStringProperty(project, "Nullable"), "enable", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True for a project loaded in the background (not yet fully loaded), which has no
		/// automation object.
		/// </summary>
		public static bool IsBackgroundProcess(this Project project)
		{
			return project.Object == null;
		}

		public static WebExtender GetWebExtender(this Project project)
		{
			return new WebExtender(project);
		}

		/// <summary>
		/// The model designer's target framework for the project, from its TargetFrameworkMoniker
		/// (".NETFramework,Version=v4.8" gives NetFx48, ".NETCoreApp,Version=v6.0" gives Net60).
		/// </summary>
		public static TargetFramework GetTargetFramework(this Project project)
		{
			if (project.IsSilverlightProject())
				return TargetFramework.SilverlightV50;
			if (project.IsWindowsPhone7Project())
				return TargetFramework.WindowsPhone8_0;
			string moniker = GetStringProperty(project, "TargetFrameworkMoniker") ?? string.Empty;
			Version version = null;
			int at = moniker.IndexOf("Version=v", StringComparison.OrdinalIgnoreCase);
			if (at >= 0)
				Version.TryParse(moniker.Substring(at + 9), out version);
			if (version == null)
				return TargetFramework.NetFx48;
			if (moniker.StartsWith(".NETCoreApp", StringComparison.OrdinalIgnoreCase))
			{
				if (version.Major >= 8) return TargetFramework.Net80;
				if (version.Major == 7) return TargetFramework.Net70;
				if (version.Major == 6) return TargetFramework.Net60;
				if (version.Major == 5) return TargetFramework.Net50;
				if (version >= new Version(3, 1)) return TargetFramework.NetCore31;
				if (version >= new Version(3, 0)) return TargetFramework.NetCore30;
				if (version >= new Version(2, 1)) return TargetFramework.NetCore21;
				if (version >= new Version(2, 0)) return TargetFramework.NetCore20;
				if (version >= new Version(1, 1)) return TargetFramework.NetCore11;
				return TargetFramework.NetCore10;
			}
			if (version >= new Version(4, 8)) return TargetFramework.NetFx48;
			if (version >= new Version(4, 7)) return TargetFramework.NetFx47;
			if (version >= new Version(4, 6, 1)) return TargetFramework.NetFx461;
			if (version >= new Version(4, 6)) return TargetFramework.NetFx46;
			if (version >= new Version(4, 5)) return TargetFramework.NetFx45;
			if (version >= new Version(4, 0)) return TargetFramework.NetFx40;
			if (version >= new Version(3, 5)) return TargetFramework.NetFx35;
			if (version >= new Version(3, 0)) return TargetFramework.NetFx30;
			return TargetFramework.NetFx20;
		}

		public static VSProject GetVSProject(this Project project)
		{
			return project.Object as VSProject;
		}

		/// <summary>
		/// The project's references, or null when the project has no VSLangProj model.
		/// </summary>
		public static VisualStudioProject GetVisualStudioProject(this Project project)
		{
			var vsProject = project.Object as VSProject;
			return vsProject == null ? null : new VisualStudioProject(vsProject);
		}

		public static IProjectContext GetProject(this Project project)
		{
			return new ProjectContext(project);
		}

		public static ProjectReferencesSettings ProjectReferencesSettings(this Project project)
		{
			return project.Object == null ? null : new ProjectReferencesSettings(project);
		}

		/// <summary>
		/// The references the project system resolved, with their versions.
		/// </summary>
		public static IEnumerable<IReferenceInfo> GetResolvedReferences(this References references)
		{
			var result = new List<IReferenceInfo>();
			foreach (Reference reference in references)
			{
				if (string.IsNullOrEmpty(reference.Path))
					continue;
				Version version;
				try
				{
					version = new Version(reference.MajorVersion, reference.MinorVersion, reference.BuildNumber, reference.RevisionNumber);
				}
				catch (ArgumentException)
				{
					version = null;
				}
				result.Add(new ReferenceInfo(reference.Name, reference.Identity, version));
			}
			return result;
		}

		/// <summary>
		/// The project's configuration file: web.config for web projects, app.config otherwise. A
		/// missing file is created empty and added to the project.
		/// </summary>
		public static ConfigurationFile GetAppConfig(this Project project)
		{
			string name = project.IsWebType() || project.IsWebSite() ? "web.config" : "app.config";
			ProjectItem item = project.ProjectItems.FindProjectItem(name);
			string fileName = item != null ? item.get_FileNames(1) : Path.Combine(GetProjectDirectory(project), name);
			if (!File.Exists(fileName))
			{
				File.WriteAllText(fileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n</configuration>");
				if (item == null)
					project.ProjectItems.AddFromFileSafely(fileName);
			}
			return new ConfigurationFile(fileName);
		}

		/// <summary>
		/// Writes a JSON file into the project folder and adds it to the project. An existing file
		/// keeps its settings: the new content's objects are merged into it, key by key.
		/// </summary>
		public static ProjectItem AddFileToProject(this Project project, string fileName, string content)
		{
			string path = Path.Combine(GetProjectDirectory(project), fileName);
			string text = content;
			if (File.Exists(path))
			{
				var serializer = new JavaScriptSerializer();
				var existing = serializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>();
				var added = serializer.Deserialize<Dictionary<string, object>>(content) ?? new Dictionary<string, object>();
				Merge(existing, added);
				text = serializer.Serialize(existing);
			}
			EdUtils.PrepareFileForWrite(path);
			File.WriteAllText(path, text);
			ProjectItem item = project.ProjectItems.FindProjectItem(fileName);
			return item ?? project.ProjectItems.AddFromFileSafely(path);
		}

		private static void Merge(Dictionary<string, object> target, Dictionary<string, object> source)
		{
			foreach (KeyValuePair<string, object> pair in source)
			{
				object existing;
				var existingObject = target.TryGetValue(pair.Key, out existing) ? existing as Dictionary<string, object> : null;
				var sourceObject = pair.Value as Dictionary<string, object>;
				if (existingObject != null && sourceObject != null)
					Merge(existingObject, sourceObject);
				else
					target[pair.Key] = pair.Value;
			}
		}

		/// <summary>
		/// The folder at a path like "Models\Generated" under the project, or null.
		/// </summary>
		public static ProjectItem FindProjectFolder(this Project project, string folderPath)
		{
			ProjectItems items = project.ProjectItems;
			ProjectItem folder = null;
			foreach (string part in folderPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (items == null)
					return null;
				folder = items.FindProjectItem(part);
				if (folder == null)
					return null;
				items = folder.ProjectItems;
			}
			return folder;
		}

		/// <summary>
		/// Creates the folders of a path like "Models\Generated" under the project; null when the
		/// project can't hold folders.
		/// </summary>
		public static ProjectItem AddProjectFolder(this Project project, string folderPath)
		{
			ProjectItems items = project.ProjectItems;
			ProjectItem folder = null;
			try
			{
				foreach (string part in folderPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
				{
					folder = items.FindProjectItem(part) ?? items.AddFolder(part, FolderKind);
					items = folder.ProjectItems;
				}
			}
			catch (Exception)
			{
				return null;
			}
			return folder;
		}

		/// <summary>
		/// The project's model files, in all its folders.
		/// </summary>
		public static IEnumerable<ProjectItem> GetModelProjectItems(this Project project)
		{
			var result = new List<ProjectItem>();
			if (project.ProjectItems != null)
				CollectModelItems(project.ProjectItems, result);
			return result;
		}

		private static void CollectModelItems(ProjectItems items, List<ProjectItem> result)
		{
			foreach (ProjectItem item in items)
			{
				string name = item.Name ?? string.Empty;
				if (EdConfiguration.GetDescriptorByExtension(Path.GetExtension(name)) != null)
					result.Add(item);
				if (item.ProjectItems != null && item.Kind == FolderKind)
					CollectModelItems(item.ProjectItems, result);
			}
		}

		internal static string GetProjectDirectory(Project project)
		{
			string fullPath = GetStringProperty(project, "FullPath");
			if (!string.IsNullOrEmpty(fullPath))
				return Directory.Exists(fullPath) ? fullPath : Path.GetDirectoryName(fullPath);
			return Path.GetDirectoryName(project.FullName);
		}

		private static string GetStringProperty(Project project, string name)
		{
			try
			{
				if (project.Properties == null)
					return null;
				EnvDTE.Property property = project.Properties.Item(name);
				return property == null || property.Value == null ? null : property.Value.ToString();
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}
}
