/*
 * Empty options page type; the base constructor builds its control from the FormattingGroup ids.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("B281F71C-EBAE-44FD-958D-B5ED5436C19A")]
	[FormattingGroup("BigQueryOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsBigQueryOptionsPage : VsDialogPageEx { }
}
