/*
 * Holds shared compile-time strings and one numeric limit: the executable name, file extensions
 * and open-file filters for each supported model format, help locations, template category and
 * template display names grouped by ORM, ORM display names, and the Express edition entity cap
 * with its two messages. Const members are copied into every caller at compile time, so a changed
 * value only reaches code rebuilt against it. Template lookups depend on exact string values,
 * including whether a name ends in 'VB' or 'Visual Basic'.
 */
namespace EntityDeveloper
{
	using System;

	/// <summary>
	/// Various constants that might be used in EntityDeveloper
	/// </summary>
	internal static class EntityDeveloperConstants
	{
		/// <summary>
		/// Holds only a file name with no directory. ProductInfo.OpenConfiguration spells out the
		/// matching .config name as its own literal, so renaming this constant does not move that
		/// configuration path.
		/// </summary>
		public const string EntityDeveloperFileName = "EntityDeveloper.exe";

		// File extenstions for model settings, diagram settings
		public const string ModelSettingsExtension = ".edps";

		/// <summary>
		/// Extensions keep their leading dot, so they compare directly with what Path.GetExtension
		/// returns, for example ".view" for "Main.view".
		/// </summary>
		public const string DiagramSettingFileExtension = ".view";

		// Template datasource
		public const string TemplateFileExtension = ".tmpl";

		public const string QueryFileExtension = ".eqry";

		// LINQ
		public const string LinqModelExtension = ".lqml";

		/// <summary>
		/// Format pairs: .lqml is matched with .dbml here, and the Entity Framework section pairs
		/// .edml with .edmx the same way, each with its own filter.
		/// </summary>
		public const string MicrosoftLinqModelExtension = ".dbml";

		/// <summary>
		/// Filters follow the 'description|pattern' form that FileDialog.Filter expects; joining
		/// two with '|', for example LinqModelFileFilter + "|" + MicrosoftLinqModelFileFilter,
		/// gives a dialog with two selectable entries.
		/// </summary>
		public const string LinqModelFileFilter = "LINQ to SQL (*.lqml)|*.lqml";

		public const string MicrosoftLinqModelFileFilter = "Microsoft LINQ to SQL (*.dbml)|*.dbml";

		// Entity Framework
		public const string EntityModelExtension = ".edml";
		public const string MicrosoftEntityModelExtension = ".edmx";

		public const string EntityModelFileFilter = "Devart Entity Framework (*.edml)|*.edml";

		public const string MicrosoftEntityModelFileFilter = "Microsoft Entity Framework (*.edmx)|*.edmx";
		/// <summary>
		/// Not an extension: this is the build action name that EntityGenerator.BuildActionName
		/// returns.
		/// </summary>
		public const string EntityBuildActionName = "DevartEntityDeploy";

		// Hibernate
		public const string HibernateModelExtension = ".hbml";

		/// <summary>
		/// NHibernate has one format and one filter, with no second extension paired beside .hbml.
		/// </summary>
		public const string HibernateModelFileFilter = "Devart NHibernate (*.hbml)|*.hbml";

		public const string TelerikRLinqModelExtension = ".rlinq";
		public const string TelerikRLinqModelFileFilter = "Telerik Data Access (*.rlinq)|*.rlinq";

		public const string DataAccessModelExtension = ".daml";
		/// <summary>
		/// The .rlinq and .daml filters share the same description text and differ only in their
		/// patterns, so a combined filter list would show two entries with identical labels.
		/// </summary>
		public const string DataAccessModelFileFilter = "Telerik Data Access (*.daml)|*.daml";

		public const string EntityDACModelExtension = ".enml";
		public const string EntityDACModelFileFilter = "EntityDAC (*.enml)|*.enml";

		/// <summary>
		/// Each extension is repeated inside its filter's pattern after '*', so a changed extension
		/// must be changed in the matching filter as well.
		/// </summary>
		public const string EFCoreModelExtension = ".efml";
		public const string EFCoreModelFileFilter = "Devart EF Core (*.efml)|*.efml";

