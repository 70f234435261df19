/*
 * Gives access to a project's references, its configuration, a string value and item lookups.
 */
namespace Devart.Common.Vs
{
	using EnvDTE;

	internal interface IProjectContext
	{
		IReferenceCollection GetReferences();
		f GetItem(ProjectItem projectItem);
		string GetValue();
		System.Configuration.Configuration GetConfiguration();
	}
}
