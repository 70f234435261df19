/*
 * Lists a project's reference names and infos, and adds references by name.
 */
namespace Devart.Common.Vs
{
	using EnvDTE;

	internal interface IReferenceCollection
	{
		string[] GetNames();
		void Add(string name);
		IReferenceInfo[] GetReferenceInfos();
	}
}
