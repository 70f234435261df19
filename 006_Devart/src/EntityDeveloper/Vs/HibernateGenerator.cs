/*
 * Creates the code generation service for NHibernate models: the factory override forwards the
 * project item, model and file-change suspender unchanged, and the fixed COM GUID gives the class
 * the identity its registration refers to.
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

	[Guid("8AECA7B8-1F52-43ad-92C1-94E060255388"), ComVisible(true)]
	internal class HibernateGenerator : EntityDeveloperCodeGenerator
	{
		protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
		{
			return new HibernateVsCodeGenerationService(projectItem, model, fileChangesSuspender);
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
