/* The Visual Studio package of the model designer: its registrations (editors, tool windows, options
   pages, custom tools, command table) and, when Visual Studio loads it, the wiring of the designer's
   services to the IDE's. */
namespace Devart.EntityDeveloper.Vs
{
	using System;
	using System.Linq;
	using System.Runtime.InteropServices;
	using EnvDTE;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Devart.Shell;
	using Devart.Shell.Vs;
	using global::EntityDeveloper;
	using global::EntityDeveloper.NetShell;
	using global::EntityDeveloper.Project;
	using global::EntityDeveloper.SourceControl;
	using IServiceProvider = System.IServiceProvider;

	[PackageRegistration(UseManagedResourcesOnly = true)]
	[InstalledProductRegistration("#110", "#112", ProductInfo.Version, IconResourceID = 400)]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideAutoLoad(UIContextGuids80.SolutionExists)]
	[ProvideEditorFactory(typeof(EditorFactory), 113)]
	[ProvideEditorExtension(typeof(EditorFactory), ".edml", 50)]
	[ProvideEditorExtension(typeof(EditorFactory), ".efml", 50)]
	[ProvideEditorExtension(typeof(EditorFactory), ".lqml", 50)]
	[ProvideEditorExtension(typeof(EditorFactory), ".dbml", 50)]
	[ProvideEditorExtension(typeof(EditorFactory), ".hbml", 50)]
	[ProvideEditorExtension(typeof(EditorFactory), ".daml", 50)]
	[ProvideEditorExtension(typeof(EditorFactory), ".edmx", 50)]
	[ProvideEditorExtension(typeof(EditorFactory), ".rlinq", 50)]
	[ProvideEditorLogicalView(typeof(EditorFactory), VSConstants.LOGVIEWID.Designer_string)]
	[ProvideEditorFactory(typeof(ViewEditorFactory), 114)]
	[ProvideEditorExtension(typeof(ViewEditorFactory), ".view", 50)]
	[ProvideToolWindow(typeof(ModelExplorerToolWindow), Style = VsDockStyle.Tabbed, Window = ToolWindowGuids.SolutionExplorer)]
	[ProvideToolWindow(typeof(DatabaseExplorerToolWindow), Style = VsDockStyle.Tabbed, Window = ToolWindowGuids.SolutionExplorer)]
	[ProvideToolWindow(typeof(DiagramOverviewToolWindow), Style = VsDockStyle.Tabbed, Window = ToolWindowGuids.SolutionExplorer)]
	[ProvideToolWindow(typeof(FindInModelToolWindow), Style = VsDockStyle.Tabbed, Window = ToolWindowGuids.SolutionExplorer)]
	[ProvideToolWindow(typeof(FindResultsToolWindow), Style = VsDockStyle.Tabbed, Window = ToolWindowGuids.SolutionExplorer)]
	[ProvideOptionPage(typeof(VsGeneralOptionsPage), "Entity Developer", "General", 110, 115, true)]
	[ProvideOptionPage(typeof(VsDiagramGeneralOptionsPage), "Entity Developer", "Diagram General", 110, 115, true)]
	[ProvideOptionPage(typeof(VsDiagramNotationOptionsPage), "Entity Developer", "Diagram Notation", 110, 115, true)]
	[ProvideOptionPage(typeof(VsDiagramPageOptionsPage), "Entity Developer", "Diagram Page", 110, 115, true)]
	[ProvideOptionPage(typeof(VsDiagramPrintOptionsPage), "Entity Developer", "Diagram Print", 110, 115, true)]
	[ProvideOptionPage(typeof(VsNhibernateOptionsPage), "Entity Developer", "NHibernate", 110, 115, true)]
	[ProvideOptionPage(typeof(VsDB2OptionsPage), "Entity Developer", "DB2", 110, 115, true)]
	[ProvideOptionPage(typeof(VsOracleOptionsPage), "Entity Developer", "Oracle", 110, 115, true)]
	[ProvideOptionPage(typeof(VsMySqlOptionsPage), "Entity Developer", "MySQL", 110, 115, true)]
	[ProvideOptionPage(typeof(VsPgSqlOptionsPage), "Entity Developer", "PostgreSQL", 110, 115, true)]
	[ProvideOptionPage(typeof(VsSQLiteOptionsPage), "Entity Developer", "SQLite", 110, 115, true)]
	[ProvideOptionPage(typeof(VsSqlServerOptionsPage), "Entity Developer", "SQL Server", 110, 115, true)]
	[ProvideOptionPage(typeof(VsFirebirdOptionsPage), "Entity Developer", "Firebird", 110, 115, true)]
	[ProvideOptionPage(typeof(VsSalesforceOptionsPage), "Entity Developer", "Salesforce", 110, 115, true)]
	[ProvideOptionPage(typeof(VsZohoOptionsPage), "Entity Developer", "Zoho", 110, 115, true)]
	[ProvideOptionPage(typeof(VsSugarOptionsPage), "Entity Developer", "SugarCRM", 110, 115, true)]
	[ProvideOptionPage(typeof(VsDynamicsOptionsPage), "Entity Developer", "Dynamics", 110, 115, true)]
	[ProvideOptionPage(typeof(VsMailChimpOptionsPage), "Entity Developer", "MailChimp", 110, 115, true)]
	[ProvideOptionPage(typeof(VsMagentoOptionsPage), "Entity Developer", "Magento", 110, 115, true)]
	[ProvideOptionPage(typeof(VsExactTargetOptionsPage), "Entity Developer", "ExactTarget", 110, 115, true)]
	[ProvideOptionPage(typeof(VsFreshBooksOptionsPage), "Entity Developer", "FreshBooks", 110, 115, true)]
	[ProvideOptionPage(typeof(VsQuickBooksOptionsPage), "Entity Developer", "QuickBooks", 110, 115, true)]
	[ProvideOptionPage(typeof(VsBigcommerceOptionsPage), "Entity Developer", "Bigcommerce", 110, 115, true)]
	[ProvideOptionPage(typeof(VsBigQueryOptionsPage), "Entity Developer", "BigQuery", 110, 115, true)]
	[ProvideObject(typeof(EntityGenerator))]
	[CodeGeneratorRegistration(typeof(EntityGenerator), "DevartEfGenerator", CSharpContext, GeneratesDesignTimeSource = true)]
	[CodeGeneratorRegistration(typeof(EntityGenerator), "DevartEfGenerator", VisualBasicContext, GeneratesDesignTimeSource = true)]
	[ProvideObject(typeof(EFCoreGenerator))]
	[CodeGeneratorRegistration(typeof(EFCoreGenerator), "DevartEFCoreGenerator", CSharpContext, GeneratesDesignTimeSource = true)]
	[CodeGeneratorRegistration(typeof(EFCoreGenerator), "DevartEFCoreGenerator", VisualBasicContext, GeneratesDesignTimeSource = true)]
	[ProvideObject(typeof(LinqToSqlGenerator))]
	[CodeGeneratorRegistration(typeof(LinqToSqlGenerator), "DevartLinqToSqlGenerator", CSharpContext, GeneratesDesignTimeSource = true)]
	[CodeGeneratorRegistration(typeof(LinqToSqlGenerator), "DevartLinqToSqlGenerator", VisualBasicContext, GeneratesDesignTimeSource = true)]
	[ProvideObject(typeof(HibernateGenerator))]
	[CodeGeneratorRegistration(typeof(HibernateGenerator), "DevartHibernateGenerator", CSharpContext, GeneratesDesignTimeSource = true)]
	[CodeGeneratorRegistration(typeof(HibernateGenerator), "DevartHibernateGenerator", VisualBasicContext, GeneratesDesignTimeSource = true)]
	[ProvideObject(typeof(DataAccessGenerator))]
	[CodeGeneratorRegistration(typeof(DataAccessGenerator), "DevartDataAccessGenerator", CSharpContext, GeneratesDesignTimeSource = true)]
	[CodeGeneratorRegistration(typeof(DataAccessGenerator), "DevartDataAccessGenerator", VisualBasicContext, GeneratesDesignTimeSource = true)]
	[Guid(Guids.PackageString)]
	public sealed class EntityDeveloperPackage : Package
	{
		private const string CSharpContext = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		private const string VisualBasicContext = "{164B10B9-B200-11D0-8C61-00A0C91E29D5}";

		/// <summary>
		/// Id of the designer's options module, which makes the controls of the options pages.
		/// </summary>
		internal static readonly Guid OptionsModuleId = new Guid("0A62FB8B-91A2-4e73-B80A-1C517EF24B90");

		private static bool initialized;
		private static VsThemeService themeService;
		private static ToolWindowsVisibilityHelper visibilityHelper;
		private static VsScaffoldingService scaffoldingService;

		/// <summary>
		/// The IDE's services, for code the IDE creates without a site (editor factories, the model
		/// project manager).
		/// </summary>
		internal static IServiceProvider DefaultServiceProvider { get; private set; }

		/// <summary>
		/// True when the IDE has themes (Visual Studio 2012, version 11, and later): tool windows then
		/// get their own toolbars and themed colours.
		/// </summary>
		internal static bool UseThemes { get; private set; }

		internal static IVsThemeService ThemeService
		{
			get { return themeService; }
		}

		internal static IOleCommandTarget ScaffoldingCommandTarget
		{
			get { return scaffoldingService; }
		}

		protected override void Initialize()
		{
			base.Initialize();
			Connect(this);

			IVsRegisterEditors registerEditors = GetService(typeof(SVsRegisterEditors)) as IVsRegisterEditors;
			if (registerEditors != null)
			{
				uint cookie;
				Guid editorId = typeof(EditorFactory).GUID;
				registerEditors.RegisterEditor(ref editorId, EditorFactory.Current, out cookie);
				editorId = typeof(ViewEditorFactory).GUID;
				registerEditors.RegisterEditor(ref editorId, ViewEditorFactory.Current, out cookie);
			}

			var priorityTargets = GetService(typeof(SVsRegisterPriorityCommandTarget)) as IVsRegisterPriorityCommandTarget;
			if (priorityTargets != null)
			{
				uint cookie;
				priorityTargets.RegisterPriorityCommandTarget(0, scaffoldingService, out cookie);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Disconnect();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Wires the designer to the IDE's services: the IDE's windows and documents, the
		/// source-control gate, the template and query documents, the theme colours, the options
		/// module and the model projects. Tool window visibility follows the IDE's selection when the
		/// IDE offers selection monitoring.
		/// </summary>
		internal static void Connect(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			if (serviceProvider == DefaultServiceProvider)
				return;
			// Connecting to another IDE first lets go of the one connected before.
			Disconnect();
			DefaultServiceProvider = serviceProvider;

			int ideVersion = GetIdeVersion(serviceProvider);
			UseThemes = ideVersion > 10;
			StartupInfo.IsUnderVs = true;

			ServiceManager.Windows = new VsWindowsService();
			ServiceManager.Documents.Factory = OpenModelDocument;
			if (!ServiceManager.ErrorHandlers.Contains(VsOperationAbortedErrorHandler.Instance))
				ServiceManager.ErrorHandlers.Add(VsOperationAbortedErrorHandler.Instance);
			ServiceManager.Modules.Register(OptionsModuleId, new OptionsModule());
			RequestManager.SetHandler(new VsRequestHandler(serviceProvider));
			TemplateDocumentFactory.Instance.Service = new VsTemplateDocumentFactoryService(serviceProvider);
			QueryDocumentFactory.Instance.Service = new VsQueryDocumentFactoryService(serviceProvider);
			themeService = new VsThemeService(serviceProvider, ideVersion);
			scaffoldingService = new VsScaffoldingService();
			if (!initialized)
			{
				// The model project events are attached once per process.
				VsModelProjectManager.Current.Init();
				initialized = true;
			}

			if (serviceProvider.GetService(typeof(SVsShellMonitorSelection)) != null && serviceProvider.GetService(typeof(IVsDebugger)) != null)
				visibilityHelper = new ToolWindowsVisibilityHelper(serviceProvider);
		}

		/// <summary>
		/// Undoes Connect: the theme and visibility listeners are released.
		/// </summary>
		internal static void Disconnect()
		{
			if (visibilityHelper != null)
			{
				visibilityHelper.Dispose();
				visibilityHelper = null;
			}
			if (themeService != null)
			{
				themeService.Dispose();
				themeService = null;
			}
			RequestManager.SetHandler(null);
			DefaultServiceProvider = null;
		}

		/// <summary>
		/// The IDE's major version from DTE.Version ("17.0" gives 17); 10 when it can't be read.
		/// </summary>
		private static int GetIdeVersion(IServiceProvider serviceProvider)
		{
			var dte = serviceProvider.GetService(typeof(DTE)) as DTE;
			int version;
			if (dte != null && dte.Version != null && int.TryParse(dte.Version.Split('.')[0], out version))
				return version;
			return 10;
		}

		/// <summary>
		/// Opens a model file as a diagram document: the diagram whose view is asked for, else the
		/// model's first diagram, else a new "Main" diagram.
		/// </summary>
		private static IDocument OpenModelDocument(string fileName, string view, Guid editorFactoryId)
		{
			OrmProject project = ModelProjectManager.Instance.Open(fileName);
			ModelDiagram diagram = project.Model.Settings.Diagrams.FirstOrDefault(d => string.Equals(d.ViewFile, view, StringComparison.OrdinalIgnoreCase))
				?? project.Model.Settings.Diagrams.FirstOrDefault();
			if (diagram == null)
			{
				diagram = new ModelDiagram { Name = "Main" };
				project.Model.Settings.Diagrams.Add(diagram);
			}
			if (!project.FindView(diagram.ViewFile))
				project.AddView(diagram.ViewFile);
			return EditorFactory.Current.OpenDocument(project, diagram);
		}

		/// <summary>
		/// The designer's options module: each page is the designer's options control for the
		/// page's option group.
		/// </summary>
		private sealed class OptionsModule : IOptionProvider
		{
			public object CreateOptionPage(string pageId)
			{
				return new Devart.Shell.Controls.BaseOptionsControl { Name = pageId };
			}
		}
	}
}
