namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// DML generation settings; the batch updates are the shared batch options that SaveChanges
  /// reads, so they act process-wide.
  /// </summary>
  public class DB2EntityProviderDmlConfig : DbEntityProviderConfig
  {
    private DB2EntityProviderBatchUpdateConfig batchUpdates;

    internal DB2EntityProviderDmlConfig()
    {
      this.BatchUpdates = new DB2EntityProviderBatchUpdateConfig();
    }

    public DB2EntityProviderBatchUpdateConfig BatchUpdates
    {
      get { return this.batchUpdates; }
      private set { this.batchUpdates = value; }
    }
  }

  /// <summary>
  /// Batch update settings: the shared batch options that the modification batch factory reads
  /// (batching on, batch size, whether affected row counts are checked).
  /// </summary>
  public class DB2EntityProviderBatchUpdateConfig : DbEntityProviderConfig
  {
    internal DB2EntityProviderBatchUpdateConfig()
    {
    }

    public bool Enabled
    {
      get { return ProviderRegistry.GetInsertOptions().GetExtraOptions().Enabled; }
      set { ProviderRegistry.GetInsertOptions().GetExtraOptions().Enabled = value; }
    }

    public int BatchSize
    {
      get { return ProviderRegistry.GetInsertOptions().GetExtraOptions().BatchSize; }
      set { ProviderRegistry.GetInsertOptions().GetExtraOptions().BatchSize = value; }
    }

    public bool ConcurrencyCheck
    {
      get { return ProviderRegistry.GetInsertOptions().GetExtraOptions().ConcurrencyCheck; }
      set { ProviderRegistry.GetInsertOptions().GetExtraOptions().ConcurrencyCheck = value; }
    }
  }
}
