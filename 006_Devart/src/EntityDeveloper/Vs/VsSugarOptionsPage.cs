/*
 * Options page type; the base class builds its control and validates it before the page is left.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;


namespace Devart.EntityDeveloper.Vs
{
	[Guid("1A5E476A-D506-4256-ACD8-32CFBF82F2C9")]
	[FormattingGroup("SugarOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsSugarOptionsPage : VsDialogPageEx { }
}
