/*
 * Helpers of the licence information dialog over Visual Studio's automation model: a project's
 * property by name, its reference to an assembly, its items by file name or extension (walking
 * folders), the projects of a solution that reference a given project, and a loader that reads
 * the licence resource of a compiled module in a separate application domain so the module is not
 * locked afterwards.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using EnvDTE;
using VSLangProj;

namespace Devart.Common.Addin
{
  internal static class Connection
  {
    /// <summary>
    /// The value of a named property, or null when there is no such property or it cannot be
    /// read.
    /// </summary>
    public static object GetProjectProperty(Properties properties, string name)
    {
      if (properties == null)
        return null;
      try {
        for (int i = 1; i <= properties.Count; i++) {
          Property property = properties.Item(i);
          if (property.Name == name)
            return property.Value;
        }
      }
      catch {
      }
      return null;
    }

    /// <summary>
    /// The project's reference to the named assembly (name compared without case), or null.
    /// </summary>
    public static Reference GetReference(Project project, string assemblyName)
    {
      VSProject vsProject = project.Object as VSProject;
      if (vsProject == null || vsProject.References == null)
        return null;
      for (int i = 1; i <= vsProject.References.Count; i++) {
        Reference reference = vsProject.References.Item(i);
        if (string.Compare(reference.Name, assemblyName, true) == 0)
          return reference;
      }
      return null;
    }

    public static ProjectItem[] GetProjectItemsByName(Project project, string fileName)
    {
      return Collect(project.ProjectItems, fileName, false);
    }

    public static ProjectItem[] GetProjectItemsByName(ProjectItem item, string fileName)
    {
      return Collect(item.ProjectItems, fileName, false);
    }

    /// <summary>
    /// Items whose name ends with the given text; null when there are none.
    /// </summary>
    public static ProjectItem[] GetProjectItemsByExtension(Project project, string extension, bool ignoreCase)
    {
      return Collect(project.ProjectItems, extension, true, ignoreCase);
    }

    private static ProjectItem[] Collect(ProjectItems items, string name, bool bySuffix)
    {
      return Collect(items, name, bySuffix, true);
    }

    private static ProjectItem[] Collect(ProjectItems items, string name, bool bySuffix, bool ignoreCase)
    {
      ArrayList found = new ArrayList();
      Walk(items, name, bySuffix, ignoreCase, found);
      return found.Count == 0 ? null : (ProjectItem[])found.ToArray(typeof(ProjectItem));
    }

    private static void Walk(ProjectItems items, string name, bool bySuffix, bool ignoreCase, ArrayList found)
    {
      if (items == null)
        return;
      StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
      for (int i = 1; i <= items.Count; i++) {
        ProjectItem item = items.Item(i);
        string itemName = item.Name ?? "";
        if (bySuffix ? itemName.EndsWith(name, comparison) : string.Equals(itemName, name, comparison))
          found.Add(item);
        Walk(item.ProjectItems, name, bySuffix, ignoreCase, found);
      }
    }

    /// <summary>
    /// Adds to list the projects of the solution (solution folders included) that reference the
    /// given project.
    /// </summary>
    public static void CollectProjects(Solution solution, Project project, ArrayList list)
    {
      for (int i = 1; i <= solution.Projects.Count; i++)
        CollectProjects(solution.Projects.Item(i), project, list);
    }

    private static void CollectProjects(Project candidate, Project project, ArrayList list)
    {
      if (candidate == null)
        return;
      if (candidate.Kind != null && candidate.Kind.ToUpperInvariant() == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}") {
        for (int i = 1; i <= candidate.ProjectItems.Count; i++)
          CollectProjects(candidate.ProjectItems.Item(i).SubProject, project, list);
        return;
      }
      if (candidate == project)
        return;
      VSProject vsProject = candidate.Object as VSProject;
      if (vsProject == null || vsProject.References == null)
        return;
      for (int i = 1; i <= vsProject.References.Count; i++) {
        Reference reference = vsProject.References.Item(i);
        if (reference.SourceProject != null && reference.SourceProject.UniqueName == project.UniqueName) {
          list.Add(candidate);
          return;
        }
      }
    }
  }

  /// <summary>
  /// Loads a compiled module in its own application domain and reads its resources there.
  /// </summary>
  internal class AssemblyLoader : MarshalByRefObject
  {
    private Assembly assembly;
    private string assemblyFileName;

    /// <summary>
    /// Creates the domain and the loader in it; the caller unloads the returned domain.
    /// </summary>
    public static AppDomain LoadAssembly(string assemblyPath, out AssemblyLoader loader)
    {
      AppDomainSetup setup = new AppDomainSetup();
      setup.ApplicationBase = Path.GetDirectoryName(typeof(AssemblyLoader).Assembly.Location);
      AppDomain domain = AppDomain.CreateDomain("AssemblyLoader", null, setup);
      try {
        loader = (AssemblyLoader)domain.CreateInstanceAndUnwrap(typeof(AssemblyLoader).Assembly.FullName, typeof(AssemblyLoader).FullName);
        loader.Load(assemblyPath);
      }
      catch {
        AppDomain.Unload(domain);
        throw;
      }
      return domain;
    }

    public void Load(string assemblyPath)
    {
      assembly = Assembly.Load(File.ReadAllBytes(assemblyPath));
      assemblyFileName = Path.GetFileName(assemblyPath);
    }

    /// <summary>
    /// The file name of the loaded module.
    /// </summary>
    public string AssemblyFileName
    {
      get { return assemblyFileName; }
    }

    /// <summary>
    /// The bytes of the named manifest resource (compared without case), or null.
    /// </summary>
    public byte[] GetAssemblyLicenseResource(string resourceName)
    {
      foreach (string name in assembly.GetManifestResourceNames())
        if (string.Compare(name, resourceName, true) == 0)
          using (Stream stream = assembly.GetManifestResourceStream(name)) {
            byte[] bytes = new byte[stream.Length];
            int read = 0;
            while (read < bytes.Length) {
              int n = stream.Read(bytes, read, bytes.Length - read);
              if (n == 0)
                break;
              read += n;
            }
            return bytes;
          }
      return null;
    }
  }
}
