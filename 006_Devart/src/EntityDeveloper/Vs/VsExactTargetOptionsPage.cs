/*
 * Gives an options page a COM Guid and a page id; all its behavior is inherited from
 * VsDialogPageEx.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("46B63049-3382-4D7A-91E4-9633769E4506")]
	[FormattingGroup("ExactTargetOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsExactTargetOptionsPage : VsDialogPageEx { }
}
