/*
 * Exposes the open solution, read through the EnvDTE automation object, to the template engine.
 * GetSolution builds a tree of solution-level nodes, projects and project folders, shows it in a
 * picker dialog, and writes the chosen project and folder into an OutputInfo. The other members
 * answer questions about the active project: its directory, its configuration file and which .NET
 * Core kind it is. They also map assembly names to file paths using that project's reference
 * settings. Every call queries _dte afresh, so the only shared state is _dte and a per-thread
 * re-entry counter.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using EntityDeveloper;
using EntityDeveloper.Dialogs;
using EntityDeveloper.TemplateEngine;
using EntityDeveloper.Common;
using EnvDTE;
using Devart.Common.Vs;

namespace Devart.EntityDeveloper.Vs
{
	public class SolutionStructureProvider: ISolutionStructureProvider
	{
		private DTE _dte;

		public SolutionStructureProvider(DTE dte)
		{
			_dte = dte;
		}

		/// <summary>
		/// Returns false whether or not the user confirms, so the result travels only through
		/// outputInfo. outputInfo stays unchanged on cancel or when the chosen node is neither a
		/// project nor a folder.
		/// </summary>
		public bool GetSolution(OutputInfo outputInfo)
		{
			var root = new OutputProjectItem()
			{
				Name = Path.GetFileNameWithoutExtension(_dte.Solution.FullName)
			};

			FillProjects(_dte.Solution.Projects, root);

			SelectProjectFolderForm selectItemForm = new SelectProjectFolderForm();
			selectItemForm.RootItem = root;

			if (selectItemForm.ShowDialog() == DialogResult.OK)
			{
				OutputProjectItem item = selectItemForm.SelectedItem;
				switch (item.Type)
				{
					case OutputProjectItemType.Project:
						outputInfo.Project = item.Name;
						outputInfo.ProjectFolder = string.Empty;
						break;
					// Walks up through folder parents to build a backslash-joined path. A folder
					// "Dto" inside "Models" inside project "App" gives ProjectFolder "Models\Dto"
					// and Project "App". If the top folder's parent is not a project, Project
					// stays empty.
					case OutputProjectItemType.Folder:
						outputInfo.Project = string.Empty;
						StringBuilder sb = new StringBuilder(item.Name);
						while (item.Parent != null && item.Parent.Type == OutputProjectItemType.Folder)
						{
							sb.Insert(0, string.Format("{0}\\", item.Parent.Name));
							item = item.Parent;
						}
						outputInfo.ProjectFolder = sb.ToString();
						if (item.Parent != null && item.Parent.Type == OutputProjectItemType.Project)
							outputInfo.Project = item.Parent.Name;
						break;
				}
			}
			selectItemForm.Dispose();
			return false;
		}

		public void FillProjects(Projects projects, OutputProjectItem parentProjectItem)
		{
			foreach (Project project in projects)
			{
				FillProject(project, parentProjectItem);
            }
		}

		/// <summary>
		/// Each node is added to its parent only after its children are filled. Projects of the
		/// Kind checked below become Solution nodes that contribute nested subprojects but no
		/// folders.
		/// </summary>
		public void FillProject(Project project, OutputProjectItem parentProjectItem)
		{
			OutputProjectItem item = new OutputProjectItem();
			item.Name = project.Name;
			item.Parent = parentProjectItem;

			// Subproject
			if (project.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
			{
				item.Type = OutputProjectItemType.Solution;

				if (project.ProjectItems != null)
				{
					foreach (ProjectItem subitem in project.ProjectItems)
					{
						if (subitem.SubProject != null)
							FillProject(subitem.SubProject, item);
					}
				}
			}
			else
			{
				item.Type = OutputProjectItemType.Project;

				if (project.ProjectItems != null)
					FillFolders(project.ProjectItems, item);
			}

			parentProjectItem.SubItems.Add(item);
		}

		public void FillFolders(ProjectItems projectItems, OutputProjectItem parentProjectItem)
		{
			foreach (ProjectItem projectItem in projectItems)
			{
				// Only items of this Kind become Folder nodes and are recursed into; all other
				// items and anything beneath them are skipped.
				if (projectItem.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
				{
					OutputProjectItem item = new OutputProjectItem();
					item.Name = projectItem.Name;
					item.Type = OutputProjectItemType.Folder;
					item.Parent = parentProjectItem;

					if (projectItem.ProjectItems != null)
						FillFolders(projectItem.ProjectItems, item);
					parentProjectItem.SubItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Holds the current thread's depth of nested ResolveReferencedAssembly calls, so
		/// concurrent threads do not affect each other's limit.
		/// </summary>
		[global::System.ThreadStatic]
		private static int solutionStructureAssyResolveCount;

		/// <summary>
		/// Loading an assembly can trigger this resolver again. The first call runs at depth 1 and
		/// a nested one at depth 2; a third nested call reaches 3, exceeds 2 and returns null at
		/// once. Any exception yields null, and the finally block restores the depth.
		/// </summary>
		public Assembly ResolveReferencedAssembly(string assemblyName)
		{
			solutionStructureAssyResolveCount++;
			try
			{
				if (solutionStructureAssyResolveCount > 2)
					return null;

				string path = GetReferencedAssemblyPath(assemblyName);

				if (!string.IsNullOrEmpty(path))
				{
					Assembly assembly = Assembly.LoadFrom(path);
					if (assembly != null)
						return assembly;
				}
			}
			catch
			{
			}
			finally
			{
				solutionStructureAssyResolveCount--;
			}

			return null;
		}

		/// <summary>
		/// Tries three matches in order, all ignoring case: Name against the whole string, then
		/// FullName, then Name against the text before the first comma. It returns the matching
		/// entry's Location, or null.
		/// </summary>
		public string GetReferencedAssemblyPath(string assemblyName)
		{
			if (string.IsNullOrEmpty(assemblyName))
				return null;

			l[] assemblies = GetAssemblies();
			if (assemblies == null)
				return null;

			l assembly = assemblies.FirstOrDefault((l a) => string.Equals(a.Name, assemblyName, StringComparison.InvariantCultureIgnoreCase));
			if (assembly == null)
			{
				assembly = assemblies.FirstOrDefault((l a) => string.Equals(a.FullName, assemblyName, StringComparison.InvariantCultureIgnoreCase));
				if (assembly == null)
				{
					int commaPos = assemblyName.IndexOf(",");
					if (commaPos > 0)
					{
						string shortAssemblyName = assemblyName.Substring(0, commaPos);
						assembly = assemblies.FirstOrDefault((l a) => string.Equals(a.Name, shortAssemblyName, StringComparison.InvariantCultureIgnoreCase));
					}
				}
			}
			if (assembly != null)
				return assembly.Location;

			return null;
		}

		/// <summary>
		/// Returns an empty array rather than null when there is no usable active project or
		/// settings.
		/// </summary>
		public string[] GetReferencedAssemblyPaths()
		{
			var nativeAssemblies = GetAssemblies();
			if (nativeAssemblies == null)
				return new string[0];
			return nativeAssemblies.Select((l a) => a.Location).ToArray();
		}

        /// <summary>
        /// Returns null when there is no active project, when HasNullableTypes is true, or when no
        /// reference settings exist. Callers treat null as nothing known.
        /// </summary>
        private l[] GetAssemblies()
		{
			var project = GetActiveProject();
            if (project == null)
                return null;

			if (project.HasNullableTypes())
				return null;

			var settings = project.ProjectReferencesSettings();
            if (settings == null)
                return null;

			var references = settings.GetNetFxAssemblies();
			return references;
        }

		/// <summary>
		/// First looks for any project whose model items include this file, comparing the first
		/// file name without regard to case, and returns that project's FullPath directory.
		/// Otherwise it uses the active project, or returns "" when there is none.
		/// </summary>
		public string GetModelProjectDirectory(string fullModelFileName)
		{
			foreach (Project project in _dte.Solution.Projects)
            {
                if (project.Object == null)
                    continue;
                if (project.HasNullableTypes())
                    continue;

				foreach (ProjectItem projectItem in project.GetModelProjectItems())
					if (String.Compare(projectItem.FileNames[0], fullModelFileName, true) == 0)
                    {
                        return Path.GetDirectoryName(project.Properties.Item("FullPath").Value as string);
					}
            }

			Project activeProject = GetActiveProject();
            if (activeProject != null && !activeProject.HasNullableTypes())
		        return Path.GetDirectoryName(activeProject.Properties.Item("FullPath").Value as string);
			else
				return "";
		}

		/// <summary>
		/// Returns null for projects where IsCoreCLR is true, as well as when there is no usable
		/// active project or no settings.
		/// </summary>
		public string GetConfigurationFile()
		{
			Project activeProject = GetActiveProject();
			if (activeProject == null || activeProject.HasNullableTypes() || activeProject.IsCoreCLR())
                return null;

			var settings = activeProject.ProjectReferencesSettings();
			// settings is null-checked here, as in GetAssemblies.
			if (settings == null)
				return null;
			return settings.ConfigurationFile();
		}

		public bool IsNetCoreProject()
		{
			var activeProject = GetActiveProject();
			return activeProject != null && activeProject.IsCoreCLR();
		}

		/// <summary>
		/// Together with IsNetCoreSdkBasedProject, splits IsCoreCLR projects into two disjoint
		/// groups by the SDK check; both return false when there is no active project.
		/// </summary>
		public bool IsNetCoreOldProjectJsonProject()
		{
			var activeProject = GetActiveProject();
			return activeProject != null && activeProject.IsCoreCLR() && !activeProject.IsNetCoreSdkBasedProject();
		}

		public bool IsNetCoreSdkBasedProject()
		{
			var activeProject = GetActiveProject();
			return activeProject != null && activeProject.IsCoreCLR() && activeProject.IsNetCoreSdkBasedProject();
		}

		/// <summary>
		/// ActiveSolutionProjects is cast to object[] and only its first entry is used. An entry
		/// whose Object is null counts as no active project.
		/// </summary>
		private Project GetActiveProject()
		{
			object[] activeProjects = (object[])_dte.ActiveSolutionProjects;
			if (activeProjects.Length == 0)
				return null;

			var activeProject = (Project)activeProjects[0];
			if (activeProject.Object == null)
				return null;

			return activeProject;
		}

		/// <summary>
		/// Always returns false without consulting the solution.
		/// </summary>
		public bool IsNullableReferenceTypes()
		{
			return false;
		}
	}
}
