/* Stand-in of the model designer application (not in the tree): the template engine
   (EntityDeveloper.TemplateEngine) and the code generation service that runs a model's templates,
   writes their output files and remembers what it generated. The stand-in's built-in template writes
   C# classes for the model. */
namespace EntityDeveloper.TemplateEngine
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;

	public enum OverwriteMode
	{
		/// <summary>The file is always written.</summary>
		ForceOverwrite,
		/// <summary>The file is written when it doesn't exist; an existing file is merged only on request.</summary>
		ConditionalMerge,
		/// <summary>The new text is always merged with the file as the user left it.</summary>
		ForceMerge
	}

	public enum CopyToOutputDirectory : uint
	{
		DoNotCopy = 0,
		CopyAlways = 1,
		CopyIfNewer = 2
	}

	/// <summary>
	/// Where an output goes: a project of the solution and a folder in it; empty means beside the
	/// model.
	/// </summary>
	public class OutputInfo
	{
		public OutputInfo()
		{
			Project = string.Empty;
			ProjectFolder = string.Empty;
		}

		public string Project { get; set; }
		public string ProjectFolder { get; set; }
	}

	/// <summary>
	/// A file generated earlier, as remembered in the model settings.
	/// </summary>
	public class GeneratedFile
	{
		public GeneratedFile()
		{
			OutputInfo = new OutputInfo();
		}

		public string FileName { get; set; }
		public OutputInfo OutputInfo { get; set; }
	}

	/// <summary>
	/// A file produced by a template run.
	/// </summary>
	public class OutputFile : GeneratedFile
	{
		private readonly List<string> references = new List<string>();

		public OutputFile()
		{
			Source = new StringBuilder();
			OverwriteMode = OverwriteMode.ForceOverwrite;
		}

		public StringBuilder Source { get; set; }
		public string ParentFileName { get; set; }
		public List<string> References { get { return references; } }
		public CopyToOutputDirectory CopyToDirectory { get; set; }
		public string BuildAction { get; set; }
		public string CustomTool { get; set; }
		public string CustomToolNamespace { get; set; }
		public OverwriteMode OverwriteMode { get; set; }
	}

	public class TemplateReference
	{
		public TemplateReference(string name, string location)
		{
			Name = name;
			Location = location;
		}

		public string Name { get; private set; }
		public string Location { get; private set; }
	}

	/// <summary>
	/// A parsed template: its text and the file name it was read from.
	/// </summary>
	public class Template
	{
		public Template(string text, string fileName)
		{
			Text = text;
			FileName = fileName;
		}

		public string Text { get; private set; }
		public string FileName { get; private set; }
	}

	public class TemplateTranslator
	{
		public static readonly TemplateTranslator Instance = new TemplateTranslator();

		public Template Parse(string text, string fileName)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			return new Template(text, fileName);
		}
	}

	/// <summary>
	/// Runs a template over a model. The built-in template writes, for C#: the context class and all
	/// entity classes into "&lt;model&gt;.Designer.cs"; with FilePerClass on, every class also gets
	/// its own "&lt;class&gt;.cs" file written in the template's overwrite mode.
	/// </summary>
	public class TemplateExecutorBase
	{
		public virtual List<OutputFile> Execute(ContextModel model, ModelTemplate template)
		{
			var result = new List<OutputFile>();
			string modelName = Path.GetFileNameWithoutExtension(model.FullFileName);
			string ns = model.GetDefaultNamespace();
			if (string.IsNullOrEmpty(ns))
				ns = modelName;

			var main = new OutputFile();
			main.FileName = modelName + ".Designer.cs";
			main.Source.AppendLine("// This code was generated from the model " + Path.GetFileName(model.FullFileName) + ".");
			main.Source.AppendLine("namespace " + ns);
			main.Source.AppendLine("{");
			WriteContext(main.Source, model);
			if (!template.FilePerClass)
			{
				foreach (Class cls in model.Classes)
					WriteClass(main.Source, cls);
			}
			main.Source.AppendLine("}");
			result.Add(main);

			if (template.FilePerClass)
			{
				foreach (Class cls in model.Classes)
				{
					var file = new OutputFile();
					file.FileName = cls.Name + ".cs";
					file.OutputInfo.Project = template.OutputProject ?? string.Empty;
					file.OutputInfo.ProjectFolder = template.OutputFolder ?? string.Empty;
					file.OverwriteMode = template.OverwriteMode;
					file.Source.AppendLine("namespace " + (string.IsNullOrEmpty(cls.Namespace) ? ns : cls.Namespace));
					file.Source.AppendLine("{");
					WriteClass(file.Source, cls);
					file.Source.AppendLine("}");
					result.Add(file);
				}
			}
			return result;
		}

		private static string ContextName(ContextModel model)
		{
			var ef = model as EntityDeveloper.EntityFramework.EntityContextModel;
			if (ef != null && !string.IsNullOrEmpty(ef.EntityContainerName))
				return ef.EntityContainerName;
			return model.Name;
		}

		private static void WriteContext(StringBuilder sb, ContextModel model)
		{
			sb.AppendLine("    public partial class " + ContextName(model));
			sb.AppendLine("    {");
			foreach (Class cls in model.Classes)
				sb.AppendLine("        public System.Collections.Generic.List<" + cls.Name + "> " + cls.EntitySet + " { get; } = new System.Collections.Generic.List<" + cls.Name + ">();");
			sb.AppendLine("    }");
		}

		private static void WriteClass(StringBuilder sb, Class cls)
		{
			sb.AppendLine("    public partial class " + cls.Name);
			sb.AppendLine("    {");
			foreach (Property property in cls.Properties)
				sb.AppendLine("        public " + property.Type + (property.Nullable ? "?" : "") + " " + property.Name + " { get; set; }");
			sb.AppendLine("    }");
		}
	}

	public class TemplateExtendedObjectProperty
	{
		private readonly List<ModelTemplate> templates = new List<ModelTemplate>();
		private HashSet<object> enabledFor;
		private bool disabled;

		public string Name { get; set; }
		public bool IsScaffoldProperty { get; set; }
		public string ScaffoldAction { get; set; }
		public List<ModelTemplate> Templates { get { return templates; } }
		public bool IsDisabled { get { return disabled; } }
		public HashSet<object> EnabledFor { get { return enabledFor; } }

		public void EnableFor(HashSet<object> elements)
		{
			disabled = false;
			enabledFor = elements;
		}

		public void Disable()
		{
			disabled = true;
		}

		public void Enable()
		{
			disabled = false;
			enabledFor = null;
		}
	}
}

