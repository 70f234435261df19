/*
 * Works out which assemblies a project needs for a model's data provider, and which assembly and
 * class names identify that provider's Entity Framework services. GetModelReferences adds entries
 * only when ProvidersManager recognises the provider and reports an install folder. Both lookups
 * turn the Entity Framework version into a subfolder under that install folder and a matching
 * file-name suffix. They handle Version5 differently, and only the reference lookup probes a net47
 * subfolder. GetDevartEntityProviderServiceClass builds a fully qualified class name from a fixed
 * table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using EntityDeveloper;
using EntityDeveloper.EntityFramework;

namespace Devart.EntityDeveloper.Vs
{
	internal class EntityProviderProjectReferences
	{
		/// <summary>
		/// The result is empty when the provider is not recognised, or when its install folder or
		/// version subfolder cannot be found.
		/// </summary>
		public static ICollection<string> GetModelReferences(EntityContextModel model)
		{
			List<string> ret = new List<string>();

			string invariantName = model.GetProviderName();
			if (ProvidersManager.IsDevartProvider(invariantName))
				AddDevartEntityProviderReferences(ret, invariantName, model.Settings.EntityFrameworkVersion);

			return ret;
		}

		/// <summary>
		/// Appends to referencedAssemblies in place and adds either nothing or the two base names
		/// plus any matching files. It returns early when the install folder is empty or no
		/// candidate directory exists.
		/// </summary>
		private static void AddDevartEntityProviderReferences(List<string> referencedAssemblies, string invariantName, EntityFrameworkVersion entityFrameworkVersion)
		{
			// Devart Provider
			string providerFolder = ProvidersManager.GetDevartProviderFolder(invariantName);
			if (String.IsNullOrEmpty(providerFolder))
				return;

			// Entity Framework assemblies
			string entityProviderSuffix = invariantName + ".Entity.EF6";
			// These fragments start with a backslash and are joined to providerFolder by plain
			// concatenation rather than Path.Combine.
			string frameworkFolder = "";
			string folderOptions = "";
			switch (entityFrameworkVersion) 
			{
				case EntityFrameworkVersion.Version1:
					frameworkFolder = @"\Entity\EF1";
					entityProviderSuffix = invariantName + ".Entity.EF1";
					break;
				case EntityFrameworkVersion.Version4:
					frameworkFolder = @"\Entity\EF4";
					entityProviderSuffix = invariantName + ".Entity.EF4";
					break;
				case EntityFrameworkVersion.Version5:
					// Under Version5 only the three listed providers use the EF5 folder and
					// suffix; every other provider falls back to the EF4 folder and EF4 suffix.
					if (invariantName == "Devart.Data.Oracle"
						|| invariantName == "Devart.Data.MySql"
						|| invariantName == "Devart.Data.PostgreSql")
					{
						frameworkFolder = @"\Entity\EF5";
						entityProviderSuffix = invariantName + ".Entity.EF5";
						if (invariantName == "Devart.Data.MySql"
							|| invariantName == "Devart.Data.PostgreSql")
						{
							// With providerFolder "C:\P" this candidate is
							// "C:\P\Entity\EF5\net47", which is tried before the plain EF5 folder.
							folderOptions = frameworkFolder + @"\net47";
						}
					}
					else
					{
						frameworkFolder = @"\Entity\EF4";
						entityProviderSuffix = invariantName + ".Entity.EF4";
					}
					break;
				case EntityFrameworkVersion.Version6:
					frameworkFolder = @"\Entity\EF6";
					entityProviderSuffix = invariantName + ".Entity.EF6";
					break;
				default:
					throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
			}
			string type = providerFolder + folderOptions;
			// Falls back to the version folder when there is no extra option or its directory is
			// absent, so "C:\P\Entity\EF5\net47" missing gives "C:\P\Entity\EF5".
			if (string.IsNullOrEmpty(folderOptions) || Directory.Exists(type) == false)
				type = providerFolder + frameworkFolder;
			if (Directory.Exists(type) == false)
			{
				return;
			}

			// These two are added as bare assembly names, while the provider files added below are
			// full paths.
			referencedAssemblies.Add("Devart.Data");
			referencedAssemblies.Add(invariantName);

			DirectoryInfo di = new DirectoryInfo(type);
			FileInfo[] fis = di.GetFiles();
			foreach (FileInfo fi in fis)
			{
				// This is a suffix test, so a file named "X.Entity.EF6.dll" matches invariantName
				// "X" under Version6. It is case-sensitive, and any longer name ending the same
				// way also matches.
				if (fi.Name.EndsWith(entityProviderSuffix + ".dll"))
					referencedAssemblies.Add(fi.FullName);
			}
		}

		/// <summary>
		/// Returns the full assembly name read from the provider file when the file exists, and
		/// otherwise returns the bare suffix. For example, invariantName "X" under Version6 gives
		/// "X.Entity.EF6". Here Version5 selects EF5 for just one provider and probes no net47
		/// folder, unlike AddDevartEntityProviderReferences.
		/// </summary>
		public static string GetDevartProviderAssemblyName(string invariantName, EntityFrameworkVersion entityFrameworkVersion)
		{
			string providerFolder = ProvidersManager.GetDevartProviderFolder(invariantName);
			string entityProviderSuffix = invariantName + ".Entity.EF6";

			// Entity Framework assemblies
			string frameworkFolder = "";
			switch (entityFrameworkVersion) {
				case EntityFrameworkVersion.Version1:
					frameworkFolder = @"\Entity\EF1";
					entityProviderSuffix = invariantName + ".Entity.EF1";
					break;
				case EntityFrameworkVersion.Version4:
					frameworkFolder = @"\Entity\EF4";
					entityProviderSuffix = invariantName + ".Entity.EF4";
					break;
				case EntityFrameworkVersion.Version5:
					if (invariantName == "Devart.Data.Oracle")
					{
						frameworkFolder = @"\Entity\EF5";
						entityProviderSuffix = invariantName + ".Entity.EF5";
					}
					else
					{
						frameworkFolder = @"\Entity\EF4";
						entityProviderSuffix = invariantName + ".Entity.EF4";
					}
					break;
				case EntityFrameworkVersion.Version6:
					frameworkFolder = @"\Entity\EF6";
					entityProviderSuffix = invariantName + ".Entity.EF6";
					break;
				default:
					throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
			}

			// A missing install folder or a missing file still yields a usable short name instead
			// of failing.
			if (string.IsNullOrEmpty(providerFolder))
				return entityProviderSuffix;

			string full = providerFolder + frameworkFolder;
			string path = Path.Combine(full, entityProviderSuffix + ".dll");
			if (!File.Exists(path))
				return entityProviderSuffix;

			// Reading the assembly name from the file gets the full name without loading the assembly.
			AssemblyName assemblyName = AssemblyName.GetAssemblyName(path);
			return assemblyName.FullName;
		}

		/// <summary>
		/// Appends the table's class name to invariantName + ".Entity.", so the result is the
		/// invariant name, then ".Entity.", then the class. An unlisted name throws
		/// ArgumentException. Class names do not always repeat the invariant's last segment,
		/// because one entry uses a shortened prefix.
		/// </summary>
		public static string GetDevartEntityProviderServiceClass(string invariantName)
		{
			string providerServiceName;
			switch (invariantName)
			{
				case "Devart.Data.Oracle":
					providerServiceName = "OracleEntityProviderServices";
					break;
				case "Devart.Data.MySql":
					providerServiceName = "MySqlEntityProviderServices";
					break;
				case "Devart.Data.PostgreSql":
					providerServiceName = "PgSqlEntityProviderServices";
					break;
				case "Devart.Data.SQLite":
					providerServiceName = "SQLiteEntityProviderServices";
					break;
				case "Devart.Data.DB2":
					providerServiceName = "DB2EntityProviderServices";
					break;
				case "Devart.Data.Salesforce":
					providerServiceName = "SalesforceEntityProviderServices";
					break;
				case "Devart.Data.Zoho":
					providerServiceName = "ZohoEntityProviderServices";
					break;
				case "Devart.Data.Sugar":
					providerServiceName = "SugarEntityProviderServices";
					break;
				case "Devart.Data.Dynamics":
					providerServiceName = "DynamicsEntityProviderServices";
					break;
				case "Devart.Data.MailChimp":
					providerServiceName = "MailChimpEntityProviderServices";
					break;
				case "Devart.Data.Magento":
					providerServiceName = "MagentoEntityProviderServices";
					break;
				case "Devart.Data.ExactTarget":
					providerServiceName = "ExactTargetEntityProviderServices";
					break;
				case "Devart.Data.FreshBooks":
					providerServiceName = "FreshBooksEntityProviderServices";
					break;
				case "Devart.Data.QuickBooks":
					providerServiceName = "QuickBooksEntityProviderServices";
					break;
				case "Devart.Data.Bigcommerce":
					providerServiceName = "BigcommerceEntityProviderServices";
					break;
				case "Devart.Data.BigQuery":
					providerServiceName = "BigQueryEntityProviderServices";
					break;
				default:
					// The message is the literal parameter name, not the value that failed to
					// match.
					throw new ArgumentException("invariantName");
			}

			return invariantName + ".Entity." + providerServiceName;
		}
	}
}
