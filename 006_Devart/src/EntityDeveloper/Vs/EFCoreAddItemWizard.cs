/*
 * Sets up a new EF Core model from the first active project in the solution, after the base wizard
 * has applied its own settings. It copies the project's default namespace and target framework and
 * picks an EF Core version from that framework. Any exception while reading the project is
 * swallowed, so the model keeps whatever was set before the failure. Both wizard hooks are empty.
 */
using System.Windows.Forms;
using EntityDeveloper;
using EntityDeveloper.Common;
using EntityDeveloper.EntityFrameworkCore;
using EnvDTE;

namespace Devart.EntityDeveloper.Vs
{
    class EFCoreAddItemWizard : AddItemWizard
    {
        protected override ModelDescriptor GetModelDescriptor()
        {
            return EdConfiguration.GetEFCoreDescriptor();
        }

        protected override void SetModelSettings(ContextModel model, DTE dte)
        {
            base.SetModelSettings(model, dte);

            EntityContextModel eModel = (EntityContextModel)model;
            var activeSolutionProjects = (System.Array)dte.ActiveSolutionProjects;
            Project project = null;
            // With no active project the model keeps only the base settings; when several projects
            // are selected, only the first is read.
            if (activeSolutionProjects.Length > 0)
            {
                // This is declared outside the try block so that a namespace read before a later
                // failure is still applied below.
                string defaultNamespace = string.Empty;
                try
                {
                    project = (Project)activeSolutionProjects.GetValue(0);
                    defaultNamespace = project.Properties.Item("DefaultNamespace").Value as string;
                    eModel.Settings.TargetFramework = project.GetTargetFramework();
                    // Core21 is the starting value and stays for any target the chain below does
                    // not match, including every target for which IsDotNet is true.
                    eModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core21;

                    if (!model.Settings.TargetFramework.IsDotNet())
                    {
                        ((EntityFrameworkCoreModelSettings)eModel.Settings).ConnectionStringInAppConfig = false;

                        if (model.Settings.TargetFramework.IsNetCore())
                        {
                            // These tests rely on TargetFramework values being ordered and run
                            // from highest to lowest, so the first match wins. For example, a
                            // target at or above Net50 but below Net60 gets Core50. The three
                            // oldest versions match only when the target equals them exactly.
                            if (model.Settings.TargetFramework >= TargetFramework.Net60)
                                eModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core60;
                            else if (model.Settings.TargetFramework >= TargetFramework.Net50)
                                eModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core50;
                            else if (model.Settings.TargetFramework >= TargetFramework.NetCore30)
                                eModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core30;
                            else if (model.Settings.TargetFramework == TargetFramework.NetCore21)
                                eModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core21;
                            else if (model.Settings.TargetFramework == TargetFramework.NetCore20)
                                eModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core20;
                            else if (model.Settings.TargetFramework == TargetFramework.NetCore11)
                                eModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core11;
                        }
                    }
                }
                catch
                { }

                // The namespace is passed through NamesValidator so that it can be used as an
                // identifier.
                if (!string.IsNullOrEmpty(defaultNamespace))
                    eModel.DefaultNamespace = NamesValidator.GetValidIdentifier(defaultNamespace);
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
