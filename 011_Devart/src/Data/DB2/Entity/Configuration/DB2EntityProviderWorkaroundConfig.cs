namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// Workarounds; they are the shared mapping options that the DDL and SQL writers read, so they
  /// act process-wide.
  /// </summary>
  public class DB2EntityProviderWorkaroundConfig : DbEntityProviderConfig
  {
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
      get { return ProviderRegistry.GetMappingSource().UseDefaultSchemaName; }
      set { ProviderRegistry.GetMappingSource().UseDefaultSchemaName = value; }
    }

    /// <summary>
    /// Identifiers are quoted only where DB2 needs it (the mapping option QuoteIdentifiers).
    /// </summary>
    public bool DisableQuoting
    {
      get { return ProviderRegistry.GetMappingSource().QuoteIdentifiers; }
      set { ProviderRegistry.GetMappingSource().QuoteIdentifiers = value; }
    }
  }
}
