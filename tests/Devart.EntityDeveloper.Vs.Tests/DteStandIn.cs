/* Stand-in of Visual Studio's automation objects (DTE, solution, project, items, references, code
   model, hierarchy, shell services) over a folder on disk: what the package's custom tools, wizards,
   editor factories and refactoring see of the IDE. Each object keeps its values by member name; the
   members the package uses get their behaviour here. */
namespace Devart.EntityDeveloper.Vs.Tests
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Text.RegularExpressions;
	using Microsoft.VisualStudio;

	/// <summary>
	/// Values and behaviour by member name for the generated member table.
	/// </summary>
	public abstract class FakeBase
	{
		/// <summary>
		/// Stored member values, read and written by name through the indexer.
		/// </summary>
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		/// <summary>
		/// Behaviour by member name: property accessors are keyed with a get_ or set_ prefix, as in
		/// "get_Count", and methods by their plain name, as in "Item".
		/// </summary>
		private readonly Dictionary<string, Func<object[], object>> calls = new Dictionary<string, Func<object[], object>>();

		/// <summary>
		/// A name never set reads as null rather than failing.
		/// </summary>
		public object this[string name]
		{
			get { object v; return values.TryGetValue(name, out v) ? v : null; }
			set { values[name] = value; }
		}

		/// <summary>
		/// A later On for the same name replaces the earlier handler.
		/// </summary>
		public void On(string name, Func<object[], object> call)
		{
			calls[name] = call;
		}

		/// <summary>
		/// A get_ handler wins over a stored value, so a computed property such as an item's Name
		/// follows later changes to its path.
		/// </summary>
		protected object Get(string name)
		{
			Func<object[], object> call;
			if (calls.TryGetValue("get_" + name, out call))
				return call(new object[0]);
			return this[name];
		}

		/// <summary>
		/// With a set_ handler the value goes only to the handler and is not stored; without one,
		/// it is stored under the name.
		/// </summary>
		protected void Set(string name, object value)
		{
			Func<object[], object> call;
			if (calls.TryGetValue("set_" + name, out call))
				call(new[] { value });
			else
				this[name] = value;
		}

		/// <summary>
		/// Methods have no stored fallback: a name with no handler throws NotImplementedException
		/// with text such as "FakeProject.Save", which shows the test which member still needs
		/// behaviour.
		/// </summary>
		protected object Call(string name, object[] args)
		{
			Func<object[], object> call;
			if (calls.TryGetValue(name, out call))
				return call(args);
			throw new NotImplementedException(GetType().Name + "." + name);
		}
	}

	public partial class FakeProperty : FakeBase
	{
		public FakeProperty(string name, object value)
		{
			this["Name"] = name;
			this["Value"] = value;
		}
	}

	/// <summary>
	/// Properties by name; Item throws ArgumentException for a name it doesn't have, as the IDE does.
	/// </summary>
	public partial class FakeProperties : FakeBase
	{
		/// <summary>
		/// Keyed case-insensitively, so "fullpath" finds "FullPath".
		/// </summary>
		private readonly Dictionary<string, FakeProperty> items = new Dictionary<string, FakeProperty>(StringComparer.OrdinalIgnoreCase);

		public FakeProperties()
		{
			// The lookup key is the argument's ToString, so a number is looked up as its text, not
			// as a position.
			On("Item", a =>
			{
				FakeProperty p;
				if (!items.TryGetValue(a[0].ToString(), out p))
					throw new ArgumentException("No property " + a[0]);
				return p;
			});
			On("get_Count", a => items.Count);
			On("GetEnumerator", a => items.Values.GetEnumerator());
		}

		/// <summary>
		/// Unlike Item, a missing name gives null; the value is read through the EnvDTE.Property
		/// interface.
		/// </summary>
		public object GetValue(string name)
		{
			FakeProperty p;
			return items.TryGetValue(name, out p) ? ((EnvDTE.Property)p).Value : null;
		}

		/// <summary>
		/// A name already present gets a new property in its place; returning this lets calls
		/// chain.
		/// </summary>
		public FakeProperties Add(string name, object value)
		{
			items[name] = new FakeProperty(name, value);
			return this;
		}
	}

	public partial class FakeVSProjectItem : FakeBase
	{
		/// <summary>
		/// Counts RunCustomTool calls so that a test can see how often the tool was asked to run.
		/// </summary>
		public int CustomToolRuns;

		public FakeVSProjectItem(FakeProjectItem item)
		{
			// Each run is counted first, then the item's CustomToolRunner is called if one is set.
			On("RunCustomTool", a => { CustomToolRuns++; if (item.CustomToolRunner != null) item.CustomToolRunner(item); return null; });
			this["ProjectItem"] = item;
		}
	}

	/// <summary>
	/// A file or folder of the project; a file item can hold nested items (the model's generated
	/// files), renaming an item renames its file.
	/// </summary>
	public partial class FakeProjectItem : FakeBase
	{
		/// <summary>
		/// Called by RunCustomTool with this item; while it is null, a run is only counted.
		/// </summary>
		public Action<FakeProjectItem> CustomToolRunner;

		public FakeProjectItem(FakeProject project, FakeProjectItems collection, string path, bool folder)
		{
			Path = path;
			Project = project;
			// A folder's children live inside it, while a file's nested items live beside it, in
			// the file's own directory.
			Children = new FakeProjectItems(project, this, folder ? path : System.IO.Path.GetDirectoryName(path));
			// Default properties of a new item; FullPath is replaced when the item is renamed.
			Properties = new FakeProperties().Add("FullPath", path).Add("CustomTool", "").Add("ItemType", "Compile").Add("CopyToOutputDirectory", 0u).Add("CustomToolNamespace", "");
			// Kind tells a folder from a file.
			this["Kind"] = folder ? "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" : "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
			this["Collection"] = collection;
			this["ProjectItems"] = Children;
			this["Properties"] = Properties;
			this["ContainingProject"] = project;
			this["DTE"] = project.Dte;
			this["Object"] = new FakeVSProjectItem(this);
			// Name is computed from Path on each read, so it follows a rename.
			On("get_Name", a => System.IO.Path.GetFileName(Path));
			// Renaming moves the file on disk only if it exists, but always updates Path and
			// FullPath, so an item whose file isn't written yet can still be renamed.
			On("set_Name", a =>
			{
				string newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), (string)a[0]);
				if (File.Exists(Path))
					File.Move(Path, newPath);
				Path = newPath;
				Properties.Add("FullPath", newPath);
				return null;
			});
			On("get_FileNames", a => Path);
			On("get_FileCount", a => (short)1);
			// Remove takes the item out of its collection and leaves the file; Delete also deletes
			// the file if it exists.
			On("Remove", a => { collection.Items.Remove(this); return null; });
			On("Delete", a => { collection.Items.Remove(this); if (File.Exists(Path)) File.Delete(Path); return null; });
		}

		public string Path { get; private set; }
		public FakeProject Project { get; private set; }
		public FakeProjectItems Children { get; private set; }
		public FakeProperties Properties { get; private set; }

		public object GetProperty(string name)
		{
			return Properties.GetValue(name);
		}
	}

	/// <summary>
	/// The items of a project or of an item: adding a file or folder adds an item for it.
	/// </summary>
	public partial class FakeProjectItems : FakeBase
	{
		public readonly List<FakeProjectItem> Items = new List<FakeProjectItem>();

		public FakeProjectItems(FakeProject project, object parent, string directory)
		{
			this["Parent"] = parent;
			this["ContainingProject"] = project;
			this["DTE"] = project.Dte;
			this["Kind"] = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
			On("get_Count", a => Items.Count);
			// Enumerates a copy, so a caller may add or remove items while looping.
			On("GetEnumerator", a => Items.ToList().GetEnumerator());
			// A string picks a direct child by file name, ignoring case, or null if there is none;
			// any other argument is a 1-based index, so Item(1) is the first item added.
			On("Item", a => a[0] is string ? (object)Items.FirstOrDefault(i => string.Equals(System.IO.Path.GetFileName(i.Path), (string)a[0], StringComparison.OrdinalIgnoreCase)) : Items[Convert.ToInt32(a[0]) - 1]);
			On("AddFromFile", a => Add((string)a[0], false));
			// Copies the file into this collection's directory, overwriting a file of the same
			// name, and adds the copy rather than the source.
			On("AddFromFileCopy", a =>
			{
				string target = System.IO.Path.Combine(directory, System.IO.Path.GetFileName((string)a[0]));
				File.Copy((string)a[0], target, true);
				return Add(target, false);
			});
			On("AddFolder", a =>
			{
				string path = System.IO.Path.Combine(directory, (string)a[0]);
				Directory.CreateDirectory(path);
				return Add(path, true);
			});
		}

		/// <summary>
		/// A path already present, ignoring case, returns its existing item, so repeated adds leave
		/// one item.
		/// </summary>
		public FakeProjectItem Add(string path, bool folder)
		{
			var existing = Items.FirstOrDefault(i => string.Equals(i.Path, path, StringComparison.OrdinalIgnoreCase));
			if (existing != null)
				return existing;
			var item = new FakeProjectItem((FakeProject)this["ContainingProject"], this, path, folder);
			Items.Add(item);
			return item;
		}

		/// <summary>
		/// Searches depth-first by file name, ignoring case: each item is checked before its nested
		/// items, and the first match wins.
		/// </summary>
		public FakeProjectItem Find(string name)
		{
			foreach (FakeProjectItem item in Items)
			{
				if (string.Equals(System.IO.Path.GetFileName(item.Path), name, StringComparison.OrdinalIgnoreCase))
					return item;
				FakeProjectItem nested = item.Children.Find(name);
				if (nested != null)
					return nested;
			}
			return null;
		}
	}

	public partial class FakeReference : FakeBase
	{
		public FakeReference(string nameOrPath)
		{
			// A name ending in .dll is taken as a file path and named after its file; anything
			// else is an assembly name placed under a fixed library folder.
			bool isPath = nameOrPath.EndsWith(".dll", StringComparison.OrdinalIgnoreCase);
			string name = isPath ? System.IO.Path.GetFileNameWithoutExtension(nameOrPath) : nameOrPath;
			this["Name"] = name;
			this["Identity"] = name;
			this["Path"] = isPath ? nameOrPath : "/usr/lib/mono/4.5/" + name + ".dll";
			this["Type"] = VSLangProj.prjReferenceType.prjReferenceTypeAssembly;
			// Every reference reports version 4.0.0.0.
			this["MajorVersion"] = 4;
			this["MinorVersion"] = 0;
			this["BuildNumber"] = 0;
			this["RevisionNumber"] = 0;
		}
	}

	public partial class FakeReferences : FakeBase
	{
		public readonly List<FakeReference> Items = new List<FakeReference>();

		public FakeReferences()
		{
			// Add always appends, even when the name is already present.
			On("Add", a => { var r = new FakeReference((string)a[0]); Items.Add(r); return r; });
			On("get_Count", a => Items.Count);
			On("GetEnumerator", a => Items.ToList().GetEnumerator());
			On("Item", a => Items[Convert.ToInt32(a[0]) - 1]);
			// Find compares names exactly, case included, and gives null when none match.
			On("Find", a => Items.FirstOrDefault(r => (string)r["Name"] == (string)a[0]));
		}

		public IEnumerable<string> Names
		{
			get { return Items.Select(r => (string)r["Name"]); }
		}
	}

	public partial class FakeVSProject : FakeBase
	{
		public FakeVSProject(FakeProject project)
		{
			References = new FakeReferences();
			this["References"] = References;
			this["Project"] = project;
		}

		public FakeReferences References { get; private set; }
	}

	/// <summary>
	/// A C# project in a folder; TargetFrameworkMoniker says what it targets.
	/// </summary>
	public partial class FakeProject : FakeBase
	{
		public FakeProject(FakeDte dte, string directory, string name, string moniker)
		{
			Dte = dte;
			Directory = directory;
			// Creates the folder and writes a minimal SDK-style project file only if none exists,
			// so an existing project file is kept.
			System.IO.Directory.CreateDirectory(directory);
			string fileName = System.IO.Path.Combine(directory, name + ".csproj");
			if (!File.Exists(fileName))
				File.WriteAllText(fileName, "<Project Sdk=\"Microsoft.NET.Sdk\" />");
			VSProject = new FakeVSProject(this);
			// Top-level items have the project as their parent and live in the project folder.
			Items = new FakeProjectItems(this, this, directory);
			bool core = moniker.StartsWith(".NETCoreApp");
			// FullPath ends with a directory separator.
			Properties = new FakeProperties()
				.Add("FullPath", directory + System.IO.Path.DirectorySeparatorChar)
				.Add("TargetFrameworkMoniker", moniker)
				.Add("TargetFramework", core ? 0x40008 : 0x40008)
				.Add("DefaultNamespace", name)
				.Add("AssemblyName", name);
			this["Name"] = name;
			this["UniqueName"] = name + ".csproj";
			this["FullName"] = fileName;
			this["FileName"] = fileName;
			this["Kind"] = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
			// Object is the VSProject, which holds the references.
			this["Object"] = VSProject;
			this["ProjectItems"] = Items;
			this["Properties"] = Properties;
			this["DTE"] = dte;
		}

		public FakeDte Dte { get; private set; }
		public string Directory { get; private set; }
		public FakeVSProject VSProject { get; private set; }
		public FakeProjectItems Items { get; private set; }
		public FakeProperties Properties { get; private set; }

		/// <summary>
		/// Writes a file into the project folder and adds it to the project.
		/// </summary>
		public FakeProjectItem AddFile(string name, string text)
		{
			// Overwrites any file of that name; if the project already lists the path, the
			// existing item is returned.
			string path = System.IO.Path.Combine(Directory, name);
			File.WriteAllText(path, text);
			return Items.Add(path, false);
		}
	}

	public partial class FakeProjects : FakeBase
	{
		public readonly List<FakeProject> Items = new List<FakeProject>();

		public FakeProjects()
		{
			On("get_Count", a => Items.Count);
			On("GetEnumerator", a => Items.ToList().GetEnumerator());
			// Item is 1-based, like the other collections here.
			On("Item", a => Items[Convert.ToInt32(a[0]) - 1]);
		}
	}

	public partial class FakeSolutionBuild : FakeBase
	{
	}

	public partial class FakeSolution : FakeBase
	{
		public FakeSolution(FakeDte dte, string fileName)
		{
			Projects = new FakeProjects();
			Build = new FakeSolutionBuild();
			this["Projects"] = Projects;
			this["SolutionBuild"] = Build;
			this["FullName"] = fileName;
			this["FileName"] = fileName;
			this["DTE"] = dte;
		}

		public FakeProjects Projects { get; private set; }
		public FakeSolutionBuild Build { get; private set; }
	}

	/// <summary>
	/// The IDE: a solution with its active project, and the services the package asks for. As an
	/// OLE service provider it offers no services (QueryService fails), as a stand-in without an
	/// IDE behind it has none.
	/// </summary>
	public partial class FakeDte : FakeBase, System.IServiceProvider
	{
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public FakeDte(string solutionDirectory)
		{
			// Creates the solution folder; the solution file itself is only named, never written.
			Directory.CreateDirectory(solutionDirectory);
			Solution = new FakeSolution(this, Path.Combine(solutionDirectory, "Example.sln"));
			this["Solution"] = Solution;
			this["Version"] = "17.0";
			// Every QueryService call fails: the out pointer is cleared and E_NOINTERFACE is
			// returned, so callers take their path for a missing service.
			On("QueryService", a => { a[2] = IntPtr.Zero; return VSConstants.E_NOINTERFACE; });
			// Asking GetService for EnvDTE.DTE returns this object.
			services[typeof(EnvDTE.DTE)] = this;
		}

		public FakeSolution Solution { get; private set; }

		/// <summary>
		/// Adds the service returned for serviceType, or replaces it.
		/// </summary>
		public void AddService(Type serviceType, object service)
		{
			services[serviceType] = service;
		}

		/// <summary>
		/// Adds a project to the solution; the first one is the startup and the active project.
		/// </summary>
		public FakeProject AddProject(string name, string moniker)
		{
			// Each project gets a folder named after it beside the solution file.
			var project = new FakeProject(this, Path.Combine(Path.GetDirectoryName((string)Solution["FullName"]), name), name, moniker);
			Solution.Projects.Items.Add(project);
			// Only the first project sets StartupProjects and ActiveSolutionProjects; later
			// projects leave them as they are.
			if (Solution.Projects.Items.Count == 1)
			{
				Solution.Build["StartupProjects"] = new object[] { project["UniqueName"] };
				this["ActiveSolutionProjects"] = new object[] { project };
			}
			return project;
		}

		public object GetService(Type serviceType)
		{
			object service;
			// A type that was never registered gives null.
			return services.TryGetValue(serviceType, out service) ? service : null;
		}
	}

	/// <summary>
	/// A code element of a C# file: a namespace, class, enum, property or enum member found with a
	/// regular expression; RenameSymbol renames it throughout the file.
	/// </summary>
	public partial class FakeCodeElement : FakeBase
	{
		public FakeCodeElement(string file, EnvDTE.vsCMElement kind, string name, List<FakeCodeElement> children)
		{
			// Children and Members are the same collection.
			var members = new FakeCodeElements(children);
			this["Kind"] = kind;
			this["Name"] = name;
			this["Children"] = members;
			this["Members"] = members;
			// Renames every whole-word occurrence in the whole file, not only this element's
			// declaration: with name Id, "Id" changes but "CustomerId" doesn't. The element keeps
			// its old name, so the code model has to be read again to see the change.
			On("RenameSymbol", a =>
			{
				string text = File.ReadAllText(file);
				File.WriteAllText(file, Regex.Replace(text, @"\b" + Regex.Escape(name) + @"\b", (string)a[0]));
				return null;
			});
		}
	}

	public partial class FakeCodeElements : FakeBase
	{
		public FakeCodeElements(List<FakeCodeElement> items)
		{
			On("get_Count", a => items.Count);
			On("GetEnumerator", a => items.ToList().GetEnumerator());
			On("Item", a => items[Convert.ToInt32(a[0]) - 1]);
		}
	}

	/// <summary>
	/// The code model of a C# file, read afresh each time: its namespaces, classes with their
	/// properties, and enums with their members.
	/// </summary>
	public partial class FakeFileCodeModel : FakeBase
	{
		public FakeFileCodeModel(string file)
		{
			// Parsed from the file on each read, so edits such as a rename show up in the next
			// call.
			On("get_CodeElements", a => new FakeCodeElements(Parse(file)));
		}

		private static List<FakeCodeElement> Parse(string file)
		{
			string text = File.ReadAllText(file);
			var namespaces = new List<FakeCodeElement>();
			// Balancing groups pair a namespace's braces by nesting, so group 2 runs up to the
			// namespace's own closing brace; only namespaces written with a brace block match.
			foreach (Match ns in Regex.Matches(text, @"namespace\s+([\w.]+)\s*\{((?>[^{}]+|\{(?<d>)|\}(?<-d>))*(?(d)(?!)))\}"))
			{
				var types = new List<FakeCodeElement>();
				// Matches don't overlap, so a class declared inside another class's body stays
				// part of the outer match and is not listed as a type of its own.
				foreach (Match type in Regex.Matches(ns.Groups[2].Value, @"\b(class|enum)\s+(\w+)\s*\{((?>[^{}]+|\{(?<d>)|\}(?<-d>))*(?(d)(?!)))\}"))
				{
					var members = new List<FakeCodeElement>();
					bool isEnum = type.Groups[1].Value == "enum";
					if (isEnum)
					{
						// Each word in the enum body becomes a member, and an optional "= value"
						// is consumed with it, so "A = 1, B" gives members A and B.
						foreach (Match m in Regex.Matches(type.Groups[3].Value, @"(\w+)\s*(=[^,]*)?,?"))
							members.Add(new FakeCodeElement(file, EnvDTE.vsCMElement.vsCMElementVariable, m.Groups[1].Value, new List<FakeCodeElement>()));
					}
					else
					{
						// Only public properties followed by { get are listed, and their type may
						// hold only word characters, dots, angle brackets or ?, so a type with a
						// space or comma in it does not match.
						foreach (Match m in Regex.Matches(type.Groups[3].Value, @"public\s+[\w.<>?]+\s+(\w+)\s*\{\s*get"))
							members.Add(new FakeCodeElement(file, EnvDTE.vsCMElement.vsCMElementProperty, m.Groups[1].Value, new List<FakeCodeElement>()));
					}
					types.Add(new FakeCodeElement(file, isEnum ? EnvDTE.vsCMElement.vsCMElementEnum : EnvDTE.vsCMElement.vsCMElementClass, type.Groups[2].Value, members));
				}
				namespaces.Add(new FakeCodeElement(file, EnvDTE.vsCMElement.vsCMElementNamespace, ns.Groups[1].Value, types));
			}
			return namespaces;
		}
	}

	/// <summary>
	/// The IDE's hierarchy of a project: item ids for the project's files, their canonical names and
	/// automation objects.
	/// </summary>
	public partial class FakeHierarchy : FakeBase
	{
		private readonly FakeProject project;
		/// <summary>
		/// An item's id is its position in this list plus one, so id 0 is never handed out.
		/// </summary>
		private readonly List<object> ids = new List<object>();

		public FakeHierarchy(FakeProject project)
		{
			this.project = project;
			// Looks the path up across the whole item tree by full path, ignoring case; an unknown
			// path returns E_FAIL and sets no id.
			On("ParseCanonicalName", a =>
			{
				FakeProjectItem item = FindByPath(project.Items, (string)a[0]);
				if (item == null)
					return VSConstants.E_FAIL;
				a[1] = IdOf(item);
				return VSConstants.S_OK;
			});
			// Gives the path of the item with that id; the root id and unknown ids fail with a
			// null name.
			On("GetCanonicalName", a =>
			{
				var item = ItemOf((uint)a[0]) as FakeProjectItem;
				a[1] = item != null ? item.Path : null;
				return item != null ? VSConstants.S_OK : VSConstants.E_FAIL;
			});
			On("GetProperty", a =>
			{
				object item = ItemOf((uint)a[0]);
				int property = (int)a[1];
				// The automation object of an id is the item itself, or the project for the root
				// id.
				if (property == (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_ExtObject)
				{
					a[2] = item;
					return item != null ? VSConstants.S_OK : VSConstants.E_FAIL;
				}
				// A nested item's parent is its containing item's id; an item directly under the
				// project gets the root id, reinterpreted as int with unchecked because the
				// property is passed back as an int.
				if (property == (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_Parent && item is FakeProjectItem)
				{
					object parent = ((EnvDTE.ProjectItem)item).Collection.Parent;
					a[2] = parent is FakeProjectItem ? (int)IdOf((FakeProjectItem)parent) : unchecked((int)VSConstants.VSITEMID_ROOT);
					return VSConstants.S_OK;
				}
				// Any other property is reported as not implemented.
				a[2] = null;
				return VSConstants.E_NOTIMPL;
			});
			On("GetGuidProperty", a => { a[2] = Guid.Empty; return VSConstants.E_NOTIMPL; });
			On("GetSite", a => { a[0] = null; return VSConstants.E_NOTIMPL; });
		}

		/// <summary>
		/// Ids are handed out on first request and then stay fixed: the first item asked about gets
		/// 1, the next 2.
		/// </summary>
		public uint IdOf(FakeProjectItem item)
		{
			int index = ids.IndexOf(item);
			if (index < 0)
			{
				ids.Add(item);
				index = ids.Count - 1;
			}
			return (uint)(index + 1);
		}

		/// <summary>
		/// The root id maps to the project; ids outside 1 to the count map to null.
		/// </summary>
		private object ItemOf(uint id)
		{
			if (id == VSConstants.VSITEMID_ROOT)
				return project;
			return id >= 1 && id <= ids.Count ? ids[(int)id - 1] : null;
		}

		private static FakeProjectItem FindByPath(FakeProjectItems items, string path)
		{
			foreach (FakeProjectItem item in items.Items)
			{
				// Paths are compared after GetFullPath, so relative and absolute forms of the same
				// file match.
				if (string.Equals(Path.GetFullPath(item.Path), Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
					return item;
				FakeProjectItem nested = FindByPath(item.Children, path);
				if (nested != null)
					return nested;
			}
			return null;
		}
	}

	/// <summary>
	/// The IDE shell's services for the theme and source-control tests: theme colours by name and
	/// kind (as Visual Studio gives them, 0xAABBGGRR), broadcast messages, context menus, and the query-edit service whose answer the test
	/// sets.
	/// </summary>
	public partial class FakeVsShell : FakeBase
	{
		/// <summary>
		/// Every file passed to QueryEditFiles or QuerySaveFiles, in call order.
		/// </summary>
		public readonly List<string> QueriedFiles = new List<string>();
		/// <summary>
		/// When false, both queries answer that the user cancelled.
		/// </summary>
		public bool AllowEdits = true;
		/// <summary>
		/// The menu id last passed to ShowContextMenu, or -1 until a menu is shown.
		/// </summary>
		public int ShownMenu = -1;

		/// <summary>
		/// Keyed as GetThemedColor builds its key: the category, a slash, then the kind.
		/// </summary>
		public readonly Dictionary<string, uint> Colors = new Dictionary<string, uint>();

		public FakeVsShell()
		{
			// A colour that was never set gives a fixed default.
			On("GetThemedColor", a => { uint c; return Colors.TryGetValue((string)a[1] + "/" + a[2], out c) ? c : 0xFF000000u; });
			// Advising always succeeds and hands back the same cookie.
			On("AdviseBroadcastMessages", a => { a[1] = 7u; return VSConstants.S_OK; });
			On("UnadviseBroadcastMessages", a => VSConstants.S_OK);
			On("ShowContextMenu", a => { ShownMenu = (int)a[2]; return VSConstants.S_OK; });
			On("QueryEditFiles", a =>
			{
				QueriedFiles.AddRange((string[])a[2]);
				// The edit result follows AllowEdits, and the info flags are cleared.
				a[5] = AllowEdits ? (uint)Microsoft.VisualStudio.Shell.Interop.tagVSQueryEditResult.QER_EditOK : (uint)Microsoft.VisualStudio.Shell.Interop.tagVSQueryEditResult.QER_NoEdit_UserCanceled;
				a[6] = 0u;
				return VSConstants.S_OK;
			});
			On("QuerySaveFiles", a =>
			{
				QueriedFiles.AddRange((string[])a[2]);
				a[5] = AllowEdits ? (uint)Microsoft.VisualStudio.Shell.Interop.tagVSQuerySaveResult.QSR_SaveOK : (uint)Microsoft.VisualStudio.Shell.Interop.tagVSQuerySaveResult.QSR_NoSave_UserCanceled;
				return VSConstants.S_OK;
			});
		}
	}

	/// <summary>
	/// A window frame of a tool window; properties set on it are kept by id.
	/// </summary>
	public partial class FakeWindowFrame : FakeBase
	{
		public FakeWindowFrame()
		{
			// Stores the value under "Property" plus the id, so id 5 lands under "Property5".
			On("SetProperty", a => { this["Property" + a[0]] = a[1]; return VSConstants.S_OK; });
		}
	}
}
