/*
 * Builds the assembly references a project needs for an EF Core model whose provider
 * ProvidersManager recognizes. GetModelReferences starts an empty list and, only for such
 * providers, passes it to AddDevartProviderReferences. That method adds bare assembly names for
 * non-.NET Core projects, then full paths of provider libraries found in a subfolder chosen from
 * the project's target framework and the model's EF Core version setting. Missing folders or files
 * are skipped without error, so the list can be empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using EntityDeveloper;
using Devart.Common.Design;

namespace Devart.EntityDeveloper.Vs
{
  using global::EntityDeveloper.EntityFrameworkCore;

  class EFCoreProviderProjectReferences
  {
    /// <summary>
    /// The cast to EntityContextModel assumes every model with a recognized provider is an
    /// EntityContextModel.
    /// </summary>
    public static ICollection<string> GetModelReferences(ContextModel model, Project modelProject, bool isNetCore)
    {
      List<string> result = new List<string>();
      string providerName = model.GetProviderName();
      if (ProvidersManager.IsDevartProvider(providerName))
        AddDevartProviderReferences(result, providerName, modelProject, (EntityContextModel) model, isNetCore);
      return result;
    }

    private static void AddDevartProviderReferences(List<string> targetAssemblies, string providerName, Project modelProject, EntityContextModel model, bool isNetCore)
    {
      string folderForProvider = ProvidersManager.GetDevartProviderFolder(providerName);
      if (string.IsNullOrEmpty(folderForProvider))
        return;

      var modelSettings = model.Settings;

      // These names are added before the folder and file checks below, so non-.NET Core projects
      // keep them even when no library file is found.
      if (!isNetCore)
      {
        targetAssemblies.Add("Devart.Data");
        targetAssemblies.Add(providerName);
      }

      // The project's numeric TargetFramework property is mapped to a Version so it can be
      // compared with the threshold below.
      var frameworkVersion = VersionHelper.TargetVersionToMonikers(Convert.ToInt32(modelProject.Properties.Item("TargetFramework").Value));

      string dir;
      // Folder choice: an older framework or v1_1 gives Entity\EFCore, v1_2 gives Entity\EFCore2,
      // and v2_0 gives Entity\EFCore3. Any other setting adds no files, for example v2_0 on a
      // recent framework resolves to <provider folder>\Entity\EFCore3.
      if (frameworkVersion < new Version(0, 4, 6, 1) || modelSettings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v1_1)
        dir = Path.Combine(folderForProvider, Path.Combine("Entity", "EFCore"));
      else if (modelSettings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v1_2)
      {
        dir = Path.Combine(folderForProvider, Path.Combine("Entity", "EFCore2"));
        // On .NET Core, only these four providers switch to the netstandard2.0 subfolder of
        // EFCore2. Other providers keep EFCore2.
        if(isNetCore)
        {
          switch(providerName)
          {
            case "Devart.Data.Oracle":
            case "Devart.Data.MySql":
            case "Devart.Data.PostgreSql":
            case "Devart.Data.SQLite":
              dir = Path.Combine(folderForProvider, Path.Combine("Entity", Path.Combine("EFCore2", "netstandard2.0")));
              break;
          }
        }
      }
      else if (modelSettings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v2_0)
        dir = Path.Combine(folderForProvider, Path.Combine("Entity", "EFCore3"));
      else
        return;

      if (!Directory.Exists(dir))
        return;

      string ormLibrary = Path.Combine(dir, providerName + ".Entity.EFCore.dll");
      if (File.Exists(ormLibrary))
        targetAssemblies.Add(ormLibrary);

      // The spatial library is looked for only under v2_0, only when the model has spatial
      // members, and only for the four listed providers.
      if (modelSettings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v2_0)
      {
        if (model.HasSpatials)
        {
          switch(providerName)
          {
            case "Devart.Data.Oracle":
            case "Devart.Data.MySql":
            case "Devart.Data.PostgreSql":
            case "Devart.Data.SQLite":
              string spatialLib = Path.Combine(dir, providerName + ".Entity.EFCore.NetTopologySuite.dll");
              if (File.Exists(spatialLib))
                targetAssemblies.Add(spatialLib);
              break;
          }
        }
      }
    }
  }
}
