/*
 * Binds a page id to an options page type; validation on leaving the page is inherited.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;
namespace Devart.EntityDeveloper.Vs
{
	[Guid("1B92CE0A-32FD-4636-90A4-58A751C755A4")]
	[FormattingGroup("MagentoOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsMagentoOptionsPage : VsDialogPageEx { }
}
