/* Stand-in of Visual Studio's template-wizard API (Microsoft.VisualStudio.TemplateWizard): the
   interface a template wizard implements and the kind of run it is called for. */
namespace Microsoft.VisualStudio.TemplateWizard
{
	using System.Collections.Generic;
	using EnvDTE;

	/// <summary>
	/// What the template is creating when the wizard runs.
	/// </summary>
	public enum WizardRunKind
	{
		AsNewItem = 1,
		AsNewProject = 2,
		AsMultiProject = 3
	}

	/// <summary>
	/// Called by the template engine around the creation of a project or item from a template.
	/// </summary>
	public interface IWizard
	{
		void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);
		void ProjectFinishedGenerating(Project project);
		void ProjectItemFinishedGenerating(ProjectItem projectItem);
		bool ShouldAddProjectItem(string filePath);
		void BeforeOpeningFile(ProjectItem projectItem);
		void RunFinished();
	}

	/// <summary>
	/// Thrown from RunStarted to cancel the template without an error message.
	/// </summary>
	public class WizardCancelledException : System.Exception
	{
		public WizardCancelledException() { }
		public WizardCancelledException(string message) : base(message) { }
	}
}
