/*
 * Connects the Entity Developer model designer to the Visual Studio shell. A command target turns
 * the selected model's scaffold template properties into dynamic menu items and runs code
 * generation for the one picked. QueryStatus and Exec turn a command id into an index over the
 * same filtered property list, so the label shown and the templates run match. A request handler
 * asks the shell's query-edit/query-save service before files are saved or edited. Factory
 * services open, add and remove template and query documents through the project hierarchy and
 * automation objects. A silent error handler for aborted operations and an editor controller that
 * picks command UI and editor GUIDs complete the set.
 */
namespace Devart.EntityDeveloper.Vs {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using EnvDTE;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell.Interop;
	using Devart.Shell;
	using Devart.Common.Vs;
	using global::EntityDeveloper;
	using global::EntityDeveloper.NetShell;
	using global::EntityDeveloper.TemplateEngine;

	/// <summary>
	/// Handles the scaffolding command set: QueryStatus shows one menu item per scaffold template
	/// property, labelled with its ScaffoldAction, and Exec runs generation for the chosen
	/// property.
	/// </summary>
	internal sealed class VsScaffoldingService : IOleCommandTarget {
		/// <summary>
		/// Id of the scaffolding parent command, which QueryStatus reports as enabled and
		/// supported.
		/// </summary>
		private const int cmdidService_Scaffold = 0x632;
		/// <summary>
		/// First id of the dynamic scaffold items; a command id minus this value is the index into
		/// the scaffold property list, e.g. 0x3002 selects index 2.
		/// </summary>
		private const int cmdidScaffoldItemFirst = 0x3000;

		private Template m_template;
		private TemplateReference[] m_references;
		/// <summary>
		/// Builds three template references: two named ones pointing at the assembly that holds
		/// ContextModel and an unnamed one at the assembly that holds TemplateExecutorBase.
		/// </summary>
		internal VsScaffoldingService() {
			m_references = new TemplateReference[3];
			m_references[0] = new TemplateReference("EntityDeveloper", typeof(ContextModel).Assembly.Location);
			m_references[1] = new TemplateReference("EntityDeveloper.TemplateEngine", typeof(ContextModel).Assembly.Location);
			m_references[2] = new TemplateReference(string.Empty, typeof(TemplateExecutorBase).Assembly.Location);
		}
		/// <summary>
		/// Runs generation for the scaffold property at cmdIndex, counted in the same order
		/// GetScaffoldProperty uses. It does nothing if the active window does not hold a model
		/// document or the index is past the end of the list.
		/// </summary>
		private void ExecCore(int cmdIndex) {
			var window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
			if (window != null && window.Document is EdDocument) {
				var document = (EdDocument)window.Document;
				// The document's elements are gathered into a set so that the chosen property is
				// enabled only for the elements of this document.
				var docElements = new HashSet<object>(document.GetElements().OfType<object>());
				if (docElements == null) {
					return;
				}
				var selectedModelProject = global::EntityDeveloper.Project.ModelProjectManager.Instance.SelectedProject;
				var contextModel = selectedModelProject.Context;
				var properties = contextModel.ExtendedPropertiesStorage.GetProperties(ExtendedPropertiesOwner.ContextModel).OfType<TemplateExtendedObjectProperty>().Where(getIsScaffoldProperty);
				var list = new List<TemplateExtendedObjectProperty>(properties);
				if (cmdIndex >= list.Count) {
					return;
				}
				TemplateExtendedObjectProperty scaffoldProperty = null;
				// Only the chosen property stays active, limited to the document's elements; every
				// other scaffold property is disabled before Generate runs.
				for (int i = 0; i < list.Count; i++) {
					var property = list[i];
					if (i == cmdIndex) {
						scaffoldProperty = property;
						property.EnableFor(docElements);
					} else {
						property.Disable();
					}
				}
				// The finally block re-enables every listed property even when generation throws,
				// so a failed run leaves none of them disabled.
				try {
					var service = VsModelProjectManager.Current.GetCodeGenerationService(selectedModelProject);
					// Scaffolding and ForceSave are set on the service before Generate, which is
					// given only the chosen property's templates.
					service.Scaffolding = true;
					service.ForceSave = true;
					service.Generate(true, scaffoldProperty.Templates);
				} finally {
					foreach (TemplateExtendedObjectProperty property in list) {
						property.Enable();
					}
				}
			}
		}

