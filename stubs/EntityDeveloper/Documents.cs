/* Stand-in of the model designer application (not in the tree): open model projects
   (EntityDeveloper.Project), the designer's documents and their factories (EntityDeveloper.NetShell),
   the source-control gate (EntityDeveloper.SourceControl) and the dialogs the package shows. */
namespace EntityDeveloper.Project
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using EntityDeveloper.NetShell;

	/// <summary>
	/// An open model file and its template documents. Instance and Current reach the registry of
	/// open projects.
	/// </summary>
	public abstract class ProjectManager
	{
		private readonly List<TemplateDocument> templateDocuments = new List<TemplateDocument>();

		public static ModelProjectManager Instance { get { return ModelProjectManager.Instance; } }
		public static ModelProjectManager Current { get { return ModelProjectManager.Instance; } }

		public string FileName { get; protected set; }
		public IList<TemplateDocument> TemplateDocuments { get { return templateDocuments; } }
	}

	public class ModelProjectItem
	{
		public string FileName { get; set; }
	}

	/// <summary>
	/// An open model: its views (diagram windows), language and state.
	/// </summary>
	public class ModelProject : ProjectManager
	{
		private readonly List<string> views = new List<string>();

		public static event Action<ModelProject> Opened;
		public static event Action<ModelProject> Closed;
		public static event Action<ModelProject> Saved;

		public ModelProject(ContextModel model)
		{
			Model = model;
			FileName = model.FullFileName;
		}

		public ContextModel Model { get; private set; }
		public ContextModel Context { get { return Model; } }
		public ModelLanguage DefaultLanguage { get; set; }
		public bool EventsSuspended { get; set; }
		public bool RunningCustomTool { get; set; }
		public bool IsModified { get; set; }
		public IList<string> Views { get { return views; } }

		public bool FindView(string viewName)
		{
			return views.Contains(viewName ?? string.Empty, StringComparer.OrdinalIgnoreCase);
		}

		public void AddView(string viewName)
		{
			views.Add(viewName ?? string.Empty);
		}

		public ModelProjectItem GetModelProjectItem()
		{
			return new ModelProjectItem { FileName = FileName };
		}

		public ModelProject GetProject()
		{
			return this;
		}

		public void ModifyFileName(string fileName)
		{
			FileName = fileName;
			Model.FullFileName = fileName;
		}

		/// <summary>
		/// Saves the model to its file and tells the listeners.
		/// </summary>
		public void Save()
		{
			EdModelManager.SaveToFile(Model, FileName);
			IsModified = false;
			var handler = Saved;
			if (handler != null)
				handler(this);
		}

		internal static void RaiseOpened(ModelProject project)
		{
			var handler = Opened;
			if (handler != null)
				handler(project);
		}

		internal static void RaiseClosed(ModelProject project)
		{
			var handler = Closed;
			if (handler != null)
				handler(project);
		}
	}

	/// <summary>
	/// A model project with its template documents and diagrams.
	/// </summary>
	public class OrmProject : ModelProject
	{
		public OrmProject(ContextModel model) : base(model) { }

		public ContextModel Project { get { return Model; } }
		public IList<TemplateDocument> Templates { get { return TemplateDocuments; } }
		public ModelDiagram BrowsedDiagram { get; private set; }

		public void BrowseDiagram(ModelDiagram diagram)
		{
			BrowsedDiagram = diagram;
		}
	}

	/// <summary>
	/// The open model projects and the one selected.
	/// </summary>
	public class ModelProjectManager
	{
		public static readonly ModelProjectManager Instance = new ModelProjectManager();

		private readonly List<OrmProject> projects = new List<OrmProject>();

		public ModelProject SelectedProject { get; set; }
		public IList<OrmProject> Projects { get { return projects; } }

		/// <summary>
		/// Opens a model file (or returns it when it is open already) and makes it the selected one.
		/// </summary>
		public OrmProject Open(string fileName)
		{
			OrmProject project = GetProjectByFileName(fileName);
			if (project == null)
			{
				project = new OrmProject(EdModelManager.LoadFromFile(fileName));
				projects.Add(project);
				ModelProject.RaiseOpened(project);
			}
			SelectedProject = project;
			return project;
		}

		public void Close(ModelProject project)
		{
			var orm = project as OrmProject;
			if (orm != null && projects.Remove(orm))
			{
				if (SelectedProject == project)
					SelectedProject = null;
				ModelProject.RaiseClosed(project);
			}
		}

		public OrmProject GetProjectByFileName(string fileName)
		{
			return projects.FirstOrDefault(p => string.Equals(p.FileName, fileName, StringComparison.OrdinalIgnoreCase));
		}

		public ModelProject GetProject(string fileName)
		{
			return GetProjectByFileName(fileName);
		}
	}
}

