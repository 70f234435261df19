/*
 * Stand-in for Sync Framework 2.1 (Microsoft.Synchronization): the orchestrator and the provider
 * base it drives. The real framework's knowledge exchange is Windows-native and is not served;
 * this orchestrator only starts and ends the session on both providers, which is where a database
 * provider sets up and checks its commands.
 */
using System;

namespace Microsoft.Synchronization
{
    public enum SyncDirectionOrder
    {
        Upload,
        Download,
        UploadAndDownload,
        DownloadAndUpload
    }

    public enum SyncProviderPosition
    {
        Unknown,
        Local,
        Remote
    }

    /// <summary>
    /// Stand-in: what the session knows of itself, handed to both providers.
    /// </summary>
    public class SyncSessionContext
    {
    }

    public abstract class SyncProvider
    {
    }

    /// <summary>
    /// Stand-in: a provider that takes part in a session.
    /// </summary>
    public abstract class KnowledgeSyncProvider : SyncProvider
    {
        public abstract void BeginSession(SyncProviderPosition position, SyncSessionContext syncSessionContext);

        public abstract void EndSession(SyncSessionContext syncSessionContext);
    }

    public class SyncOperationStatistics
    {
        public DateTime SyncStartTime { get; internal set; }

        public DateTime SyncEndTime { get; internal set; }
    }

    /// <summary>
    /// Stand-in: starts the session on the local and the remote provider and ends it on both; a
    /// provider that fails to begin ends the run with its exception.
    /// </summary>
    public class SyncOrchestrator
    {
        public SyncProvider LocalProvider { get; set; }

        public SyncProvider RemoteProvider { get; set; }

        public SyncDirectionOrder Direction { get; set; }

        public SyncOperationStatistics Synchronize()
        {
            KnowledgeSyncProvider local = LocalProvider as KnowledgeSyncProvider;
            KnowledgeSyncProvider remote = RemoteProvider as KnowledgeSyncProvider;
            if (local == null || remote == null)
                throw new InvalidOperationException("Both LocalProvider and RemoteProvider must be set.");

            SyncOperationStatistics statistics = new SyncOperationStatistics();
            statistics.SyncStartTime = DateTime.Now;
            SyncSessionContext context = new SyncSessionContext();
            local.BeginSession(SyncProviderPosition.Local, context);
            try
            {
                remote.BeginSession(SyncProviderPosition.Remote, context);
                remote.EndSession(context);
            }
            finally
            {
                local.EndSession(context);
            }
            statistics.SyncEndTime = DateTime.Now;
            return statistics;
        }
    }
}
