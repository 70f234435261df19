/*
 * Options page identified by Guid; its content is the control the module creates for the page id.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("452C3932-9CAA-43EC-91D7-D120F3540E38")]
	[FormattingGroup("MailChimpOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsMailChimpOptionsPage : VsDialogPageEx { }
}
