/*
 * Options page identified by Guid; VsDialogPageEx asks the attribute's module for the matching
 * option page.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("5AD39561-7CC2-43A3-9487-C1BBE0815C3E")]
	[FormattingGroup("SalesforceOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsSalesforceOptionsPage : VsDialogPageEx { }
}
