/* The package's GUIDs: the package, its command set and the command UI contexts of the designer's
   documents and tool windows. The command table (EntityDeveloper.vsct) uses the same values. */
namespace Devart.EntityDeveloper.Vs
{
	using System;

	internal static class Guids
	{
		public const string PackageString = "154C1C63-3757-41DE-AD17-4FC1C4E0050E";
		public const string CmdSetString = "E9D0FEA7-04E4-470E-AA22-8E817A52E1CD";

		public static readonly Guid Package = new Guid(PackageString);

		/// <summary>
		/// The command set of every command, menu and toolbar of the package.
		/// </summary>
		public static readonly Guid guidEd_VsCmdSet = new Guid(CmdSetString);

		/// <summary>
		/// Command UI context active while a diagram document has the focus.
		/// </summary>
		public static readonly Guid EdDocumentUI = new Guid("EB048197-B3C8-4EBC-BA34-3128BBA13DA3");

		/// <summary>
		/// Command UI context active while another designer document (template, query) has the
		/// focus.
		/// </summary>
		public static readonly Guid OtherDocUI = new Guid("C45F84DC-DD1E-4A9B-8609-048FBB652DD4");

		public static readonly Guid ModelExplorer = new Guid("C3BA49F7-D9ED-4790-A379-E5421D4ADD07");

		public static readonly Guid DatabaseExplorer = new Guid("6AA8AF53-E8D8-4BB4-96B1-03C59D928348");

		public static readonly Guid DiagramOverview = new Guid("DA38E2DE-66D5-4C72-9BC2-6A342A3749BB");
	}
}
