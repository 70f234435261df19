/*
 * Helpers for the Visual Studio side: an argument null check, opening a file in one specific
 * editor through the shell's open-document service and showing its window, and clearing a file's
 * read-only attribute by passing the call on to ModelUtils.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;

using EnvDTE;
using EntityDeveloper;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell;

#endregion Using Directives

namespace Devart.EntityDeveloper.Vs
{
	internal static partial class EdUtils
	{
		public static void CheckArgumentNull(object argument, string argumentName)
		{
			if (argument == null)
				throw new ArgumentNullException(argumentName);
		}

		/// <summary>
		/// Calls ValidateLaysense first. It then asks the shell to open the file in the editor with
		/// the fixed GUID, using the "New" physical view and the primary logical view, and shows
		/// the frame only if one came back. Throws ArgumentNullException if the provider yields no
		/// IVsUIShellOpenDocument.
		/// </summary>
		public static void CreateVsDocument(string fileName, IServiceProvider serviceProvider)
		{
			((ILaysenseInfo)EdProductInfo.Instance).ValidateLaysense(10);
			IVsUIShellOpenDocument shellOpenDocument =
				(IVsUIShellOpenDocument)serviceProvider.GetService(typeof(IVsUIShellOpenDocument));
			// The error is reported under the service's name rather than under a parameter of this
			// method.
			EdUtils.CheckArgumentNull(shellOpenDocument, "shellOpenDocument");

			string mkDocument = fileName;
			string physicalView = "New";
			Guid guidEditorType = new Guid("D1C89D2C-11E3-450e-89A0-52F033B04DAC");
			Guid logicalView = VSConstants.LOGVIEWID_Primary;

			Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP;
           	IVsUIHierarchy ppHierarchy;
           	uint pitemid;
			IVsWindowFrame ppFrame;
			shellOpenDocument.OpenDocumentViaProjectWithSpecific(
				mkDocument,
				unchecked((uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_DoOpen),
				ref guidEditorType,
				physicalView,
				ref logicalView,
				out ppSP,
				out ppHierarchy,
				out pitemid,
				out ppFrame
				);

			if (ppFrame != null)
				ppFrame.Show();
		}

		internal static void CleanReadOnlyAttribute(string fileName)
		{
			ModelUtils.CleanReadOnlyAttribute(fileName);
		}
	}
}
