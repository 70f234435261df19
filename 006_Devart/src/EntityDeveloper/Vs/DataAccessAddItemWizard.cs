/*
 * Add-item wizard for DataAccess models: it supplies the DataAccess model descriptor and, after
 * the base settings, takes the model's DefaultNamespace from the first active solution project,
 * passed through NamesValidator.GetValidIdentifier. Both wizard start and finish hooks do nothing.
 */
using System.Windows.Forms;
using VSLangProj;
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.DataAccess;

namespace Devart.EntityDeveloper.Vs
{
	internal class DataAccessAddItemWizard : AddItemWizard
	{
		protected override ModelDescriptor GetModelDescriptor()
		{
			return EdConfiguration.GetDataAccessDescriptor();
		}

		protected override void SetModelSettings(ContextModel model, EnvDTE.DTE dte)
		{
			base.SetModelSettings(model, dte);

			Project activeProject = null;
			// With no active project, the namespace set by the base class stays as it is.
			object[] activeSolutionProjects = (object[])dte.ActiveSolutionProjects;
			if (activeSolutionProjects.Length > 0)
			{
				string strProjectNamespace = string.Empty;
				// A failed cast or property lookup leaves the namespace empty, so it is not
				// changed.
				try
				{
					activeProject = (Project)activeSolutionProjects[0];
					strProjectNamespace = activeProject.Properties.Item("DefaultNamespace").Value as string;
				}
				catch
				{
				}

				// The cast requires the model created for this wizard to be a
				// DataAccessContextModel.
				if (!string.IsNullOrEmpty(strProjectNamespace))
					((DataAccessContextModel)model).DefaultNamespace = NamesValidator.GetValidIdentifier(strProjectNamespace);
			}
		}

		protected override void UpdateWizardStarting(Wizard wizard)
		{
		}

		protected override void UpdateWizardFinished(Wizard wizard)
		{
		}
	}
}
