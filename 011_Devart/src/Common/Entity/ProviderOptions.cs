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
  

    /// <summary>
    /// Objects are written without their schema.
    /// </summary>
    public bool IgnoreSchemaName { get; set; }

    /// <summary>
    /// Objects of the default schema are written without it.
    /// </summary>
    public bool UseDefaultSchemaName { get; set; }

    /// <summary>
    /// The history table's EF Core name is replaced by its DB2 name.
    /// </summary>
    public bool UseDefaultTableName { get; set; }

    /// <summary>
    /// Functions of the system schema are written without it.
    /// </summary>
    public bool IgnoreSystemSchemaName { get; set; }

    /// <summary>
    /// A dot inside an identifier is replaced, so the name is not read as schema and name.
    /// </summary>
    public bool DotReplacementEnabled { get; set; }

    public void SetSupportsParameters(bool value)
    {
      this.SupportsParameters = value;
    }

    public bool IgnoreSchema()
    {
      return this.IgnoreSchemaName;
    }

    public bool IsSchemaIgnored()
    {
      return this.IgnoreSchemaName;
    }

    public bool IgnoreSystemSchema()
    {
      return this.IgnoreSystemSchemaName;
    }

    public bool IsDefaultSchemaIgnored()
    {
      return this.UseDefaultSchemaName;
    }

    public bool IsDotReplacementEnabled()
    {
      return this.DotReplacementEnabled;
    }
  }
}
