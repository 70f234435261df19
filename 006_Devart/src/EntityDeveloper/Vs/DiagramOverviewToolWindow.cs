/*
 * Defines the diagram overview tool window pane. On creation it sets its caption, picks an icon
 * from the shared bitmap resource and stores a command UI context GUID on its window frame.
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
	[Guid("D435D75B-53D4-43e3-8935-611CC217D606")]
	public class DiagramOverviewToolWindow : VsToolWindowPane
	{
		public const string ToolWindowCaption = "Diagram Overview";

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();

			this.Caption = ToolWindowCaption;
			this.BitmapResourceID = 500;
			this.BitmapIndex = 15;

			var frame = (IVsWindowFrame)Frame;
			frame.SetProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, Guids.DiagramOverview);
		}
	}
}
