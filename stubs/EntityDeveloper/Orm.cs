/* Stand-in of the model designer application (not in the tree): the per-ORM models (Entity Framework,
   EF Core, LinqConnect and LINQ to SQL, NHibernate, DataAccess) with the settings the Visual Studio
   package reads when it writes references and configuration. */
namespace EntityDeveloper.EntityFramework
{
	using System;

	public enum EntityFrameworkVersion
	{
		Version1 = 1,
		Version4 = 4,
		Version41 = Version4,
		Version5 = 5,
		Version50 = Version5,
		Version6 = 6
	}

	public class EntityModelSettings : ModelSettings
	{
		public EntityModelSettings()
		{
			EntityFrameworkVersion = EntityFrameworkVersion.Version6;
		}

		public EntityFrameworkVersion EntityFrameworkVersion { get; set; }
	}

	/// <summary>
	/// An Entity Framework model; its context class is named by EntityContainerName.
	/// </summary>
	public class EntityContextModel : ContextModel
	{
		private string ns;
		private string containerName;
		private string containerNamespace;

		public EntityContextModel() : base(new EntityModelSettings()) { }

		public new EntityModelSettings Settings { get { return (EntityModelSettings)base.Settings; } }

		public string Namespace { get { return ns; } set { SetValue("Namespace", ref ns, value); } }
		public string EntityContainerName { get { return containerName; } set { SetValue("EntityContainerName", ref containerName, value); } }
		public string EntityContainerNamespace { get { return containerNamespace; } set { SetValue("ContextNamespace", ref containerNamespace, value); } }

		public override string GetDefaultNamespace()
		{
			return Namespace;
		}
	}

	public static class EntityFrameworkModelDescriptor
	{
		/// <summary>
		/// True when the EntityFramework 6 runtime can be found by name.
		/// </summary>
		public static bool IsFramework6Installed
		{
			get
			{
				try
				{
					return System.Reflection.Assembly.Load("EntityFramework, Version=6.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089") != null;
				}
				catch
				{
					return false;
				}
			}
		}
	}
}

namespace EntityDeveloper.EntityFrameworkCore
{
	public enum EntityFrameworkCoreVersion
	{
		Core11 = 11,
		Core20 = 20,
		Core21 = 21,
		Core30 = 30,
		Core31 = 31,
		Core50 = 50,
		Core60 = 60,
		v1_1 = Core11,
		v1_2 = Core21,
		v2_0 = Core30
	}

	public class EntityFrameworkCoreModelSettings : ModelSettings
	{
		public EntityFrameworkCoreModelSettings()
		{
			EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.Core21;
		}

		public EntityFrameworkCoreVersion EntityFrameworkCoreVersion { get; set; }
	}

	/// <summary>
	/// An EF Core model; its context class is named by Name.
	/// </summary>
	public class EntityContextModel : ContextModel
	{
		private string defaultNamespace;
		private string contextNamespace;

		public EntityContextModel() : base(new EntityFrameworkCoreModelSettings()) { }

		public new EntityFrameworkCoreModelSettings Settings { get { return (EntityFrameworkCoreModelSettings)base.Settings; } }

		public string DefaultNamespace { get { return defaultNamespace; } set { SetValue("DefaultNamespace", ref defaultNamespace, value); } }
		public string ContextNamespace { get { return contextNamespace; } set { SetValue("ContextNamespace", ref contextNamespace, value); } }
		public bool HasSpatials { get; set; }

		public override string GetDefaultNamespace()
		{
			return DefaultNamespace;
		}
	}
}

namespace EntityDeveloper.Linq
{
	public enum LinqSerializationMode { None, Unidirectional }

	/// <summary>
	/// A LINQ model; its context class is named by Name.
	/// </summary>
	public class LinqContextModel : ContextModel
	{
		private string entityNamespace;
		private string contextNamespace;

		public LinqContextModel() : base(new ModelSettings()) { }

		public string EntityNamespace { get { return entityNamespace; } set { SetValue("EntityNamespace", ref entityNamespace, value); } }
		public string ContextNamespace { get { return contextNamespace; } set { SetValue("ContextNamespace", ref contextNamespace, value); } }
		public LinqSerializationMode SerializationMode { get; set; }

		public override string GetDefaultNamespace()
		{
			return EntityNamespace;
		}
	}

	/// <summary>
	/// A LinqConnect model (.lqml), mapped through a Devart provider.
	/// </summary>
	public class LinqConnectContextModel : LinqContextModel
	{
	}

	/// <summary>
	/// A LINQ to SQL model (.dbml).
	/// </summary>
	public class MsLinqContextModel : LinqContextModel
	{
	}
}

