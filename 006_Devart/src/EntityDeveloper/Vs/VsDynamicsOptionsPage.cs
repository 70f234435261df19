/*
 * The FormattingGroup page id selects this page's control from the module named by the second
 * argument.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;
namespace Devart.EntityDeveloper.Vs
{
	[Guid("48ECEC0C-3D73-4A65-B733-C83A0C94162D")]
	[FormattingGroup("DynamicsOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsDynamicsOptionsPage : VsDialogPageEx { }
}
