/*
 * Stops Visual Studio from reacting to disk changes on one file while it is written, then turns
 * that back on. Suspend and Resume work as a pair for each file name. Suspend records the name and
 * tells the file-change service to ignore the file. If the file is open in the running document
 * table, Suspend also keeps its document data object so that Resume can reload it and re-enable
 * its change tracking. Both collections are keyed by the exact name string, so Resume only acts on
 * names that an earlier Suspend accepted.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using EnvDTE;
using EnvDTE80;
#endregion Using Directives

namespace Devart.EntityDeveloper.Vs
{
	/// <summary>
	/// Предоставляет возможность приостановки слежения Visual Studio за изменениями в файле.
	/// </summary>
	internal class FileChangesSuspender
	{
		#region Fields

		/// <summary>
		/// Names that IgnoreFile was issued for. Checked by Suspend to avoid nesting and by Resume
		/// to decide what to undo.
		/// </summary>
		private List<String> changeNotifSuspendedNames = new List<String>();
		/// <summary>
		/// Document data of files that were open at suspend time, kept only when they implement
		/// IVsPersistDocData.
		/// </summary>
		private Dictionary<String, Object> suspendedDocs = new Dictionary<String, Object>();
		/// <summary>
		/// Holds the last document told to ignore changes; Resume works from the object stored in
		/// suspendedDocs instead.
		/// </summary>
		private Microsoft.VisualStudio.Shell.Interop.IVsDocDataFileChangeControl ourDocDataFileChangeControlInterface;
		private Microsoft.VisualStudio.Shell.Interop.IVsRunningDocumentTable rdt;
		private Microsoft.VisualStudio.Shell.Interop.IVsFileChangeEx ourIVsFileChangeEx;

		#endregion Fields

		#region Constructors

		public FileChangesSuspender(IVsRunningDocumentTable runningDocumentTable, IVsFileChangeEx fileChangeEx)
		{
			this.rdt = runningDocumentTable;
			this.ourIVsFileChangeEx = fileChangeEx;
		}

		#endregion Constructors

		#region Methods

		public void Suspend(string fileName)
		{
			// A second Suspend on the same name is a no-op, so a single Resume always restores it.
			if (changeNotifSuspendedNames.Contains(fileName))
				return;

			IntPtr docData = IntPtr.Zero;
			try
			{
				if (rdt == null)
					return;

				// Lock Document
				
				uint ourDocCookie;
				IVsHierarchy ourHierarchy;
				uint ourItemID;
				// RDT_NoLock finds the document without locking it, but an IUnknown pointer still
				// comes back and the finally block releases it. A failed HRESULT throws, and only
				// InvalidCastException is caught below, so COM errors reach the caller.
				ErrorHandler.ThrowOnFailure(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, fileName, out ourHierarchy, out ourItemID, out docData, out ourDocCookie));

				// A zero cookie or null pointer means the file is not in the table. Nothing is
				// recorded, so Resume will skip this name.
				if (ourDocCookie == 0 || docData == System.IntPtr.Zero)
					return;
				// Tell fileChange to ignore file
				if (ourIVsFileChangeEx != null)
				{
					// The name is recorded before IgnoreFile, so it stays listed for Resume even
					// if IgnoreFile throws.
					changeNotifSuspendedNames.Add(fileName);
					ErrorHandler.ThrowOnFailure(ourIVsFileChangeEx.IgnoreFile(0, fileName, -1));

					// If the document is open tell the doc to ignore file changes
					if (docData != System.IntPtr.Zero)
					{
						Object o = Marshal.GetObjectForIUnknown(docData); 
						if (o is IVsPersistDocData)
						{
							suspendedDocs[fileName] = o;
							if (o is Microsoft.VisualStudio.Shell.Interop.IVsDocDataFileChangeControl)
							{
								ourDocDataFileChangeControlInterface = o as IVsDocDataFileChangeControl;

								if (ourDocDataFileChangeControlInterface != null)
								{
									ErrorHandler.ThrowOnFailure(ourDocDataFileChangeControlInterface.IgnoreFileChanges(1));
								}
							}
						}
					}
				}
			}
			catch (InvalidCastException e)
			{
				Trace.WriteLine("Exception" + e.Message);
				//If it's not our Item then an InvalidCastException will be caught.
				return;
			}
			finally
			{
				// Balances the reference on the returned pointer; the managed wrapper stored in
				// suspendedDocs holds its own.
				if (docData!=IntPtr.Zero)
					Marshal.Release(docData);
			}
		}

		public void Resume(string fileName)
		{
			if (!changeNotifSuspendedNames.Contains(fileName))
				return;

			if (ourIVsFileChangeEx != null)
			{
				Object doc;
				// doc stays null for files that were not open at suspend time; then only the
				// file-change service is restored.
				suspendedDocs.TryGetValue(fileName, out doc);
				IVsPersistDocData persistDoc = doc as IVsPersistDocData;
				// Reloads the open document from disk so the editor shows the newly written text,
				// and skips the next change notification.
				if (persistDoc != null)
					persistDoc.ReloadDocData((uint)_VSRELOADDOCDATA.RDD_IgnoreNextFileChange);
				// A zero flag makes the service watch the file again.
				ErrorHandler.ThrowOnFailure(ourIVsFileChangeEx.IgnoreFile(0, fileName, 0));
				changeNotifSuspendedNames.Remove(fileName);
				suspendedDocs.Remove(fileName);
				IVsDocDataFileChangeControl changeControl = doc as IVsDocDataFileChangeControl;
				if (changeControl != null)
				{
					// Restores change tracking on the document only after the reload, so the
					// reload itself is not reported as an outside edit.
					ErrorHandler.ThrowOnFailure(changeControl.IgnoreFileChanges(0));
				}
			}
		}

		#endregion Methods
	}
}
