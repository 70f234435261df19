/*
 * Pools connection entries by ConnectionKey and prunes them on a timer that first fires after 60
 * seconds and then every 30. GetOrCreateEntry finds or records entries through weak references.
 * AddEntry puts an entry on the strong list that FindEntry, Maintain and the timer walk. Lists are
 * copied under their lock and processed outside it. Counters change only when PoolOptions.UsesPerformanceCounters()
 * returns true.
 */
using System;
using System.Collections;
using System.Threading;

namespace Devart.Common
{
  internal class ConnectionPool
  {
    private readonly ConnectionPoolOptions options;
    private readonly ConnectionOptions2 provider;
    private readonly ArrayList entryReferences;
    private readonly ArrayList entries;
    private readonly Timer timer;
    private int cleanupActive;
    private const int TimerDueTime = 60000;
    private const int TimerPeriod = 30000;
    private const int MinLifetimeDelay = 10000;
    private const int MaxLifetimeDelay = 40000;

    private static readonly Tracer tracer = new Tracer();

    public ConnectionPool(ConnectionOptions2 provider, ConnectionPoolOptions options)
    {
      this.options = options;
      this.provider = provider;
      this.entryReferences = new ArrayList();
      this.entries = new ArrayList();
      this.timer = this.CreateTimer();
    }

    public ConnectionPoolOptions PoolOptions
    {
      get { return this.options; }
    }

    public ConnectionOptions2 Provider
    {
      get { return this.provider; }
    }

    /// <summary>
    /// Holds the entries lock, so no entry is added during the walk. The delay is 25000 when
    /// CommonUtils.UseFixedIdleLifetime() is true; otherwise it is the value tracer.Next returns for the 10000 and 40000
    /// bounds.
    /// </summary>
    public void Maintain(bool forced)
    {
      lock (this.entries)
      {
        foreach (PooledConnection entry in this.entries)
        {
          int delay;
          if (CommonUtils.UseFixedIdleLifetime())
          {
            delay = 25000;
          }
          else
          {
            delay = ConnectionPool.tracer.Next(MinLifetimeDelay, MaxLifetimeDelay);
          }
          entry.SetIdleLifetime(delay, forced);
        }

      }

    }

    private Timer CreateTimer()
    {
      return new Timer(new TimerCallback(this.OnTimer), (object) null, TimerDueTime, TimerPeriod);
    }

    /// <summary>
    /// Compares keys outside the lock and returns the first match, or null if none matches.
    /// </summary>
    internal PooledConnection FindEntry(ConnectionKey key)
    {
      PooledConnection[] array;
      lock (this.entries)
      {
        array = new PooledConnection[this.entries.Count];
        this.entries.CopyTo((Array) array, 0);
      }
      foreach (PooledConnection entry in array)
      {
        if (entry.GetKey().Equals((object) key))
        {
          return entry;
        }
      }

      return (PooledConnection) null;
    }

    internal PooledConnection GetOrCreateEntry(ConnectionKey key)
    {
      // The lock covers both the search and the creation, so two callers with the same key get one
      // entry. A target that is collected after IsAlive yields null. Any exception thrown while
      // checking a reference is swallowed and the search goes on.
      lock (this.entryReferences)
      {
        foreach (WeakReference weakReference in this.entryReferences)
        {
          if (weakReference.IsAlive)
          {
            try
            {
              PooledConnection entry = (PooledConnection) weakReference.Target;
              if (entry != null && entry.GetKey().Equals((object) key))
              {
                return entry;
              }
            }
            catch
            {
            }
          }
        }
        // The new entry is recorded only as a weak reference here. The timer sees it only after
        // AddEntry.
        PooledConnection newEntry = new PooledConnection(this, key);
        string identifier = key.GetConnectionString(true);
        TraceHelper.TraceEvent(this.Provider.GetPoolMonitor(), MonitorTracePoint.BeforeEvent, (object) newEntry, identifier);
        TraceHelper.TraceEvent(this.Provider.GetPoolMonitor(), MonitorTracePoint.AfterEvent, (object) newEntry, identifier);
        this.entryReferences.Add((object) new WeakReference((object) newEntry));
        if (this.PoolOptions.UsesPerformanceCounters())
        {
          this.provider.GetCounters().activePoolGroups.Increment();
        }
        return newEntry;
      }
    }

