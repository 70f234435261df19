/*
 * Empty options page whose attribute supplies the page id the base constructor passes to the
 * module.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("C9FD57D4-43DD-462F-AA1D-861182873B34")]
	[FormattingGroup("ZohoOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsZohoOptionsPage : VsDialogPageEx { }
}
