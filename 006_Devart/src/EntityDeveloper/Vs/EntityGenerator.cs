/*
 * Creates the code generation service for Entity Framework models and, unlike the other
 * generators, also overrides BuildActionName to return
 * EntityDeveloperConstants.EntityBuildActionName. The project item, model and file-change
 * suspender pass through unchanged, and the fixed COM GUID must stay stable once registered.
 */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Runtime.InteropServices;

	using global::EntityDeveloper;

	using Microsoft.VisualStudio.OLE.Interop;

	using EnvDTE;

	using Microsoft.VisualStudio.Shell.Interop;

	using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

	[Guid("7CB84071-17FA-4d57-B37C-E404864849D2"), ComVisible(true)]
	internal class EntityGenerator : EntityDeveloperCodeGenerator
	{
		protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
		{
			return new EntityVsCodeGenerationService(projectItem, model, fileChangesSuspender);
		}

		protected override string ToolName
		{
			get
			{
				return CustomToolName;
			}
		}

		protected override string BuildActionName
		{
			get
			{
				return EntityDeveloperConstants.EntityBuildActionName;
			}
		}
    }
}