    private void OnTimer(object state)
    {
      // A tick returns at once while an earlier run is still active. The decrement sits in
      // finally, so the flag is reset even if cleanup throws.
      if (this.cleanupActive != 0)
      {
        return;
      }
      Interlocked.Increment(ref this.cleanupActive);
      try
      {
        PooledConnection[] array;
        lock (this.entries)
        {
          array = new PooledConnection[this.entries.Count];
          this.entries.CopyTo((Array) array, 0);
        }
        foreach (PooledConnection entry in array)
        {
          this.Cleanup(entry);
          // Counters activePoolGroups and inactivePoolGroups move only for entries whose GetTotalCount() is zero. Such an entry leaves the
          // list only if IsEmptyForRemoval() also returns true.
          if (entry.GetTotalCount() == 0)
          {
            lock (this.entries)
            {
              if (this.PoolOptions.UsesPerformanceCounters())
              {
                this.Provider.GetCounters().activePoolGroups.Decrement();
                this.Provider.GetCounters().inactivePoolGroups.Increment();
              }
              if (entry.IsEmptyForRemoval())
              {
                this.entries.Remove((object) entry);
              }
            }
          }
        }
        lock (this.entryReferences)
        {
          int index = 0;
          // The index advances only past live references, because RemoveAt shifts later items
          // down. With [live, dead, live], index 1 is removed and the former third item is then
          // checked at index 1.
          while (index < this.entryReferences.Count)
          {
            if (((WeakReference) this.entryReferences[index]).IsAlive)
            {
              ++index;
            }
            else
            {
              if (this.PoolOptions.UsesPerformanceCounters())
              {
                this.Provider.GetCounters().inactivePoolGroups.Decrement();
              }
              this.entryReferences.RemoveAt(index);
            }
          }
        }
      }
      finally
      {
        Interlocked.Decrement(ref this.cleanupActive);
      }
    }

    private void Cleanup(PooledConnection entry)
    {
      ArrayList arrayList;
      lock (entry.GetBusyList())
      {
        arrayList = new ArrayList(entry.GetBusyList().Count);
        foreach (object obj in entry.GetBusyList())
          arrayList.Add(obj);
      }
      for (int index = 0; index < arrayList.Count; ++index)
      {
        InternalConnection connection = (InternalConnection) arrayList[index];
        // TryEnter skips a connection that another thread holds instead of waiting for it. IsOwnerCollected() is
        // checked again inside the lock because it may have changed before the lock was taken.
        if (connection.IsOwnerCollected() && Monitor.TryEnter((object) connection))
        {
          try
          {
            if (connection.IsOwnerCollected())
            {
              connection.SetOwner((object) null);
              if (this.PoolOptions.UsesPerformanceCounters())
              {
                this.Provider.GetCounters().reclaimedConnections.Increment();
              }
              if (connection.CanReturnToPool())
              {
                entry.ReleaseConnection((object) connection);
              }
              else
              {
                entry.DestroyConnection((object) connection);
              }
            }
          }
          finally
          {
            Monitor.Exit((object) connection);
          }
        }
      }
      int checkFrom;
      int ageLimit;
      int checkTo;
      int expectedRemovals;
      entry.GetCleanupBounds(out checkFrom, out ageLimit, out checkTo, out expectedRemovals);
      int itemCount = entry.GetIdleCount();
      int removed = 0;
      // Walks at most GetIdleCount() items and stops when entry.TakeOldestIdle returns null. An item is removed when its
      // age minus ageLimit is at most zero while GetTotalCount() exceeds GetMinPoolSize(), or when IsUsable rejects it.
      // Otherwise it is returned with its age.
      for (int index = 0; index < itemCount; ++index)
      {
        int age;
        object obj = entry.TakeOldestIdle(checkFrom, checkTo, out age);
        if (obj != null)
        {
          if (age - ageLimit <= 0 && entry.GetTotalCount() > entry.GetMinPoolSize())
          {
            entry.DestroyConnection(obj);
            ++removed;
          }
          else if (this.IsUsable(obj, entry.GetValidateConnection()))
          {
            entry.PutBackIdle(obj, age);
          }
          else
          {
            entry.DestroyConnection(obj);
            ++removed;
          }
        }
        else
          break;
      }
      // Calls entry.DestroyOneIdle() once for each removal short of expectedRemovals. For example, expecting 3
      // and removing 1 gives two calls.
      if (removed < expectedRemovals)
      {
        int remaining = expectedRemovals - removed;
        for (int index = 0; index < remaining; ++index)
          entry.DestroyOneIdle();
      }
      entry.FillToMinPoolSize();
    }

    internal void AddEntry(PooledConnection entry)
    {
      lock (this.entries)
        this.entries.Add((object) entry);
    }

    /// <summary>
    /// Without validation, every connection counts as usable and the provider is not asked.
    /// </summary>
    internal bool IsUsable(object connection, bool validate)
    {
      return !validate || this.provider.IsConnectionValid((InternalConnection) connection);
    }

    internal object CreateInternalConnection(PooledConnection entry, ConnectionOptions connectionOptions)
    {
      return this.provider.CreatePooledConnection(entry, entry.GetKey(), connectionOptions);
    }

    /// <summary>
    /// Every exception, including a failed cast, is swallowed, so this method never throws.
    /// </summary>
    internal void CloseConnection(object connection)
    {
      try
      {
        ((InternalConnection) connection).Destroy();
      }
      catch
      {
      }
    }
  }
}
