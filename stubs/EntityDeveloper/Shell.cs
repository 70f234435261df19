/* Stand-in of the model designer application (not in the tree): the shell layer (Devart.Shell) with
   the services, documents, windows, options and error list that the Visual Studio package calls. */
namespace Devart.Shell
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;

	public enum ErrorCategory { Error, Warning, Message }

	public enum SaveOptions { Prompt = 0, DoNotSave = 1, Save = 2 }

	public enum WindowId { ErrorList, ModelExplorer, DatabaseExplorer, DiagramOverview, Properties }

	public enum ErrorReportInfoType { Text, Html }

	public enum LaysenseStatus { Allow, Trial, Deny }

	public enum ProductInfoString { CaptionVersion, UpdateVersionsUrl, ShortProductName, LastKey }

	public interface IWindow
	{
		string Caption { get; }
		void Activate();
	}

	public interface IDocument
	{
		string Name { get; }
		string FileName { get; }
		string Moniker { get; }
		IWindow Window { get; }
		bool IsModified { get; }
	}

	public interface IDocumentWindow : IWindow
	{
		IDocument Document { get; }
	}

	public interface IToolWindow : IWindow
	{
		Guid Id { get; }
		bool Visible { get; }
		bool AutoHides { get; }
		void ShowNoActivate();
		void Close();
	}

	public interface IProductInfo
	{
		Version Version { get; }
		string BuildType { get; }
		string GetString(ProductInfoString id);
	}

	public interface ILaysenseInfo
	{
		LaysenseStatus LaysenseStatus { get; }
		void ValidateLaysense(int feature);
	}

	public interface IErrorHandler
	{
		void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, Exception ex, IProductInfo productInfo);
		IProductInfo GetProductInfo(object sender, Exception ex);
		bool IsFatalException(object sender, Exception ex);
		bool IsMessageException(object sender, Exception ex);
		bool ShouldShowMessageException(object sender, Exception ex);
		bool ShouldSuppressException(object sender, Exception ex);
		bool ShouldTrackMessages(Control control);
		string GetCustomMessage(Exception e);
	}

	public interface IOptionProvider
	{
		object CreateOptionPage(string pageId);
	}

	/// <summary>
	/// A span of text an error points at; empty for errors without a place.
	/// </summary>
	public struct TextSpan
	{
		public int Start;
		public int Length;
	}

	public class Error
	{
		public Error(IDocument document, ErrorCategory category, string text, string fileName, TextSpan span)
		{
			Document = document;
			Category = category;
			Text = text;
			FileName = fileName;
			Span = span;
		}

		public IDocument Document { get; private set; }
		public ErrorCategory Category { get; private set; }
		public string Text { get; private set; }
		public string FileName { get; private set; }
		public TextSpan Span { get; private set; }
	}

	/// <summary>
	/// The shell's error list: entries in the order they were added.
	/// </summary>
	public class ErrorListService : List<Error>
	{
	}

	/// <summary>
	/// Options kept as group/name pairs; a value never set reads as null.
	/// </summary>
	public class OptionsService
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public object GetValue(string group, string name)
		{
			object value;
			return values.TryGetValue(group + "." + name, out value) ? value : null;
		}

		public void SetValue(string group, string name, object value)
		{
			values[group + "." + name] = value;
		}
	}

	/// <summary>
	/// Modules registered by id; LoadModule hands back the registered instance.
	/// </summary>
	public class ModulesService
	{
		private readonly Dictionary<Guid, object> modules = new Dictionary<Guid, object>();

		public void Register(Guid id, object module)
		{
			modules[id] = module;
		}

		public object LoadModule(Guid id)
		{
			object module;
			if (!modules.TryGetValue(id, out module))
				throw new InvalidOperationException(string.Format("Module '{0}' is not registered.", id));
			return module;
		}
	}

	/// <summary>
	/// Messages shown to the user; the last one is kept so a caller can see what was shown.
	/// </summary>
	public class MessagesService
	{
		public string LastError { get; private set; }

		public void ShowError(IWin32Window owner, Exception ex)
		{
			LastError = ex.Message;
		}

		public void ShowError(IWin32Window owner, string message, string caption)
		{
			LastError = message;
		}
	}

	/// <summary>
	/// Files watched for outside changes.
	/// </summary>
	public class FileChangeService
	{
		private readonly List<string> files = new List<string>();

		public IList<string> Files { get { return files; } }

		public void AddFile(string fileName)
		{
			if (!files.Contains(fileName, StringComparer.OrdinalIgnoreCase))
				files.Add(fileName);
		}

		public void RemoveFile(string fileName)
		{
			files.RemoveAll(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// Open documents; a document factory turns a file into a document.
	/// </summary>
	public class DocumentsService : IEnumerable<IDocument>
	{
		private readonly List<IDocument> documents = new List<IDocument>();

		public Func<string, string, Guid, IDocument> Factory { get; set; }

		public void Add(IDocument document)
		{
			if (!documents.Contains(document))
				documents.Add(document);
		}

		public object CreateDocument(string fileName, string view, Guid editorFactoryId, bool isModified, Encoding encoding, object parentHierarchy, object node)
		{
			IDocument document = Factory != null ? Factory(fileName, view, editorFactoryId) : null;
			if (document != null)
				Add(document);
			return document;
		}

		public IDocument FindDocument(string moniker)
		{
			return documents.FirstOrDefault(d => string.Equals(d.Moniker, moniker, StringComparison.OrdinalIgnoreCase));
		}

		public bool CloseDocument(IDocument document, SaveOptions options)
		{
			return documents.Remove(document);
		}

		public IEnumerator<IDocument> GetEnumerator()
		{
			return documents.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Windows of the shell: the active one, the tool windows and the owner of dialogs.
	/// </summary>
	public class WindowsService
	{
		private readonly List<IToolWindow> toolWindows = new List<IToolWindow>();

		public IWindow ActiveWindow { get; set; }
		public IWin32Window DialogOwner { get; set; }
		public IList<IToolWindow> ToolWindows { get { return toolWindows; } }

		public IToolWindow FindToolWindow(Guid id)
		{
			return toolWindows.FirstOrDefault(w => w.Id == id);
		}
	}

	public abstract class ShellBase
	{
		public string RegistryRoot { get; set; }
		public IProductInfo ProductInfo { get; set; }
		public string LocaleInfo { get; set; }
		public string ProductID { get; set; }
	}

	/// <summary>
	/// The shell the package runs in: created once, reached through ServiceManager.
	/// </summary>
	public class Shell : ShellBase
	{
		public Shell()
		{
			RegistryRoot = @"Software\Devart\Entity Developer";
			LocaleInfo = "en-US";
		}
	}

	public static class ServiceManager
	{
		static ServiceManager()
		{
			Reset();
		}

		/// <summary>
		/// Starts every service anew, as the shell does when it is loaded.
		/// </summary>
		public static void Reset()
		{
			Shell = new Shell();
			Options = new OptionsService();
			Modules = new ModulesService();
			Messages = new MessagesService();
			FileChange = new FileChangeService();
			Documents = new DocumentsService();
			Windows = new WindowsService();
			ErrorList = new ErrorListService();
			ErrorHandlers = new List<IErrorHandler>();
			IsUnloading = false;
		}

		public static ShellBase Shell { get; set; }
		public static OptionsService Options { get; set; }
		public static ModulesService Modules { get; set; }
		public static MessagesService Messages { get; set; }
		public static FileChangeService FileChange { get; set; }
		public static DocumentsService Documents { get; set; }
		public static WindowsService Windows { get; set; }
		public static ErrorListService ErrorList { get; set; }
		public static IList<IErrorHandler> ErrorHandlers { get; private set; }
		public static IWin32Window MainWindow { get; set; }
		public static bool IsUnloading { get; set; }
	}

	/// <summary>
	/// An options page hosted by Visual Studio's Tools/Options dialog; the shell's own control is its
	/// content.
	/// </summary>
	public class VsDialogPage : Microsoft.VisualStudio.Shell.DialogPage
	{
		protected Control control;

		public Control Control { get { return control; } }
	}

	public static class DocumentUtils
	{
		/// <summary>
		/// Returns the base name followed by the first number from 1 on that no existing name uses.
		/// </summary>
		public static string GenerateNewName(string baseName, IEnumerable<string> existingNames)
		{
			var names = new HashSet<string>(existingNames ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
			int i = 1;
			while (names.Contains(baseName + i))
				i++;
			return baseName + i;
		}
	}
}

namespace Devart.Shell.Controls
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Base of an options page's control: ValidateControls throws when a value is not acceptable.
	/// </summary>
	public class BaseOptionsControl : UserControl
	{
		public virtual void ValidateControls()
		{
		}
	}
}

namespace Devart.Shell.Utils
{
	using System;

	/// <summary>
	/// A document backed by a file.
	/// </summary>
	public class Document : IDocument
	{
		private bool modified;

		public Document(string fileName)
		{
			FileName = fileName;
			Moniker = fileName;
			Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
		}

		public string Name { get; set; }
		public string FileName { get; protected set; }
		public string Moniker { get; protected set; }
		public IWindow Window { get; set; }
		public Guid EditorFactoryId { get; set; }
		public bool IsModified { get { return modified; } }

		public void SetModified(bool value)
		{
			modified = value;
		}
	}
}
