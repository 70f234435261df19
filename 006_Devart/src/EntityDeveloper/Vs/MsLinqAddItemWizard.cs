/*
 * Add-item wizard that takes its model descriptor from EdConfiguration.GetMsLinqDescriptor. After
 * the base settings are applied, it targets Windows Phone 8.0 and drops the app config connection
 * string when the first active project says it is a Windows Phone application.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using EntityDeveloper;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;

#endregion Using Directives

namespace Devart.EntityDeveloper.Vs
{
	internal class MsLinqAddItemWizard : AddItemWizard
	{
	
		protected override ModelDescriptor GetModelDescriptor()
		{
			return EdConfiguration.GetMsLinqDescriptor();
		}

		protected override void SetModelSettings(ContextModel model, DTE dte)
		{
			base.SetModelSettings(model, dte);

			Project project = null;
			object[] activeProjects = (object[])dte.ActiveSolutionProjects;
			if (activeProjects.Length > 0)
			{
				project = (Project)activeProjects[0];
				
				try
				{
					// Reading this property throws on projects that lack it; the empty catch then
					// keeps the base settings.
					if (Convert.ToBoolean(project.Properties.Item("WindowsPhoneProject.IsWindowsPhoneApplication").Value))
					{
						model.Settings.TargetFramework = TargetFramework.WindowsPhone8_0;
						model.Settings.ConnectionStringInAppConfig = false;
					}
				}
				catch { }
			}
		}
	}
}
