/* The tool windows and the themed colours come up in the IDE. (The options pages can't be made
   under Mono: Visual Studio's DialogPage registers a COM message filter through ole32.) */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System;
	using System.Drawing;
	using Microsoft.VisualStudio.Shell.Interop;
	using global::EntityDeveloper.NetShell;
	using Xunit;

	public class ShellTests
	{
		[Fact]
		public void ToolWindowsOptionsPagesAndThemeColoursComeUp()
		{
			using (var ws = new Workspace())
			{
				var frame = new FakeWindowFrame();
				var explorer = new ModelExplorerToolWindow();
				explorer.Frame = frame;
				explorer.OnToolWindowCreated();
				Assert.Equal("Model Explorer", explorer.Caption);
				Assert.Equal(Guids.ModelExplorer, frame["Property" + (int)__VSFPROPID.VSFPROPID_CmdUIGuid]);
				Assert.Equal(1360, explorer.ToolBar.ID);

				ws.Shell.Colors["ToolWindowBackground/0"] = 0xFF332211;
				IVsThemeService themes = EntityDeveloperPackage.ThemeService;
				bool changed = false;
				themes.ThemeChanged += (sender, e) => changed = true;
				((IVsBroadcastMessageEvents)themes).OnBroadcastMessage(0x15, IntPtr.Zero, IntPtr.Zero);
				Assert.True(changed);
				Assert.Equal(Color.FromArgb(0xFF, 0x11, 0x22, 0x33), themes.GetSnapshot().ToolWindowBackgroundColor);

				themes.ShowContextMenu(ContextMenuKind.Class, 10, 20);
				Assert.Equal(1540, ws.Shell.ShownMenu);
			}
		}
	}
}
