/*
 * Works out which assembly references a LINQ model's project needs. The list depends on the
 * project kind, the target framework and the model's serialization mode. For one model type it
 * also draws on a static table that maps each provider name to its provider assemblies.
 */
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.Linq;
using System;
using System.Collections.Generic;
using Devart.Common.Vs;

namespace Devart.EntityDeveloper.Vs
{
	class LinqVsCodeGenerationService : VsCodeGenerationService
	{
		public LinqVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
			: base(modelProjectItem, model, fileChangesSuspender)
		{
		}

		/// <summary>
		/// Micro Framework and Windows Phone 7 projects get no references at all. Example: a
		/// non-Silverlight .NET model of the matched type with unidirectional serialization gets
		/// its provider assemblies plus System.Runtime.Serialization and System.Configuration.
		/// </summary>
		protected override List<string> GetModelProjectReferences()
		{
			List<string> result = new List<string>();
			if (ModelProject.IsNetMicroFrameworkProject())
				return result;

			if (ModelProject.IsWindowsPhone7Project())
				return result;

			// The check uses the runtime type name, so a subclass with a different name does not
			// match.
			if (Model.Settings.TargetFramework != TargetFramework.SilverlightV50 &&
				Model.GetType().Name == "LinqConnectContextModel")
			{
				result.AddRange(LinqConnectProviderProjectReferences.GetModelReferences(Model));
			}

			LinqContextModel l = (LinqContextModel)Model;
			if (l.SerializationMode == LinqSerializationMode.Unidirectional)
				result.Add("System.Runtime.Serialization");

			if (!ModelProject.IsSiverlightAppProject() && !ModelProject.IsSilverlightLibraryProject() && Model.Settings.TargetFramework.IsDotNet())
				result.Add("System.Configuration");

			return result;
		}
	}

	static class LinqConnectProviderProjectReferences
	{
		/// <summary>
		/// Lookups ignore case, so provider names match whatever their casing.
		/// </summary>
		static Dictionary<string, ICollection<string>> providerReferences = new Dictionary<string, ICollection<string>>(StringComparer.OrdinalIgnoreCase);

		static LinqConnectProviderProjectReferences()
		{
			string[] refs = { "Devart.Data", "Devart.Data.Linq", "Devart.Data.Oracle.Linq", "Devart.Data.Oracle" };
			providerReferences.Add("Devart.Data.Oracle", refs);
			refs = new string[] { "Devart.Data", "Devart.Data.Linq", "Devart.Data.MySql.Linq", "Devart.Data.MySql" };
			providerReferences.Add("Devart.Data.MySql", refs);
			refs = new string[] { "Devart.Data", "Devart.Data.Linq", "Devart.Data.PostgreSql.Linq", "Devart.Data.PostgreSql" };
			providerReferences.Add("Devart.Data.PostgreSql", refs);
			refs = new string[] { "Devart.Data", "Devart.Data.Linq", "Devart.Data.SQLite.Linq", "Devart.Data.SQLite" };
			providerReferences.Add("Devart.Data.SQLite", refs);
			// The three SQL Server keys share this one array instance.
			refs = new string[] { "Devart.Data.Linq", "Devart.Data.SqlServer.Linq"};
			providerReferences.Add("System.Data.SqlClient", refs);
			providerReferences.Add("System.Data.SqlServerCe.3.5", refs);
			providerReferences.Add("System.Data.SqlServerCe.4.0", refs);
		}

		/// <summary>
		/// The provider comes from the model file first, then from the model-first target provider.
		/// With neither, or with a name missing from the table, the result is an empty array. Found
		/// entries are returned as the stored arrays, not as copies.
		/// </summary>
		public static ICollection<string> GetModelReferences(ContextModel model)
		{
			string providerName = EdModelManager.GetProviderFromModelFile(model.FullFileName);
			if (string.IsNullOrEmpty(providerName))
			{
				if (!string.IsNullOrEmpty(model.Settings.ModelFirstSettings.TargetProviderName))
					providerName = model.Settings.ModelFirstSettings.TargetProviderName;
				else
					return new string[] { };
			}
			ICollection<string> result = new string[] { };
			if (!providerReferences.TryGetValue(providerName, out result))
				result = new string[] { };
			return result;
		}
	}
}
