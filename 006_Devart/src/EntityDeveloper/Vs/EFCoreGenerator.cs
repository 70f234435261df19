/*
 * Creates the code generation service for EF Core models: the factory override hands the project
 * item, model and file-change suspender straight to the new service, and the fixed COM GUID is the
 * class identity that registration refers to.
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

	[Guid("82B39F28-D331-406B-A997-E6795B00E0FF"), ComVisible(true)]
	internal class EFCoreGenerator : EntityDeveloperCodeGenerator
	{
		protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
		{
			return new EFCoreVsCodeGenerationService(projectItem, model, fileChangesSuspender);
		}

		protected override string ToolName
		{
			get
			{
				return CustomToolName;
			}
		}
	}
}