namespace EntityDeveloper.NHibernate
{
	public enum HibernateConfigurationProxyFactory { Castle, LinFu, Spring }

	public enum HibernateEntityMode { Poco, Map }

	public class HibernateConfigurationSettings : ConfigurationSettings
	{
		public string CacheProviderClass { get; set; }
		public string CacheQueryCacheFactory { get; set; }
		public string CacheRegionPrefix { get; set; }
		public bool? CacheUseMinimalPuts { get; set; }
		public bool? CacheUseQueryCache { get; set; }
		public int? DefaultBatchFetchSize { get; set; }
		public string DefaultCatalog { get; set; }
		public HibernateEntityMode? DefaultEntityMode { get; set; }
		public string DefaultSchema { get; set; }
		public string DialectClass { get; set; }
		public string DriverClass { get; set; }
		public bool? FormatSQL { get; set; }
		public bool? GenerateStatistics { get; set; }
		public int? MaxFetchDepth { get; set; }
		public HibernateConfigurationProxyFactory? ProxyFactory { get; set; }
		public string QuerySubstitutions { get; set; }
		public bool? ShowSQL { get; set; }
		public string TransactionFactoryClass { get; set; }
		public bool? UseOuterJoin { get; set; }
		public bool? UseProxyValidator { get; set; }
		public bool? UseSQLComments { get; set; }
		public bool? UseSecondLevelCache { get; set; }
		public bool SeparateConfigFile { get; set; }
	}

	public class HibernateModelSettings : ModelSettings
	{
		public HibernateModelSettings()
		{
			ConfigurationSettings = new HibernateConfigurationSettings();
		}

		public new HibernateConfigurationSettings ConfigurationSettings
		{
			get { return (HibernateConfigurationSettings)base.ConfigurationSettings; }
			private set { base.ConfigurationSettings = value; }
		}
	}

	public class HibernateContextModel : ContextModel
	{
		private string defaultNamespace;

		public HibernateContextModel() : base(new HibernateModelSettings()) { }

		public string DefaultNamespace { get { return defaultNamespace; } set { SetValue("DefaultNamespace", ref defaultNamespace, value); } }
		public string DefaultAssembly { get; set; }

		public override string GetDefaultNamespace()
		{
			return DefaultNamespace;
		}
	}
}

namespace EntityDeveloper.DataAccess
{
	public enum DataAccessType { Default, SqlHierarchyId, SqlGeometry, SqlGeography }

	public enum DataAccessConnectionPoolType { Integrated, Ado, AdoManaged }

	public enum DataAccessCacheReferenceType { Auto, Weak, Strong }

	public enum DataAccessCacheStrategy { All, No, Yes }

	public enum DataAccessClassBehavior { ReadWrite, ReadOnly, InsertOnly }

	public enum DataAccessConcurrency { Optimistic, Pessimistic }

	public enum DataAccessBackend { Mssql, Oracle, Mysql, Postgresql, Sqlite, Db2, Firebird }

