/*
 * Describes one project reference by its short name, full name and version.
 */
namespace Devart.Common.Vs
{
	using System;
	using System.Security.Policy;
	using EnvDTE;
	using Microsoft.VisualStudio.Shell;

	internal interface IReferenceInfo
	{
		string Name { get; }

		string FullName { get; }

		Version Version { get; }
	}
}
