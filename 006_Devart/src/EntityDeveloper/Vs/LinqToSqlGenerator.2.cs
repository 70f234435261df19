/*
 * Exposes to COM a generator that gives the base EntityDeveloperCodeGenerator a tool name and
 * creates LinqVsCodeGenerationService instances on request.
 */
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
    [Guid("B02161E9-1EE2-4d7c-8CF8-ACDE43708687")]
    [ComVisible(true)]
    internal class LinqToSqlGenerator : EntityDeveloperCodeGenerator
    {
        protected override string ToolName
        {
            get { return CustomToolName; }
        }

        /// <summary>
        /// The arguments reach the new service exactly as received, with no checks here.
        /// </summary>
        protected override VsCodeGenerationService CreateCodeGenerationService(EnvDTE.ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
        {
            return new LinqVsCodeGenerationService(projectItem, model, fileChangesSuspender);
        }
    }
}
