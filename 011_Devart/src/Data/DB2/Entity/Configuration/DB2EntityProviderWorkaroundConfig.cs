namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// Workarounds; IgnoreSchemaName is the shared mapping option that the DDL and SQL writers read,
  /// so it acts process-wide.
  /// </summary>
  public class DB2EntityProviderWorkaroundConfig : DbEntityProviderConfig
  {
    private bool ignoreDboSchemaName;
    private bool disableQuoting;
    private bool useInvariantProviderManifestToken;

    internal DB2EntityProviderWorkaroundConfig()
    {
    }

    public bool IgnoreSchemaName
    {
      get { return ProviderRegistry.GetMappingSource().IgnoreSchemaName; }
      set { ProviderRegistry.GetMappingSource().IgnoreSchemaName = value; }
    }

    public bool IgnoreDboSchemaName
    {
      get { return this.ignoreDboSchemaName; }
      set { this.ignoreDboSchemaName = value; }
    }

    public bool DisableQuoting
    {
      get { return this.disableQuoting; }
      set { this.disableQuoting = value; }
    }

    public bool UseInvariantProviderManifestToken
    {
      get { return this.useInvariantProviderManifestToken; }
      set { this.useInvariantProviderManifestToken = value; }
    }
  }
}
