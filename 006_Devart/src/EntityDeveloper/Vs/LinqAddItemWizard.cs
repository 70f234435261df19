/*
 * Copies the first active project's target framework into a new LINQ model after the base wizard
 * settings, and turns off the app config connection string when IsDotNet is false. Unlike the EF
 * Core wizard, errors while reading the project are not caught, and both wizard hooks are empty.
 */
using System.Windows.Forms;
using EntityDeveloper;
using EntityDeveloper.Common;
using EnvDTE;

namespace Devart.EntityDeveloper.Vs
{
    class LinqAddItemWizard : AddItemWizard
    {
        protected override ModelDescriptor GetModelDescriptor()
        {
            return EdConfiguration.GetLinqConnectDescriptor();
        }

        protected override void SetModelSettings(ContextModel model, DTE dte)
        {
            base.SetModelSettings(model, dte);

            var activeSolutionProjects = (System.Array)dte.ActiveSolutionProjects;

            Project project = null;
            if (activeSolutionProjects.Length > 0)
            {
                project = (Project)activeSolutionProjects.GetValue(0);
                model.Settings.TargetFramework = project.GetTargetFramework();

                if (!model.Settings.TargetFramework.IsDotNet())
                    model.Settings.ConnectionStringInAppConfig = false;
            }
        }

        protected override void UpdateWizardStarting(DocumentsReplacementWizard wizard)
        {
        }

        protected override void UpdateWizardFinished(DocumentsReplacementWizard wizard)
        {
        }
    }
}
