/*
 * Adds no members: VsDialogPageEx reads the FormattingGroup attribute and asks the named module
 * for the page.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("B2BADDF3-14E3-4E37-ABAF-CC9CC31AEA10")]
	[FormattingGroup("FirebirdOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsFirebirdOptionsPage : VsDialogPageEx { }
}
