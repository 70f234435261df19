/*
 * MySQL options page type; its control comes from the module named in the FormattingGroup
 * attribute.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("945B26FC-5D4B-40EB-84B6-D071D3D072CE")]
	[FormattingGroup("MySqlOptions", "0A62FB8B-91A2-4e73-B80A-1C517EF24B90")]
	public class VsMySqlOptionsPage : VsDialogPageEx { }
}