		/// <summary>
		/// Returns the index-th scaffold property of the selected project's context model, filtered
		/// as in ExecCore, or null when the index is out of range; QueryStatus hides the menu slot
		/// on null.
		/// </summary>
		private TemplateExtendedObjectProperty GetScaffoldProperty(int index) {
			var contextModel = global::EntityDeveloper.Project.ModelProjectManager.Instance.SelectedProject.Context;
			var properties = contextModel.ExtendedPropertiesStorage.GetProperties(ExtendedPropertiesOwner.ContextModel).OfType<TemplateExtendedObjectProperty>().Where(getIsScaffoldProperty);
			int i = 0;
			foreach (TemplateExtendedObjectProperty property in properties) {
				if (index == i++) {
					return property;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies text into the caller's OLECMDTEXT buffer when the name is requested, using the
		/// struct layout: cwActual at byte 4, UTF-16 characters from byte 12. At most cwBuf - 1
		/// characters are copied to leave room for the terminator; e.g. cwBuf 10 and a 17-character
		/// text copy 9 characters, put the terminator at character 9 and set cwActual to 10.
		/// </summary>
		private void SetupCommandText(IntPtr pCmdText, string text) {
			if (pCmdText != IntPtr.Zero) {
				var cmdText = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
				if (cmdText.cmdtextf == (int)OLECMDTEXTF.OLECMDTEXTF_NAME && text != null) {
					string txt = text;
					int nText = (int)cmdText.cwBuf - 1;
					if (txt.Length < nText) {
						nText = txt.Length;
					}
					if (nText > 0) {
						Marshal.WriteInt32(pCmdText, 4, nText + 1);
						// The text is turned into a BSTR so its UTF-16 characters can be read two
						// bytes at a time, and the BSTR is freed after the copy.
						IntPtr pdefTxt = Marshal.StringToBSTR(txt);
						for (int i = 0; i < nText; i++) {
							Marshal.WriteInt16(pCmdText, 12 + i * 2, Marshal.ReadInt16(pdefTxt, i * 2));
						}
						// Null terminate the string.
						Marshal.WriteInt16(pCmdText, 12 + nText * 2, (short)0);
						Marshal.FreeBSTR(pdefTxt);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first child whose name matches case-insensitively; when none matches, a
		/// folder with that name and the given kind is added and returned.
		/// </summary>
		private static ProjectItem GetProjectItem(ProjectItems items, string name) {
			foreach (ProjectItem item in items) {
				if (string.Compare(item.Name, name, true) == 0) {
					return item;
				}
			}
			return items.AddFolder(name, "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}");
		}
		/// <summary>
		/// Parses the embedded template resource on the first call only and keeps the result in
		/// m_template.
		/// </summary>
		private void EnsureTemplateLoaded() {
			if (m_template == null) {
				m_template = TemplateTranslator.Instance.Parse(GetResourceAsString(typeof(ContextModel).Assembly, "EntityDeveloper.Templates.CS.MvcControllerViewRazor.tmpl"), string.Empty);
			}
		}
		private static bool getIsScaffoldProperty(TemplateExtendedObjectProperty p) {
			return p.IsScaffoldProperty;
		}
		/// <summary>
		/// Silverlight projects count as true before the kind is checked; otherwise the project
		/// kind must contain the fixed kind GUID, compared case-insensitively, and an empty kind
		/// gives false.
		/// </summary>
		private static bool isCSharp(Project proj) {
			if (proj.IsSilverlightProject()) {
				return true;
			}
			string kind = proj.GetKind();
			return !string.IsNullOrEmpty(kind) && kind.IndexOf("{E3E379DF-F4C6-4180-9B81-6769533ABE47}", 0, StringComparison.OrdinalIgnoreCase) >= 0;
		}
		/// <summary>
		/// Reads the root node's automation object; a failing HRESULT becomes an exception, and an
		/// object that is not an EnvDTE Project yields null.
		/// </summary>
		private static Project GetProject(IVsHierarchy shell) {
			object project;
			ErrorHandler.ThrowOnFailure(shell.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out project));
			return project as Project;
		}
		/// <summary>
		/// Reads a named manifest resource of the assembly as UTF-8 text, disposing the stream and
		/// the reader.
		/// </summary>
		private static string GetResourceAsString(Assembly assembly, string name) {
			using (Stream manifestResourceStream = assembly.GetManifestResourceStream(name)) {
				using (var reader = new StreamReader(manifestResourceStream, Encoding.UTF8)) {
					return reader.ReadToEnd();
				}
			}
		}
		#region IOleCommandTarget Members

		/// <summary>
		/// Any id in this command set at or above the first item id becomes a list index; S_OK is
		/// returned even when ExecCore finds nothing to run.
		/// </summary>
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
			if (pguidCmdGroup == Guids.guidEd_VsCmdSet && nCmdID >= cmdidScaffoldItemFirst) {
				ExecCore((int)nCmdID - cmdidScaffoldItemFirst);
				return VSConstants.S_OK;
			}
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
		}

		/// <summary>
		/// Only the first entry of prgCmds is examined.
		/// </summary>
		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
			if (pguidCmdGroup == Guids.guidEd_VsCmdSet) {
				int cmdCode = (int)prgCmds[0].cmdID;
				if (cmdCode == cmdidService_Scaffold) {
					OLECMDF cmdf = OLECMDF.OLECMDF_ENABLED |
					OLECMDF.OLECMDF_SUPPORTED;
					prgCmds[0].cmdf = (uint)cmdf;
					return VSConstants.S_OK;
				}
				// A dynamic item is enabled, with its property's ScaffoldAction as text, only when
				// a model document is active and a property exists at its index; otherwise it is
				// made invisible, which hides unused slots.
				if (cmdCode >= cmdidScaffoldItemFirst) {
					int index = cmdCode - cmdidScaffoldItemFirst;
					TemplateExtendedObjectProperty property = null;
					var window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
					if (window != null && window.Document is EdDocument) {
						property = this.GetScaffoldProperty(index);
					}

					OLECMDF cmdf;
					if (property != null) {
						cmdf = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
						SetupCommandText(pCmdText, property.ScaffoldAction);
					} else {
						cmdf = OLECMDF.OLECMDF_INVISIBLE;
					}

					prgCmds[0].cmdf = (uint)cmdf;
					return VSConstants.S_OK;
				}
			}
			// Commands outside this command set are reported as an unknown group.
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
		}

		#endregion
	}
}
namespace Devart.EntityDeveloper.Vs {
	using System;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using global::EntityDeveloper.SourceControl;

	/// <summary>
	/// Answers source-control checks through the shell's query-edit/query-save service; when the
	/// service cannot be obtained, both checks allow the operation.
	/// </summary>
	public class VsRequestHandler : IRequestHandler {
		private IServiceProvider m_serviceProvider;

		public VsRequestHandler(IServiceProvider provider) {
			m_serviceProvider = provider;
		}

		#region IRequestHandler Members

		/// <summary>
		/// Saving is allowed only when the call succeeds and the verdict is QSR_SaveOK; any other
		/// verdict or a failing HRESULT returns false.
		/// </summary>
		bool IRequestHandler.CanSave(string[] paths) {
			if (QueryEditQuerySave == null) {
				return true;
			}

			uint res;
			int hr = QueryEditQuerySave.QuerySaveFiles((uint)tagVSQuerySaveFlags.QSF_DefaultOperation, paths.Length, paths, null, null, out res);
			if (ErrorHandler.Succeeded(hr) && res == (uint)tagVSQuerySaveResult.QSR_SaveOK) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Editing is allowed only on a successful call that returns QER_EditOK; the edit verdict
		/// output is not consulted.
		/// </summary>
		bool IRequestHandler.CanModify(string[] paths) {
			if (QueryEditQuerySave == null) {
				return true;
			}

			uint pResult, pfEditVerdict;
			int hr = QueryEditQuerySave.QueryEditFiles((uint)tagVSQueryEditFlags.QEF_AllowInMemoryEdits /* 0, the default operation */, paths.Length, paths, null, null, out pResult, out pfEditVerdict);
			if (ErrorHandler.Succeeded(hr) && pResult == (uint)tagVSQueryEditResult.QER_EditOK) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Fetched from the provider on every access rather than cached.
		/// </summary>
		private IVsQueryEditQuerySave2 QueryEditQuerySave {
			get {
				return (IVsQueryEditQuerySave2)m_serviceProvider.GetService(typeof(SVsQueryEditQuerySave));
			}
		}
		#endregion
	}
}
namespace Devart.EntityDeveloper.Vs {
	using System;
	using System.Linq;
	using EnvDTE;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using Devart.Shell;
	using Devart.Common.Vs;
	using global::EntityDeveloper;
	using global::EntityDeveloper.NetShell;
	using Project = global::EntityDeveloper.Project;

	/// <summary>
	/// Opens, adds and removes model template documents through the shell's document manager and
	/// the model project's hierarchy.
	/// </summary>
	internal class VsTemplateDocumentFactoryService : TemplateDocumentFactoryService {
		IServiceProvider m_serviceProvider;
		public VsTemplateDocumentFactoryService(IServiceProvider serviceProvider) {
			this.m_serviceProvider = serviceProvider;
		}

		#region TemplateDocumentFactoryService Members


		/// <summary>
		/// Only OpenAndAddNew is acted on, by adding the template file to the project; other
		/// actions do nothing here.
		/// </summary>
		void TemplateDocumentFactoryService.DoAction(Project.ProjectManager project, ModelTemplate modelTemplate, TemplateDescriptorAction action) {

			if (action == TemplateDescriptorAction.OpenAndAddNew)
				AddItemToCurrentModelProject(project, modelTemplate);
		}

		/// <summary>
		/// Built-in templates are handed to TemplateDocumentFactory to translate; an open template
		/// document is activated; any other template's file is opened as a new shell document.
		/// </summary>
		void TemplateDocumentFactoryService.ShowDocument(Project.ProjectManager project, ModelTemplate modelTemplate) {
			if (modelTemplate.Type == TemplateType.Builtin) {
				TemplateDocumentFactory.Instance.TranslateBuiltinTemplate(project, modelTemplate);
				return;
			}

			var document = GetDocument(project, modelTemplate);
			if (document != null) {
				((IWindow)document.Window).Activate();
				return;
			}
			string fileName;
			if (modelTemplate.Type != TemplateType.Builtin)
				fileName = modelTemplate.FullFileName;
			else
				fileName = GenerateNewName(modelTemplate.Name) + ".tmpl";

			EdUtils.CreateVsDocument(fileName, m_serviceProvider);
		}


		void TemplateDocumentFactoryService.ShowDocument(string fileName) {
			EdUtils.CreateVsDocument(fileName, m_serviceProvider);
		}

		/// <summary>
		/// Adds the template file only when the hierarchy does not yet know its path. The model
		/// file's item then anchors it: in a web site the file goes into that item's parent,
		/// elsewhere it is nested under the item. A model file missing from the hierarchy throws
		/// InvalidOperationException.
		/// </summary>
		private void AddItemToCurrentModelProject(Project.ProjectManager project, ModelTemplate modelTemplate) {

			IVsHierarchy modelProject = VsModelProjectManager.Current.GetHierarchy(project);
			string itemPath = modelTemplate.FullFileName;
			uint itemId;

			if (VSConstants.S_OK != modelProject.ParseCanonicalName(itemPath, out itemId)) {
				// item is not added to the project yet
				if (VSConstants.S_OK != modelProject.ParseCanonicalName(project.FileName, out itemId))
					throw new InvalidOperationException("Can't find model project item.");
				object extObject;
				modelProject.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
				ProjectItem modelItem = extObject as ProjectItem;

				if (modelItem.ContainingProject.IsWebSite()) {
					object parentId;
					object parentExtObject;
					if (VSConstants.S_OK == modelProject.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Parent, out parentId)) {
						if (VSConstants.S_OK == modelProject.GetProperty(Convert.ToUInt32(parentId), (int)__VSHPROPID.VSHPROPID_ExtObject, out parentExtObject))
							((ProjectItem)parentExtObject).ProjectItems.AddFromFileSafely(itemPath);
					}
				} else {
					if (modelItem.ProjectItems != null)
						modelItem.ProjectItems.AddFromFileSafely(itemPath);
				}
			}
		}


		/// <summary>
		/// Closes the template's open document without saving and returns false if the close is
		/// refused. Custom templates are then taken out of the project: web projects use Delete,
		/// which also removes the file from storage, others use Remove, which leaves it on disk.
		/// </summary>
		public bool RemoveDocument(Project.ProjectManager project, ModelTemplate modelTemplate) {
			var document = GetDocument(project, modelTemplate);
			if (document != null) {
				if (!ServiceManager.Documents.CloseDocument(document, SaveOptions.DoNotSave))
					return false;
			}

			if (modelTemplate.Type == TemplateType.Custom) {
				string itemPath = modelTemplate.FullFileName;
				IVsHierarchy modelProject = VsModelProjectManager.Current.GetHierarchy(project);
				uint itemId;
				object extObject;
				if (VSConstants.S_OK == modelProject.ParseCanonicalName(itemPath, out itemId)
				&& VSConstants.S_OK == modelProject.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject)) {
					if (StartupInfo.IsWebProject)
						((ProjectItem)extObject).Delete();
					else
						((ProjectItem)extObject).Remove();
				}
			}
			return true;
		}

		bool TemplateDocumentFactoryService.RemoveDocument(Project.ProjectManager project, ModelTemplate modelTemplate) {
			return RemoveDocument(project, modelTemplate);
		}

		/// <summary>
		/// Finds the open template document whose Template equals the given one by ==, or null when
		/// none is open.
		/// </summary>
		private TemplateDocument GetDocument(Project.ProjectManager project, ModelTemplate modelTemplate) {
			ModelTemplate tmpl = modelTemplate;
			return project.TemplateDocuments.FirstOrDefault(od => od.Template == tmpl);
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Collects the names of open template documents so DocumentUtils.GenerateNewName can
		/// choose a name against them.
		/// </summary>
		private string GenerateNewName(string templateName) {
			var existedTabs = ServiceManager.Documents.OfType<TemplateDocument>().Select(td => td.Name);
			return DocumentUtils.GenerateNewName(templateName, existedTabs);
		}
		#endregion
	}
}
namespace Devart.EntityDeveloper.Vs {
	using System;
	using System.Linq;
	using Devart.Shell;
	using global::EntityDeveloper;
	using global::EntityDeveloper.NetShell;

	internal class VsQueryDocumentFactoryService : QueryDocumentFactoryService {
		IServiceProvider m_serviceProvider;
		public VsQueryDocumentFactoryService(IServiceProvider serviceProvider) {
			this.m_serviceProvider = serviceProvider;
		}

		#region QueryDocumentFactoryService Members

		/// <summary>
		/// Opens a new .eqry document named from the base name Query and the names of the open
		/// query documents.
		/// </summary>
		void QueryDocumentFactoryService.CreateNewDocument() {
			string templateName = GetNewTemplateBuilderName();

			EdUtils.CreateVsDocument(templateName + ".eqry", m_serviceProvider);
		}
		#endregion

		#region Helper methods
		private string GetNewTemplateBuilderName() {
			var existedTabs = ServiceManager.Documents.OfType<QueryDocument>().Select(td => td.Name);
			return DocumentUtils.GenerateNewName("Query", existedTabs);
		}
		#endregion
	}
}
namespace Devart.EntityDeveloper.Vs {
	using System;
	using System.Text;
	using Devart.Shell;
	using global::EntityDeveloper;

	/// <summary>
	/// Keeps aborted operations silent: OperationAbortException is suppressed and not treated as a
	/// message, EDApplicationException is shown as a message, no exception is fatal, and the text
	/// shown is the exception's own Message.
	/// </summary>
	internal class VsOperationAbortedErrorHandler : IErrorHandler {
		private VsOperationAbortedErrorHandler() { }

		public static readonly VsOperationAbortedErrorHandler Instance = new VsOperationAbortedErrorHandler();

		#region IErrorHandler Members

		/// <summary>
		/// Adds nothing to error reports.
		/// </summary>
		public void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception ex, IProductInfo productInfo) {
		}

		public IProductInfo GetProductInfo(object sender, Exception ex) {
			return null;
		}

		public bool IsFatalException(object sender, Exception ex) {
			return false;
		}

		public bool IsMessageException(object sender, Exception ex) {
			return !(ex is OperationAbortException);
		}

		public bool ShouldShowMessageException(object sender, Exception ex) {
			return ex is EDApplicationException;
		}

		public bool ShouldSuppressException(object sender, Exception ex) {
			return ex is OperationAbortException;
		}

		public bool ShouldTrackMessages(System.Windows.Forms.Control control) {
			return false;
		}

		public string GetCustomMessage(Exception e) {
			return e.Message;
		}

		#endregion
	}
}
namespace Devart.EntityDeveloper.Vs {
	using System;
	using Devart.Shell.Vs;
	using Microsoft.VisualStudio.OLE.Interop;

	/// <summary>
	/// Chooses command UI and editor GUIDs by whether the window holds an EdDocument, and
	/// translates no accelerators.
	/// </summary>
	internal class EmptyEditorController : IEditorController {
		internal static Guid odEditor = new Guid("c99aea30-8e36-4515-b76f-496f5a48a6aa");
		internal static Guid plainTextEditor = new Guid("907B68AE-8CA0-458c-9572-6E9C1572B3B9");

		private EmptyEditorController() { }

		public static readonly EmptyEditorController Instance = new EmptyEditorController();

		#region IEditorController Members

		public Guid GetCmdUIGuid(Devart.Shell.IDocumentWindow documentWindow) {
			if (documentWindow.Document is global::EntityDeveloper.NetShell.EdDocument)
				return Guids.EdDocumentUI;

			return Guids.OtherDocUI;
		}

		public Guid GetEditorTypeGuid(Devart.Shell.IDocumentWindow documentWindow) {
			if (documentWindow.Document is global::EntityDeveloper.NetShell.EdDocument)
				return odEditor;

			return plainTextEditor;
		}

		/// <summary>
		/// Clears both outputs and returns false, so no key is translated here.
		/// </summary>
		public bool TranslateAccelerator(Devart.Shell.IDocumentWindow documentWindow, MSG m, out Guid cmdSetId, out uint cmdId) {
			cmdSetId = Guid.Empty;
			cmdId = 0;
			return false;
		}

		#endregion
	}
}