namespace EntityDeveloper
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using EntityDeveloper.TemplateEngine;

	public enum TemplateType { Builtin, Custom }

	public enum TemplateDescriptorAction { Open, OpenAndAddNew }

	/// <summary>
	/// A template attached to a model.
	/// </summary>
	public class ModelTemplate
	{
		public ModelTemplate()
		{
			Enabled = true;
			Type = TemplateType.Builtin;
			OverwriteMode = OverwriteMode.ForceOverwrite;
		}

		public string Name { get; set; }
		public TemplateType Type { get; set; }
		public bool Enabled { get; set; }
		public string FullFileName { get; set; }
		public bool FilePerClass { get; set; }
		public string OutputProject { get; set; }
		public string OutputFolder { get; set; }
		public OverwriteMode OverwriteMode { get; set; }
	}

	public class EDApplicationException : ApplicationException
	{
		public EDApplicationException(string message) : base(message) { }
		public EDApplicationException(string message, Exception inner) : base(message, inner) { }

		public object Tag { get; set; }
	}

	public class OperationAbortException : Exception
	{
		public OperationAbortException() : base("The operation was aborted.") { }
	}

	/// <summary>
	/// Runs a model's templates and writes what they produce. Generate runs BeforeGeneration,
	/// InternalGenerate, Save (when asked to) and AfterGeneration in this order.
	/// </summary>
	public abstract class CodeGenerationService
	{
		private readonly ContextModel model;

		protected CodeGenerationService(ContextModel model)
		{
			this.model = model;
		}

		public ContextModel Model { get { return model; } }
		public bool Scaffolding { get; set; }

		public void Generate(bool save)
		{
			Generate(save, model.Settings.Templates.Where(t => t.Enabled));
		}

		public void Generate(bool save, IEnumerable<ModelTemplate> templates)
		{
			BeforeGeneration();
			List<OutputFile> outputFiles = InternalGenerate(templates);
			if (save)
				Save(outputFiles);
			AfterGeneration();
		}

		protected virtual void BeforeGeneration()
		{
		}

		protected virtual void AfterGeneration()
		{
		}

		/// <summary>
		/// Runs each template; a template that fails is reported with the template as the
		/// exception's Tag.
		/// </summary>
		protected virtual List<OutputFile> InternalGenerate(IEnumerable<ModelTemplate> templates)
		{
			var result = new List<OutputFile>();
			var executor = new TemplateExecutorBase();
			foreach (ModelTemplate template in templates)
			{
				try
				{
					result.AddRange(executor.Execute(model, template));
				}
				catch (Exception ex)
				{
					throw new EDApplicationException(string.Format("Template '{0}': {1}", template.Name, ex.Message), ex) { Tag = template };
				}
			}
			return result;
		}

		/// <summary>
		/// Remembers the files of this run in the model settings and cleans up the files of the
		/// earlier run that this run no longer produces.
		/// </summary>
		protected virtual void Save(List<OutputFile> outputFiles)
		{
			List<GeneratedFile> earlier = model.Settings.GeneratedFiles.ToList();
			foreach (GeneratedFile old in earlier)
			{
				if (!outputFiles.Any(f => CompareGeneratedFiles(old, f)))
					CleanUp(old);
			}
			model.Settings.GeneratedFiles.Clear();
			foreach (OutputFile file in outputFiles)
				model.Settings.GeneratedFiles.Add(new GeneratedFile { FileName = file.FileName, OutputInfo = file.OutputInfo });
		}

		protected virtual void CleanUp(GeneratedFile file)
		{
		}

		protected virtual bool CompareGeneratedFiles(GeneratedFile file1, GeneratedFile file2)
		{
			return string.Equals(file1.FileName, file2.FileName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Writes one file: ForceOverwrite always writes; the merge modes write only a file that
		/// doesn't exist yet, so a file the user owns is kept.
		/// </summary>
		protected virtual void Save(string fileName, StringBuilder source, OverwriteMode overwriteMode)
		{
			if (overwriteMode != OverwriteMode.ForceOverwrite && File.Exists(fileName))
				return;
			string directory = Path.GetDirectoryName(fileName);
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				Directory.CreateDirectory(directory);
			ModelUtils.CleanReadOnlyAttribute(fileName);
			File.WriteAllText(fileName, source.ToString(), Encoding.UTF8);
		}

		protected void DeleteFile(string fileName)
		{
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				ModelUtils.CleanReadOnlyAttribute(fileName);
				File.Delete(fileName);
			}
		}
	}
}
