/*
 * Remembers, for three tool windows, whether each should be shown under each command UI context
 * cookie, kept separately for design mode and debug mode. It reapplies that state whenever the
 * active document frame or the debugger mode changes. The constructor hooks each frame with a
 * WindowStatus listener, loads the state from the current user's registry or falls back to
 * defaults, then subscribes to selection and debugger events. Counters and an ignore flag keep
 * programmatic show and hide events out of the recorded state. Dispose writes the state back and
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell;
using Microsoft.VisualStudio;
using Devart.Shell.Vs;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Devart.EntityDeveloper.Vs
{
	internal sealed class ToolWindowsVisibilityHelper : IVsSelectionEvents, IVsDebuggerEvents, IDisposable
	{
		/// <summary>
		/// Under this path, each window has a subkey named by its GUID. It holds one string value
		/// per context cookie and an optional Debug subkey.
		/// </summary>
		string RootKeyName = System.IO.Path.Combine(Devart.Shell.ServiceManager.Shell.RegistryRoot, "WindowsVisibility");

		private uint otherUICookie, docUICookie;
		private bool disposed;
		/// <summary>
		/// Set while UpdateWindowsVisibility shows or closes windows, so the resulting
		/// notifications are not recorded as user choices.
		/// </summary>
		private bool ignoreChanges;
		private bool debug;

		private uint monitorCookie;
		private uint debuggerCookie;
		/// <summary>
		/// Cookie of the active document frame's UI context. It is null when there is no active
		/// document or its context can't be resolved, and then every tracked window is hidden.
		/// </summary>
		private uint? windowContext;
		private List<WindowStatus> statusWindows = new List<WindowStatus>();
		/// <summary>
		/// Keyed by tool window type GUID, with one entry for each frame that AdviseWindowFrame
		/// managed to hook.
		/// </summary>
		private Dictionary<Guid, WindowVisibility> windows = new Dictionary<Guid, WindowVisibility>();

		private DTE dte;
		private IVsMonitorSelection vsMonitor;
		private IVsDebugger vsDebugger;

		/// <summary>
		/// The order matters. Frames are advised first so that windows has entries to load into,
		/// and the UI context cookies must exist before the defaults use them as keys. Events are
		/// subscribed last, once the state is ready.
		/// </summary>
		internal ToolWindowsVisibilityHelper(System.IServiceProvider serviceProvider)
		{
			this.vsMonitor = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			this.dte = (DTE)serviceProvider.GetService(typeof(DTE));
			this.vsDebugger = (IVsDebugger)serviceProvider.GetService(typeof(IVsDebugger));
			IVsUIShell vsShell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
			AdviseWindowFrame(vsShell, typeof(ModelExplorerToolWindow).GUID);
			AdviseWindowFrame(vsShell, typeof(DatabaseExplorerToolWindow).GUID);
			AdviseWindowFrame(vsShell, typeof(DiagramOverviewToolWindow).GUID);
			InitUIContexts();
			if (!LoadWindowsVisibilityFromRegistry())
			{
				SetDefaultWindowsVisibility();
			}
			vsMonitor.AdviseSelectionEvents(this, out monitorCookie);
			vsDebugger.AdviseDebuggerEvents(this, out debuggerCookie);
		}

		/// <summary>
		/// Marks both explorers visible in the document and other-document contexts, and the
		/// diagram overview only in the document context. Debug mode starts empty, so all three
		/// stay hidden while debugging.
		/// </summary>
		internal void SetDefaultWindowsVisibility()
		{
			WindowVisibility visibility = windows[typeof(ModelExplorerToolWindow).GUID];
			visibility.RunModeVisible.Clear();
			visibility.DebugModeVisible.Clear();
			visibility.RunModeVisible[docUICookie] = true;
			visibility.RunModeVisible[otherUICookie] = true;

			visibility = windows[typeof(DatabaseExplorerToolWindow).GUID];
			visibility.RunModeVisible.Clear();
			visibility.DebugModeVisible.Clear();
			visibility.RunModeVisible[docUICookie] = true;
			visibility.RunModeVisible[otherUICookie] = true;

			visibility = windows[typeof(DiagramOverviewToolWindow).GUID];
			visibility.RunModeVisible.Clear();
			visibility.DebugModeVisible.Clear();
			visibility.RunModeVisible[docUICookie] = true;
		}

		/// <summary>
		/// Returns false, so the caller applies defaults, when the root key can't be opened,
		/// doesn't exist, or any read fails. Subkeys that aren't GUIDs of tracked windows are
		/// skipped, and entries read before a failure stay in the dictionaries.
		/// </summary>
		private bool LoadWindowsVisibilityFromRegistry()
		{
			RegistryKey rootKey = null;
			try
			{
				rootKey = Registry.CurrentUser.OpenSubKey(RootKeyName, false);
			}
			catch(Exception e)
			{
				if (e is ObjectDisposedException || e is ArgumentException || e is System.Security.SecurityException)
				{
					return false;
				}
				else
				{
					throw;
				}
			}

			if (rootKey == null)
				return false;

			try
			{
				string[] subKeyNames = rootKey.GetSubKeyNames();
				foreach (string subKeyName in subKeyNames)
				{
					Guid guid;
					WindowVisibility visibility;
					if (TryParseGuid(subKeyName, out guid) && windows.TryGetValue(guid, out visibility))
					{
						RegistryKey subKey = rootKey.OpenSubKey(subKeyName);
						try
						{
							LoadWindowVisibilityFromRegistry(subKey, visibility.RunModeVisible);
							if (subKey.SubKeyCount > 0)
							{
								RegistryKey debugSubKey = subKey.OpenSubKey("Debug");
								try
								{
									if (debugSubKey != null)
									{
										LoadWindowVisibilityFromRegistry(debugSubKey, visibility.DebugModeVisible);
									}
								}
								finally
								{
									if (debugSubKey != null) debugSubKey.Dispose();
								}
							}
						}
						finally
						{
							if (subKey != null) subKey.Dispose();
						}
					}
				}
			}
			catch
			{
				return false;
			}
			finally
			{
				rootKey.Close();
			}

			return true;
		}

		/// <summary>
		/// Value names are decimal cookies and values are strings. "1" means visible and any other
		/// non-empty string means hidden; non-numeric names and empty values are ignored. Example:
		/// a value named 12 holding "1" sets visibility[12] to true.
		/// </summary>
		private void LoadWindowVisibilityFromRegistry(Microsoft.Win32.RegistryKey subKey, Dictionary<uint, bool> visibility)
		{
			var valueNames = subKey.GetValueNames();
			foreach (string valueName in valueNames)
			{
				uint cookie;
				if (UInt32.TryParse(valueName, out cookie))
				{
					var value = subKey.GetValue(valueName) as string;
					if (!string.IsNullOrEmpty(value))
					{
						visibility[cookie] = value == "1";
					}
				}
			}

		}

		#region IDisposable Members

		/// <summary>
		/// Saves before unsubscribing, and disposes the WindowStatus listeners so later frame
		/// notifications are ignored. A second call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				SaveWindowsVisibilityToRegistry();
				vsMonitor.UnadviseSelectionEvents(monitorCookie);
				vsMonitor = null;
				vsDebugger.UnadviseDebuggerEvents(debuggerCookie);
				vsDebugger = null;
				foreach (WindowStatus status in statusWindows)
				{
					status.Dispose();
				}
				statusWindows.Clear();
				statusWindows = null;
			}
		}

		#endregion

		#region Registry methods

		/// <summary>
		/// Opens the root key for writing, or creates it. Each window's subkey is deleted and
		/// recreated so cookies no longer in the dictionaries don't linger. A Debug subkey is
		/// written only when debug entries exist, and errors while writing are swallowed.
		/// </summary>
		private void SaveWindowsVisibilityToRegistry()
		{
			RegistryKey rootKey = null;
			try
			{
				rootKey = Registry.CurrentUser.OpenSubKey(RootKeyName, true);
				if (rootKey == null)
					rootKey = Registry.CurrentUser.CreateSubKey(RootKeyName);
			}
			catch (Exception e)
			{
				if (e is ObjectDisposedException || e is ArgumentException || e is System.Security.SecurityException)
				{
					return;
				}
				else
				{
					throw;
				}
			}

			if (rootKey == null)
				return;
			try
			{
				foreach (var kv in windows.Values)
				{
					var subKeyName = kv.Window.Id.ToString();
					rootKey.DeleteSubKeyTree(subKeyName, false);
					RegistryKey subKey = rootKey.CreateSubKey(subKeyName);
					try
					{
						SaveWindowVisibilityToRegistry(subKey, kv.RunModeVisible);
						if(kv.DebugModeVisible.Count > 0)
						{
							RegistryKey debugSubKey = subKey.CreateSubKey("Debug");
							try
							{
								SaveWindowVisibilityToRegistry(debugSubKey, kv.DebugModeVisible);
							}
							finally
							{
								if (debugSubKey != null) debugSubKey.Dispose();
							}
						}
					}
					finally
					{
						if (subKey != null) subKey.Dispose();
					}
				}
			}
			catch
			{
				return;
			}
			finally
			{
				rootKey.Close();
			}
		}

		private void SaveWindowVisibilityToRegistry(Microsoft.Win32.RegistryKey subKey, Dictionary<uint, bool> visibility)
		{
			foreach (var kv in visibility)
			{
				// Written as the strings "1" or "0", the form that
				// LoadWindowVisibilityFromRegistry reads.
				subKey.SetValue(kv.Key.ToString(), kv.Value ? 1 : 0, RegistryValueKind.String);
			}
		}

		#endregion

		/// <summary>
		/// Records a user-driven show or hide for the current context in the current mode's
		/// dictionary. Changes made while ignoreChanges is set, or with no known context, are
		/// dropped.
		/// </summary>
		private void WindowVisibilityChanged(bool visible, Guid guid)
		{
			if (ignoreChanges)
				return;
			var wvi = windows[guid];
			if (windowContext != null)
			{
				if (debug)
					wvi.DebugModeVisible[windowContext.Value] = visible;
				else
					wvi.RunModeVisible[windowContext.Value] = visible;
			}
		}

		#region IVsDebuggerEvents Members

		public int OnModeChange(DBGMODE dbgmodeNew)
		{
			// Run and break modes both count as debug, and windows are updated only when this flag
			// actually flips.
			var debug = dbgmodeNew != DBGMODE.DBGMODE_Design;
			if (this.debug != debug)
			{
				this.debug = debug;
				UpdateWindowsVisibility();
			}
			return VSConstants.S_OK;
		}

		#endregion

		#region IVsSelectionEvents Members

		public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
		{
			VSConstants.VSSELELEMID vsElementId = (VSConstants.VSSELELEMID)elementid;
			// we are interested only in changes of active document window
			if (vsElementId == VSConstants.VSSELELEMID.SEID_DocumentFrame)
			{
				// done to prevent activation of other tool windows while switching between main views 
				foreach (WindowStatus sw in statusWindows)
				{
					sw.ResetTempVisibilityChanges();
				}
			
				// get the UI context of active document window and change the visibility of tool windows if needed
				if (varValueNew != null)
				{
					// The new value is the newly active document frame, and its UI context cookie
					// becomes the lookup key.
					windowContext = GetToolUICookie((IVsWindowFrame)varValueNew);
				}
				else
				{
					windowContext = null;
				}
				UpdateWindowsVisibility();
			}
			return VSConstants.S_OK;
		}

		public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
		{
			return VSConstants.E_NOTIMPL;
		}

		#endregion

		/// <summary>
		/// Holds one window's remembered visibility per context cookie, with one dictionary for
		/// design mode and one for debug mode, plus the window and its listener.
		/// </summary>
		private sealed class WindowVisibility
		{
			internal readonly Dictionary<uint, bool> RunModeVisible = new Dictionary<uint, bool>();
			internal readonly Dictionary<uint, bool> DebugModeVisible = new Dictionary<uint, bool>();
			internal readonly IToolWindow Window;
			internal readonly WindowStatus Status;

			internal WindowVisibility(IToolWindow window, WindowStatus status)
			{
				Window = window;
				Status = status;
			}
		}

		/// <summary>
		/// A window's wanted visibility is the entry for the current context in the current mode's
		/// dictionary. It defaults to hidden when the entry is missing or there is no context.
		/// Example: in run mode with context 7, RunModeVisible {7: true} and the window hidden, the
		/// window is shown without activation and its showCount rises by one.
		/// </summary>
		internal void UpdateWindowsVisibility()
		{
			ignoreChanges = true;
			try
			{
				foreach (WindowVisibility wvi in windows.Values)
				{
					bool visible = false;

					if (windowContext != null)
					{
						if (debug)
						{
							wvi.DebugModeVisible.TryGetValue(windowContext.Value, out visible);
						}
						else
						{
							wvi.RunModeVisible.TryGetValue(windowContext.Value, out visible);
						}
					}

					var tw = wvi.Window;
					var windowVisible = tw.Visible;
					var windowAutoHides = tw.AutoHides;

					// A window that should be hidden but auto-hides (AutoHides not false) is
					// closed even when Visible already matches.
					if (windowVisible != visible || (!visible && windowAutoHides != false))
					{
						if (visible)
							tw.ShowNoActivate();
						else
							tw.Close();

						// Counts this programmatic change so that the matching WindowStatus
						// notification is consumed rather than recorded as a user choice.
						wvi.Status.SetTempVisiblity(visible);
					}
				}
			}
			finally
			{
				this.ignoreChanges = false;
			}
		}

		// Keeps the current window visibility state. 
		// Used to prevent activation of other tool windows while switching between main views   
		private sealed class WindowStatus : IVsWindowFrameNotify3, IDisposable
		{
			private IToolWindow window;
			private ToolWindowsVisibilityHelper helper;
			private bool disposed;
			/// <summary>
			/// Set when the frame reports its auto-hide tab deactivated and cleared when it is
			/// activated. While it is set, hide events are not recorded.
			/// </summary>
			private bool autoHide;
			/// <summary>
			/// Counts programmatic shows and hides not yet matched by a frame notification. OnShow
			/// consumes one per matching event, and a document switch resets both.
			/// </summary>
			private int showCount;
			private int hideCount;

			internal WindowStatus(ToolWindowsVisibilityHelper helper, IToolWindow window)
			{
				this.helper = helper;
				this.window = window;
			}

			#region IVsWindowFrameNotify3

			public int OnClose(ref uint pgrfSaveOptions)
			{
				return VSConstants.S_OK;
			}

			public int OnDockableChange(int fDockable, int x, int y, int w, int h)
			{
				return VSConstants.S_OK;
			}

			public int OnMove(int x, int y, int w, int h)
			{
				return VSConstants.S_OK;
			}

			/// <summary>
			/// A shown event is recorded unless it matches a pending programmatic show. A hidden
			/// event is recorded only when the window is not auto-hidden and no programmatic hide
			/// is pending.
			/// </summary>
			public int OnShow(int fShow)
			{
				//do not save visibility state changes caused by window AutoHide feature. they should not be saved
				if (disposed)
					return VSConstants.S_OK;

				switch (fShow)
				{
					case (int)__FRAMESHOW.FRAMESHOW_WinShown:
						{
							if (showCount > 0)
							{
								showCount--;
								break;
							}

							helper.WindowVisibilityChanged(true, window.Id);
							break;
						}
					case (int)__FRAMESHOW.FRAMESHOW_TabDeactivated:
						{
							autoHide = true;
							break;
						}
					case (int)__FRAMESHOW.FRAMESHOW_TabActivated:
						{
							autoHide = false;
							break;
						}
					case (int)__FRAMESHOW.FRAMESHOW_WinHidden:
						{
							// Pending hides are consumed only here, not by auto-hide hides, so
							// those counts remain until the next reset.
							if (!autoHide && !window.AutoHides)
							{
								if (hideCount <= 0)
								{
									helper.WindowVisibilityChanged(false, window.Id);
								}
								else
								{
									hideCount--;
								}
							}
							break;
						}
				}

				return VSConstants.S_OK;
			}

			public int OnSize(int x, int y, int w, int h)
			{
				return VSConstants.S_OK;
			}

			#endregion

			#region IDisposable

			public void Dispose()
			{
				if (!disposed)
				{
					this.helper = null;
					this.window = null;
					disposed = true;
				}
			}
			#endregion

			internal void SetTempVisiblity(bool visibile)
			{
				if (visibile)
					showCount++;
				else
					hideCount++;
			}

			/// <summary>
			/// Called on each document frame change, so leftover counts from earlier switches can't
			/// swallow later user actions.
			/// </summary>
			internal void ResetTempVisibilityChanges()
			{
				hideCount = showCount = 0;
			}
		}

		/// <summary>
		/// Reads the frame's command UI GUID and maps it to a context cookie. Returns null if
		/// either call fails.
		/// </summary>
		private uint? GetToolUICookie(IVsWindowFrame frame)
		{
			Guid guid;
			uint cookie;
			if (frame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, out guid) == VSConstants.S_OK &&
				vsMonitor.GetCmdUIContextCookie(ref guid, out cookie) == VSConstants.S_OK)
				return cookie;

			return null;
		}

		private static bool TryParseGuid(string str, out Guid guid)
		{
			try
			{
				guid = new Guid(str);
				return true;
			}
			catch
			{
				guid = Guid.Empty;
				return false;
			}
		}

		/// <summary>
		/// FTW_fForceCreate creates the frame if needed. Setting the WindowStatus as the frame's
		/// view helper routes its show notifications to OnShow. The window is skipped when its
		/// frame or IToolWindow can't be found, and adding the same id twice throws from
		/// Dictionary.Add.
		/// </summary>
		private void AdviseWindowFrame(IVsUIShell shell, Guid id)
		{
			Guid guid = id;
			IVsWindowFrame frame;
			if (shell.FindToolWindow(
				(uint)__VSFINDTOOLWIN.FTW_fForceCreate, ref guid, out frame) != VSConstants.S_OK)
				return;
			IToolWindow window = ServiceManager.Windows.FindToolWindow(id);
			if (window == null)
				return;

			WindowStatus sw = new WindowStatus(this, window);
			ErrorHandler.ThrowOnFailure(frame.SetProperty((int)(__VSFPROPID.VSFPROPID_ViewHelper),
				sw));
			statusWindows.Add(sw);
			windows.Add(id, new WindowVisibility(window, sw));
		}

		private void InitUIContexts()
		{
			Guid cmdUIGuid = Guids.OtherDocUI;
			vsMonitor.GetCmdUIContextCookie(ref cmdUIGuid, out otherUICookie);
			cmdUIGuid = Guids.EdDocumentUI;
			vsMonitor.GetCmdUIContextCookie(ref cmdUIGuid, out docUICookie);
		}
	}
}
