/*
 * Tool window pane captioned "Model Find Results"; with themes enabled it attaches toolbar 1362
 * from guidEd_VsCmdSet, and on creation it sets its bitmap resource and index.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("EE938E4B-A05F-41CE-AA85-35B9636AD8C5")]
	public class FindResultsToolWindow : VsToolWindowPane
	{
		public FindResultsToolWindow()
		{
			if (EntityDeveloperPackage.UseThemes)
				ToolBar = new System.ComponentModel.Design.CommandID(Guids.guidEd_VsCmdSet, 1362);
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();
			Caption = "Model Find Results";
			BitmapResourceID = 500;
			BitmapIndex = 18;

		}
	}
}
