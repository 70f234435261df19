/*
 * Add-item wizard for NHibernate models. After the base settings, it copies the first active
 * project's default namespace, made into a valid identifier, and its assembly name onto the model.
 */
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.NHibernate;

namespace Devart.EntityDeveloper.Vs
{
	internal class HibernateAddItemWizard : AddItemWizard
	{
		protected override ModelDescriptor GetModelDescriptor()
		{
			return EdConfiguration.GetHibernateDescriptor();
		}

		protected override void SetModelSettings(ContextModel model, DTE dte)
		{
			base.SetModelSettings(model, dte);

			Project project = null;
			var projects = (object[])dte.ActiveSolutionProjects;
			if (projects.Length > 0)
			{
				string defaultNamespace = string.Empty;
				string defaultAssembly = string.Empty;
				// Any failure while reading project properties is swallowed. Values read before
				// the failure are still applied, and empty or non-string values leave the model's
				// defaults in place.
				try
				{
					project = (Project)projects[0];
					defaultNamespace = project.Properties.Item("DefaultNamespace").Value as string;
					defaultAssembly = project.Properties.Item("AssemblyName").Value as string;
				}
				catch
				{
				}
				if (!string.IsNullOrEmpty(defaultNamespace))
					((HibernateContextModel)model).DefaultNamespace = NamesValidator.GetValidIdentifier(defaultNamespace);
				if (!string.IsNullOrEmpty(defaultAssembly))
					((HibernateContextModel)model).DefaultAssembly = defaultAssembly;		
			}
		}

		protected override void UpdateWizardStarting(IWizard wizard)
		{
		}

		protected override void UpdateWizardFinished(IWizard wizard)
		{
		}
	}
}
