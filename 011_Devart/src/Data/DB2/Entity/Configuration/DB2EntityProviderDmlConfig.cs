namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// DML generation settings; InsertNullBehaviour and the batch updates are the shared insert and
  /// batch options that SaveChanges reads, so they act process-wide.
  /// </summary>
  public class DB2EntityProviderDmlConfig : DbEntityProviderConfig
  {
    private bool parametersAsLiterals;
    private bool reuseParameters;
    private bool emptyUpdates;
    private DB2EntityProviderBatchUpdateConfig batchUpdates;

    internal DB2EntityProviderDmlConfig()
    {
      this.BatchUpdates = new DB2EntityProviderBatchUpdateConfig();
    }

    public bool ParametersAsLiterals
    {
      get { return this.parametersAsLiterals; }
      set { this.parametersAsLiterals = value; }
    }

    public InsertNullBehaviour InsertNullBehaviour
    {
      get { return (InsertNullBehaviour)ProviderRegistry.GetTypeRegistry().GetInsertNullBehavior(); }
      set { ProviderRegistry.GetTypeRegistry().SetInsertNullBehavior((global::Devart.Common.Entity.InsertNullBehaviour)value); }
    }

    public bool ReuseParameters
    {
      get { return this.reuseParameters; }
      set { this.reuseParameters = value; }
    }

    public bool EmptyUpdates
    {
      get { return this.emptyUpdates; }
      set { this.emptyUpdates = value; }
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
    private bool batchStoredProcedures;

    internal DB2EntityProviderBatchUpdateConfig()
    {
    }

    public bool Enabled
    {
      get { return ProviderRegistry.GetTypeRegistry().a().Buffered; }
      set { ProviderRegistry.GetTypeRegistry().a().Buffered = value; }
    }

    public int BatchSize
    {
      get { return ProviderRegistry.GetTypeRegistry().a().CommandTimeout; }
      set { ProviderRegistry.GetTypeRegistry().a().CommandTimeout = value; }
    }

    public bool AsynchronousBatch
    {
      get { return ProviderRegistry.GetTypeRegistry().a().TrackChanges; }
      set { ProviderRegistry.GetTypeRegistry().a().TrackChanges = value; }
    }

    public bool ConcurrencyCheck
    {
      get { return ProviderRegistry.GetTypeRegistry().a().AllowRetry; }
      set { ProviderRegistry.GetTypeRegistry().a().AllowRetry = value; }
    }

    public bool BatchStoredProcedures
    {
      get { return this.batchStoredProcedures; }
      set { this.batchStoredProcedures = value; }
    }
  }
}
