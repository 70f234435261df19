/* Stand-in of the model designer application (not in the tree): the model object layer
   (EntityDeveloper: context model, classes, properties, enums, settings, validation) that the Visual
   Studio package reads and changes. Models are kept in a small XML file (see EdModelManager). */
namespace EntityDeveloper
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using EntityDeveloper.TemplateEngine;

	public enum TargetFramework
	{
		NetFx20 = 0,
		NetFx30 = 1,
		NetFx35 = 2,
		NetFx40 = 3,
		NetFx45 = 4,
		NetFx46 = 5,
		NetFx461 = 6,
		NetFx47 = 7,
		NetFx48 = 8,
		SilverlightV40 = 20,
		SilverlightV50 = 21,
		WindowsPhone7_1 = 30,
		WindowsPhone7_1_8 = 31,
		WindowsPhone8_0 = 32,
		WindowsMetro = 40,
		NetCore10 = 50,
		NetCore11 = 51,
		NetCore20 = 52,
		NetCore21 = 53,
		NetCore30 = 54,
		NetCore31 = 55,
		Net50 = 60,
		Net60 = 61,
		Net70 = 62,
		Net80 = 63
	}

	public static class TargetFrameworkExtensions
	{
		/// <summary>
		/// True for the .NET Framework targets, the ones that read app.config.
		/// </summary>
		public static bool IsDotNet(this TargetFramework framework)
		{
			return framework <= TargetFramework.NetFx48;
		}

		/// <summary>
		/// True for .NET Core and .NET 5 or later.
		/// </summary>
		public static bool IsNetCore(this TargetFramework framework)
		{
			return framework >= TargetFramework.NetCore10;
		}
	}

	public enum ModelLanguage { Default, CS, Vb }

	public enum ValidationErrorSerevity { Error, Warning }

	/// <summary>
	/// Anything in a model that has a name; name changes are announced through the model's
	/// notification mediator before and after they happen.
	/// </summary>
	public abstract class ModelObjectBase
	{
		private string name;

		public virtual string Name
		{
			get { return name; }
			set { SetValue("Name", ref name, value); }
		}

		public virtual ContextModel Model { get; internal set; }

		protected void SetValue<T>(string propertyName, ref T field, T value)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;
			NotificationMediator mediator = Model != null ? Services.GetNotificationMediator(Model) : null;
			if (mediator != null)
				mediator.RaisePropertyChanging(this, propertyName);
			field = value;
			if (mediator != null)
				mediator.RaisePropertyChanged(this, propertyName);
		}

		public override string ToString()
		{
			return Name;
		}
	}

	public interface ICodeElement
	{
		string Namespace { get; }
	}

	public class Property : ModelObjectBase
	{
		public object Type { get; set; }
		public bool Nullable { get; set; }
		public bool PrimaryKey { get; set; }
	}

	public class RelationProperty : ModelObjectBase
	{
		public string TargetClass { get; set; }
		public bool Many { get; set; }
	}

	public abstract class BaseClass : ModelObjectBase, ICodeElement
	{
		private string ns;
		private readonly List<Property> properties = new List<Property>();

		public string Namespace
		{
			get { return ns; }
			set { SetValue("Namespace", ref ns, value); }
		}

		public List<Property> Properties { get { return properties; } }
	}

	public class Class : BaseClass
	{
		private string entitySet;
		private readonly List<RelationProperty> relationProperties = new List<RelationProperty>();

		/// <summary>
		/// The entity set name as stored; empty when it follows the class name.
		/// </summary>
		public string EntitySetInternal
		{
			get { return entitySet; }
			set { SetValue("EntitySet", ref entitySet, value); }
		}

		public string EntitySet
		{
			get { return string.IsNullOrEmpty(entitySet) ? GetValidEntitySetName(this, Name) : entitySet; }
			set { EntitySetInternal = value; }
		}

		public List<RelationProperty> RelationProperties { get { return relationProperties; } }

		/// <summary>
		/// The set name derived from a class name: the plural of the name ("Category" gives
		/// "Categories", "Box" gives "Boxes", "Order" gives "Orders").
		/// </summary>
		public static string GetValidEntitySetName(Class entity, string name)
		{
			if (string.IsNullOrEmpty(name))
				return name;
			if (name.EndsWith("y", StringComparison.Ordinal) && name.Length > 1 && "aeiou".IndexOf(char.ToLowerInvariant(name[name.Length - 2])) < 0)
				return name.Substring(0, name.Length - 1) + "ies";
			if (name.EndsWith("s", StringComparison.Ordinal) || name.EndsWith("x", StringComparison.Ordinal) || name.EndsWith("ch", StringComparison.Ordinal) || name.EndsWith("sh", StringComparison.Ordinal))
				return name + "es";
			return name + "s";
		}
	}

	public class ComplexType : BaseClass
	{
	}

	public class EnumTypeMember : ModelObjectBase
	{
		public long? Value { get; set; }
	}

	public class EnumType : ModelObjectBase, ICodeElement
	{
		private string ns;
		private readonly List<EnumTypeMember> members = new List<EnumTypeMember>();

		public string Namespace
		{
			get { return ns; }
			set { SetValue("Namespace", ref ns, value); }
		}

		public List<EnumTypeMember> Members { get { return members; } }
	}

	public class Association : ModelObjectBase
	{
		public string End1 { get; set; }
		public string End2 { get; set; }
	}

	public class MethodParameter : ModelObjectBase
	{
		public object Type { get; set; }
	}

	public class Method : ModelObjectBase
	{
		private readonly List<MethodParameter> parameters = new List<MethodParameter>();

		public List<MethodParameter> Parameters { get { return parameters; } }
	}

	public class ModelDiagram : ModelObjectBase
	{
		/// <summary>
		/// The diagram's view file name: the diagram name with ".view", as in "Main.view".
		/// </summary>
		public string ViewFile
		{
			get { return Name + ".view"; }
		}

		/// <summary>
		/// The full path of a diagram's view file beside the model file.
		/// </summary>
		public static string GetViewFilePath(string modelFileName, string diagramName)
		{
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(modelFileName), diagramName + ".view");
		}
	}

	public static class ModelDiagramUtils
	{
		public static string GetViewFileName(string modelFileName, string viewFile)
		{
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(modelFileName), viewFile);
		}
	}

	public class ModelFirstSettings
	{
		public string TargetProviderName { get; set; }
	}

	/// <summary>
	/// Settings of how an ORM's configuration is saved with the generated code; by default it is
	/// saved, as XML.
	/// </summary>
	public class ConfigurationSettings
	{
		public ConfigurationSettings()
		{
			EnableSaveConfiguration = true;
			GenerateXmlConfiguration = true;
		}

		public bool EnableSaveConfiguration { get; set; }
		public bool GenerateXmlConfiguration { get; set; }
	}

	public class ModelSettings
	{
		private readonly List<ModelTemplate> templates = new List<ModelTemplate>();
		private readonly List<GeneratedFile> generatedFiles = new List<GeneratedFile>();
		private readonly List<ModelDiagram> diagrams = new List<ModelDiagram>();

		public ModelSettings()
		{
			ModelFirstSettings = new ModelFirstSettings();
			ConfigurationSettings = new ConfigurationSettings();
			TargetFramework = TargetFramework.NetFx48;
			ConnectionStringInAppConfig = true;
			RegenareteConnectionStringInAppConfig = true;
		}

		public TargetFramework TargetFramework { get; set; }
		public bool ConnectionStringInAppConfig { get; set; }
		public bool RegenareteConnectionStringInAppConfig { get; set; }
		public string AppConnectionStringName { get; set; }
		public ModelFirstSettings ModelFirstSettings { get; private set; }
		public ConfigurationSettings ConfigurationSettings { get; protected set; }
		public List<ModelTemplate> Templates { get { return templates; } }
		public List<GeneratedFile> GeneratedFiles { get { return generatedFiles; } }
		public IList<ModelDiagram> Diagrams { get { return diagrams; } }

		/// <summary>
		/// The connection string name used when none is set: the model name with "ConnectionString",
		/// as in "ShopModelConnectionString".
		/// </summary>
		public static string GetDefaultAppConnectionStringName(string modelName)
		{
			return modelName + "ConnectionString";
		}
	}

	/// <summary>
	/// The database connection a model was made from.
	/// </summary>
	public class ModelConnection
	{
		public string ConnectionString { get; set; }

		/// <summary>
		/// The connection string as the user saved it (with the password only when it was saved).
		/// </summary>
		public string GetSavedUsersConnectionString()
		{
			return ConnectionString;
		}
	}

	public class ValidationError
	{
		private readonly List<ModelObjectBase> targets = new List<ModelObjectBase>();

		public ValidationError(string message, ValidationErrorSerevity severity, params ModelObjectBase[] targets)
		{
			Message = message;
			Severity = severity;
			this.targets.AddRange(targets.Where(t => t != null));
		}

		public string Message { get; private set; }
		public ValidationErrorSerevity Severity { get; private set; }
		public IList<ModelObjectBase> Targets { get { return targets; } }
	}

	public class ValidationErrorList : List<ValidationError>
	{
		public IList<ValidationError> ErrorMessages
		{
			get { return this.Where(e => e.Severity == ValidationErrorSerevity.Error).ToList(); }
		}
	}

	public interface IValidator
	{
		void WaitResult();
		void Suspend();
		void Resume();
	}

	/// <summary>
	/// Checks a model; Result holds what the last Validate found.
	/// </summary>
	public abstract class Validator : IValidator
	{
		private int suspended;

		public ValidationErrorList Result { get; protected set; }
		public bool IsSuspended { get { return suspended > 0; } }

		public void Validate()
		{
			Result = DoValidate();
		}

		protected abstract ValidationErrorList DoValidate();

		public void WaitResult()
		{
			if (Result == null)
				Validate();
		}

		public void Suspend()
		{
			suspended++;
		}

		public void Resume()
		{
			if (suspended > 0)
				suspended--;
		}
	}

	/// <summary>
	/// Model checks: every class and enum is named, names are unique, every property has a type;
	/// a class without a primary key is a warning. With UseErrorList on, the result also goes to the
	/// error list.
	/// </summary>
	public class ModelValidator : Validator
	{
		private readonly ContextModel model;

		public ModelValidator(ContextModel model)
		{
			this.model = model;
			UseErrorList = true;
		}

		public bool UseErrorList { get; set; }

		protected override ValidationErrorList DoValidate()
		{
			var result = new ValidationErrorList();
			var names = new HashSet<string>(StringComparer.Ordinal);
			foreach (BaseClass cls in model.Classes.Cast<BaseClass>().Concat(model.ComplexTypes))
			{
				if (string.IsNullOrEmpty(cls.Name))
				{
					result.Add(new ValidationError("A class has no name.", ValidationErrorSerevity.Error, cls));
					continue;
				}
				if (!names.Add(cls.Name))
					result.Add(new ValidationError(string.Format("The name '{0}' is used more than once.", cls.Name), ValidationErrorSerevity.Error, cls));
				foreach (Property property in cls.Properties)
				{
					if (property.Type == null || string.IsNullOrEmpty(property.Type.ToString()))
						result.Add(new ValidationError(string.Format("The property '{0}.{1}' has no type.", cls.Name, property.Name), ValidationErrorSerevity.Error, property));
				}
				if (cls is Class && !cls.Properties.Any(p => p.PrimaryKey))
					result.Add(new ValidationError(string.Format("The class '{0}' has no primary key.", cls.Name), ValidationErrorSerevity.Warning, cls));
			}
			foreach (EnumType enumType in model.EnumTypes)
			{
				if (!names.Add(enumType.Name ?? string.Empty))
					result.Add(new ValidationError(string.Format("The name '{0}' is used more than once.", enumType.Name), ValidationErrorSerevity.Error, enumType));
			}
			if (UseErrorList)
			{
				foreach (ValidationError error in result)
					ErrorList.AddModelEntry(model, error.Message, error.Severity == ValidationErrorSerevity.Warning ? Devart.Shell.ErrorCategory.Warning : Devart.Shell.ErrorCategory.Error, error.Targets.FirstOrDefault());
			}
			return result;
		}
	}

	/// <summary>
	/// The root of a model: its classes, types, methods, settings and connection.
	/// </summary>
	public abstract class ContextModel : ModelObjectBase
	{
		private readonly List<Class> classes = new List<Class>();
		private readonly List<ComplexType> complexTypes = new List<ComplexType>();
		private readonly List<EnumType> enumTypes = new List<EnumType>();
		private readonly List<Method> methods = new List<Method>();
		private readonly List<Association> associations = new List<Association>();
		private readonly ModelSettings settings;

		protected ContextModel(ModelSettings settings)
		{
			this.settings = settings;
			Validator = new ModelValidator(this);
			ExtendedPropertiesStorage = new ExtendedPropertiesStorage();
			Connection = new ModelConnection();
		}

		public override ContextModel Model
		{
			get { return this; }
			internal set { }
		}

		public ModelSettings Settings { get { return settings; } }
		public string FullFileName { get; set; }
		public string FileName { get { return FullFileName; } }
		public IValidator Validator { get; private set; }
		public ModelConnection Connection { get; set; }
		public string ProviderName { get; set; }
		public ExtendedPropertiesStorage ExtendedPropertiesStorage { get; private set; }
		public List<Class> Classes { get { return classes; } }
		public List<ComplexType> ComplexTypes { get { return complexTypes; } }
		public List<EnumType> EnumTypes { get { return enumTypes; } }
		public List<Method> Methods { get { return methods; } }
		public List<Association> Associations { get { return associations; } }

		/// <summary>
		/// The ADO.NET provider's invariant name the model is mapped to.
		/// </summary>
		public string GetProviderName()
		{
			return ProviderName;
		}

		/// <summary>
		/// The namespace generated types go to when they don't name one of their own.
		/// </summary>
		public abstract string GetDefaultNamespace();

		/// <summary>
		/// Adds an object to the model, so its changes are announced through the model.
		/// </summary>
		public T Add<T>(T item) where T : ModelObjectBase
		{
			item.Model = this;
			if (item is Class) classes.Add(item as Class);
			else if (item is ComplexType) complexTypes.Add(item as ComplexType);
			else if (item is EnumType) enumTypes.Add(item as EnumType);
			else if (item is Method) methods.Add(item as Method);
			else if (item is Association) associations.Add(item as Association);
			return item;
		}

		internal void Attach(ModelObjectBase item)
		{
			item.Model = this;
		}
	}
}
