/*
 * Extends the Visual Studio code-generation service for a data-access model in two ways. It adds
 * the assembly references that the generated project needs. When mapping files are saved, it
 * writes the model's runtime settings into the startup project's configuration file.
 * SaveMappingFiles checks two settings and the startup project, then passes the configuration file
 * path to UpdateConfigurationFile. That method loads the XML, finds or creates each element it
 * needs, and sets or removes one attribute per setting, so a setting cleared in the model also
 * disappears from the file. The private helpers lower-case a first letter, set-or-remove an
 * attribute, and find a child element by its name attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using EntityDeveloper;
using EntityDeveloper.DataAccess;
using EntityDeveloper.SourceControl;
using Devart.Common.Vs;
using EnvDTE;
using EnvDTE80;
using System.Xml;

namespace Devart.EntityDeveloper.Vs
{
    /// <summary>
    /// Adds nothing to the base service's state; all behaviour comes from the overrides and the
    /// private configuration writer below.
    /// </summary>
    internal class DataAccessVsCodeGenerationService : VsCodeGenerationService
	{
		public DataAccessVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
			: base(modelProjectItem, model, fileChangesSuspender)
		{
		}

		/// <summary>
		/// Writes the configuration file only when both EnableSaveConfiguration and
		/// GenerateXmlConfiguration are true; if either is false, saving mapping files does nothing
		/// here.
		/// </summary>
		protected override void SaveMappingFiles()
		{
			if (Model.Settings.ConfigurationSettings.EnableSaveConfiguration && Model.Settings.ConfigurationSettings.GenerateXmlConfiguration)
			{
                // Without a startup project there is no configuration file to update, so the
                // method returns quietly instead of failing.
                if (StartupProject == null)
					return;

				var startupProject = StartupProject.GetProject();
				// The configuration object is used only for its FilePath; the edit itself is done
				// on the raw XML so that elements outside the known settings are kept.
				System.Configuration.Configuration cfg = startupProject.GetConfiguration();
				UpdateConfigurationFile(cfg.FilePath);
			}
		}

		/// <summary>
		/// Starts from the base reference list and always appends System.Runtime.Serialization.
		/// Microsoft.SqlServer.Types is appended only when the model uses one of three SQL Server
		/// types.
		/// </summary>
		protected override List<string> GetModelProjectReferences() {
			List<string> prjReferences = base.GetModelProjectReferences();
			prjReferences.Add("System.Runtime.Serialization");
            // The same three-type test runs over every class property and every method parameter.
            // For example, one SqlGeography property in any single class is enough to add the
            // reference, and it is added once however many matches exist.
            if (Model.Classes.Any(c => c.Properties.Any(p => p.Type is DataAccessType && ((DataAccessType)p.Type == DataAccessType.SqlHierarchyId || (DataAccessType)p.Type == DataAccessType.SqlGeometry || (DataAccessType)p.Type == DataAccessType.SqlGeography)))
                || Model.Methods.Any(m => m.Parameters.Any(p => p.Type is DataAccessType && ((DataAccessType)p.Type == DataAccessType.SqlHierarchyId || (DataAccessType)p.Type == DataAccessType.SqlGeometry || (DataAccessType)p.Type == DataAccessType.SqlGeography))))
                prjReferences.Add("Microsoft.SqlServer.Types");
			return prjReferences;
		}

		/// <summary>
		/// Merges the model's configuration settings into an existing XML configuration file. Each
		/// known element is reused when present and created under the right parent when absent.
		/// Each nullable setting becomes an attribute when it has a value and is removed when it
		/// has none.
		/// </summary>
		private void UpdateConfigurationFile(string fileName)
		{
			// Asks source control for permission before touching the file. If the checkout is
			// refused, an exception stops the save. If no RequestManager instance exists, the
			// update goes ahead.
			if (RequestManager.Instance != null && !RequestManager.Instance.CanModify(new string[] { fileName }))
				throw new EdSourceControlException("Configuration file cannot be updated. File checkout was canceled.");
			
			XmlDocument doc = new XmlDocument();
			// With no resolver, loading the document does not fetch external resources such as
			// DTDs referenced by the file.
			doc.XmlResolver = null;
			// The cast assumes this service is only ever built for a data-access model; any other
			// model type throws InvalidCastException here.
			DataAccessContextModel model = (DataAccessContextModel)Model;
			DataAccessConfigurationSettings ds = model.Settings.ConfigurationSettings;
			
			try
			{
				// A missing, locked or malformed file makes Load throw.
				doc.Load(fileName);
			}
			catch 
			{
				// Any load failure abandons the update silently, so the file is left exactly as it
				// was and nothing is saved.
				return;
			}

			// The indexer returns the first child element with this name, here the document's root
			// configuration element.
			XmlElement element = doc["configuration"];
			if (element == null)
			{
				element = doc.CreateElement("configuration");
				doc.AppendChild(element);
			}
			XmlElement config = element["configSections"];
			XmlElement configSection = null;
			if (config == null)
			{
				config = doc.CreateElement("configSections");
				// InsertAfter with a null reference node inserts at the start, because a .NET
				// configuration file requires configSections to be the first child of
				// configuration.
				element.InsertAfter(config, null);
			}
			else
				configSection = FindElement(config, "section", "openAccessConfiguration");
			if (configSection == null)
			{
				configSection = doc.CreateElement("section");
				configSection.SetAttribute("name", "openAccessConfiguration");
				config.AppendChild(configSection);
			}
			// The type and requirePermission attributes are rewritten on every save, even on a
			// declaration that already existed.
			configSection.SetAttribute("type", "Telerik.OpenAccess.Config.OpenAccessConfigSectionHandler, Telerik.OpenAccess");
			configSection.SetAttribute("requirePermission", "false");
			const string nsUri = @"http://www.telerik.com/OpenAcessConfiguration";
			XmlElement mainElement = element["openAccessConfiguration"];
			if (mainElement == null)
			{
				mainElement = doc.CreateElement("openAccessConfiguration", nsUri);
				element.AppendChild(mainElement);
			}
			// Backend settings are keyed by the model name, so several models can share one
			// configuration file. Renaming a model creates a new backendConfiguration and leaves
			// the old one in place.
			XmlElement settings = FindElement(mainElement, "backendConfiguration", model.Name);
			if (settings == null)
			{
				settings = doc.CreateElement("backendConfiguration", nsUri);
				mainElement.AppendChild(settings);
			}
			settings.SetAttribute("name", model.Name);
			// The backend value has only its first letter lowered; for example "FooBar" becomes
			// "fooBar".
			settings.SetAttribute("backend", GetStringValue(model.GetBackend()));
			// Uses the resolved vendor's invariant name when one is found, and otherwise falls
			// back to the target provider name from the model-first settings.
			settings.SetAttribute("providerName", Services.GetVendor(model) != null ? Services.GetVendor(model).InvariantName : model.Settings.ModelFirstSettings.TargetProviderName);
			// A null or empty driver removes the attribute instead of writing an empty value.
			SetAttributeValue(settings, "driver", ds.Driver);
			XmlElement runtime = settings["runtime"];
			if (runtime == null)
			{
				runtime = doc.CreateElement("runtime", nsUri);
				settings.AppendChild(runtime);
			}

			// Every runtime setting follows the same rule: a null value removes the attribute, and
			// a set value is written. Booleans are lower-cased, so true becomes "True" and then
			// "true".
			if (ds.AllowReadAfterDelete != null) SetAttributeValue(runtime, "allowReadAfterDelete", ds.AllowReadAfterDelete.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("allowReadAfterDelete");
			if (ds.AllowReadAfterDispose != null) SetAttributeValue(runtime, "allowReadAfterDispose", ds.AllowReadAfterDispose.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("allowReadAfterDispose");
			if (ds.CacheReferenceType != null) SetAttributeValue(runtime, "cacheReferenceType", ds.CacheReferenceType.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("cacheReferenceType");
			if (ds.CheckObjectConsistencyOnCommit != null) SetAttributeValue(runtime, "checkObjectConsistencyOnCommit", ds.CheckObjectConsistencyOnCommit.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("checkObjectConsistencyOnCommit");
			if (ds.CheckSchemaConsistencyOnStartup != null) SetAttributeValue(runtime, "checkSchemaConsistencyOnStartup", ds.CheckSchemaConsistencyOnStartup.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("checkSchemaConsistencyOnStartup");
			// Class behaviour is the one enum here that lowers only its first character, so
			// "AbcDef" is written as "abcDef" and not as "abcdef".
			if (ds.ClassBehavior != null) SetAttributeValue(runtime, "classBehavior", GetStringValue(ds.ClassBehavior.ToString()));
			else runtime.RemoveAttribute("classBehavior");
			if (ds.CloseDatabaseWithActiveTransactions != null) SetAttributeValue(runtime, "closeDatabaseWithActiveTransactions", ds.CloseDatabaseWithActiveTransactions.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("closeDatabaseWithActiveTransactions");
			if (ds.CloseScopesWithActiveTransaction != null) SetAttributeValue(runtime, "closeScopesWithActiveTransaction", ds.CloseScopesWithActiveTransaction.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("closeScopesWithActiveTransaction");
			// Numbers lower-case to themselves, so 500 is written as "500".
			if (ds.CompiledQueryCacheSize != null) SetAttributeValue(runtime, "compiledQueryCacheSize", ds.CompiledQueryCacheSize.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("compiledQueryCacheSize");
			// Concurrency is written with the enum name's casing unchanged.
			if (ds.Concurrency != null) SetAttributeValue(runtime, "concurrency", ds.Concurrency.ToString());
			else runtime.RemoveAttribute("concurrency");
			if (ds.InterceptDefaultFetchGroupFieldAccess != null) SetAttributeValue(runtime, "interceptDefaultFetchGroupFieldAccess", ds.InterceptDefaultFetchGroupFieldAccess.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("interceptDefaultFetchGroupFieldAccess");
			if (ds.LikeWithEscape != null) SetAttributeValue(runtime, "likeWithEscape", ds.LikeWithEscape.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("likeWithEscape");
			// String settings are tested with IsNullOrEmpty, so an empty string removes the
			// attribute just as null does.
			if (!string.IsNullOrEmpty(ds.LockSqlSuffix)) SetAttributeValue(runtime, "lockSqlSuffix", ds.LockSqlSuffix);
			else runtime.RemoveAttribute("lockSqlSuffix");
			if (ds.LockTimeoutMSec != null) SetAttributeValue(runtime, "lockTimeoutMSec", ds.LockTimeoutMSec.ToString());
			else runtime.RemoveAttribute("lockTimeoutMSec");
			if (ds.MediumTrust != null) SetAttributeValue(runtime, "mediumTrust", ds.MediumTrust.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("mediumTrust");
			if (ds.NullsFirst != null) SetAttributeValue(runtime, "nullsFirst", ds.NullsFirst.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("nullsFirst");
			if (ds.OnlyMetadata != null) SetAttributeValue(runtime, "onlyMetadata", ds.OnlyMetadata.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("onlyMetadata");
			if (ds.ParallelFetchingEnabled != null) SetAttributeValue(runtime, "parallelFetchingEnabled", ds.ParallelFetchingEnabled.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("parallelFetchingEnabled");
			if (ds.PerformanceCounter != null) SetAttributeValue(runtime, "performanceCounter", ds.PerformanceCounter.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("performanceCounter");
			if (!string.IsNullOrEmpty(ds.PerformanceCounterName)) SetAttributeValue(runtime, "performanceCounterName", ds.PerformanceCounterName);
			else runtime.RemoveAttribute("performanceCounterName");
			if (ds.ReadOnly != null) SetAttributeValue(runtime, "readOnly", ds.ReadOnly.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("readOnly");
			if (ds.RequirePersistentClasses != null) SetAttributeValue(runtime, "requirePersistentClasses", ds.RequirePersistentClasses.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("requirePersistentClasses");
			if (ds.RetainConnectionInOptimisticTransaction != null) SetAttributeValue(runtime, "retainConnectionInOptimisticTransaction", ds.RetainConnectionInOptimisticTransaction.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("retainConnectionInOptimisticTransaction");
			if (ds.ReturnNullForRowNotFound != null) SetAttributeValue(runtime, "returnNullForRowNotFound", ds.ReturnNullForRowNotFound.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("returnNullForRowNotFound");
			if (ds.ScopeImplementationPoolEnabled != null) SetAttributeValue(runtime, "scopeImplementationPoolEnabled", ds.ScopeImplementationPoolEnabled.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("scopeImplementationPoolEnabled");
			if (ds.ScopeImplementationPoolMaxIdle != null) SetAttributeValue(runtime, "scopeImplementationPoolMaxIdle", ds.ScopeImplementationPoolMaxIdle.ToString());
			else runtime.RemoveAttribute("scopeImplementationPoolMaxIdle");
			if (ds.StatementBatchingEnabled != null) SetAttributeValue(runtime, "statementBatchingEnabled", ds.StatementBatchingEnabled.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("statementBatchingEnabled");
			if (ds.SupportConcurrentThreadsInScope != null) SetAttributeValue(runtime, "supportConcurrentThreadsInScope", ds.SupportConcurrentThreadsInScope.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("supportConcurrentThreadsInScope");
			if (ds.UseUTCForAutoSetValues != null) SetAttributeValue(runtime, "useUTCForAutoSetValues", ds.UseUTCForAutoSetValues.ToString().ToLowerInvariant()); 
			else runtime.RemoveAttribute("useUTCForAutoSetValues");
			if (ds.UseUTCForReadValues != null) SetAttributeValue(runtime, "useUTCForReadValues", ds.UseUTCForReadValues.ToString().ToLowerInvariant());
			else runtime.RemoveAttribute("useUTCForReadValues");
	
			// The second-level cache element is created even when all of its settings are null, so
			// it can remain in the file with no attributes.
			XmlElement cache = settings["secondLevelCache"];
			if (cache == null)
			{
				cache = doc.CreateElement("secondLevelCache", nsUri);
				settings.AppendChild(cache);
			}

			if (ds.CacheQueryResults != null) SetAttributeValue(cache, "cacheQueryResults", ds.CacheQueryResults.ToString().ToLowerInvariant()); 
			else cache.RemoveAttribute("cacheQueryResults");
			if (ds.CacheEnabled != null) SetAttributeValue(cache, "enabled", ds.CacheEnabled.ToString().ToLowerInvariant()); 
			else cache.RemoveAttribute("enabled");
			if (ds.CacheNumberOfObjects != null) SetAttributeValue(cache, "numberOfObjects", ds.CacheNumberOfObjects.ToString());
			else cache.RemoveAttribute("numberOfObjects");
			if (ds.CacheNumberOfObjectsPerQueryResults != null) SetAttributeValue(cache, "numberOfObjectsPerQueryResults", ds.CacheNumberOfObjectsPerQueryResults.ToString());
			else cache.RemoveAttribute("numberOfObjectsPerQueryResults");
			if (ds.CacheNumberOfQueryResults != null) SetAttributeValue(cache, "numberOfQueryResults", ds.CacheNumberOfQueryResults.ToString());
			else cache.RemoveAttribute("numberOfQueryResults");
			// The strategy enum name is fully lower-cased, unlike class behaviour.
			if (ds.CacheStrategy != null) SetAttributeValue(cache, "strategy", ds.CacheStrategy.ToString().ToLowerInvariant()); 
			else cache.RemoveAttribute("strategy");
			
			XmlElement logging = settings["logging"];
			if (logging == null)
			{
				logging = doc.CreateElement("logging", nsUri);
				settings.AppendChild(logging);
			}

			// The downloader block is written when any one of its ten settings has a value.
			// Otherwise the flag and the whole downloader element are removed, along with any
			// attributes that had been added to it by hand.
			if (ds.DownloaderAppend != null || ds.DownloaderEventText != null || ds.DownloaderEventBinary != null || !string.IsNullOrEmpty(ds.DownloaderFilename)
				|| !string.IsNullOrEmpty(ds.DownloaderDateFormat) || ds.DownloaderEventPollSeconds != null || ds.DownloaderMaxFileSizeKB != null 
				|| ds.DownloaderMetricBinary != null || ds.DownloaderMetricPollSeconds != null || ds.DownloaderNumberOfBackups != null)
			{
				// The enabled flag is set to "true" whenever the block exists, so it never needs a
				// separate model setting.
				SetAttributeValue(logging, "downloaderEnabled", "true");
				XmlElement downloader = logging["downloader"];
				if (downloader == null)
				{
					downloader = doc.CreateElement("downloader", nsUri);
					logging.AppendChild(downloader);
				}
				
                if (ds.DownloaderAppend != null) SetAttributeValue(downloader, "append", ds.DownloaderAppend.ToString().ToLowerInvariant()); 
                else downloader.RemoveAttribute("append");
                // The date format is already a string, so ToString leaves it unchanged.
                if (!string.IsNullOrEmpty(ds.DownloaderDateFormat)) SetAttributeValue(downloader, "dateFormat", ds.DownloaderDateFormat.ToString()); 
                else downloader.RemoveAttribute("dateFormat");
                if (ds.DownloaderEventBinary != null) SetAttributeValue(downloader, "eventBinary", ds.DownloaderEventBinary.ToString().ToLowerInvariant()); 
                else downloader.RemoveAttribute("eventBinary");
                if (ds.DownloaderEventPollSeconds != null) SetAttributeValue(downloader, "eventPollSeconds", ds.DownloaderEventPollSeconds.ToString()); 
                else downloader.RemoveAttribute("eventPollSeconds");
                if (ds.DownloaderEventText != null) SetAttributeValue(downloader, "eventText", ds.DownloaderEventText.ToString().ToLowerInvariant()); 
                else downloader.RemoveAttribute("eventText");
                if (!string.IsNullOrEmpty(ds.DownloaderFilename)) SetAttributeValue(downloader, "filename", ds.DownloaderFilename); 
                else downloader.RemoveAttribute("filename");
                if (ds.DownloaderMaxFileSizeKB != null) SetAttributeValue(downloader, "maxFileSizeKB", ds.DownloaderMaxFileSizeKB.ToString()); 
                else downloader.RemoveAttribute("maxFileSizeKB");
                if (ds.DownloaderMetricBinary != null) SetAttributeValue(downloader, "metricBinary", ds.DownloaderMetricBinary.ToString().ToLowerInvariant()); 
                else downloader.RemoveAttribute("metricBinary");
                if (ds.DownloaderMetricPollSeconds != null) SetAttributeValue(downloader, "metricPollSeconds", ds.DownloaderMetricPollSeconds.ToString()); 
                else downloader.RemoveAttribute("metricPollSeconds");
                if (ds.DownloaderNumberOfBackups != null) SetAttributeValue(downloader, "numberOfBackups", ds.DownloaderNumberOfBackups.ToString());
                else downloader.RemoveAttribute("numberOfBackups");
			}
			else
			{
				logging.RemoveAttribute("downloaderEnabled");
				XmlElement downloader = logging["downloader"];
				if (downloader != null)
					logging.RemoveChild(downloader);
			}

			// These logging attributes sit on the logging element itself and are handled whether
			// or not a downloader is configured.
			if (ds.EventStoreCapacity != null) SetAttributeValue(logging, "eventStoreCapacity", ds.EventStoreCapacity.ToString());
			else logging.RemoveAttribute("eventStoreCapacity");
			if (ds.LogErrorsToWindowsEventLog != null) SetAttributeValue(logging, "logErrorsToWindowsEventLog", ds.LogErrorsToWindowsEventLog.ToString().ToLowerInvariant());
			else logging.RemoveAttribute("logErrorsToWindowsEventLog");
			if (ds.LogEvents != null) SetAttributeValue(logging, "logEvents", ds.LogEvents.ToString().ToLowerInvariant());
			else logging.RemoveAttribute("logEvents");
			if (ds.LogEventsToSysOut != null) SetAttributeValue(logging, "logEventsToSysOut", ds.LogEventsToSysOut.ToString().ToLowerInvariant());
			else logging.RemoveAttribute("logEventsToSysOut");
			if (ds.LogEventsToTrace != null) SetAttributeValue(logging, "logEventsToTrace", ds.LogEventsToTrace.ToString().ToLowerInvariant());
			else logging.RemoveAttribute("logEventsToTrace");
			if (ds.MetricStoreCapacity != null) SetAttributeValue(logging, "metricStoreCapacity", ds.MetricStoreCapacity.ToString());
			else logging.RemoveAttribute("metricStoreCapacity");
			if (ds.MetricStoreSnapshotInterval != null) SetAttributeValue(logging, "metricStoreSnapshotInterval", ds.MetricStoreSnapshotInterval.ToString());
			else logging.RemoveAttribute("metricStoreSnapshotInterval");
			if (ds.StackTrace != null) SetAttributeValue(logging, "stackTrace", ds.StackTrace.ToString().ToLowerInvariant());
			else logging.RemoveAttribute("stackTrace");
		
			// The connection pool element is always present after a save. Its pool type and the
			// integrated and initSql children are then adjusted below.
			XmlElement connectionPool = settings["connectionPool"];
			if (connectionPool == null)
			{
				connectionPool = doc.CreateElement("connectionPool", nsUri);
				settings.AppendChild(connectionPool);
			}

			if (ds.ConnectionPoolActiveConnectionTimeout != null) SetAttributeValue(connectionPool, "activeConnectionTimeout", ds.ConnectionPoolActiveConnectionTimeout.ToString());
			else connectionPool.RemoveAttribute("activeConnectionTimeout");
			if (ds.ConnectionPoolBlockWhenFull != null) SetAttributeValue(connectionPool, "blockWhenFull", ds.ConnectionPoolBlockWhenFull.ToString().ToLowerInvariant());
			else connectionPool.RemoveAttribute("blockWhenFull");
			if (ds.ConnectionPoolIsolationLevel != null) SetAttributeValue(connectionPool, "isolationLevel", ds.ConnectionPoolIsolationLevel.ToString());
			else connectionPool.RemoveAttribute("isolationLevel");
			if (ds.ConnectionPoolMaxActive != null) SetAttributeValue(connectionPool, "maxActive", ds.ConnectionPoolMaxActive.ToString());
			else connectionPool.RemoveAttribute("maxActive");
			// Maps the pool type to its attribute text: AdoManaged becomes "adoManaged", Ado
			// becomes "ado", and any other value becomes "integrated".
			if (ds.ConnectionPoolType != null) SetAttributeValue(connectionPool, "pool", ds.ConnectionPoolType.Value == DataAccessConnectionPoolType.AdoManaged ? "adoManaged" : (ds.ConnectionPoolType.Value == DataAccessConnectionPoolType.Ado ? "ado" : "integrated"));
			else connectionPool.RemoveAttribute("pool");
			if (ds.ConnectionPoolReserved != null) SetAttributeValue(connectionPool, "reserved", ds.ConnectionPoolReserved.ToString().ToLowerInvariant());
			else connectionPool.RemoveAttribute("reserved");

			// The integrated child exists only while at least one of its thirteen settings is set.
			// If all are null or empty, the element is removed entirely.
			if (ds.IntegratedPoolConnectRetryCount != null || ds.IntegratedPoolConnectRetryIntervalMSec != null ||
				ds.IntegratedPoolMaxConnectionAge != null || ds.IntegratedPoolMaxIdle != null || ds.IntegratedPoolMinIdle != null ||
				ds.IntegratedPoolPreparedStatementCacheEnabled != null || ds.IntegratedPoolPreparedStatementCacheMax != null || 
				ds.IntegratedPoolTestInterval != null || ds.IntegratedPoolTestOnAlloc != null || ds.IntegratedPoolTestOnException != null ||
				ds.IntegratedPoolTestOnRelease != null || ds.IntegratedPoolTestWhenIdle != null || !string.IsNullOrEmpty(ds.IntegratedPoolValidateSQL))
			{
				XmlElement integrated = connectionPool["integrated"];
				if (integrated == null)
				{
					integrated = doc.CreateElement("integrated", nsUri);
					connectionPool.AppendChild(integrated);
				}

				if (ds.IntegratedPoolConnectRetryCount != null) SetAttributeValue(integrated, "connectRetryCount", ds.IntegratedPoolConnectRetryCount.ToString()); 
				else integrated.RemoveAttribute("connectRetryCount");
				if (ds.IntegratedPoolConnectRetryIntervalMSec != null) SetAttributeValue(integrated, "connectRetryIntervalMSec", ds.IntegratedPoolConnectRetryIntervalMSec.ToString()); 
				else integrated.RemoveAttribute("connectRetryIntervalMSec");
				if (ds.IntegratedPoolMaxConnectionAge != null) SetAttributeValue(integrated, "maxConnectionAge", ds.IntegratedPoolMaxConnectionAge.ToString()); 
				else integrated.RemoveAttribute("maxConnectionAge");
				if (ds.IntegratedPoolMaxIdle != null) SetAttributeValue(integrated, "maxIdle", ds.IntegratedPoolMaxIdle.ToString()); 
				else integrated.RemoveAttribute("maxIdle");
				if (ds.IntegratedPoolMinIdle != null) SetAttributeValue(integrated, "minIdle", ds.IntegratedPoolMinIdle.ToString()); 
				else integrated.RemoveAttribute("minIdle");
				if (ds.IntegratedPoolPreparedStatementCacheEnabled != null) SetAttributeValue(integrated, "preparedStatementCacheEnabled", ds.IntegratedPoolPreparedStatementCacheEnabled.ToString().ToLowerInvariant()); 
				else integrated.RemoveAttribute("preparedStatementCacheEnabled");
				if (ds.IntegratedPoolPreparedStatementCacheMax != null) SetAttributeValue(integrated, "preparedStatementCacheMax", ds.IntegratedPoolPreparedStatementCacheMax.ToString()); 
				else integrated.RemoveAttribute("preparedStatementCacheMax");
				if (ds.IntegratedPoolTestInterval != null) SetAttributeValue(integrated, "testInterval", ds.IntegratedPoolTestInterval.ToString()); 
				else integrated.RemoveAttribute("testInterval");
				if (ds.IntegratedPoolTestOnAlloc != null) SetAttributeValue(integrated, "testOnAlloc", ds.IntegratedPoolTestOnAlloc.ToString().ToLowerInvariant()); 
				else integrated.RemoveAttribute("testOnAlloc");
				if (ds.IntegratedPoolTestOnException != null) SetAttributeValue(integrated, "testOnException", ds.IntegratedPoolTestOnException.ToString().ToLowerInvariant()); 
				else integrated.RemoveAttribute("testOnException");
				if (ds.IntegratedPoolTestOnRelease != null) SetAttributeValue(integrated, "testOnRelease", ds.IntegratedPoolTestOnRelease.ToString().ToLowerInvariant()); 
				else integrated.RemoveAttribute("testOnRelease");
				if (ds.IntegratedPoolTestWhenIdle != null) SetAttributeValue(integrated, "testWhenIdle", ds.IntegratedPoolTestWhenIdle.ToString().ToLowerInvariant()); 
				else integrated.RemoveAttribute("testWhenIdle");
				// Validation SQL is written verbatim; only a null or empty value removes it.
				if (!string.IsNullOrEmpty(ds.IntegratedPoolValidateSQL)) SetAttributeValue(integrated, "validateSql", ds.IntegratedPoolValidateSQL); 
				else integrated.RemoveAttribute("validateSql");
			}
			else
			{
				XmlElement integrated = connectionPool["integrated"];
				if (integrated != null)
					connectionPool.RemoveChild(integrated);
			}

			// The initSql element is always rebuilt from scratch, so statements from earlier saves
			// do not pile up and a cleared setting leaves no element behind.
			XmlElement initSql = connectionPool["initSql"];
			if (initSql != null)
				connectionPool.RemoveChild(initSql);

			if (!string.IsNullOrEmpty(ds.ConnectionPoolInitSQL))
			{
				initSql = doc.CreateElement("initSql", nsUri);
				connectionPool.AppendChild(initSql);
				// Splits on semicolons and skips blank pieces, keeping the rest untrimmed. For
				// example, "A; ;B" yields the statements "A" and "B", because the blank " " piece
				// between them is dropped.
				foreach (string query in ds.ConnectionPoolInitSQL.Split(';'))
					if (!string.IsNullOrEmpty(query.Trim()))
					{
						XmlElement sql = doc.CreateElement("sql", nsUri);
						sql.SetAttribute("statement", query);
						initSql.AppendChild(sql);
					}
			}

			// The high-low key generator element is found or created like the other sections, and
			// it also stays even when all three of its attributes are removed.
			XmlElement keyGen = settings["highLowKeyGenerator"];
			if (keyGen == null)
			{
				keyGen = doc.CreateElement("highLowKeyGenerator", nsUri);
				settings.AppendChild(keyGen);
			}

			if (ds.HighLowGeneratorGrabSize != null) SetAttributeValue(keyGen, "grabSize", ds.HighLowGeneratorGrabSize.ToString());
			else keyGen.RemoveAttribute("grabSize");
			if (ds.HighLowGeneratorIgnoreMissingTables != null) SetAttributeValue(keyGen, "ignoreMissingTables", ds.HighLowGeneratorIgnoreMissingTables.ToString().ToLowerInvariant());
			else keyGen.RemoveAttribute("ignoreMissingTables");
			// Start is numeric and is written without lower-casing.
			if (ds.HighLowGeneratorStart != null) SetAttributeValue(keyGen, "start", ds.HighLowGeneratorStart.ToString());
			else keyGen.RemoveAttribute("start");

            // Called only after every change is made in memory, right before the whole document is
            // written back.
            EdUtils.PrepareFileForWrite(fileName);
			// Save rewrites the entire file, with the new or reused elements placed where the code
			// above put them.
			doc.Save(fileName);
		}

		#region Helper methods

		/// <summary>
		/// Returns null or empty input unchanged. Otherwise it lower-cases only the first character
		/// with invariant rules, so "Abc" becomes "abc" and "A" becomes "a".
		/// </summary>
		private string GetStringValue(string str)
		{
			if (string.IsNullOrEmpty(str))
				return str;
			return char.ToLowerInvariant(str[0]) + str.Substring(1);
		}

		/// <summary>
		/// An empty or null value removes the attribute. Callers therefore never write an empty
		/// attribute, and their own else branches give the same result for null values.
		/// </summary>
		private void SetAttributeValue(XmlElement element, string atribute, string value)
		{
			if (!string.IsNullOrEmpty(value))
				element.SetAttribute(atribute, value);
			else
				element.RemoveAttribute(atribute);
		}

		/// <summary>
		/// Searches only the direct children of the given element and returns the first whose
		/// qualified name and name attribute both match exactly, with case counting. It returns
		/// null when nothing matches. Comment and text nodes have names starting with "#", so they
		/// never match.
		/// </summary>
		private XmlElement FindElement(XmlElement elements, string elementName, string nameValue)
		{
			foreach (XmlNode node in elements.ChildNodes)
			{
				if (node.Name == elementName)
				{
					XmlAttribute attrName = node.Attributes["name"];
					if (attrName != null && attrName.Value == nameValue)
						return (XmlElement)node;
				}
			}
			return null;
		}
		#endregion

	}
}
