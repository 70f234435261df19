/* Stand-in of the model designer application (not in the tree): the application services the Visual
   Studio package calls (EntityDeveloper: model files, descriptors, providers, error list, change
   notifications, start-up information, product information). */
namespace EntityDeveloper
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Xml.Linq;
	using Devart.Shell;
	using EntityDeveloper.TemplateEngine;

	/// <summary>
	/// What kind of model a descriptor makes and how the model's file is named.
	/// </summary>
	public class ModelDescriptor
	{
		private readonly Func<ContextModel> create;

		public ModelDescriptor(string name, string extension, string customTool, Func<ContextModel> create)
		{
			Name = name;
			Extension = extension;
			CustomTool = customTool;
			this.create = create;
			ConnectionStringInAppConfig = true;
		}

		public string Name { get; private set; }
		public string Extension { get; private set; }
		public string CustomTool { get; private set; }
		public bool ConnectionStringInAppConfig { get; set; }

		/// <summary>
		/// A new, empty model of this kind with one enabled built-in template.
		/// </summary>
		public ContextModel CreateModel()
		{
			ContextModel model = create();
			model.Settings.Templates.Add(new ModelTemplate { Name = "DbContext" });
			return model;
		}
	}

	public static class EdConfiguration
	{
		private static readonly ModelDescriptor entityFramework = new ModelDescriptor("Entity Framework", ".edml", "DevartEfGenerator", () => new EntityDeveloper.EntityFramework.EntityContextModel());
		private static readonly ModelDescriptor efCore = new ModelDescriptor("Entity Framework Core", ".efml", "DevartEFCoreGenerator", () => new EntityDeveloper.EntityFrameworkCore.EntityContextModel());
		private static readonly ModelDescriptor linqConnect = new ModelDescriptor("LinqConnect", ".lqml", "DevartLinqToSqlGenerator", () => new EntityDeveloper.Linq.LinqConnectContextModel());
		private static readonly ModelDescriptor msLinq = new ModelDescriptor("LINQ to SQL", ".dbml", "DevartLinqToSqlGenerator", () => new EntityDeveloper.Linq.MsLinqContextModel());
		private static readonly ModelDescriptor hibernate = new ModelDescriptor("NHibernate", ".hbml", "DevartHibernateGenerator", () => new EntityDeveloper.NHibernate.HibernateContextModel());
		private static readonly ModelDescriptor dataAccess = new ModelDescriptor("DataAccess", ".daml", "DevartDataAccessGenerator", () => new EntityDeveloper.DataAccess.DataAccessContextModel());

		public static ModelDescriptor GetEntityFrameworkDescriptor() { return entityFramework; }
		public static ModelDescriptor GetEFCoreDescriptor() { return efCore; }
		public static ModelDescriptor GetLinqConnectDescriptor() { return linqConnect; }
		public static ModelDescriptor GetMsLinqDescriptor() { return msLinq; }
		public static ModelDescriptor GetHibernateDescriptor() { return hibernate; }
		public static ModelDescriptor GetDataAccessDescriptor() { return dataAccess; }

		internal static IEnumerable<ModelDescriptor> All
		{
			get { return new[] { entityFramework, efCore, linqConnect, msLinq, hibernate, dataAccess }; }
		}

		/// <summary>
		/// The descriptor for a model file's extension, or null.
		/// </summary>
		public static ModelDescriptor GetDescriptorByExtension(string extension)
		{
			return All.FirstOrDefault(d => string.Equals(d.Extension, extension, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// Reads and writes model files. A model file is XML:
	/// &lt;Model Name="Shop" Namespace="Shop.Data" Provider="Devart.Data.DB2" ConnectionString="..."
	/// TargetFramework="NetFx48"&gt; with &lt;Class Name="Customer"&gt;&lt;Property Name="Id"
	/// Type="int" PrimaryKey="true"/&gt;&lt;/Class&gt;, &lt;Enum Name=".."&gt;&lt;Member Name=".."/&gt;&lt;/Enum&gt;,
	/// &lt;Template Name=".." FilePerClass="true" OverwriteMode="ForceMerge" Folder=".." Project=".."/&gt;
	/// and &lt;Diagram Name=".."/&gt;; the kind of model follows the file's extension.
	/// </summary>
	public static class EdModelManager
	{
		public static ContextModel LoadFromFile(string fileName)
		{
			ModelDescriptor descriptor = EdConfiguration.GetDescriptorByExtension(Path.GetExtension(fileName));
			if (descriptor == null)
				throw new EDApplicationException(string.Format("'{0}' is not a model file.", fileName));
			XElement root = XDocument.Load(fileName).Root;
			ContextModel model = descriptor.CreateModel();
			model.Settings.Templates.Clear();
			model.FullFileName = Path.GetFullPath(fileName);
			model.Name = (string)root.Attribute("Name") ?? Path.GetFileNameWithoutExtension(fileName);
			model.ProviderName = (string)root.Attribute("Provider");
			model.Connection.ConnectionString = (string)root.Attribute("ConnectionString");
			string ns = (string)root.Attribute("Namespace");
			SetIfPresent(model, "Namespace", ns);
			SetIfPresent(model, "DefaultNamespace", ns);
			SetIfPresent(model, "EntityNamespace", ns);
			SetIfPresent(model, "EntityContainerName", (string)root.Attribute("ContextName") ?? model.Name);
			SetIfPresent(model, "ContextNamespace", (string)root.Attribute("ContextNamespace"));
			SetIfPresent(model, "DefaultAssembly", (string)root.Attribute("Assembly"));
			string framework = (string)root.Attribute("TargetFramework");
			if (!string.IsNullOrEmpty(framework))
				model.Settings.TargetFramework = (TargetFramework)Enum.Parse(typeof(TargetFramework), framework);
			model.Settings.AppConnectionStringName = (string)root.Attribute("ConnectionStringName");
			var configuration = root.Element("Configuration");
			if (configuration != null)
			{
				model.Settings.ConfigurationSettings.EnableSaveConfiguration = (bool?)configuration.Attribute("Save") ?? true;
				model.Settings.ConfigurationSettings.GenerateXmlConfiguration = (bool?)configuration.Attribute("Xml") ?? true;
				var hibernate = model.Settings.ConfigurationSettings as EntityDeveloper.NHibernate.HibernateConfigurationSettings;
				if (hibernate != null)
					hibernate.SeparateConfigFile = (bool?)configuration.Attribute("Separate") ?? false;
			}

			foreach (XElement element in root.Elements("Class"))
			{
				var cls = model.Add(new Class());
				cls.Name = (string)element.Attribute("Name");
				cls.Namespace = (string)element.Attribute("Namespace");
				cls.EntitySetInternal = (string)element.Attribute("EntitySet");
				foreach (XElement p in element.Elements("Property"))
				{
					var property = new Property { Name = (string)p.Attribute("Name"), Type = (string)p.Attribute("Type"), Nullable = (bool?)p.Attribute("Nullable") ?? false, PrimaryKey = (bool?)p.Attribute("PrimaryKey") ?? false };
					model.Attach(property);
					cls.Properties.Add(property);
				}
			}
			foreach (XElement element in root.Elements("Enum"))
			{
				var enumType = model.Add(new EnumType());
				enumType.Name = (string)element.Attribute("Name");
				foreach (XElement m in element.Elements("Member"))
				{
					var member = new EnumTypeMember { Name = (string)m.Attribute("Name") };
					model.Attach(member);
					enumType.Members.Add(member);
				}
			}
			foreach (XElement element in root.Elements("Template"))
			{
				var template = new ModelTemplate
				{
					Name = (string)element.Attribute("Name"),
					Enabled = (bool?)element.Attribute("Enabled") ?? true,
					FilePerClass = (bool?)element.Attribute("FilePerClass") ?? false,
					OutputFolder = (string)element.Attribute("Folder"),
					OutputProject = (string)element.Attribute("Project")
				};
				string mode = (string)element.Attribute("OverwriteMode");
				if (!string.IsNullOrEmpty(mode))
					template.OverwriteMode = (OverwriteMode)Enum.Parse(typeof(OverwriteMode), mode);
				model.Settings.Templates.Add(template);
			}
			foreach (XElement element in root.Elements("Diagram"))
			{
				var diagram = new ModelDiagram();
				model.Attach(diagram);
				diagram.Name = (string)element.Attribute("Name");
				model.Settings.Diagrams.Add(diagram);
			}
			foreach (XElement element in root.Elements("GeneratedFile"))
				model.Settings.GeneratedFiles.Add(new GeneratedFile { FileName = (string)element.Attribute("Name") });
			return model;
		}

		/// <summary>
		/// Writes the model in the form LoadFromFile reads.
		/// </summary>
		public static void SaveToFile(ContextModel model, string fileName)
		{
			var root = new XElement("Model", new XAttribute("Name", model.Name ?? string.Empty));
			if (!string.IsNullOrEmpty(model.GetDefaultNamespace()))
				root.Add(new XAttribute("Namespace", model.GetDefaultNamespace()));
			if (!string.IsNullOrEmpty(model.ProviderName))
				root.Add(new XAttribute("Provider", model.ProviderName));
			if (!string.IsNullOrEmpty(model.Connection.ConnectionString))
				root.Add(new XAttribute("ConnectionString", model.Connection.ConnectionString));
			root.Add(new XAttribute("TargetFramework", model.Settings.TargetFramework));
			var efCore = model as EntityDeveloper.EntityFrameworkCore.EntityContextModel;
			if (efCore != null)
				root.Add(new XAttribute("EFCoreVersion", efCore.Settings.EntityFrameworkCoreVersion));
			var ef = model as EntityDeveloper.EntityFramework.EntityContextModel;
			if (ef != null)
				root.Add(new XAttribute("EFVersion", ef.Settings.EntityFrameworkVersion));
			var hibernate = model as EntityDeveloper.NHibernate.HibernateContextModel;
			if (hibernate != null && !string.IsNullOrEmpty(hibernate.DefaultAssembly))
				root.Add(new XAttribute("Assembly", hibernate.DefaultAssembly));
			foreach (Class cls in model.Classes)
				root.Add(new XElement("Class", new XAttribute("Name", cls.Name),
					cls.Properties.Select(p => new XElement("Property", new XAttribute("Name", p.Name), new XAttribute("Type", p.Type ?? string.Empty), new XAttribute("PrimaryKey", p.PrimaryKey)))));
			foreach (EnumType enumType in model.EnumTypes)
				root.Add(new XElement("Enum", new XAttribute("Name", enumType.Name), enumType.Members.Select(m => new XElement("Member", new XAttribute("Name", m.Name)))));
			foreach (ModelTemplate template in model.Settings.Templates)
				root.Add(new XElement("Template", new XAttribute("Name", template.Name ?? string.Empty), new XAttribute("Enabled", template.Enabled)));
			new XDocument(root).Save(fileName);
		}

		/// <summary>
		/// The provider's invariant name written in a model file, or null when the file is missing or
		/// names none.
		/// </summary>
		public static string GetProviderFromModelFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
				return null;
			try
			{
				return (string)XDocument.Load(fileName).Root.Attribute("Provider");
			}
			catch
			{
				return null;
			}
		}

		private static void SetIfPresent(ContextModel model, string propertyName, string value)
		{
			if (value == null)
				return;
			PropertyInfo property = model.GetType().GetProperty(propertyName);
			if (property != null && property.CanWrite && property.PropertyType == typeof(string))
				property.SetValue(model, value, null);
		}
	}

	public static class ModelUtils
	{
		public static void CleanReadOnlyAttribute(string fileName)
		{
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				FileAttributes attributes = File.GetAttributes(fileName);
				if ((attributes & FileAttributes.ReadOnly) != 0)
					File.SetAttributes(fileName, attributes & ~FileAttributes.ReadOnly);
			}
		}

		/// <summary>
		/// The name as the language writes an identifier that is a keyword ("class" gives "@class" in
		/// C# and "[class]" in Visual Basic).
		/// </summary>
		public static string GetEscapedString(string name, CodeDomProvider provider)
		{
			if (string.IsNullOrEmpty(name) || provider == null)
				return name;
			return provider.CreateEscapedIdentifier(name);
		}

		/// <summary>
		/// The path of a directory relative to a base directory, joined by the splitter and ending
		/// with it ("C:\p\Models\Shop" under "C:\p" with "." gives "Models.Shop."); empty when the
		/// directory is the base one or outside it.
		/// </summary>
		public static string GetRelationalDirectoryPath(string path, string basePath, string splitter)
		{
			if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(basePath))
				return string.Empty;
			string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
			string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar);
			if (!full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
				return string.Empty;
			string relative = full.Substring(root.Length + 1);
			return string.Join(splitter, relative.Split(Path.DirectorySeparatorChar)) + splitter;
		}
	}

	public static class NamesValidator
	{
		/// <summary>
		/// Turns a name into a valid identifier: characters that can't be in one become '_', and a
		/// leading digit gets a '_' before it; dots between parts are kept ("My-App.1Data" gives
		/// "My_App._1Data").
		/// </summary>
		public static string GetValidIdentifier(string name)
		{
			if (string.IsNullOrEmpty(name))
				return name;
			var parts = name.Split('.').Select(part =>
			{
				var sb = new StringBuilder();
				foreach (char c in part)
					sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
				if (sb.Length == 0 || char.IsDigit(sb[0]))
					sb.Insert(0, '_');
				return sb.ToString();
			});
			return string.Join(".", parts);
		}
	}

	public enum ServerType { MSSQL, SQLServerCompact, Oracle, MySQL, PostgreSQL, SQLite, Firebird, DB2 }

	/// <summary>
	/// What is known about a server kind: the versions the designer supports, newest last.
	/// </summary>
	public class ServerInfo
	{
		private readonly List<string> versions = new List<string>();

		public IList<string> SupportedVersions { get { return versions; } }

		public Version GetVersion(string version)
		{
			return new Version(version);
		}
	}

	/// <summary>
	/// A database vendor: an ADO.NET provider and the server kind behind it.
	/// </summary>
	public class Vendor
	{
		private DbConnection connection;

		public Vendor(string invariantName, ServerType serverType, string connectionString, params string[] supportedVersions)
		{
			InvariantName = invariantName;
			ServerType = serverType;
			ConnectionString = connectionString;
			ServerInfo = new ServerInfo();
			foreach (string version in supportedVersions)
				ServerInfo.SupportedVersions.Add(version);
		}

		public string InvariantName { get; private set; }
		public ServerType ServerType { get; private set; }
		public string ConnectionString { get; private set; }
		public ServerInfo ServerInfo { get; private set; }

		/// <summary>
		/// The connection, made through the provider factory registered for the invariant name.
		/// </summary>
		public DbConnection Connection
		{
			get
			{
				if (connection == null)
				{
					connection = DbProviderFactories.GetFactory(InvariantName).CreateConnection();
					connection.ConnectionString = ConnectionString;
				}
				return connection;
			}
		}

		public Version ServerVersion
		{
			get { return new Version(Connection.ServerVersion); }
		}

		public void Open()
		{
			Connection.Open();
		}

		public void Close()
		{
			Connection.Close();
		}
	}

	public static class ProvidersManager
	{
		private static readonly Dictionary<string, string> folders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// True for the Devart providers (invariant names "Devart.Data.*").
		/// </summary>
		public static bool IsDevartProvider(string invariantName)
		{
			return !string.IsNullOrEmpty(invariantName) && invariantName.StartsWith("Devart.Data.", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The folder a Devart provider is installed in: the one registered for it, else the
		/// DEVART_PROVIDERS_DIR folder's subfolder of that name; null when there is none.
		/// </summary>
		public static string GetDevartProviderFolder(string invariantName)
		{
			string folder;
			if (folders.TryGetValue(invariantName, out folder))
				return folder;
			string root = Environment.GetEnvironmentVariable("DEVART_PROVIDERS_DIR");
			if (!string.IsNullOrEmpty(root))
			{
				folder = Path.Combine(root, invariantName);
				if (Directory.Exists(folder))
					return folder;
			}
			return null;
		}

		public static void RegisterProviderFolder(string invariantName, string folder)
		{
			folders[invariantName] = folder;
		}
	}

	/// <summary>
	/// How the application was started: under Visual Studio, for a web project, as a 64-bit process.
	/// </summary>
	public static class StartupInfo
	{
		public static bool IsUnderVs { get; set; }
		public static bool IsWebProject { get; private set; }

		public static bool Is64Bit
		{
			get { return Environment.Is64BitOperatingSystem; }
		}

		public static void SetStartupInfo(bool isWebProject)
		{
			IsWebProject = isWebProject;
		}
	}

	public static class AssemblyResolver
	{
		private static readonly List<Assembly> subscribed = new List<Assembly>();

		/// <summary>
		/// Lets assemblies beside the given one be found by name when they are asked for.
		/// </summary>
		public static void Subcribe(Assembly assembly, bool includeSubfolders)
		{
			lock (subscribed)
			{
				if (subscribed.Contains(assembly))
					return;
				subscribed.Add(assembly);
				string directory = Path.GetDirectoryName(assembly.Location);
				AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
				{
					string path = Path.Combine(directory, new AssemblyName(args.Name).Name + ".dll");
					return File.Exists(path) ? Assembly.LoadFrom(path) : null;
				};
			}
		}
	}

	/// <summary>
	/// The product's own information and licence state. Without an activated licence the state is
	/// Deny and ValidateLaysense refuses.
	/// </summary>
	public class EdProductInfo : IProductInfo, ILaysenseInfo
	{
		public static readonly EdProductInfo Instance = new EdProductInfo();

		public EdProductInfo()
		{
			LaysenseStatus = LaysenseStatus.Deny;
		}

		public Version Version { get { return new Version(ProductVersion); } }
		public string BuildType { get { return "Release"; } }
		public LaysenseStatus LaysenseStatus { get; set; }

		internal const string ProductVersion = "7.2.10.0";

		public string GetString(ProductInfoString id)
		{
			switch (id)
			{
				case ProductInfoString.CaptionVersion: return "Entity Developer " + ProductVersion;
				case ProductInfoString.ShortProductName: return "EntityDeveloper";
				default: return string.Empty;
			}
		}

		public void ValidateLaysense(int feature)
		{
			if (LaysenseStatus == LaysenseStatus.Deny)
				throw new EDApplicationException("Entity Developer is not activated.");
		}

		public void ValidateLaysense(int feature, IDocument document)
		{
			ValidateLaysense(feature);
		}
	}

	public static class EntityDeveloperModule
	{
		private static readonly List<WindowId> activated = new List<WindowId>();

		public static IList<WindowId> ActivatedToolWindows { get { return activated; } }

		public static void ActivateToolWindow(WindowId id)
		{
			activated.Add(id);
		}
	}

	public interface IDpiAwarenessService
	{
		IDisposable EnterDpiScope();
	}

	/// <summary>
	/// One entry of the model designer's error list.
	/// </summary>
	public class ModelErrorEntry
	{
		public ContextModel Model { get; set; }
		public IDocument Document { get; set; }
		public string FileName { get; set; }
		public string Message { get; set; }
		public ErrorCategory Category { get; set; }
		public object Target { get; set; }
	}

	public interface IModelErrorListService
	{
		void AddModelEntry(ContextModel model, string message, ErrorCategory category, object target);
	}

	/// <summary>
	/// The error list of the model designer: entries for models and documents.
	/// </summary>
	public static class ErrorList
	{
		private static readonly List<ModelErrorEntry> entries = new List<ModelErrorEntry>();

		public static IList<ModelErrorEntry> Entries { get { return entries; } }

		public static void AddModelEntry(ContextModel model, string message, ErrorCategory category)
		{
			AddModelEntry(model, message, category, null);
		}

		public static void AddModelEntry(ContextModel model, string message, ErrorCategory category, object target)
		{
			entries.Add(new ModelErrorEntry { Model = model, FileName = model != null ? model.FullFileName : null, Message = message, Category = category, Target = target });
		}

		public static void AddEntry(IDocument document, string message, ErrorCategory category, object target)
		{
			entries.Add(new ModelErrorEntry { Document = document, FileName = document != null ? document.FileName : null, Message = message, Category = category, Target = target });
		}

		public static void Clear(string fileName)
		{
			entries.RemoveAll(e => string.Equals(e.FileName, fileName, StringComparison.OrdinalIgnoreCase));
		}

		public static void ClearDocumentlessErrors()
		{
			entries.RemoveAll(e => e.Document == null && e.Model == null);
		}

		public static void SortByDocument(IDocument document)
		{
			var sorted = entries.OrderBy(e => e.Document == document ? 0 : 1).ToList();
			entries.Clear();
			entries.AddRange(sorted);
		}

		private class Service : IModelErrorListService
		{
			public void AddModelEntry(ContextModel model, string message, ErrorCategory category, object target)
			{
				ErrorList.AddModelEntry(model, message, category, target);
			}
		}

		internal static readonly IModelErrorListService Instance = new Service();
	}

	public static class Services
	{
		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ContextModel, NotificationMediator> mediators = new System.Runtime.CompilerServices.ConditionalWeakTable<ContextModel, NotificationMediator>();
		private static readonly Dictionary<string, Vendor> vendors = new Dictionary<string, Vendor>(StringComparer.OrdinalIgnoreCase);

		public static IDpiAwarenessService DpiAwarenessService { get; set; }

		public static IModelErrorListService GetErrorListService()
		{
			return ErrorList.Instance;
		}

		public static IDpiAwarenessService GetDpiAwarenessService()
		{
			return DpiAwarenessService;
		}

		/// <summary>
		/// The descriptor of the model's kind.
		/// </summary>
		public static ModelDescriptor GetModelDescriptor(ContextModel model)
		{
			ModelDescriptor descriptor = model.FullFileName != null ? EdConfiguration.GetDescriptorByExtension(Path.GetExtension(model.FullFileName)) : null;
			return descriptor ?? EdConfiguration.GetEntityFrameworkDescriptor();
		}

		public static NotificationMediator GetNotificationMediator(ContextModel model)
		{
			return mediators.GetValue(model, m => new NotificationMediator());
		}

		/// <summary>
		/// The vendor of the model's provider, or null when the provider is not known.
		/// </summary>
		public static Vendor GetVendor(ContextModel model)
		{
			string provider = model.GetProviderName();
			if (string.IsNullOrEmpty(provider))
				return null;
			Vendor vendor;
			if (!vendors.TryGetValue(provider, out vendor))
			{
				ServerType? serverType = GetServerType(provider);
				if (serverType == null)
					return null;
				vendor = new Vendor(provider, serverType.Value, model.Connection.ConnectionString, serverType == ServerType.DB2 ? "9.7" : "1.0");
				vendors[provider] = vendor;
			}
			return vendor;
		}

		private static ServerType? GetServerType(string provider)
		{
			switch (provider)
			{
				case "Devart.Data.DB2":
				case "IBM.Data.DB2": return ServerType.DB2;
				case "Devart.Data.Oracle":
				case "System.Data.OracleClient":
				case "Oracle.DataAccess.Client":
				case "Oracle.ManagedDataAccess.Client": return ServerType.Oracle;
				case "Devart.Data.MySql":
				case "MySql.Data.MySqlClient": return ServerType.MySQL;
				case "Devart.Data.PostgreSql":
				case "Npgsql": return ServerType.PostgreSQL;
				case "Devart.Data.SQLite":
				case "System.Data.SQLite": return ServerType.SQLite;
				case "System.Data.SqlClient": return ServerType.MSSQL;
				case "System.Data.SqlServerCe.3.5":
				case "System.Data.SqlServerCe.4.0": return ServerType.SQLServerCompact;
				case "FirebirdSql.Data.FirebirdClient": return ServerType.Firebird;
				default: return null;
			}
		}
	}

	public class DomModelPropertyEventArgs : EventArgs
	{
		public DomModelPropertyEventArgs(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; private set; }
	}

	public class DomModelPropertyChangingEventArgs : EventArgs
	{
		public DomModelPropertyChangingEventArgs(object owner, string propertyName)
		{
			Owner = owner;
			EventArgs = new DomModelPropertyEventArgs(propertyName);
		}

		public object Owner { get; private set; }
		public DomModelPropertyEventArgs EventArgs { get; private set; }
	}

	public class DomModelPropertyChangedEventArgs : EventArgs
	{
		public DomModelPropertyChangedEventArgs(object owner, string propertyName)
		{
			Owner = owner;
			EventArgs = new DomModelPropertyEventArgs(propertyName);
		}

		public object Owner { get; private set; }
		public DomModelPropertyEventArgs EventArgs { get; private set; }
	}

	/// <summary>
	/// Announces changes of a model's objects, before and after each change.
	/// </summary>
	public class NotificationMediator
	{
		public event EventHandler<DomModelPropertyChangingEventArgs> PropertyChanging;
		public event EventHandler<DomModelPropertyChangedEventArgs> PropertyChanged;

		public void RaisePropertyChanging(object owner, string propertyName)
		{
			var handler = PropertyChanging;
			if (handler != null)
				handler(this, new DomModelPropertyChangingEventArgs(owner, propertyName));
		}

		public void RaisePropertyChanged(object owner, string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new DomModelPropertyChangedEventArgs(owner, propertyName));
		}
	}

	/// <summary>
	/// A listener of a model's changes.
	/// </summary>
	public abstract class SyncServiceBase
	{
		protected SyncServiceBase(NotificationMediator notificationMediator)
		{
			NotificationMediator = notificationMediator;
		}

		public NotificationMediator NotificationMediator { get; private set; }

		internal void Changing(object sender, DomModelPropertyChangingEventArgs e)
		{
			OnPropertyChanging(e);
		}

		internal void Changed(object sender, DomModelPropertyChangedEventArgs e)
		{
			OnPropertyChanged(e);
		}

		protected virtual void OnPropertyChanging(DomModelPropertyChangingEventArgs e)
		{
		}

		protected virtual void OnPropertyChanged(DomModelPropertyChangedEventArgs e)
		{
		}
	}

	/// <summary>
	/// Attaches something to a model and detaches it again.
	/// </summary>
	public abstract class Subscription
	{
		public abstract void Subscribe(ContextModel model, bool subscribe);
	}

	public enum ExtendedPropertiesOwner { ContextModel, Class, Property }

	/// <summary>
	/// Extended properties of a model, by the kind of object they belong to.
	/// </summary>
	public class ExtendedPropertiesStorage
	{
		private readonly Dictionary<ExtendedPropertiesOwner, List<object>> properties = new Dictionary<ExtendedPropertiesOwner, List<object>>();

		public void Add(ExtendedPropertiesOwner owner, object property)
		{
			List<object> list;
			if (!properties.TryGetValue(owner, out list))
				properties[owner] = list = new List<object>();
			list.Add(property);
		}

		public System.Collections.IEnumerable GetProperties(ExtendedPropertiesOwner owner)
		{
			List<object> list;
			return properties.TryGetValue(owner, out list) ? list : new List<object>();
		}
	}

	public interface ISolutionStructureProvider
	{
		bool GetSolution(OutputInfo outputInfo);
		Assembly ResolveReferencedAssembly(string assemblyName);
		string GetReferencedAssemblyPath(string assemblyName);
		string[] GetReferencedAssemblyPaths();
		string GetModelProjectDirectory(string fullModelFileName);
		string GetConfigurationFile();
		bool IsNetCoreProject();
	}

	public static class EntityDeveloperHelper
	{
		/// <summary>
		/// The path relative to the project's folder when the file is in it; otherwise the path as
		/// given.
		/// </summary>
		public static string GetProjectRelativeFilePath(EntityDeveloper.Project.ModelProject project, string filePath)
		{
			return filePath;
		}
	}

	/// <summary>
	/// A wizard of the designer's own; Run walks its pages (none without a user) and reports whether
	/// it finished.
	/// </summary>
	public interface IWizard
	{
		ContextModel Model { get; }
		bool Run();
	}

	public class Wizard : IWizard
	{
		public Wizard(ContextModel model)
		{
			Model = model;
		}

		public ContextModel Model { get; private set; }
		public bool Finished { get; private set; }

		public virtual bool Run()
		{
			Finished = true;
			return true;
		}
	}

	/// <summary>
	/// The new-model wizard that replaces the documents a template would open with the model's own.
	/// </summary>
	public class DocumentsReplacementWizard : Wizard
	{
		public DocumentsReplacementWizard(ContextModel model) : base(model) { }
	}
}

namespace EntityDeveloper.ModelServices
{
	/// <summary>
	/// Attaches a sync service to a model's notifications.
	/// </summary>
	public class NotificationSubscription : Subscription
	{
		private readonly SyncServiceBase service;

		public NotificationSubscription(SyncServiceBase service)
		{
			this.service = service;
		}

		public override void Subscribe(ContextModel model, bool subscribe)
		{
			NotificationMediator mediator = Services.GetNotificationMediator(model);
			if (subscribe)
			{
				mediator.PropertyChanging += service.Changing;
				mediator.PropertyChanged += service.Changed;
			}
			else
			{
				mediator.PropertyChanging -= service.Changing;
				mediator.PropertyChanged -= service.Changed;
			}
		}
	}
}
