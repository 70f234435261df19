/*
 * Exposes to COM a generator that gives the base EntityDeveloperCodeGenerator its tool name and a
 * factory for DataAccessVsCodeGenerationService objects.
 */
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	/// <summary>
	/// Editing this Guid changes the COM class identifier under which the generator is exposed.
	/// </summary>
	[Guid("AC78D3DA-C76D-4A3D-8420-4731D45BD3EA")]
    [ComVisible(true)]
    internal class DataAccessGenerator : EntityDeveloperCodeGenerator
	{
		protected override string ToolName
		{
            get { return CustomToolName; }
		}

        protected override VsCodeGenerationService CreateCodeGenerationService(EnvDTE.ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
        {
            return new DataAccessVsCodeGenerationService(projectItem, model, fileChangesSuspender);
        }
    }
}
