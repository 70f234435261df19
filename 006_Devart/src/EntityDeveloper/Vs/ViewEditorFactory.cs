/*
 * Acts as a Visual Studio editor factory for diagram view files without creating an editor of its
 * own. If a document with the given moniker is already open, its window is activated. Otherwise
 * the factory reads the view item's parent project item, finds the model project open for that
 * file, and browses the diagram whose view file name matches. CreateEditorInstance returns S_OK
 * with no view or document data on every path, and one shared instance is exposed through Current.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EntityDeveloper;
using EntityDeveloper.NetShell;
using Devart.Common;
using Devart.Common.Vs;
using Devart.Shell;
using EnvDTE;
using EntityDeveloper.Project;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("77C5C0CC-3A63-4ba0-89E0-0FD16B33CD8F")]
  internal sealed class ViewEditorFactory: IVsEditorFactory
  {
    private static ViewEditorFactory current = new ViewEditorFactory();

    internal static ViewEditorFactory Current {
      get { return current; }
    }

    private ViewEditorFactory() {}

    #region IVsEditorFactory Members
    public int Close() {
      return VSConstants.S_OK;
    }

    public int CreateEditorInstance(uint grfCreateDoc,
        string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier,
      uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption,
        out Guid pguidCmdUI, out int pgrfCDW)
    {
      ppunkDocView = IntPtr.Zero;
      ppunkDocData = IntPtr.Zero;
      pbstrEditorCaption = string.Empty;
      pguidCmdUI = Guid.Empty;
      pgrfCDW = 1;

      // An already-open document wins, and the method returns without any hierarchy lookups.
      EdDocument document = ServiceManager.Documents.FindDocument(pszMkDocument) as EdDocument;
      if (document != null) {
        document.Window.Activate();
        return VSConstants.S_OK;
      }

      object propValue;
      if (pvHier.GetProperty(itemid, (int) __VSHPROPID.VSHPROPID_Parent, out propValue) == VSConstants.S_OK) {
        if (propValue != null) {
          // The parent item id arrives as a signed value. Its bits are reinterpreted as an
          // unsigned id rather than converted, so -2 becomes 4294967294 instead of overflowing.
          int vshier = Convert.ToInt32(propValue);
          uint vshierWrapped = BitConverter.ToUInt32(BitConverter.GetBytes(vshier), 0);
          if (pvHier.GetProperty(vshierWrapped, (int) __VSHPROPID.VSHPROPID_ExtObject, out propValue) == VSConstants.S_OK) {
            ProjectItem projitem = propValue as ProjectItem;
            string projectitem;
            // The parent item's canonical name is used as the file name when looking up the open
            // model project.
            if ((projitem != null) && (pvHier.GetCanonicalName(vshierWrapped, out projectitem) == VSConstants.S_OK)) {
              OrmProject ormproject = ProjectManager.Instance.GetProjectByFileName(projectitem);
              if (ormproject != null) {
                // Nothing is opened when no model project is open for that file or when no
                // diagram's view file matches.
                ModelDiagram diagram = FindDiagramByViewName(ormproject.Project.Settings.Diagrams, pszMkDocument);
                if (diagram != null)
                  ormproject.BrowseDiagram(diagram);
                return VSConstants.S_OK;
              }
            }
          }
        }
      }

      return VSConstants.S_OK;
    }

    /// <summary>
    /// Only the file name part of the moniker is compared, ignoring case, and the first matching
    /// diagram is returned.
    /// </summary>
    private static ModelDiagram FindDiagramByViewName(IList<ModelDiagram> diagrams, string viewName) {
      string fileName = Path.GetFileName(viewName);
      foreach (ModelDiagram diagram in diagrams) {
        if (string.Equals(diagram.ViewFile, fileName, StringComparison.OrdinalIgnoreCase))
          return diagram;
      }
      return null;
    }

    /// <summary>
    /// Every logical view maps to an empty physical view name.
    /// </summary>
    public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView) {
      pbstrPhysicalView = string.Empty;
      return VSConstants.S_OK;
    }

    public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) {
      return VSConstants.S_OK;
    }
    #endregion
  }
}
