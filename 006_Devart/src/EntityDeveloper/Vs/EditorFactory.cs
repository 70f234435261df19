/*
 * Opens Entity Developer model files and their per-diagram .view files as Visual Studio editors,
 * through a single factory instance reachable via Current. When Visual Studio asks for an editor,
 * CreateEditorInstance redirects a .view request to its parent model and reuses an already loaded
 * model project when it can; otherwise it creates the document and its window. A model opened this
 * way has its hierarchy parked in a path-keyed map that FinishCreateDocument later consumes, so a
 * model opened outside a project can still be tied to it. CreateDocument, OpenDocument and
 * RemoveDocument manage diagram windows, each backed by a .view project item that is added to or
 * deleted from the project.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using EnvDTE80;
using EntityDeveloper;
using EntityDeveloper.Project;
using Devart.Common.Vs;
using Devart.Shell;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using EntityDeveloper.NetShell;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Defines the class which manages document objects.
  /// </summary>
  [Guid("D1C89D2C-11E3-450e-89A0-52F033B04DAC")]
  internal sealed class EditorFactory : VsBaseEditorFactory, IVsEditorFactory, IDocumentFactory
  {
    // Hierarchy property holding the editor factory assigned to an item.
    private const int EditorFactoryPropId = -4010;

    // A singleton editor factory object in the package.
    private static EditorFactory _editorFactory;
    /// <summary>
    /// Maps a model file path to the hierarchy it was opened from. CreateEditorInstance fills it
    /// for project models, and each entry is removed by FinishCreateDocument, or directly when the
    /// model project can't be loaded.
    /// </summary>
    private Dictionary<string, IVsHierarchy> _pathToHierarchyMap = new Dictionary<string, IVsHierarchy>();

    // A singleton object accessor.
    internal static EditorFactory Current
    {
      get
      {
        return _editorFactory;
      }
    }

    /// <summary>
    /// The static constructor runs once, before the type is first used, so Current never returns
    /// null.
    /// </summary>
    static EditorFactory()
    {
      // Create a singleton object.
      _editorFactory = new EditorFactory();
    }

    private EditorFactory() : base()
    {
    }

    /// <summary>
    /// Returns 0 with result set to 1 and no view or data when the model is already loaded, when
    /// document creation yields null, or when the license check throws. Other failures come back as
    /// error HRESULTs. Every return inside the try leaves the DPI scope through the finally block.
    /// </summary>
    int IVsEditorFactory.CreateEditorInstance(uint flags, string fileName, string physicalView,
      IVsHierarchy parentHier, uint itemId, IntPtr docDataExisting,
      out IntPtr docView, out IntPtr docData, out string editorCaption,
      out Guid commandUIGuid, out int result)
    {
      docView = IntPtr.Zero;
      docData = IntPtr.Zero;
      editorCaption = string.Empty;
      commandUIGuid = Guid.Empty;
      result = 0;
      
      string viewName = string.Empty;

      // need to hack the parent's hierarchy and itemid
      // when this method is invoked from Miscellaneous file
      ProjectItem parentProjectItem = GetProjectItem(parentHier, itemId);
      Project project = null;
      if (parentProjectItem != null)
        project = parentProjectItem.ContainingProject;

      IDisposable currentDpiScope = null;
      var dpiAwarenessService = Services.GetDpiAwarenessService();
      if (dpiAwarenessService != null)
        currentDpiScope = dpiAwarenessService.EnterDpiScope();

      try
      {
        // A .view file is a diagram of a model, so the model file becomes the one opened and the
        // view name travels along. For example, a Diagram1.view nested under Model1.edml opens
        // Model1.edml with the view name Diagram1.view.
        if (parentProjectItem != null && Path.GetExtension(fileName) == ".view")
        {
          // Open parent model instead.
          var parentModelItem = parentProjectItem.Collection.Parent as ProjectItem;
          if (parentModelItem != null)
          {
            try
            {
              viewName = Path.GetFileName(fileName);
              fileName = (string)parentModelItem.Properties.Item("FullPath").Value; // Parent model filename.
              // Clearing this keeps the redirected open from being rejected by the existing-data
              // check below.
              docDataExisting = IntPtr.Zero;
            }
            catch (ArgumentException)
            {
              // An ArgumentException while reading the parent's FullPath aborts the open.
              return VSConstants.E_FAIL;
            }
          }
        }

        // Validate inputs
        if (docDataExisting != IntPtr.Zero)
        {
          return VSConstants.VS_E_INCOMPATIBLEDOCDATA; // We do not reuse existing document data.
        }

        // At least one of the open-file or open-as-new flags must be present; any other request is
        // refused.
        if ((flags & ((uint)(__VSCREATEEDITORFLAGS.CEF_OPENFILE | __VSCREATEEDITORFLAGS.CEF_OPENASNEW))) == 0)
        {
          return VSConstants.VS_E_INCOMPATIBLEDOCDATA; // We have a flag we do not support.
        }

        // The default id comes from the file name; a non-empty factory id stored on the hierarchy
        // item takes precedence over it.
        Guid editorFactoryId = GetEditorFactoryId(fileName);

        Guid guid;
        int hr;
        if (parentHier != null)
        {
          hr = parentHier.GetGuidProperty(itemId, EditorFactoryPropId, out guid);
          if (hr >= 0 && guid != Guid.Empty)
            editorFactoryId = guid;
        }

        IDocument document = null;

        bool isModified = false;

        INode node = VsProjUtil.HierItemId2Node(parentHier, itemId);

        // For an already loaded model project, the request only registers the view name on that
        // project if it is new, then reports success without creating a window.
        if (IsProjectModel(fileName) && !isModified)
        {
          var existed = ProjectManager.Current.GetProject(fileName);
          if (existed != null)
          {
            if (!existed.FindView(viewName))
            {
              existed.AddView(viewName);
            }

            result = 1;
            return 0;
          }
        }

        bool isWebItem = false;
        bool isBackground = false;
        WebItem webItem = null;
        // Web site detection and the item's language are read only when the item belongs to a
        // project with an automation object.
        if (parentProjectItem != null && project.Object != null)
        {
          isWebItem = project.IsWebSite();
          isBackground = project.IsBackgroundProcess();
          webItem = project.GetWebExtender().GetWebItem(parentProjectItem);
        }

        StartupInfo.SetStartupInfo(isWebItem);

        // The hierarchy is recorded before the document is created so FinishCreateDocument can
        // find it by file name and attach it.
        if (IsProjectModel(fileName))
          _pathToHierarchyMap[fileName] = parentHier;

        document = (IDocument)ServiceManager.Documents.CreateDocument(fileName,
          !string.IsNullOrEmpty(viewName) ? viewName : physicalView, editorFactoryId, isModified,
          Encoding.Default, node == null ? null : node.ParentHierarchy, node);

        if (IsProjectModel(fileName))
        {
          var projectFile = ProjectManager.Current.GetProject(fileName);
          if (projectFile != null)
          {
            if (project != null)
              projectFile.Model.Settings.TargetFramework = project.GetTargetFramework();

            // Visual Basic and C# web items set the matching model language; any other language
            // falls back to the default.
            if (webItem != null)
              projectFile.DefaultLanguage = webItem.Language == ClrLanguage.Vb
                  ? ModelLanguage.Vb
                  : (webItem.Language == ClrLanguage.CSharp ? ModelLanguage.CS : ModelLanguage.Default);

            VsModelProjectManager.Current.AssignFile(projectFile, parentProjectItem, isWebItem);
          }
          else
          {
            // the project contains broken model file,
            // which was not properly added to the project on startup
            _pathToHierarchyMap.Remove(fileName);
          }
        }

        if (document == null)
        {
          result = 1;
          return 0;
        }

        // Non-model documents open only if the license check passes; any exception from it ends
        // the call with result 1 and no editor.
        if (!IsProjectModel(fileName))
          try
          {
            // validate laysense only for non-project models from SDA
            // do not open editor for non-project models if laysense is invalid
            EdProductInfo.Instance.ValidateLaysense(10, document);
          }
          catch
          {
            result = 1;
            return 0;
          }

        // Applies only to web site items whose project is not a background process.
        if (isWebItem && !isBackground && document is Devart.Shell.Utils.Document)
          ((Devart.Shell.Utils.Document)document).SetModified(true); // Mark model contents as modified to regenerate files on save

        // EdDocumentBase is tested first, so a document of both kinds gets the EdDocumentUI
        // command set; other documents keep an empty command UI GUID.
        if (document is EdDocumentBase)
          commandUIGuid = Guids.EdDocumentUI;
        else if (document is IModelContainer)
          commandUIGuid = Guids.OtherDocUI;

        // The editor object is handed back as both view and data; each gets its own IUnknown
        // reference, since the caller releases docView and docData separately.
        IVsDocumentWindow window = ((IVsWindowService)ServiceManager.Windows).CreateDocumentWindow(
          document, parentHier, itemId, true) as IVsDocumentWindow;

        // Without a window or an editor object there is nothing to return as view or data, so the
        // call fails with an error HRESULT.
        if (window == null || window.Editor == null)
        {
          document = null;
          return ((-2147467259));
        }

        IntPtr unknownDocView = Marshal.GetIUnknownForObject(window.Editor);
        docView = unknownDocView;
        docData = Marshal.GetIUnknownForObject(window.Editor);
      }
      finally
      {
        if (currentDpiScope != null)
          currentDpiScope.Dispose();
      }
      return 0;
    }

    int IVsEditorFactory.Close()
    {
      return 0;
    }

    /// <summary>
    /// Resolves the automation item for a hierarchy node and returns null for a null hierarchy.
    /// When the node has no such item, it falls back to the first item selected in the IDE; DTE
    /// collections start at 1.
    /// </summary>
    private static ProjectItem GetProjectItem(IVsHierarchy parentHier, uint itemId)
    {
      if (parentHier == null)
        return null;

      object val;
      parentHier.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out val);
      ProjectItem projectItem = val as ProjectItem;
      if (projectItem == null)
      {
        Microsoft.VisualStudio.OLE.Interop.IServiceProvider parentServiceProvider;
        parentHier.GetSite(out parentServiceProvider);
        var serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(parentServiceProvider);
        var dte = serviceProvider.GetService(typeof(DTE)) as DTE;
        if (dte != null && dte.SelectedItems.Count > 0)
        {
          var selItem = dte.SelectedItems.Item(1);
          if (selItem != null)
          {
            projectItem = selItem.ProjectItem;
          }
        }
      }
      return projectItem;
    }

    /// <summary>
    /// Recognises the eight model extensions, ignoring case. For example, Model.EDMX is a project
    /// model while Diagram.view is not.
    /// </summary>
    private static bool IsProjectModel(string fileName)
    {
      string ext = Path.GetExtension(fileName);
      return string.Equals(ext, ".lqml", StringComparison.CurrentCultureIgnoreCase)
        || string.Equals(ext, ".dbml", StringComparison.CurrentCultureIgnoreCase)
        || string.Equals(ext, ".edml", StringComparison.CurrentCultureIgnoreCase)
        || string.Equals(ext, ".efml", StringComparison.CurrentCultureIgnoreCase)  
        || string.Equals(ext, ".edmx", StringComparison.CurrentCultureIgnoreCase)
        || string.Equals(ext, ".daml", StringComparison.CurrentCultureIgnoreCase)
        || string.Equals(ext, ".rlinq", StringComparison.CurrentCultureIgnoreCase)
        || string.Equals(ext, ".hbml", StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Used for a new diagram: the document is built empty, filled with the model and the given
    /// classes, then given its .view item and window. The DPI scope covers window creation and ends
    /// even when a step throws.
    /// </summary>
    public IDocument CreateDocument(ModelProject project, ModelDiagram modelDiagram, List<Class> classesToAdd)
    {
      IDisposable currentDpiScope = null;
      var dpiAwarenessService = Services.GetDpiAwarenessService();
      if (dpiAwarenessService != null)
        currentDpiScope = dpiAwarenessService.EnterDpiScope();

      try
      {
        // Must create an empty document, initialized after all other necessary properties are set.
        var doc = new EdDocument(modelDiagram, project.FileName, false);
        doc.Initialize(project.Model, classesToAdd);
        FinishCreateDocument(doc, project);
        return doc;
      }
      finally
      {
        if (currentDpiScope != null)
          currentDpiScope.Dispose();
      }
    }

    /// <summary>
    /// An open window for the diagram's .view file is activated and returned as is. Otherwise a new
    /// document takes the project's modified state before its window is created.
    /// </summary>
    public IDocument OpenDocument(ModelProject project, ModelDiagram modelDiagram)
    {
      var doc = GetDocument(project, modelDiagram);
      if (doc != null)
      {
        doc.Window.Activate();
        return doc;
      }

      IDisposable currentDpiScope = null;
      var dpiAwarenessService = Services.GetDpiAwarenessService();
      if (dpiAwarenessService != null)
        currentDpiScope = dpiAwarenessService.EnterDpiScope();

      try
      {
        doc = new EdDocument(modelDiagram, project.FileName, false);
        ((IModelContainer)doc).Initialize(project.Model);
        doc.SetModified(project.IsModified);

        FinishCreateDocument(doc, project);
      }
      finally
      {
        if (currentDpiScope != null)
          currentDpiScope.Dispose();
      }

      return doc;
    }

    /// <summary>
    /// Binds the document to its .view project item, creating that item if the hierarchy lacks it,
    /// and opens the diagram window on it. The hierarchy comes from the map entry left by
    /// CreateEditorInstance, which is removed so it is used only once; failing that, it comes from
    /// the model project manager.
    /// </summary>
    private void FinishCreateDocument(IDocument document, ModelProject project)
    {
      IVsHierarchy projectHier;
      if (_pathToHierarchyMap.TryGetValue(project.FileName, out projectHier))
      {
        _pathToHierarchyMap.Remove(project.FileName);
        // assign "SDA" project to the model project
        // as the AddNewModelCommand command might still be invoked
        // when editor is opened from the Miscellaneous folder
        VsModelProjectManager.Current.AssignFile(project, projectHier);
      }
      else
        // existing project, was loaded on the studio's startup
        projectHier = VsModelProjectManager.Current.GetProjectHierarchy(project);

      // Create .view file in combine's directory and place it into root's document tree.
      EdDocument edDocument = (EdDocument)document;
      // Full path of the .view file, placed next to the model file.
      string dir = Path.GetDirectoryName(edDocument.FileName);
      dir = Path.Combine(dir, edDocument.ModelDiagram.ViewFile);

      uint viewItem;
      // A missing .view item is added under the model item, which must itself be found or the call
      // throws.
      if (projectHier.ParseCanonicalName(dir, out viewItem) != VSConstants.S_OK)
      {
        uint rootItem;
        if (projectHier.ParseCanonicalName(project.FileName, out rootItem) != VSConstants.S_OK)
          throw new InvalidOperationException("Can't find model project item.");

        edDocument.Save(); // Model must be saved at first to have existing file.
        object projObj;
        projectHier.GetProperty(rootItem, (int)__VSHPROPID.VSHPROPID_ExtObject, out projObj);
        var ownerProjectItem = projObj as ProjectItem;
        // In web site projects the file goes to the model item's first child instead; if that
        // child can't be read, nothing is added and the check below throws.
        if (ownerProjectItem.ContainingProject.IsWebSite())
        {
          object childObj;
          if (projectHier.GetProperty(rootItem, (int)__VSHPROPID.VSHPROPID_FirstChild, out childObj) == VSConstants.S_OK)
          {
            object widObj;
            if (projectHier.GetProperty(Convert.ToUInt32(childObj), (int)__VSHPROPID.VSHPROPID_ExtObject, out widObj) == VSConstants.S_OK)
            {
              // web site folder, add all views to it
              ((ProjectItem)widObj).ProjectItems.AddFromFileSafely(dir);
            }
          }
        }
        else if (ownerProjectItem.ProjectItems != null)
          ownerProjectItem.ProjectItems.AddFromFileSafely(dir);

        // Parsing again confirms the add worked and yields the item id that the window is bound
        // to.
        if (projectHier.ParseCanonicalName(dir, out viewItem) != VSConstants.S_OK)
          throw new InvalidOperationException("Can't find .view project item.");
      }

      ((Devart.Shell.Utils.Document)document).EditorFactoryId = typeof(ViewEditorFactory).GUID;
      IVsWindowService windowService = (IVsWindowService)ServiceManager.Windows;
      windowService.CreateDocumentWindow(document, projectHier, viewItem, false);

      // Stops file-change tracking for the document's moniker once its window exists.
      ServiceManager.FileChange.RemoveFile(edDocument.Moniker);
    }

    /// <summary>
    /// Returns false only when the open document refuses to close. A .view item missing from the
    /// hierarchy is skipped, and the call still counts as a success.
    /// </summary>
    public bool RemoveDocument(ModelProject project, ModelDiagram modelDiagram)
    {
      string viewDocName = null;
      EdDocument doc = GetDocument(project, modelDiagram);
      if (doc != null)
      {
        // there is an opened document with such .view file
        viewDocName = doc.Moniker;
        if (!ServiceManager.Documents.CloseDocument(doc, default(SaveOptions)))
          return false;
      }
      else
        // the document is closed, remove .view file
        viewDocName = ModelDiagramUtils.GetViewFileName(project.FileName, modelDiagram.ViewFile);

      IVsHierarchy hier = VsModelProjectManager.Current.GetProjectHierarchy(project);
      uint itemId;
      if (hier.ParseCanonicalName(viewDocName, out itemId) == VSConstants.S_OK)
      {
        object obj;
        if (hier.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out obj) == VSConstants.S_OK)
        {
          ProjectItem item = (ProjectItem)obj;
          item.Delete();
        }
      }
      return true;
    }

    /// <summary>
    /// Finds an open document by its .view file name; returns null when none is open or the open
    /// one isn't an EdDocument.
    /// </summary>
    private EdDocument GetDocument(ModelProject project, ModelDiagram modelDiagram)
    {
      var viewDocName = ModelDiagramUtils.GetViewFileName(project.FileName, modelDiagram.ViewFile);
      return ServiceManager.Documents.FindDocument(viewDocName) as EdDocument;
    }
  }
}
