/*
 * Supplies the assembly references for EF Core model code generation. .NET Core projects get only
 * the provider references. Other projects get the base references plus System.Data.Entity, the
 * provider references and System.Runtime.Serialization, and also System.Configuration unless the
 * project is universal or Silverlight.
 */
using System.Collections.Generic;
using EnvDTE;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  class EFCoreVsCodeGenerationService : VsCodeGenerationService
  {
    public EFCoreVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(modelProjectItem, model, fileChangesSuspender)
    {
    }

    protected override List<string> GetModelProjectReferences()
    {
      // The cast holds because GetModelReferences returns a List<string>.
      if (ModelProject.IsNetCoreApplication())
        return (List<string>) EFCoreProviderProjectReferences.GetModelReferences(Model, ModelProject, true);

      var assemblies = base.GetModelProjectReferences();
      assemblies.Add("System.Data.Entity");

      var providerReferences = EFCoreProviderProjectReferences.GetModelReferences(Model, ModelProject, false);
      assemblies.AddRange(providerReferences);
      assemblies.Add("System.Runtime.Serialization");
      if (!ModelProject.IsUniversalApplication() && !ModelProject.IsSilverlight())
        assemblies.Add("System.Configuration");

      return assemblies;
    }
  }
}