		/// <summary>
		/// Help locations are kept as verbatim strings; nothing in this class chooses among the
		/// three.
		/// </summary>
		public const string HxHelpUrl = @"ms-help://Devart.EntityDeveloper/EntityDeveloper/Overview.html";
		public const string HxHelpUrl2 = @"ms-xhelp:///?method=f1&query=devart.entitydeveloper&product=vs&productversion=100&locale=en-us";
		public const string HelpUrl = "https://www.devart.com/entitydeveloper/docs/";

		// Template categories
		public const string TemplateCategoryDataAccess = "Data Access Layer";
		public const string TemplateCategoryDomain = "Domain Layer";
		public const string TemplateCategoryPresentation = "Presentation Layer";
		public const string SharedTemplatesDirectory = "Shared Templates";

		// ASP.NET MVC Template names
		public const string AspNetMvcControllerCs = "MVC Controller C#";
		public const string AspNetMvcControllerVb = "MVC Controller VB";
		public const string AspNetMvcViewCs = "MVC View C#";
		public const string AspNetMvcViewVb = "MVC View VB";
		/// <summary>
		/// Only a C# form exists for this bootstrap view name; the other MVC names come in C# and
		/// VB pairs.
		/// </summary>
		public const string AspNetMvcViewBootstrapCs = "MVC View Bootstrap C#";

		// Template names
		// POCO
		public const string DataTransferObjectCs = "Data Transfer Object C#";
		public const string DataTransferObjectVb = "Data Transfer Object VB";
		public const string DataAnnotationsMetadataCs = "Data Annotations Metadata C#";
		public const string DataAnnotationsMetadataVb = "Data Annotations Metadata VB";

		// Entity Framework
		public const string EmptyCsTemplateName = "Empty C#";
		/// <summary>
		/// From this section on, most Visual Basic names spell out 'Visual Basic', while the MVC
		/// and POCO names above end in 'VB'.
		/// </summary>
		public const string EmptyVbTemplateName = "Empty Visual Basic";

		public const string EntityCsTemplateName = "Entity C#";
		public const string EntityVbTemplateName = "Entity Visual Basic";

		public const string EntityPOCOCsTemplateName = "Entity POCO C#";
		public const string EntityPOCOVbTemplateName = "Entity POCO Visual Basic";

		public const string EntitySelfTrackingCsTemplateName = "Entity Self-Tracking C#";
		public const string EntitySelfTrackingVbTemplateName = "Entity Self-Tracking Visual Basic";

		public const string EntityDbContextCsTemplateName = "Entity DbContext C#";
		public const string EntityDbContextVbTemplateName = "Entity DbContext Visual Basic";

		/// <summary>
		/// Every C# RepositoryAndUnitOfWork constant in this class holds this same string, and
		/// every VB one holds the Visual Basic string below, so the name alone does not tell which
		/// ORM a repository template belongs to.
		/// </summary>
		public const string EntityCsRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work C#";
		public const string EntityVbRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work Visual Basic";

		public const string EntityCsWcfRiaDomainServiceTemplateName = "Entity WCF RIA Domain Service C#";
		public const string EntityVBWcfRiaDomainServiceTemplateName = "Entity WCF RIA Domain Service Visual Basic";

		// LinqConnect
		public const string LinqConnectCsTemplateName = "LinqConnect C#";
		public const string LinqConnectVbTemplateName = "LinqConnect Visual Basic";

		public const string LinqConnectCsPOCOTemplateName = "LinqConnect POCO C#";
		public const string LinqConnectVbPOCOTemplateName = "LinqConnect POCO Visual Basic";

		/// <summary>
		/// Fluent mapping templates, like the NHibernate Loquacious and ActiveRecord ones, have a
		/// C# name only.
		/// </summary>
		public const string LinqConnectCsFluentMappingTemplateName = "LinqConnect Fluent Mapping C#";

		public const string LinqConnectCsRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work C#";
		public const string LinqConnectVbRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work Visual Basic";

		public const string LinqConnectCsWcfRiaDomainServiceTemplateName = "LinqConnect WCF RIA Domain Service C#";
		public const string LinqConnectVBWcfRiaDomainServiceTemplateName = "LinqConnect WCF RIA Domain Service Visual Basic";

		// Old LinqConnect
		public const string OldLinqConnectCsTemplateName = "LINQ C#";
		/// <summary>
		/// These older names differ from the current ones above, so a lookup by name can tell the
		/// two sets apart.
		/// </summary>
		public const string OldLinqConnectVbTemplateName = "LINQ Visual Basic";

