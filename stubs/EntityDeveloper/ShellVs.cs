/* Stand-in of the model designer application (not in the tree): the shell's Visual Studio layer
   (Devart.Shell.Vs) - tool window panes, the editor factory base, editor controllers and the window
   service that puts designer documents into IDE windows. */
namespace Devart.Shell.Vs
{
	using System;
	using System.Collections.Generic;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;

	/// <summary>
	/// A tool window of the designer hosted in the IDE.
	/// </summary>
	public class VsToolWindowPane : ToolWindowPane
	{
		public VsToolWindowPane() : base(null)
		{
		}
	}

	/// <summary>
	/// Base of the designer's editor factories: keeps the site the IDE gives and maps every logical
	/// view to the primary one.
	/// </summary>
	public abstract class VsBaseEditorFactory
	{
		private Microsoft.VisualStudio.OLE.Interop.IServiceProvider site;

		protected Microsoft.VisualStudio.OLE.Interop.IServiceProvider Site { get { return site; } }

		public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
		{
			site = psp;
			return VSConstants.S_OK;
		}

		public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
		{
			pbstrPhysicalView = null;
			if (rguidLogicalView == VSConstants.LOGVIEWID_Primary || rguidLogicalView == VSConstants.LOGVIEWID_Designer)
				return VSConstants.S_OK;
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// The editor factory for a file: this factory's own GUID.
		/// </summary>
		protected Guid GetEditorFactoryId(string fileName)
		{
			return GetType().GUID;
		}
	}

	public interface IEditorController
	{
		Guid GetCmdUIGuid(IDocumentWindow documentWindow);
		Guid GetEditorTypeGuid(IDocumentWindow documentWindow);
		bool TranslateAccelerator(IDocumentWindow documentWindow, MSG m, out Guid cmdSetId, out uint cmdId);
	}

	/// <summary>
	/// A designer document's window in the IDE; Editor is the object handed to the IDE as view and
	/// data.
	/// </summary>
	public interface IVsDocumentWindow : IDocumentWindow
	{
		object Editor { get; }
		IVsHierarchy Hierarchy { get; }
		uint ItemId { get; }
	}

	public interface IVsWindowService
	{
		object CreateDocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemId, bool isPrimary);
	}

	/// <summary>
	/// A project item as the shell's project tree sees it.
	/// </summary>
	public class INode
	{
		public INode(IVsHierarchy parentHierarchy, uint itemId)
		{
			ParentHierarchy = parentHierarchy;
			ItemId = itemId;
		}

		public IVsHierarchy ParentHierarchy { get; private set; }
		public uint ItemId { get; private set; }
	}

	public static class VsProjUtil
	{
		public static INode HierItemId2Node(IVsHierarchy hierarchy, uint itemId)
		{
			return hierarchy == null ? null : new INode(hierarchy, itemId);
		}
	}

	/// <summary>
	/// The window service under the IDE: each document gets a window bound to a hierarchy item.
	/// </summary>
	public class VsWindowsService : WindowsService, IVsWindowService
	{
		private readonly List<IVsDocumentWindow> documentWindows = new List<IVsDocumentWindow>();

		public IList<IVsDocumentWindow> DocumentWindows { get { return documentWindows; } }

		public object CreateDocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemId, bool isPrimary)
		{
			var window = new DocumentWindow(document, hierarchy, itemId, this);
			var fileDocument = document as Devart.Shell.Utils.Document;
			if (fileDocument != null)
				fileDocument.Window = window;
			documentWindows.Add(window);
			ActiveWindow = window;
			return window;
		}

		private sealed class DocumentWindow : IVsDocumentWindow
		{
			private readonly VsWindowsService owner;

			public DocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemId, VsWindowsService owner)
			{
				Document = document;
				Hierarchy = hierarchy;
				ItemId = itemId;
				this.owner = owner;
				Editor = new object();
			}

			public IDocument Document { get; private set; }
			public IVsHierarchy Hierarchy { get; private set; }
			public uint ItemId { get; private set; }
			public object Editor { get; private set; }
			public string Caption { get { return Document.Name; } }

			public void Activate()
			{
				owner.ActiveWindow = this;
			}
		}
	}
}
