/*
 * Exposes to COM a generator that hands the base EntityDeveloperCodeGenerator a tool name and a
 * factory producing HibernateVsCodeGenerationService instances.
 */
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
    [Guid("8AECA7B8-1F52-43ad-92C1-94E060255388")]
    [ComVisible(true)]
    internal class HibernateGenerator : EntityDeveloperCodeGenerator
    {
        /// <summary>
        /// Reports CustomToolName unchanged, as the other generators in this namespace do.
        /// </summary>
        protected override string ToolName
        {
            get { return CustomToolName; }
        }

        protected override VsCodeGenerationService CreateCodeGenerationService(EnvDTE.ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
        {
            return new HibernateVsCodeGenerationService(projectItem, model, fileChangesSuspender);
        }
    }
}
