namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// Query generation settings; they are the shared query options that the SQL rewriter and the
  /// commands read, so they act process-wide.
  /// </summary>
  public class DB2EntityProviderQueryConfig : DbEntityProviderConfig
  {
    internal DB2EntityProviderQueryConfig()
    {
    }

    public bool NoEscapeLike
    {
      get { return ProviderRegistry.GetQueryOptions().RemoveLikeEscape; }
      set { ProviderRegistry.GetQueryOptions().RemoveLikeEscape = value; }
    }

    public bool CaseInsensitiveLike
    {
      get { return ProviderRegistry.GetQueryOptions().CaseInsensitiveLike; }
      set { ProviderRegistry.GetQueryOptions().CaseInsensitiveLike = value; }
    }

    public bool CaseInsensitiveComparison
    {
      get { return ProviderRegistry.GetQueryOptions().CaseInsensitiveComparison; }
      set { ProviderRegistry.GetQueryOptions().CaseInsensitiveComparison = value; }
    }

    public bool ParametersAsLiterals
    {
      get { return ProviderRegistry.GetQueryOptions().InlineParameters; }
      set { ProviderRegistry.GetQueryOptions().InlineParameters = value; }
    }
  }
}
