namespace Devart.Common.Entity
{
  #pragma warning disable 1591

  /// <summary>
  /// Default batch update options; a new instance has batching off, no asynchronous batch,
  /// UseBatching off, the concurrency check on, and a batch size of 30.
  /// </summary>
  internal class BatchUpdateOptions
  {
    private bool enabled;
    private int batchSize;
    private bool asynchronousBatch;
    private bool useBatching;
    private bool concurrencyCheck;

    public BatchUpdateOptions()
    {
      this.Enabled = false;
      // Stored as given with no range check, so zero or negative values reach whatever consumes
      // this setting unchanged.
      this.BatchSize = 30;
      this.AsynchronousBatch = false;
      this.UseBatching = false;
      this.ConcurrencyCheck = true;
    }

    public bool Enabled
    {
      get
      {
        return this.enabled;
      }
      set
      {
        this.enabled = value;
      }
    }

    public int BatchSize
    {
      get
      {
        return this.batchSize;
      }
      set
      {
        this.batchSize = value;
      }
    }

    public bool AsynchronousBatch
    {
      get
      {
        return this.asynchronousBatch;
      }
      set
      {
        this.asynchronousBatch = value;
      }
    }

    public bool UseBatching
    {
      get
      {
        return this.useBatching;
      }
      set
      {
        this.useBatching = value;
      }
    }

    public bool ConcurrencyCheck
    {
      get
      {
        return this.concurrencyCheck;
      }
      set
      {
        this.concurrencyCheck = value;
      }
    }
  }
}
