/*
 * Creates the code generation service for Data Access models: the factory override passes the
 * project item, model and file-change suspender through unchanged, and the fixed COM GUID gives
 * the class a stable identity for registration, so it must not change once in use.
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

	[Guid("AC78D3DA-C76D-4A3D-8420-4731D45BD3EA"), ComVisible(true)]
	internal class DataAccessGenerator : EntityDeveloperCodeGenerator
	{
		protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
		{
			return new DataAccessVsCodeGenerationService(projectItem, model, fileChangesSuspender);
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
