/*
 * Its page id is SqlOptions; the base constructor creates that page's control from the module.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("E87064A6-B8BA-4225-92ED-C65B0A089B78")]
	[FormattingGroup("SqlOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsSqlServerOptionsPage : VsDialogPageEx { }
}
