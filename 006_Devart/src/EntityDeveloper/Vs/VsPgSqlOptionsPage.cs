/*
 * Options page type with a COM Guid; creating and validating its control is inherited behavior.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("446FF4FD-A57B-4234-8557-DEC925EF1634")]
	[FormattingGroup("PgSqlOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsPgSqlOptionsPage : VsDialogPageEx { }
}
