/*
 * Empty page subclass whose attributes alone decide which option control the base constructor
 * creates.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("7D8FCCAD-0CE7-49C9-ACFA-BCD1099A2EBB")]
	[FormattingGroup("DB2Options", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDB2OptionsPage : VsDialogPageEx { }
}
