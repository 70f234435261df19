/*
 * Helpers shared by the designers: which IDE the designers run in (DesignOption, DesignAction),
 * the SQL editor control, site names of generated components, the IDE and project wrappers over
 * EnvDTE (IdeFactory, IIde, IIdeProject) and the caches that let components of one project find
 * each other by name (GlobalComponentsCache, ComponentReferences, Link).
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace Devart.Common.Design
{
  internal static class DesignUtils
  {
    private static DesignOption? designOption;

    /// <summary>
    /// The IDE the designers run in: None outside Visual Studio, Basic in a Visual Studio whose
    /// DataSet editor is not known, and one value per known version otherwise.
    /// </summary>
    public static DesignOption GetDesignOption()
    {
      if (designOption == null) {
        DesignOption option = DesignOption.None;
        try {
          ProcessModule module = Process.GetCurrentProcess().MainModule;
          if (module != null && string.Equals(Path.GetFileNameWithoutExtension(module.FileName), "devenv", StringComparison.OrdinalIgnoreCase)) {
            switch (module.FileVersionInfo.FileMajorPart) {
              case 8: option = DesignOption.Custom; break;
              case 9: option = DesignOption.Compact; break;
              case 10: option = DesignOption.Full; break;
              case 11: option = DesignOption.Minimal; break;
              case 12: option = DesignOption.Verbose; break;
              case 14: option = DesignOption.Strict; break;
              case 15: option = DesignOption.Relaxed; break;
              case 16: option = DesignOption.Secure; break;
              case 17: option = DesignOption.Legacy; break;
              default: option = DesignOption.Basic; break;
            }
          }
        }
        catch {
        }
        designOption = option;
      }
      return designOption.Value;
    }

    /// <summary>
    /// Update when the IDE has a DataSet editor the DataSet designer can hand tables to.
    /// </summary>
    public static DesignAction GetDesignAction()
    {
      return GetDesignOption() > DesignOption.Basic ? DesignAction.Update : DesignAction.Default2;
    }

    public static Control CreateSqlEditor()
    {
      RichTextBox editor = new RichTextBox();
      editor.WordWrap = false;
      editor.AcceptsTab = true;
      editor.DetectUrls = false;
      return editor;
    }

    public static bool ContainsSite(ComponentCollection components, IComponent component)
    {
      if (components == null || component == null || component.Site == null)
        return false;
      foreach (IComponent c in components)
        if (c == component)
          return true;
      return false;
    }

    public static bool ContainsComponent(ComponentCollection components, IComponent component)
    {
      if (components == null || component == null)
        return false;
      foreach (IComponent c in components)
        if (c == component)
          return true;
      return false;
    }

    /// <summary>
    /// Keeps letters, digits and underscores; a name that would start with a digit gets a
    /// leading underscore.
    /// </summary>
    public static string SanitizeSiteName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return "_";
      StringBuilder sb = new StringBuilder(name.Length);
      foreach (char c in name)
        sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
      if (char.IsDigit(sb[0]))
        sb.Insert(0, '_');
      return sb.ToString();
    }

    /// <summary>
    /// The name itself when the bare name is allowed and no component of the host's container has
    /// it, else the name followed by the first free number from 1 (db2Connection1, as the IDE
    /// names components).
    /// </summary>
    public static string GetUniqueSiteName(IDesignerHost host, string name, bool allowBareName)
    {
      if (host == null)
        return name;
      ComponentCollection components = host.Container.Components;
      if (allowBareName && components[name] == null)
        return name;
      int i = 1;
      while (components[name + i.ToString()] != null)
        i++;
      return name + i.ToString();
    }

    /// <summary>
    /// The base of a component's design-time name: its class name with the leading capitals
    /// lowered as the IDE does, e.g. DB2Command gives db2Command and DataSet gives dataSet.
    /// </summary>
    public static string GenerateName(object component)
    {
      char[] name = component.GetType().Name.ToCharArray();
      for (int i = 0; i < name.Length && (char.IsUpper(name[i]) || char.IsDigit(name[i])); i++) {
        if (i > 0 && char.IsUpper(name[i]) && i + 1 < name.Length && char.IsLower(name[i + 1]))
          break;
        name[i] = char.ToLowerInvariant(name[i]);
      }
      return new string(name);
    }

    public static string GenerateName(IDesignerHost host, string baseName)
    {
      return GetUniqueSiteName(host, SanitizeSiteName(baseName), false);
    }

    public static string GetColumnName(IDesignerHost host, string name, bool allowBareName)
    {
      return GetUniqueSiteName(host, SanitizeSiteName(name), allowBareName);
    }

    /// <summary>
    /// True when the component is inherited from a base form; the designers then hide the
    /// properties that only the base may change.
    /// </summary>
    public static bool InheritancePropertyFilterNeeded(IComponent component)
    {
      InheritanceAttribute attribute = (InheritanceAttribute)TypeDescriptor.GetAttributes(component)[typeof(InheritanceAttribute)];
      return attribute != null && attribute.InheritanceLevel != InheritanceLevel.NotInherited;
    }

    public static Stream GetResourceStream(Type type, string name)
    {
      return type.Assembly.GetManifestResourceStream(type, name);
    }

    /// <summary>
    /// A resource of this assembly, named after the assembly plus the given name.
    /// </summary>
    public static Stream GetResourceStream(string name)
    {
      System.Reflection.Assembly assembly = typeof(DesignUtils).Assembly;
      return assembly.GetManifestResourceStream(assembly.GetName().Name + "." + name);
    }
  }

  public interface IIdeProject
  {
    string Name { get; }
    /// <summary>
    /// The folder of the project file.
    /// </summary>
    string Path { get; }
    object GetService(Type serviceType);
  }

  public interface IIde
  {
    IIdeProject ActiveProject { get; }
  }

  /// <summary>
  /// The IDE and the project of a designer, when the host gives EnvDTE's objects; otherwise the
  /// factory returns null.
  /// </summary>
  public static class IdeFactory
  {
    public static IIde CreateIde(IServiceProvider provider)
    {
      EnvDTE._DTE dte = provider == null ? null : provider.GetService(typeof(EnvDTE.DTE)) as EnvDTE._DTE;
      return dte == null ? null : new DteIde(dte, provider);
    }

    public static IIdeProject CreateProject(IServiceProvider provider)
    {
      IIde ide = CreateIde(provider);
      return ide == null ? null : ide.ActiveProject;
    }

    private sealed class DteIde : IIde
    {
      private readonly EnvDTE._DTE dte;
      private readonly IServiceProvider provider;

      public DteIde(EnvDTE._DTE dte, IServiceProvider provider)
      {
        this.dte = dte;
        this.provider = provider;
      }

      public IIdeProject ActiveProject
      {
        get
        {
          EnvDTE.ProjectItem item = provider.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
          EnvDTE.Project project = item != null ? item.ContainingProject : null;
          if (project == null) {
            Array projects = dte.ActiveSolutionProjects as Array;
            if (projects != null && projects.Length > 0)
              project = projects.GetValue(0) as EnvDTE.Project;
          }
          return project == null ? null : new DteProject(project);
        }
      }
    }

    private sealed class DteProject : IIdeProject
    {
      private readonly EnvDTE.Project project;

      public DteProject(EnvDTE.Project project)
      {
        this.project = project;
      }

      public string Name
      {
        get { return project.Name; }
      }

      public string Path
      {
        get { return System.IO.Path.GetDirectoryName(project.FullName); }
      }

      public object GetService(Type serviceType)
      {
        return serviceType.IsInstanceOfType(project) ? project : null;
      }
    }
  }

  /// <summary>
  /// The project of the IDE's active document.
  /// </summary>
  public static class VsIdeProject
  {
    /// <summary>
    /// Gives the project and the file of the active document; designer is the document's designer
    /// host when the IDE hands one out, and all three are null with no active document.
    /// </summary>
    public static void GetCurrentProject(EnvDTE._DTE dte, out IDesignerHost designer, out IIdeProject project, out string fileName)
    {
      designer = null;
      project = null;
      fileName = null;
      EnvDTE.Document document = dte == null ? null : dte.ActiveDocument;
      if (document == null)
        return;
      fileName = document.FullName;
      EnvDTE.ProjectItem item = document.ProjectItem;
      if (item != null && item.ContainingProject != null)
        project = new DteProjectRef(item.ContainingProject);
      EnvDTE.Window window = document.ActiveWindow;
      IServiceProvider services = window == null ? null : window.Object as IServiceProvider;
      if (services != null)
        designer = services.GetService(typeof(IDesignerHost)) as IDesignerHost;
    }

    private sealed class DteProjectRef : IIdeProject
    {
      private readonly EnvDTE.Project project;

      public DteProjectRef(EnvDTE.Project project)
      {
        this.project = project;
      }

      public string Name
      {
        get { return project.Name; }
      }

      public string Path
      {
        get { return System.IO.Path.GetDirectoryName(project.FullName); }
      }

      public object GetService(Type serviceType)
      {
        return serviceType.IsInstanceOfType(project) ? project : null;
      }
    }
  }

  public delegate void ComponentAddedEventHandler(IComponent component);

  /// <summary>
  /// Components of the open designers of a project by "project/site name", so a table can find
  /// the connection or command that another designer holds.
  /// </summary>
  public static class GlobalComponentsCache
  {
    private static readonly Hashtable components = new Hashtable();
    private static readonly Hashtable projects = new Hashtable();

    public static event ComponentAddedEventHandler ComponentAdded;

    public static string GetKeyString(IComponent component)
    {
      if (component == null)
        return string.Empty;
      string name = component.Site != null ? component.Site.Name : component.GetType().Name;
      string project = (string)projects[component];
      return project == null ? name : project + "/" + name;
    }

    /// <summary>
    /// False when the component is already listed; otherwise lists it and tells the subscribers.
    /// </summary>
    public static bool AddToGlobalList(IComponent component, string projectName)
    {
      if (component == null)
        return false;
      lock (components) {
        if (projects.ContainsKey(component))
          return false;
        projects[component] = projectName;
        components[GetKeyString(component)] = component;
      }
      ComponentAddedEventHandler handler = ComponentAdded;
      if (handler != null)
        handler(component);
      return true;
    }

    public static IComponent GetComponent(string key)
    {
      lock (components)
        return (IComponent)components[key];
    }
  }

  /// <summary>
  /// A remembered reference: the property of a child whose value is the component of ParentKey.
  /// </summary>
  public class Link
  {
    private readonly string parentKey;
    private readonly object child;
    private readonly PropertyInfo property;

    public Link(string parentKey, object child, PropertyInfo property)
    {
      this.parentKey = parentKey;
      this.child = child;
      this.property = property;
    }

    public string ParentKey
    {
      get { return parentKey; }
    }

    public object Child
    {
      get { return child; }
    }

    public PropertyInfo Property
    {
      get { return property; }
    }
  }

  public class ComponentReferences
  {
    public static readonly ComponentReferences SingletonInstance = new ComponentReferences();

    private readonly ArrayList links = new ArrayList();
    private readonly Hashtable strongLinks = new Hashtable();

    public void AddLink(string parentKey, object child, PropertyInfo property)
    {
      lock (links) {
        RemoveLink(child, property);
        links.Add(new Link(parentKey, child, property));
      }
    }

    public void RemoveLink(object child, PropertyInfo property)
    {
      lock (links) {
        for (int i = links.Count - 1; i >= 0; i--) {
          Link link = (Link)links[i];
          if (link.Child == child && SameProperty(link.Property, property))
            links.RemoveAt(i);
        }
      }
    }

    public Link GetLink(object child, PropertyInfo property)
    {
      lock (links) {
        foreach (Link link in links)
          if (link.Child == child && SameProperty(link.Property, property))
            return link;
      }
      return null;
    }

    /// <summary>
    /// Keeps the component alive under its key while its designer is open.
    /// </summary>
    public void MakeStrongLink(string key, object component)
    {
      lock (strongLinks)
        strongLinks[key] = component;
    }

    private static bool SameProperty(PropertyInfo a, PropertyInfo b)
    {
      if (a == null || b == null)
        return a == b;
      return a.Name == b.Name;
    }
  }

  public enum ExceptionMode
  {
    Show,
    NoShow
  }
}
