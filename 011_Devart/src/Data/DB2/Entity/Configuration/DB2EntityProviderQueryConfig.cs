namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  /// <summary>
  /// Query generation settings; NoEscapeLike and ParametersAsLiterals are the shared query
  /// options, so they act process-wide.
  /// </summary>
  public class DB2EntityProviderQueryConfig : DbEntityProviderConfig
  {
    private bool caseInsensitiveLike;
    private bool caseInsensitiveComparison;
    private bool useCSharpNullComparisonBehavior;
    private QueryOptimizations optimizations = QueryOptimizations.Default;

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
      get { return this.caseInsensitiveLike; }
      set { this.caseInsensitiveLike = value; }
    }

    public bool CaseInsensitiveComparison
    {
      get { return this.caseInsensitiveComparison; }
      set { this.caseInsensitiveComparison = value; }
    }

    public bool UseCSharpNullComparisonBehavior
    {
      get { return this.useCSharpNullComparisonBehavior; }
      set { this.useCSharpNullComparisonBehavior = value; }
    }

    public bool ParametersAsLiterals
    {
      get { return ProviderRegistry.GetQueryOptions().InlineParameters; }
      set { ProviderRegistry.GetQueryOptions().InlineParameters = value; }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public QueryOptimizations Optimizations
    {
      get { return this.optimizations; }
      set { this.optimizations = value; }
    }
  }
}
