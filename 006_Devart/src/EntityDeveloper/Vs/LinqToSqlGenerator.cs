/*
 * Creates the code generation service for LINQ to SQL models: the factory override forwards the
 * project item, model and file-change suspender unchanged, and the fixed COM GUID is the stable
 * class identity used for registration.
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

	[Guid("B02161E9-1EE2-4d7c-8CF8-ACDE43708687"), ComVisible(true)]
	internal class LinqToSqlGenerator : EntityDeveloperCodeGenerator
	{
		protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
		{
			return new LinqVsCodeGenerationService(projectItem, model, fileChangesSuspender);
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
