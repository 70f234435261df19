/*
 * One group of pooled sessions that share a ConnectionKey. Idle sessions wait in arrival order,
 * each stamped with the tick count at which it was returned; busy sessions are listed in GetBusyList() so
 * the pool timer can reclaim those whose owner was collected. GetConnection hands out an idle
 * session or creates one while fewer than Max Pool Size exist, and otherwise waits up to the
 * connect timeout for a return. Clearing the group (SetIdleLifetime with forced set) destroys the idle sessions
 * and bumps the generation, so busy sessions of the old generation are destroyed when returned.
 * ConnectionPoolOptions holds the pool settings and Tracer the random spread of idle lifetimes.
 */
using System;
using System.Collections;
using System.Threading;

namespace Devart.Common
{
  internal class PooledConnection
  {
    private readonly ConnectionPool pool;
    private readonly ConnectionKey key;
    private readonly ArrayList busy;
    private readonly ArrayList idle;
    private readonly ArrayList idleStamps;
    private int total;
    private int generation;
    private int idleLifetime;
    private int pendingRemovals;
    private bool added;

    public PooledConnection(ConnectionPool pool, ConnectionKey key)
    {
      this.pool = pool;
      this.key = key;
      busy = new ArrayList();
      idle = new ArrayList();
      idleStamps = new ArrayList();
      idleLifetime = 60000;
    }

    /// <summary>
    /// The key the group was created for.
    /// </summary>
    internal ConnectionKey GetKey()
    {
      return key;
    }

    /// <summary>
    /// Busy sessions; lock it before reading.
    /// </summary>
    internal ArrayList GetBusyList()
    {
      return busy;
    }

    /// <summary>
    /// All sessions of the group, busy and idle.
    /// </summary>
    internal int GetTotalCount()
    {
      lock (this)
        return total;
    }

    /// <summary>
    /// Idle sessions.
    /// </summary>
    internal int GetIdleCount()
    {
      lock (this)
        return idle.Count;
    }

    /// <summary>
    /// Min Pool Size.
    /// </summary>
    internal int GetMinPoolSize()
    {
      return pool.PoolOptions.MinPoolSize;
    }

    /// <summary>
    /// Whether idle sessions are validated before reuse.
    /// </summary>
    internal bool GetValidateConnection()
    {
      return pool.PoolOptions.ValidateConnection || key.GetValidateConnection();
    }

