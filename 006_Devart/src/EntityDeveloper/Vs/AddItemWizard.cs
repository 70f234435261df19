/* Base of the package's Add New Item wizards: Visual Studio's template wizard that makes the new
   model, takes its settings from the project it is added to and writes it into the new item. */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using EnvDTE;
	using Microsoft.VisualStudio.TemplateWizard;
	using global::EntityDeveloper;

	internal abstract class AddItemWizard : Microsoft.VisualStudio.TemplateWizard.IWizard
	{
		private DTE dte;
		private Dictionary<string, string> replacements;
		private ModelDescriptor descriptor;
		private ContextModel model;

		/// <summary>
		/// The model made by the last run, or null before a run.
		/// </summary>
		internal ContextModel Model
		{
			get { return model; }
		}

		protected abstract ModelDescriptor GetModelDescriptor();

		/// <summary>
		/// Names the model after the new item ("$safeitemname$"); the derived wizards then take
		/// their settings from the project.
		/// </summary>
		protected virtual void SetModelSettings(ContextModel contextModel, DTE dte)
		{
			string name;
			if (replacements != null && replacements.TryGetValue("$safeitemname$", out name) && !string.IsNullOrEmpty(name))
				contextModel.Name = name;
		}

		protected virtual void UpdateWizardStarting(global::EntityDeveloper.IWizard wizard)
		{
		}

		protected virtual void UpdateWizardStarting(Wizard wizard)
		{
		}

		protected virtual void UpdateWizardStarting(DocumentsReplacementWizard wizard)
		{
		}

		protected virtual void UpdateWizardFinished(global::EntityDeveloper.IWizard wizard)
		{
		}

		protected virtual void UpdateWizardFinished(Wizard wizard)
		{
		}

		protected virtual void UpdateWizardFinished(DocumentsReplacementWizard wizard)
		{
		}

		/// <summary>
		/// The first project selected in Solution Explorer, or null when none is selected or it is
		/// not loaded.
		/// </summary>
		protected Project GetActiveProject()
		{
			var projects = dte.ActiveSolutionProjects as Array;
			if (projects == null || projects.Length == 0)
				return null;
			var project = projects.GetValue(0) as Project;
			return project != null && project.Object != null ? project : null;
		}

		#region IWizard Members

		/// <summary>
		/// Makes the model, applies the project's settings and runs the designer's new-model wizard;
		/// a wizard the user leaves cancels the item.
		/// </summary>
		public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
		{
			dte = (DTE)automationObject;
			replacements = replacementsDictionary;
			descriptor = GetModelDescriptor();
			model = descriptor.CreateModel();

			SetModelSettings(model, dte);

			var wizard = new DocumentsReplacementWizard(model);
			UpdateWizardStarting((global::EntityDeveloper.IWizard)wizard);
			UpdateWizardStarting((Wizard)wizard);
			UpdateWizardStarting(wizard);
			if (!wizard.Run())
				throw new WizardCancelledException();
			UpdateWizardFinished((global::EntityDeveloper.IWizard)wizard);
			UpdateWizardFinished((Wizard)wizard);
			UpdateWizardFinished(wizard);
		}

		/// <summary>
		/// Writes the model into the new item's file and sets the item's custom tool, so the code is
		/// generated on the next save.
		/// </summary>
		public void ProjectItemFinishedGenerating(ProjectItem projectItem)
		{
			if (model == null)
				return;
			string fileName = projectItem.get_FileNames(1);
			model.FullFileName = fileName;
			EdModelManager.SaveToFile(model, fileName);
			try
			{
				projectItem.SetPropertyValue("CustomTool", descriptor.CustomTool);
			}
			catch (ArgumentException)
			{
			}
		}

		public void ProjectFinishedGenerating(Project project)
		{
		}

		public bool ShouldAddProjectItem(string filePath)
		{
			return true;
		}

		public void BeforeOpeningFile(ProjectItem projectItem)
		{
		}

		public void RunFinished()
		{
		}

		#endregion
	}
}