namespace EntityDeveloper.NetShell
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using Devart.Shell;
	using EntityDeveloper.Project;

	public enum ContextMenuKind
	{
		Designer, DesignerArea, SubjectArea, Class, EdmClass, StoreClass, Enum, Function, ComplexType, Property,
		ModuleProperty, Association, EdmAssociation, StoreAssociation, EnumProperty, Table, Column, Relation, Index,
		View, Package, Routine, Parameter, Resultset, Trigger, DatabaseModel, EmptyClipboard, AssociationClipboard,
		AnnotationClipboard, NestedModuleClipboard, MultipleSelectionClipboard, ModuleClipboard, PropertyClipboard,
		ComplexTypeClipboard
	}

	/// <summary>
	/// The colours of the IDE's current theme, as the designer's windows use them.
	/// </summary>
	public interface IVsThemeSnapshot
	{
		bool NoBorders { get; }
		Color TreeViewBgColor { get; }
		Color TreeViewForeColor { get; }
		Color TreeViewSelectedItemActiveBgColor { get; }
		Color TreeViewSelectedItemActiveForeColor { get; }
		Color TreeViewSelectedItemInactiveBgColor { get; }
		Color TreeViewSelectedItemInactiveForeColor { get; }
		Color ToolWindowForeColor { get; }
		Color ToolWindowBackgroundColor { get; }
	}

	public interface IVsThemeService
	{
		event EventHandler ThemeChanged;
		bool UseThemedColors { get; }
		IVsThemeSnapshot GetSnapshot();
		void ShowContextMenu(ContextMenuKind kind, short screenX, short screenY);
	}

	public interface IModelContainer
	{
		void Initialize(ContextModel model);
	}

	/// <summary>
	/// Makes, opens and removes the diagram documents of a model.
	/// </summary>
	public interface IDocumentFactory
	{
		IDocument CreateDocument(ModelProject project, ModelDiagram modelDiagram, List<Class> classesToAdd);
		IDocument OpenDocument(ModelProject project, ModelDiagram modelDiagram);
		bool RemoveDocument(ModelProject project, ModelDiagram modelDiagram);
	}

	public abstract class EdDocumentBase : Devart.Shell.Utils.Document
	{
		protected EdDocumentBase(string fileName) : base(fileName) { }
	}

	/// <summary>
	/// A diagram of a model open in a window; its moniker is the diagram's view file.
	/// </summary>
	public class EdDocument : EdDocumentBase, IModelContainer
	{
		private readonly List<object> elements = new List<object>();

		public EdDocument(ModelDiagram modelDiagram, string fileName, bool isNew) : base(fileName)
		{
			ModelDiagram = modelDiagram;
			Moniker = ModelDiagramUtils.GetViewFileName(fileName, modelDiagram.ViewFile);
			Name = modelDiagram.Name;
		}

		public ModelDiagram ModelDiagram { get; private set; }
		public ContextModel Model { get; private set; }

		public void Initialize(ContextModel model, List<Class> classesToAdd)
		{
			Model = model;
			if (classesToAdd != null)
				elements.AddRange(classesToAdd);
		}

		void IModelContainer.Initialize(ContextModel model)
		{
			Model = model;
			elements.AddRange(model.Classes);
		}

		public IEnumerable<object> GetElements()
		{
			return elements;
		}

		/// <summary>
		/// Saves the model to its file and writes the diagram's view file beside it.
		/// </summary>
		public void Save()
		{
			if (Model != null)
				EdModelManager.SaveToFile(Model, FileName);
			System.IO.File.WriteAllText(Moniker, "<View Diagram=\"" + ModelDiagram.Name + "\" />");
			SetModified(false);
		}
	}

	public class TemplateDocument : Devart.Shell.Utils.Document
	{
		public TemplateDocument(ModelTemplate template, string fileName) : base(fileName)
		{
			Template = template;
			Name = template.Name;
		}

		public ModelTemplate Template { get; private set; }
	}

	public class QueryDocument : Devart.Shell.Utils.Document
	{
		public QueryDocument(string fileName) : base(fileName) { }
	}

	public interface TemplateDocumentFactoryService
	{
		void DoAction(ProjectManager project, ModelTemplate modelTemplate, TemplateDescriptorAction action);
		void ShowDocument(ProjectManager project, ModelTemplate modelTemplate);
		void ShowDocument(string fileName);
		bool RemoveDocument(ProjectManager project, ModelTemplate modelTemplate);
	}

	public interface QueryDocumentFactoryService
	{
		void CreateNewDocument();
	}

	/// <summary>
	/// Template documents of the designer; the IDE's service opens them in the IDE.
	/// </summary>
	public class TemplateDocumentFactory
	{
		public static readonly TemplateDocumentFactory Instance = new TemplateDocumentFactory();

		public TemplateDocumentFactoryService Service { get; set; }

		/// <summary>
		/// Opens a built-in template as a new template document of the project.
		/// </summary>
		public TemplateDocument TranslateBuiltinTemplate(ProjectManager project, ModelTemplate modelTemplate)
		{
			var document = new TemplateDocument(modelTemplate, modelTemplate.Name + ".tmpl");
			project.TemplateDocuments.Add(document);
			ServiceManager.Documents.Add(document);
			return document;
		}
	}

	public class QueryDocumentFactory
	{
		public static readonly QueryDocumentFactory Instance = new QueryDocumentFactory();

		public QueryDocumentFactoryService Service { get; set; }
	}
}

