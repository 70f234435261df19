/* The VsModelProjectManager members the editor factories, the sync service and the scaffolding
   command call: which IDE hierarchy and project item an open model belongs to. */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using EnvDTE;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using global::EntityDeveloper.Project;

	internal sealed partial class VsModelProjectManager
	{
		/// <summary>
		/// Binds an open model to the hierarchy of the project it was opened from, once.
		/// </summary>
		internal void AssignFile(ModelProject modelProject, IVsHierarchy vsHierarchy)
		{
			if (vsHierarchy != null && !_modelProjectVsHierarchies.ContainsKey(modelProject))
				AddModelProject(modelProject, vsHierarchy);
		}

		/// <summary>
		/// Binds an open model to its project item, once, and (outside web sites) sets the item's
		/// custom tool from the model's extension. When the model has no hierarchy yet, the item's
		/// project's hierarchy is taken.
		/// </summary>
		internal void AssignFile(ModelProject modelProject, ProjectItem projectItem, bool isWebItem)
		{
			if (projectItem == null)
				return;
			if (!_modelProjectVsHierarchies.ContainsKey(modelProject))
				AssignFile(modelProject, GetHierarchy(projectItem.ContainingProject));
			if (!_modelProjectProjectItems.ContainsKey(modelProject))
				AddProjectItem(modelProject, projectItem, !isWebItem);
		}

		/// <summary>
		/// The hierarchy an open model belongs to; throws when it was never assigned.
		/// </summary>
		internal IVsHierarchy GetProjectHierarchy(ModelProject modelProject)
		{
			return GetVsHierarchy(modelProject);
		}

		internal IVsHierarchy GetHierarchy(ProjectManager project)
		{
			return GetVsHierarchy((ModelProject)project);
		}

		/// <summary>
		/// The hierarchy an open model belongs to, or null.
		/// </summary>
		internal IVsHierarchy FindHierarchy(ModelProject modelProject)
		{
			IVsHierarchy hierarchy;
			return _modelProjectVsHierarchies.TryGetValue(modelProject, out hierarchy) ? hierarchy : null;
		}

		internal VsCodeGenerationService GetCodeGenerationService(ModelProject modelProject)
		{
			return CodeGenerationService(modelProject);
		}

		/// <summary>
		/// The project's hierarchy from the solution service, or null without one.
		/// </summary>
		private static IVsHierarchy GetHierarchy(Project project)
		{
			IServiceProvider provider = EntityDeveloperPackage.DefaultServiceProvider;
			var solution = provider == null ? null : provider.GetService(typeof(SVsSolution)) as IVsSolution;
			IVsHierarchy hierarchy;
			if (solution == null || project == null || solution.GetProjectOfUniqueName(project.UniqueName, out hierarchy) != VSConstants.S_OK)
				return null;
			return hierarchy;
		}
	}
}
