/* EnvDTE solution helpers the package calls: the startup project, a project by name and the
   project item of a generated file. */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using EnvDTE;
	using global::EntityDeveloper.TemplateEngine;

	internal static class SolutionExtensions
	{
		private const string SolutionFolderKind = "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}";

		/// <summary>
		/// The solution's startup project, or null when none is set.
		/// </summary>
		public static Project FindStartupProject(this Solution solution)
		{
			if (solution.SolutionBuild == null)
				return null;
			var startupProjects = solution.SolutionBuild.StartupProjects as Array;
			if (startupProjects == null || startupProjects.Length == 0)
				return null;
			string uniqueName = startupProjects.GetValue(0) as string;
			foreach (Project project in GetProjects(solution))
			{
				if (string.Equals(project.UniqueName, uniqueName, StringComparison.OrdinalIgnoreCase))
					return project;
			}
			return null;
		}

		/// <summary>
		/// The project with this name (case ignored), also in solution folders, or null.
		/// </summary>
		public static Project FindProject(this Solution solution, string name)
		{
			foreach (Project project in GetProjects(solution))
			{
				if (string.Equals(project.Name, name, StringComparison.OrdinalIgnoreCase))
					return project;
			}
			return null;
		}

		/// <summary>
		/// The item of a file generated from the model: in the project and folder it names, or else
		/// under the model item or beside it. Null when there is none.
		/// </summary>
		public static ProjectItem FindProjectItem(this Solution solution, ProjectItem modelProjectItem, GeneratedFile file)
		{
			ProjectItems items;
			Project project = string.IsNullOrEmpty(file.OutputInfo.Project) ? modelProjectItem.ContainingProject : solution.FindProject(file.OutputInfo.Project);
			if (project == null)
				return null;
			if (!string.IsNullOrEmpty(file.OutputInfo.ProjectFolder))
			{
				ProjectItem folder = project.FindProjectFolder(file.OutputInfo.ProjectFolder);
				items = folder != null ? folder.ProjectItems : null;
			}
			else if (string.IsNullOrEmpty(file.OutputInfo.Project))
			{
				ProjectItem nested = modelProjectItem.ProjectItems.FindProjectItem(file.FileName);
				if (nested != null)
					return nested;
				object parent = modelProjectItem.GetParent();
				items = parent is ProjectItem ? ((ProjectItem)parent).ProjectItems : project.ProjectItems;
			}
			else
				items = project.ProjectItems;
			return items.FindProjectItem(Path.GetFileName(file.FileName));
		}

		private static IEnumerable<Project> GetProjects(Solution solution)
		{
			var result = new List<Project>();
			foreach (Project project in solution.Projects)
				AddProject(project, result);
			return result;
		}

		private static void AddProject(Project project, List<Project> result)
		{
			if (project == null)
				return;
			if (project.Kind == SolutionFolderKind)
			{
				if (project.ProjectItems != null)
				{
					foreach (ProjectItem item in project.ProjectItems)
						AddProject(item.SubProject, result);
				}
			}
			else
				result.Add(project);
		}
	}
}
