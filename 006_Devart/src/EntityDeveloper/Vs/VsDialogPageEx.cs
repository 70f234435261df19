/*
 * Base dialog page that builds its control from the subclass's FormattingGroup attribute: the
 * constructor loads the module by ModuleId, casts it to an option provider and creates the page by
 * PageId. Leaving the page validates the control first.
 */
using System;
using System.ComponentModel;
using Devart.Shell.Controls;

namespace Devart.EntityDeveloper.Vs
{
	public class VsDialogPageEx : Devart.Shell.VsDialogPage
	{
		public VsDialogPageEx() 
		{
			Type t = GetType();
			// Only the first attribute is used; without one, no control is assigned here.
			object[] attributes = t.GetCustomAttributes(typeof(FormattingGroupAttribute), true);
			if (attributes.Length > 0)
			{
				FormattingGroupAttribute formattingGroup = (FormattingGroupAttribute)attributes[0];
				var provider = (Shell.IOptionProvider)Shell.ServiceManager.Modules.LoadModule(new Guid(formattingGroup.ModuleId));
				control = (Devart.Shell.Controls.BaseOptionsControl)provider.CreateOptionPage(formattingGroup.PageId);
			}
		}
		protected override void OnDeactivate(CancelEventArgs e)
		{
			try
			{
				((Devart.Shell.Controls.BaseOptionsControl)control).ValidateControls();
			}
			catch (Exception ex)
			{
				Shell.ServiceManager.Messages.ShowError(Shell.ServiceManager.Windows.DialogOwner, ex);
				// Cancelling the deactivation keeps the page open after a validation error.
				e.Cancel = true;
			}
		}
	}
}
