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
      get { return ProviderRegistry.GetProviderOptions().IgnoreSchemaName; }
      set { ProviderRegistry.GetProviderOptions().IgnoreSchemaName = value; }
    }

    public bool IgnoreDboSchemaName
    {
      get { return ProviderRegistry.GetProviderOptions().UseDefaultSchemaName; }
      set { ProviderRegistry.GetProviderOptions().UseDefaultSchemaName = value; }
    }

    /// <summary>
    /// Identifiers are quoted only where DB2 needs it (the mapping option QuoteIdentifiers).
    /// </summary>
    public bool DisableQuoting
    {
      get { return ProviderRegistry.GetProviderOptions().QuoteIdentifiers; }
      set { ProviderRegistry.GetProviderOptions().QuoteIdentifiers = value; }
    }
  }
}
