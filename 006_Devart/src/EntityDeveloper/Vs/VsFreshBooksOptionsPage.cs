/*
 * An options dialog page whose control the inherited constructor creates by the attribute's page
 * id.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell;
namespace Devart.EntityDeveloper.Vs
{
	[Guid("65C865A0-8E4D-421B-B8A7-D0B4CE6225F7")]
	[FormattingGroup("FreshBooksOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsFreshBooksOptionsPage : VsDialogPageEx { }
}
