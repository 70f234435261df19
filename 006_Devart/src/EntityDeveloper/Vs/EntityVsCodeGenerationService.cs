/* Code generation for Entity Framework models (.edml): the provider's Entity Framework assemblies as
   references and its connection string in the Entity Framework form. */
namespace Devart.EntityDeveloper.Vs
{
	using System.Collections.Generic;
	using System.Configuration;
	using System.IO;
	using EnvDTE;
	using global::EntityDeveloper;
	using global::EntityDeveloper.EntityFramework;

	internal class EntityVsCodeGenerationService : VsCodeGenerationService
	{
		public EntityVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
			: base(modelProjectItem, model, fileChangesSuspender)
		{
		}

		/// <summary>
		/// System.Data.Entity for Entity Framework 1 and 4 (EntityFramework for 5 and 6), the
		/// serialization assembly, and the provider's Entity Framework assemblies.
		/// </summary>
		protected override List<string> GetModelProjectReferences()
		{
			List<string> references = base.GetModelProjectReferences();
			var model = (EntityContextModel)Model;
			if (model.Settings.EntityFrameworkVersion >= EntityFrameworkVersion.Version5)
				references.Add("EntityFramework");
			else
				references.Add("System.Data.Entity");
			references.Add("System.Runtime.Serialization");
			references.AddRange(EntityProviderProjectReferences.GetModelReferences(model));
			if (!ModelProject.IsSilverlight() && !ModelProject.IsUniversalApplication())
				references.Add("System.Configuration");
			return references;
		}

		/// <summary>
		/// The Entity Framework connection string: the metadata of the model's resources, the
		/// provider and the provider's own connection string, under the provider name
		/// "System.Data.EntityClient".
		/// </summary>
		protected override ConnectionStringSettings GetConnectionString()
		{
			ConnectionStringSettings providerSettings = base.GetConnectionString();
			string modelName = Path.GetFileNameWithoutExtension(Model.FullFileName);
			string providerConnectionString = providerSettings.ConnectionString ?? string.Empty;
			string connectionString = string.Format("metadata=res://*/{0}.csdl|res://*/{0}.ssdl|res://*/{0}.msl;provider={1};provider connection string=\"{2}\"",
				modelName, Model.GetProviderName(), providerConnectionString);
			return new ConnectionStringSettings(providerSettings.Name, connectionString, "System.Data.EntityClient");
		}
	}
}
