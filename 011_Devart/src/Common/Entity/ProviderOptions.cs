namespace Devart.Common.Entity
{
  /// <summary>
  /// Provider configuration settings description
  /// </summary>
  internal class ProviderOptions
  {
    private bool _supportsAliases;
    private bool _supportsParameters;
    private bool _quoteIdentifiers;
    private bool _useLegacyNames;

    /// <summary>
    /// All options default to false: no aliases, no parameters, no quoting and versioned provider
    /// names.
    /// </summary>
    public ProviderOptions()
    {
      SupportsAliases = false;
      SupportsParameters = false;
      QuoteIdentifiers = false;
      UseLegacyNames = false;
    }

    public bool SupportsAliases
    {
      get { return _supportsAliases; }
      set { _supportsAliases = value; }
    }

    public bool SupportsParameters
    {
      get { return _supportsParameters; }
      set { _supportsParameters = value; }
    }

    public bool QuoteIdentifiers
    {
      get { return _quoteIdentifiers; }
      set { _quoteIdentifiers = value; }
    }

    /// <summary>
    /// When true, provider names omit the version suffix.
    /// </summary>
    public bool UseLegacyNames
    {
      get { return _useLegacyNames; }
      set { _useLegacyNames = value; }
    }
  }
}
