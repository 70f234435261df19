/*
 * Options page with a fixed COM Guid; VsDialogPageEx creates its control from the attribute's page
 * and module ids.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell;
namespace Devart.EntityDeveloper.Vs
{
	[Guid("C0476411-37E2-49DC-AFC4-721955493058")]
	[FormattingGroup("BigcommerceOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsBigcommerceOptionsPage : VsDialogPageEx { }
}
