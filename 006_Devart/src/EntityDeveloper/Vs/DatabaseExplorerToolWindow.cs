/*
 * Defines a tool window pane whose constructor attaches a toolbar command when themes are enabled.
 * When the window is created, the pane sets its caption and icon and stores a command UI context
 * GUID on its window frame.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.EntityDeveloper.Vs
{
	/// <summary>
	/// ToolWindowsVisibilityHelper finds this window's frame by this GUID and keys its visibility
	/// state by it.
	/// </summary>
	[Guid("4E5CF7E6-7F4B-49e2-8289-1A93380F6B36")]
	public class DatabaseExplorerToolWindow : VsToolWindowPane
	{
		public const string ToolWindowCaption = "Database Explorer - Entity Developer";

		public DatabaseExplorerToolWindow()
		{
			if (EntityDeveloperPackage.UseThemes)
				ToolBar = new System.ComponentModel.Design.CommandID(Guids.guidEd_VsCmdSet, 1361);
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();

			this.Caption = ToolWindowCaption;
			this.BitmapResourceID = 500;
			this.BitmapIndex = 0;

			var frame = (IVsWindowFrame)Frame;
			frame.SetProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, Guids.DatabaseExplorer);
		}
	}
}
