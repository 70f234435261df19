/*
 * Test-time supply of the EF schema resources that Mono's System.Data.Entity lacks: the
 * System.Data.Resources.* resources of the EntityFramework 6.4.4 package are copied with Mono.Cecil
 * into a copy of System.Data.Entity.dll written beside the test assembly.
 */
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;

namespace Devart.Data.DB2.Entity.Tests
{
  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class EntityFrameworkAssemblyPathAttribute : Attribute
  {
    public EntityFrameworkAssemblyPathAttribute(string path) { Path = path; }
    public string Path { get; }
  }

  internal static class EfResources
  {
    /// <summary>
    /// Writes the patched copy once; the source is the runtime's own System.Data.Entity.
    /// </summary>
    internal static string EnsurePatchedCopy()
    {
      string target = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System.Data.Entity.dll");
      if (File.Exists(target))
        return target;
      string source = typeof(System.Data.Objects.ObjectContext).Assembly.Location;
      string efPath = ((EntityFrameworkAssemblyPathAttribute)Attribute.GetCustomAttribute(
        typeof(EfResources).Assembly, typeof(EntityFrameworkAssemblyPathAttribute))).Path;
      using (AssemblyDefinition ef = AssemblyDefinition.ReadAssembly(efPath))
      using (AssemblyDefinition entity = AssemblyDefinition.ReadAssembly(source))
      {
        foreach (EmbeddedResource resource in ef.MainModule.Resources.OfType<EmbeddedResource>()
          .Where(r => r.Name.StartsWith("System.Data.Resources.")))
        {
          if (!entity.MainModule.Resources.Any(r => r.Name == resource.Name))
            entity.MainModule.Resources.Add(new EmbeddedResource(resource.Name, ManifestResourceAttributes.Public, resource.GetResourceData()));
        }
        entity.Write(target);
      }
      return target;
    }
  }
}