	public class DataAccessConfigurationSettings : ConfigurationSettings
	{
		public bool? AllowReadAfterDelete { get; set; }
		public bool? AllowReadAfterDispose { get; set; }
		public bool? CacheEnabled { get; set; }
		public int? CacheNumberOfObjects { get; set; }
		public int? CacheNumberOfObjectsPerQueryResults { get; set; }
		public int? CacheNumberOfQueryResults { get; set; }
		public bool? CacheQueryResults { get; set; }
		public DataAccessCacheReferenceType? CacheReferenceType { get; set; }
		public DataAccessCacheStrategy? CacheStrategy { get; set; }
		public bool? CheckObjectConsistencyOnCommit { get; set; }
		public bool? CheckSchemaConsistencyOnStartup { get; set; }
		public DataAccessClassBehavior? ClassBehavior { get; set; }
		public bool? CloseDatabaseWithActiveTransactions { get; set; }
		public bool? CloseScopesWithActiveTransaction { get; set; }
		public int? CompiledQueryCacheSize { get; set; }
		public DataAccessConcurrency? Concurrency { get; set; }
		public int? ConnectionPoolActiveConnectionTimeout { get; set; }
		public bool? ConnectionPoolBlockWhenFull { get; set; }
		public string ConnectionPoolInitSQL { get; set; }
		public System.Data.IsolationLevel? ConnectionPoolIsolationLevel { get; set; }
		public int? ConnectionPoolMaxActive { get; set; }
		public bool? ConnectionPoolReserved { get; set; }
		public DataAccessConnectionPoolType? ConnectionPoolType { get; set; }
		public bool? DownloaderAppend { get; set; }
		public string DownloaderDateFormat { get; set; }
		public bool? DownloaderEventBinary { get; set; }
		public int? DownloaderEventPollSeconds { get; set; }
		public bool? DownloaderEventText { get; set; }
		public string DownloaderFilename { get; set; }
		public int? DownloaderMaxFileSizeKB { get; set; }
		public bool? DownloaderMetricBinary { get; set; }
		public int? DownloaderMetricPollSeconds { get; set; }
		public int? DownloaderNumberOfBackups { get; set; }
		public string Driver { get; set; }
		public int? EventStoreCapacity { get; set; }
		public int? HighLowGeneratorGrabSize { get; set; }
		public bool? HighLowGeneratorIgnoreMissingTables { get; set; }
		public int? HighLowGeneratorStart { get; set; }
		public int? IntegratedPoolConnectRetryCount { get; set; }
		public int? IntegratedPoolConnectRetryIntervalMSec { get; set; }
		public int? IntegratedPoolMaxConnectionAge { get; set; }
		public int? IntegratedPoolMaxIdle { get; set; }
		public int? IntegratedPoolMinIdle { get; set; }
		public bool? IntegratedPoolPreparedStatementCacheEnabled { get; set; }
		public int? IntegratedPoolPreparedStatementCacheMax { get; set; }
		public int? IntegratedPoolTestInterval { get; set; }
		public bool? IntegratedPoolTestOnAlloc { get; set; }
		public bool? IntegratedPoolTestOnException { get; set; }
		public bool? IntegratedPoolTestOnRelease { get; set; }
		public bool? IntegratedPoolTestWhenIdle { get; set; }
		public string IntegratedPoolValidateSQL { get; set; }
		public bool? InterceptDefaultFetchGroupFieldAccess { get; set; }
		public bool? LikeWithEscape { get; set; }
		public string LockSqlSuffix { get; set; }
		public int? LockTimeoutMSec { get; set; }
		public bool? LogErrorsToWindowsEventLog { get; set; }
		public bool? LogEvents { get; set; }
		public bool? LogEventsToSysOut { get; set; }
		public bool? LogEventsToTrace { get; set; }
		public bool? MediumTrust { get; set; }
		public int? MetricStoreCapacity { get; set; }
		public int? MetricStoreSnapshotInterval { get; set; }
		public bool? NullsFirst { get; set; }
		public bool? OnlyMetadata { get; set; }
		public bool? ParallelFetchingEnabled { get; set; }
		public bool? PerformanceCounter { get; set; }
		public string PerformanceCounterName { get; set; }
		public bool? ReadOnly { get; set; }
		public bool? RequirePersistentClasses { get; set; }
		public bool? RetainConnectionInOptimisticTransaction { get; set; }
		public bool? ReturnNullForRowNotFound { get; set; }
		public bool? ScopeImplementationPoolEnabled { get; set; }
		public int? ScopeImplementationPoolMaxIdle { get; set; }
		public bool? StackTrace { get; set; }
		public bool? StatementBatchingEnabled { get; set; }
		public bool? SupportConcurrentThreadsInScope { get; set; }
		public bool? UseUTCForAutoSetValues { get; set; }
		public bool? UseUTCForReadValues { get; set; }
	}

	public class DataAccessModelSettings : ModelSettings
	{
		public DataAccessModelSettings()
		{
			ConfigurationSettings = new DataAccessConfigurationSettings();
		}

		public new DataAccessConfigurationSettings ConfigurationSettings
		{
			get { return (DataAccessConfigurationSettings)base.ConfigurationSettings; }
			private set { base.ConfigurationSettings = value; }
		}
	}

	public class DataAccessContextModel : ContextModel
	{
		private string defaultNamespace;
		private string contextNamespace;

		public DataAccessContextModel() : base(new DataAccessModelSettings()) { }

		public new DataAccessModelSettings Settings { get { return (DataAccessModelSettings)base.Settings; } }

		public string DefaultNamespace { get { return defaultNamespace; } set { SetValue("DefaultNamespace", ref defaultNamespace, value); } }
		public string ContextNamespace { get { return contextNamespace; } set { SetValue("ContextNamespace", ref contextNamespace, value); } }

		/// <summary>
		/// The backend named in the configuration, from the end of the model's provider name
		/// ("Devart.Data.DB2" gives "Db2"); an unknown provider gives Mssql.
		/// </summary>
		public string GetBackend()
		{
			string provider = GetProviderName() ?? string.Empty;
			foreach (DataAccessBackend backend in System.Enum.GetValues(typeof(DataAccessBackend)))
			{
				if (provider.EndsWith(backend.ToString(), System.StringComparison.OrdinalIgnoreCase))
					return backend.ToString();
			}
			return DataAccessBackend.Mssql.ToString();
		}

		public override string GetDefaultNamespace()
		{
			return DefaultNamespace;
		}
	}
}