namespace EntityDeveloper.SourceControl
{
	using System;

	/// <summary>
	/// Asks the source control whether files may be changed or saved.
	/// </summary>
	public interface IRequestHandler
	{
		bool CanSave(string[] paths);
		bool CanModify(string[] paths);
	}

	public class EdSourceControlException : EDApplicationException
	{
		public EdSourceControlException(string message) : base(message) { }
	}

	/// <summary>
	/// The gate every write passes: Instance is null until a handler is set.
	/// </summary>
	public class RequestManager
	{
		private readonly IRequestHandler handler;

		private RequestManager(IRequestHandler handler)
		{
			this.handler = handler;
		}

		public static RequestManager Instance { get; private set; }

		public static void SetHandler(IRequestHandler handler)
		{
			Instance = handler == null ? null : new RequestManager(handler);
		}

		public bool CanModify(params string[] paths)
		{
			return handler.CanModify(paths);
		}

		public bool CanSave(params string[] paths)
		{
			return handler.CanSave(paths);
		}
	}
}

namespace EntityDeveloper.TemplateEngine
{
	using System.Collections.Generic;

	public enum OutputProjectItemType { Solution, Project, Folder }

	/// <summary>
	/// A node of the solution tree the user picks an output place from.
	/// </summary>
	public class OutputProjectItem
	{
		private readonly List<OutputProjectItem> subItems = new List<OutputProjectItem>();

		public string Name { get; set; }
		public OutputProjectItemType Type { get; set; }
		public OutputProjectItem Parent { get; set; }
		public List<OutputProjectItem> SubItems { get { return subItems; } }
	}
}

namespace EntityDeveloper.Dialogs
{
	using System.Windows.Forms;
	using EntityDeveloper.TemplateEngine;

	/// <summary>
	/// Lets the user pick a project or folder of the solution.
	/// </summary>
	public class SelectProjectFolderForm : Form
	{
		public OutputProjectItem RootItem { get; set; }
		public OutputProjectItem SelectedItem { get; set; }
	}

	/// <summary>
	/// Tells the user that a newer version is out.
	/// </summary>
	public class CheckProductVersionsForm : Form
	{
	}
}

namespace EntityDeveloper
{
	using System;
	using System.Net;

	/// <summary>
	/// Asks the product's site for the latest version.
	/// </summary>
	public class HttpHandler
	{
		public string GetLatestVersion(string url, string buildType, string productName, string lastKey, bool activated, string locale, string version, string productId, string editions)
		{
			if (string.IsNullOrEmpty(url))
				throw new InvalidOperationException("No update address is set.");
			using (var client = new WebClient())
			{
				client.QueryString["product"] = productName;
				client.QueryString["version"] = version;
				client.QueryString["editions"] = editions;
				return client.DownloadString(url).Trim();
			}
		}
	}
}

namespace Devart.Common
{
	/// <summary>
	/// Base of resource key holders: string resources by key.
	/// </summary>
	public class Res
	{
		public static string GetString(string key)
		{
			return key;
		}
	}
}

namespace Devart.Common.Design
{
	using System;

	public static class VersionHelper
	{
		/// <summary>
		/// Turns the integer a project's TargetFramework property holds (0x00040006 for 4.6) into
		/// the version 0.4.6.x form the callers compare against ("4.6.1" gives 0.4.6.1).
		/// </summary>
		public static Version TargetVersionToMonikers(int targetFramework)
		{
			int major = (targetFramework >> 16) & 0xFFFF;
			int minor = targetFramework & 0xFFFF;
			int build = 0;
			if (minor >= 10)
			{
				build = minor % 10;
				minor /= 10;
			}
			return new Version(0, major, minor, build);
		}
	}
}
