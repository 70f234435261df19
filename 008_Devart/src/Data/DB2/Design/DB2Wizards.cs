/*
 * Entry points for the DB2 design tools: a launcher that opens the migration wizard, a license
 * information dialog filled with this provider's details, and a typed accessor for the design-time
 * string resources.
 */
using System;
using System.Data;
using System.ComponentModel.Design;
using EnvDTE;
using Devart.Common.Design;
using Devart.Data.DB2.Design;
using Devart.Data.DB2.Wizards;
using Devart.Common;

namespace Devart.Data.DB2.Design
{

	public class DB2MigrWizardLauncherService
	{
		/// <summary>
		/// Creates a new wizard for each call from the host application object and shows it for the
		/// given document.
		/// </summary>
		public static void ActivateMigrationWizard(object application, IDesignerHost designerHost, IIdeProject project, 
			string documentName)
		{
			DB2MigrationWizard wizard = new DB2MigrationWizard(application);
			wizard.ShowWizard(designerHost, project, documentName);
		}
	}


	internal class DB2ProviderRegistration : global::Devart.Common.Design.LicenseInformationDialog
	{
		public DB2ProviderRegistration()
		{
			ProviderType = typeof(global::Devart.Data.DB2.DB2Connection);
			ProductName = "dotConnect for DB2";
			ProviderName = "DB2";
			ConnectionPrefix = "DB2";
			// The version shown is that of the assembly containing DB2Connection.
			ProviderVersion = typeof(global::Devart.Data.DB2.DB2Connection).Assembly.GetName().Version.ToString();
			TitleLabel.Text = ProductName;
			global::Devart.Common.LicenseChecker license = global::Devart.Data.DB2.DB2License.GetLicense();
		}

		new public static void ShowLicenseInformation(EnvDTE._DTE dte)
		{
			DB2ProviderRegistration form = new DB2ProviderRegistration();
			((global::Devart.Common.Design.LicenseInformationDialog)form).ShowLicenseInformation(dte);
		}

		protected override string GetHelpUrl()
		{
			return "ms-help://Devart.Data.DB2/dcDB2/Licensing.html";
		}
	}

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Strings
	{
		internal Strings()
		{
		}

		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			// Created on first access and cached; resources are read from the assembly containing
			// Strings.
			get
			{
				if ((resourceMan == null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.Data.DB2.Design.Strings", typeof(Strings).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string REG_KEY
		{
			get
			{
				// With Culture left null, the lookup uses the current thread's UI culture.
				return ResourceManager.GetString("REG_KEY", resourceCulture);
			}
		}
	}
}
