/*
 * Options page type; the base constructor resolves its control from the attribute's page and
 * module ids.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("EA1F5BB0-9EC5-486C-80F4-F56D774E3BB0")]
	[FormattingGroup("GeneralOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsGeneralOptionsPage : VsDialogPageEx { }

}
