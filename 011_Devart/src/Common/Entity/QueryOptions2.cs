namespace Devart.Common.Entity
{
  #pragma warning disable 1591

  /// <summary>
  /// Default query options; a new instance is unbuffered, untracked, unbatched, retry-enabled, with
  /// a 30-second command timeout.
  /// </summary>
  internal class QueryOptions2
  {
    private bool buffered;
    private int commandTimeout;
    private bool trackChanges;
    private bool useBatching;
    private bool allowRetry;

    public QueryOptions2()
    {
      this.Buffered = false;
      // Stored as given with no range check, so zero or negative values reach whatever consumes
      // this setting unchanged.
      this.CommandTimeout = 30;
      this.TrackChanges = false;
      this.UseBatching = false;
      this.AllowRetry = true;
    }

    public bool Buffered
    {
      get
      {
        return this.buffered;
      }
      set
      {
        this.buffered = value;
      }
    }

    public int CommandTimeout
    {
      get
      {
        return this.commandTimeout;
      }
      set
      {
        this.commandTimeout = value;
      }
    }

    public bool TrackChanges
    {
      get
      {
        return this.trackChanges;
      }
      set
      {
        this.trackChanges = value;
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

    public bool AllowRetry
    {
      get
      {
        return this.allowRetry;
      }
      set
      {
        this.allowRetry = value;
      }
    }
  }
}