    /// <summary>
    /// True when the group holds no session and can leave the pool's list.
    /// </summary>
    internal bool IsEmptyForRemoval()
    {
      lock (this)
      {
        if (total == 0)
        {
          added = false;
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Sets the idle lifetime used by the next cleanup; forced clears the group at once.
    /// </summary>
    internal void SetIdleLifetime(int delay, bool forced)
    {
      ArrayList removed = null;
      lock (this)
      {
        idleLifetime = delay;
        if (forced)
        {
          generation++;
          removed = new ArrayList(idle);
          total -= idle.Count;
          idle.Clear();
          idleStamps.Clear();
          Monitor.PulseAll(this);
        }
      }
      if (removed != null)
      {
        foreach (object connection in removed)
          pool.CloseConnection(connection);
      }
    }

    /// <summary>
    /// Bounds for one cleanup pass: idle sessions returned before ageLimit are candidates for
    /// removal, and expectedRemovals sessions are owed to an earlier clear.
    /// </summary>
    internal void GetCleanupBounds(out int checkFrom, out int ageLimit, out int checkTo, out int expectedRemovals)
    {
      lock (this)
      {
        checkFrom = 0;
        checkTo = idle.Count;
        ageLimit = Environment.TickCount - idleLifetime;
        expectedRemovals = pendingRemovals;
        pendingRemovals = 0;
      }
    }

    /// <summary>
    /// Takes the oldest idle session out for a check and gives the tick count of its return; null
    /// when the range is used up.
    /// </summary>
    internal object TakeOldestIdle(int checkFrom, int checkTo, out int age)
    {
      lock (this)
      {
        age = 0;
        if (idle.Count == 0 || checkFrom >= checkTo)
          return null;
        object connection = idle[0];
        age = (int)idleStamps[0];
        idle.RemoveAt(0);
        idleStamps.RemoveAt(0);
        return connection;
      }
    }

    /// <summary>
    /// Puts a checked session back with its original stamp.
    /// </summary>
    internal void PutBackIdle(object connection, int age)
    {
      lock (this)
      {
        idle.Add(connection);
        idleStamps.Add(age);
        Monitor.Pulse(this);
      }
    }

    /// <summary>
    /// Returns a session to the idle list, or destroys it when it cannot be reused.
    /// </summary>
    internal void ReleaseConnection(object connection)
    {
      InternalConnection session = (InternalConnection)connection;
      bool destroy;
      lock (busy)
        busy.Remove(connection);
      lock (this)
      {
        int lifetime = pool.PoolOptions.ConnectionLifetime;
        destroy = !session.CanReturnToPool() || session.GetGeneration() != generation
          || (lifetime > 0 && unchecked(Environment.TickCount - session.GetCreatedTicks()) > lifetime * 1000);
        if (destroy)
          total--;
        else
        {
          idle.Add(connection);
          idleStamps.Add(Environment.TickCount);
        }
        Monitor.Pulse(this);
      }
      if (destroy)
        pool.CloseConnection(connection);
    }

    /// <summary>
    /// Destroys a session that has left both lists.
    /// </summary>
    internal void DestroyConnection(object connection)
    {
      lock (busy)
        busy.Remove(connection);
      lock (this)
      {
        total--;
        Monitor.Pulse(this);
      }
      pool.CloseConnection(connection);
    }

    /// <summary>
    /// Destroys one idle session, if any.
    /// </summary>
    internal void DestroyOneIdle()
    {
      object connection;
      int age;
      connection = TakeOldestIdle(0, 1, out age);
      if (connection != null)
        DestroyConnection(connection);
    }

    /// <summary>
    /// Ends a cleanup pass by creating sessions up to Min Pool Size.
    /// </summary>
    internal void FillToMinPoolSize()
    {
      while (true)
      {
        lock (this)
        {
          if (total >= GetMinPoolSize() || total >= pool.PoolOptions.MaxPoolSize)
            return;
          total++;
        }
        InternalConnection session = null;
        try
        {
          session = (InternalConnection)pool.CreateInternalConnection(this, null);
          session.SetPool(this, generation);
          session.OpenSession();
          PutBackIdle((object)session, Environment.TickCount);
        }
        catch
        {
          lock (this)
            total--;
          if (session != null)
            pool.CloseConnection(session);
          return;
        }
      }
    }

    /// <summary>
    /// Hands out a session for owner: an idle one if any passes the checks, a new one while the
    /// group is below Max Pool Size, or the first one returned within timeout seconds.
    /// </summary>
    internal InternalConnection GetConnection(ConnectionOptions owner, int timeout)
    {
      if (!added)
      {
        lock (this)
        {
          if (!added)
          {
            added = true;
            pool.AddEntry(this);
          }
        }
      }
      int start = Environment.TickCount;
      while (true)
      {
        object candidate = null;
        bool create = false;
        lock (this)
        {
          if (idle.Count > 0)
          {
            candidate = idle[idle.Count - 1];
            idle.RemoveAt(idle.Count - 1);
            idleStamps.RemoveAt(idleStamps.Count - 1);
          }
          else if (total < pool.PoolOptions.MaxPoolSize)
          {
            total++;
            create = true;
          }
          else
          {
            int remaining = timeout <= 0 ? Timeout.Infinite : timeout * 1000 - unchecked(Environment.TickCount - start);
            if (timeout > 0 && remaining <= 0)
              throw new InvalidOperationException(ErrorMessages.GetMessage("PoolTimeout"));
            Monitor.Wait(this, remaining);
            continue;
          }
        }
        if (candidate != null)
        {
          InternalConnection session = (InternalConnection)candidate;
          if (session.CanReturnToPool() && pool.IsUsable(session, GetValidateConnection()))
          {
            lock (busy)
              busy.Add(session);
            return session;
          }
          lock (this)
            total--;
          pool.CloseConnection(session);
          continue;
        }
        if (create)
        {
          InternalConnection session = null;
          try
          {
            session = (InternalConnection)pool.CreateInternalConnection(this, owner);
            session.SetPool(this, generation);
            lock (busy)
              busy.Add(session);
            return session;
          }
          catch
          {
            lock (this)
            {
              total--;
              Monitor.Pulse(this);
            }
            throw;
          }
        }
      }
    }

    /// <summary>
    /// The Enlist option of the group's key.
    /// </summary>
    internal bool GetEnlist()
    {
      return key.GetEnlist();
    }
  }

  /// <summary>
  /// Pool settings derived from a connection string by the provider's factory.
  /// </summary>
  internal class ConnectionPoolOptions
  {
    private readonly bool performanceCounters;
    private readonly int minPoolSize;
    private readonly int maxPoolSize;
    private readonly int connectTimeout;
    private readonly int connectionLifetime;
    private readonly bool validateConnection;
    private readonly bool transactionAffinity;

    public ConnectionPoolOptions(bool performanceCounters, int minPoolSize, int maxPoolSize, int connectTimeout, int connectionLifetime, bool validateConnection, bool transactionAffinity)
    {
      this.performanceCounters = performanceCounters;
      this.minPoolSize = minPoolSize;
      this.maxPoolSize = maxPoolSize;
      this.connectTimeout = connectTimeout;
      this.connectionLifetime = connectionLifetime;
      this.validateConnection = validateConnection;
      this.transactionAffinity = transactionAffinity;
    }

    /// <summary>
    /// Whether the pool updates the provider's performance counters.
    /// </summary>
    internal bool UsesPerformanceCounters()
    {
      return performanceCounters;
    }

    public int MinPoolSize
    {
      get { return minPoolSize; }
    }

    public int MaxPoolSize
    {
      get { return maxPoolSize; }
    }

    public int ConnectTimeout
    {
      get { return connectTimeout; }
    }

    /// <summary>
    /// Seconds a session may live; 0 means no limit.
    /// </summary>
    public int ConnectionLifetime
    {
      get { return connectionLifetime; }
    }

    public bool ValidateConnection
    {
      get { return validateConnection; }
    }

    /// <summary>
    /// Sessions enlisted in a transaction are kept for that transaction.
    /// </summary>
    public bool TransactionAffinity
    {
      get { return transactionAffinity; }
    }
  }

  /// <summary>
  /// Picks the idle lifetime of each pool group at random between two bounds, so groups created
  /// together do not expire together.
  /// </summary>
  internal class Tracer
  {
    private readonly Random random = new Random();

    internal int Next(int minValue, int maxValue)
    {
      lock (random)
        return random.Next(minValue, maxValue);
    }
  }
}
