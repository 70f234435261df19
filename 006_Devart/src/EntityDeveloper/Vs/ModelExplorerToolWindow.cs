/*
 * Defines the model explorer tool window pane. With themes enabled the constructor attaches a
 * toolbar command, and on creation the pane sets its caption and icon and stores a command UI
 * context GUID on its frame.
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
	/// ToolWindowsVisibilityHelper keys this window's visibility state by this GUID.
	/// </summary>
	[Guid("1AE700D5-5141-45fa-9782-A37E7A653D06")]
	public class ModelExplorerToolWindow : VsToolWindowPane
	{
		public const string ToolWindowCaption = "Model Explorer";

		public ModelExplorerToolWindow()
		{
			if (EntityDeveloperPackage.UseThemes)
				ToolBar = new System.ComponentModel.Design.CommandID(Guids.guidEd_VsCmdSet, 1360);
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();

			this.Caption = ToolWindowCaption;
			this.BitmapResourceID = 500;
			this.BitmapIndex = 1;

			var frame = (IVsWindowFrame)Frame;
			frame.SetProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, Guids.ModelExplorer);
		}
	}
}