		//LINQ to SQL
		public const string MsLinqCsTemplateName = "LINQ to SQL C#";
		public const string MsLinqVbTemplateName = "LINQ to SQL Visual Basic";

		public const string MsLinqCsRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work C#";
		public const string MsLinqVbRepositoryAndUnitOfWorkTemplateName = "Repository And Unit of Work Visual Basic";

		public const string MsLinqCsWindowsPhoneTemplateName = "LINQ to SQL C# for Windows Phone";
		public const string MsLinqVbWindowsPhoneTemplateName = "LINQ to SQL Visual Basic for Windows Phone";

		public const string MsLinqCsPOCOTemplateName = "LINQ to SQL POCO C#";
		public const string MsLinqVbPOCOTemplateName = "LINQ to SQL POCO Visual Basic";

		public const string MsLinqCsWcfRiaDomainServiceTemplateName = "LINQ to SQL WCF RIA Domain Service C#";
		public const string MsLinqVBWcfRiaDomainServiceTemplateName = "LINQ to SQL WCF RIA Domain Service Visual Basic";

		//NHibernate
		public const string HibernateCsTemplateName = "NHibernate C#";
		public const string HibernateVbTemplateName = "NHibernate Visual Basic";

		public const string HibernateFluentMappingCsTemplateName = "NHibernate FluentMapping C#";

		public const string HibernateLoquaciousMappingCsTemplateName = "NHibernate Loquacious C#";

		public const string HibernateActiveRecordCsTemplateName = "NHibernate ActiveRecord C#";

		public const string HibernateRepositoryAndUnitOfWorkCsTemplateName = "Repository And Unit of Work C#";
		public const string HibernateRepositoryAndUnitOfWorkVBTemplateName = "Repository And Unit of Work Visual Basic";

		//Telerik Data Access
		public const string DataAccessCsTemplateName = "Telerik Data Access C#";
		public const string DataAccessVbTemplateName = "Telerik Data Access Visual Basic";

		public const string DataAccessRepositoryAndUnitOfWorkCsTemplateName = "Repository And Unit of Work C#";
		public const string DataAccessRepositoryAndUnitOfWorkVBTemplateName = "Repository And Unit of Work Visual Basic";

		//EF Core
		public const string EFCoreCsTemplateName = "EF Core C#";
		public const string EFCoreVbTemplateName = "EF Core Visual Basic";

		public const string EFCoreRepositoryAndUnitOfWorkCsTemplateName = "Repository And Unit of Work C#";
		public const string EFCoreRepositoryAndUnitOfWorkVBTemplateName = "Repository And Unit of Work Visual Basic";

		/// <summary>
		/// ORM display names are separate from the filter descriptions; OrmDataAccess, for
		/// instance, is shorter than the .daml filter's description, so one cannot stand in for the
		/// other.
		/// </summary>
		public const string OrmMsLinq = "LINQ to SQL";
		public const string OrmLinqConnect = "Devart LinqConnect";
		public const string OrmEntityFramework = "Entity Framework";
		public const string OrmEFCore = "EF Core";
		public const string OrmNHibernate = "NHibernate";
		public const string OrmEntityDAC = "EntityDAC";
		public const string OrmDataAccess = "Data Access";

		/// <summary>
		/// Both messages below embed this cap through {0}; with 10 the text reads 'allows maximum
		/// 10 entities in the model'.
		/// </summary>
		public const int ExpressMaxEntityCount = 10;

		/// <summary>
		/// string.Format cannot appear in a constant expression, so these two are static readonly
		/// and are formatted once at type initialization.
		/// </summary>
		public static readonly string CantAddClassExpress = string.Format("Can't add the class. The Express Edition of Entity Developer allows maximum {0} entities in the model. To remove this limitation please purchase a commercial license for Entity Developer.", ExpressMaxEntityCount);
		public static readonly string CantAddMethodExpress = string.Format("Can't add the method. The Express Edition of Entity Developer allows maximum {0} entities in the model. To remove this limitation please purchase a commercial license for Entity Developer.", ExpressMaxEntityCount);
		public const string NewViewPrefix = "New";
	}
}
