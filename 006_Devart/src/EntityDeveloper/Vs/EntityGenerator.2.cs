/*
 * Exposes to COM a generator that supplies the base EntityDeveloperCodeGenerator with a tool name,
 * an EntityVsCodeGenerationService factory and its own build action name.
 */
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
    [Guid("7CB84071-17FA-4d57-B37C-E404864849D2")]
    [ComVisible(true)]
    internal class EntityGenerator : EntityDeveloperCodeGenerator
    {
        protected override string ToolName
        {
            get { return CustomToolName; }
        }

        protected override VsCodeGenerationService CreateCodeGenerationService(
            EnvDTE.ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
        {
            return new EntityVsCodeGenerationService(projectItem, model, fileChangesSuspender);
        }

        /// <summary>
        /// Returns the constant "DevartEntityDeploy" whatever the project item or model is.
        /// </summary>
        protected override string BuildActionName
        {
            get { return "DevartEntityDeploy"; }
        }
    }
}
