/*
 * Tool window pane, registered under its Guid attribute, that sets its caption to "Find" once
 * created.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Shell.Vs;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("A7D0A6D0-237D-445a-AC7E-A2FE10118094")]
	public class FindInModelToolWindow : VsToolWindowPane
	{
		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();
			Caption = "Find";
		}
	}
}
