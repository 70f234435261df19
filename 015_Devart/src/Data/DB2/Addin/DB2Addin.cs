/*
 * Connects the DB2 provider to the IDE add-in framework by overriding hooks of the shared
 * ProviderAddin base. GetProviderInfo builds a fresh descriptor on each call, holding display
 * names, the registry key, the menu caption and the component type names for the base to use.
 * ShowMigrationWizard and its error path also call GetProviderInfo, only to read ProductName for
 * message box captions. The migration wizard and the license dialog open through design-time
 * launcher services, which receive the object from GetApplication and, for the wizard, the current
 * designer host, project and language.
 */
using System;
using Devart.Common.Addin;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using Microsoft.VisualStudio.Shell;

namespace Devart.Data.DB2.Addin
{
    internal class DB2Addin : global::Devart.Common.Addin.ProviderAddin
    {
        public DB2Addin() : base(null)
        {
        }

        internal override global::Devart.Common.Addin.AddinProviderInfo GetProviderInfo()
        {
            global::Devart.Common.Addin.AddinProviderInfo info = new global::Devart.Common.Addin.AddinProviderInfo();
            info.ProviderName = "DB2";
            info.ConnectionPrefix = "DB2";
            info.Version = "4.1.10.0";
            info.ToolboxTab = "DB2 Data";
            info.ProductName = DB2Utils.ProductName;
            info.RegistryKey = "Software\\Devart\\dotConnect\\DB2";
            info.MenuCaption = "&DB2";
            info.DocumentationTitle = "dotConnect for DB2 Documentation";
            string product = DB2Utils.ProviderNamespace;
            // Each entry is an assembly-qualified name in the form "Type, Assembly". The first
            // nine entries resolve in the assembly named by ProviderNamespace; the web data source
            // and DataLink come from their own assemblies.
            info.ComponentTypeNames = new string[] {
                "Devart.Data.DB2.DB2Connection, " + product,
                "Devart.Data.DB2.DB2Command, " + product,
                "Devart.Data.DB2.DB2DataAdapter, " + product,
                "Devart.Data.DB2.DB2CommandBuilder, " + product,
                "Devart.Data.DB2.DB2Script, " + product,
                "Devart.Data.DB2.DB2DataTable," + product,
                "Devart.Data.DB2.DB2DataSet," + product,
                "Devart.Data.DB2.DB2Loader," + product,
                "Devart.Data.DB2.DB2Monitor," + product,
                "Devart.Data.DB2.Web.DB2DataSource, Devart.Data.DB2.Web",
                "Devart.Data.DataLink, Devart.Data"};
            info.FeedbackPage = DB2Utils.ProductFeedbackPage;

            return info;
        }

        internal override void ShowMigrationWizard()
        {
            try
            {
                IDesignerHost currentDesignerHost;
                global::Devart.Common.Design.IIdeProject currentProject;
                string currentLanguage;
                // Fills the designer host, project and language of the active project through out
                // parameters. A null project means there is nothing to run the wizard against, so
                // the code warns the user and stops.
                global::Devart.Common.Design.VsIdeProject.GetCurrentProject(
                    GetApplication(), out currentDesignerHost, out currentProject, out currentLanguage);
                if (currentProject == null)
                {
                    MessageBox.Show("Unable to start wizard. No project selected."
                        , GetProviderInfo().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                global::Devart.Data.DB2.Design.DB2MigrWizardLauncherService.ActivateMigrationWizard(
                    GetApplication(), currentDesignerHost, currentProject, currentLanguage);
            }
            catch (Exception ex)
            {
                // Any exception from the project lookup or from the wizard launch is shown as an
                // error box instead of propagating into the IDE.
                MessageBox.Show(ex.Message, GetProviderInfo().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected override Form CreateConfigForm()
        {
            return new AddinConfigForm();
        }

        protected override ToolboxItem CreateToolboxItem(Type provider, Type component)
        {
            // DataLink gets its own toolbox item type; every other component falls through to the
            // base factory.
            if (component == typeof(global::Devart.Data.DataLink))
                return new global::Devart.Common.Addin.DataLinkToolboxItem();
            return base.CreateToolboxItem(provider, component);
        }

        /// <summary>
        /// Together with IsMigrationEnabled, this fixes migration as always available for this
        /// provider: disabled is false and enabled is true.
        /// </summary>
        internal override bool IsMigrationDisabled()
        {
            return false;
        }

        internal override bool IsMigrationEnabled()
        {
            return true;
        }     

        internal override void ShowLicenseDialog()
        {
            global::Devart.Data.DB2.Design.DB2LicenseDialogLauncherService.ActivateLicenseDialog(GetApplication());
        }
    }
}
