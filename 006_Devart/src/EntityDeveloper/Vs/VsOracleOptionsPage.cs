/*
 * Declares an options page; the inherited constructor creates its control from the attribute's
 * page id.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("40CA1791-020A-463C-8C27-D9C52AC78426")]
	[FormattingGroup("OracleOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsOracleOptionsPage : VsDialogPageEx { }
}
