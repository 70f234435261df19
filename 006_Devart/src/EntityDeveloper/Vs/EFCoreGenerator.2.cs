/*
 * Exposes to COM a generator that gives the base EntityDeveloperCodeGenerator its tool name and
 * builds an EFCoreVsCodeGenerationService on each factory call.
 */
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
    [Guid("82B39F28-D331-406B-A997-E6795B00E0FF")]
    [ComVisible(true)]
    internal class EFCoreGenerator : EntityDeveloperCodeGenerator
    {
        protected override string ToolName
        {
            get { return CustomToolName; }
        }

        /// <summary>
        /// Passes all three arguments through unchanged, making a new service on every call.
        /// </summary>
        protected override VsCodeGenerationService CreateCodeGenerationService(EnvDTE.ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
        {
            return new EFCoreVsCodeGenerationService(projectItem, model, fileChangesSuspender);
        }
    }
}
