/*
 * Removes a scope's DB2 triggers while keeping those that other scopes still need. Trigger names
 * are gathered per table, first for every configuration except the one being removed and then for
 * that configuration alone. Tables that appear in the first set are removed from the second, and
 * DropTriggers deletes whatever remains.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.DB2.Synchronization
{
	public class DB2SyncScopeDeprovisioning : SyncScopeDeprovisioning
    {
        #region Constructor

        public DB2SyncScopeDeprovisioning(DB2Connection connection)
            : base(connection)
        {
        }
        #endregion

        internal override SyncConnection CreateSyncConnection(DbConnection connection)
        {
            return new DB2SyncConnection(connection);
        }

        protected override void DropTriggers(SyncProviderScopeConfiguration configuration)
        {
            var triggers = GetUniqueScopeTriggers(configuration);
            foreach (var pair in triggers)
            {
                foreach (var item in pair.Value)
                {
                    syncConnection.DropTrigger(pair.Key, item);
                }
            }
        }

        /// <summary>
        /// Maps each table to its adapter's triggers across all other configurations. When several
        /// adapters share a table, only the first one's triggers are kept.
        /// </summary>
        private Dictionary<string, List<string>> GetDistinctStoreTriggers(SyncProviderScopeConfiguration exceptConfiguration)
        {
            var triggers = new Dictionary<string, List<string>>(); // table - triggers creates store.

            foreach (SyncProviderScopeConfiguration scope in base.GetAllConfigurationWithExcept(exceptConfiguration))
            {
                foreach (SyncProviderAdapterConfiguration adapter in scope.AdapterConfigurations)
                {
                    if (!triggers.ContainsKey(adapter.TableName))
                    {
                        var triggersList = new List<string>();
                        triggersList.AddRange(GetAdapterTriggers(adapter));
                        triggers.Add(adapter.TableName, triggersList);
                    }
                }
            }

            return triggers;
        }

        /// <summary>
        /// Example: this scope uses T1 and T2 and another scope uses T2. Only T1 keeps its entry,
        /// so the triggers on T2 survive for the other scope.
        /// </summary>
        private Dictionary<string, List<string>> GetUniqueScopeTriggers(SyncProviderScopeConfiguration scopeConfiguration)
        {
            var distinctStoreTriggers = GetDistinctStoreTriggers(scopeConfiguration);

            // With a single cached configuration, or when no configuration is given, the map of
            // the other configurations is returned as it is, without filtering.
            if (allConfigurationsCache.Count() == 1 || scopeConfiguration == null)
                return distinctStoreTriggers;

            var scopeTriggers = new Dictionary<string, List<string>>();

            foreach (SyncProviderAdapterConfiguration adapter in scopeConfiguration.AdapterConfigurations)
            {
                if (!scopeTriggers.ContainsKey(adapter.TableName))
                {
                    var triggersList = new List<string>();
                    triggersList.AddRange(GetAdapterTriggers(adapter));
                    scopeTriggers.Add(adapter.TableName, triggersList);
                }
            }

            foreach (var pair in distinctStoreTriggers)
            {
                if (scopeTriggers.ContainsKey(pair.Key))
                {
                    scopeTriggers.Remove(pair.Key);
                }
            }

            return scopeTriggers;
        }
    }
}
