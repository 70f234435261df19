/*
 * Stores a provider's SQL-generation switches, covering identifier quoting, where aliases may
 * appear, and support for sequences, DISTINCT, outer joins and functions, plus eight integer
 * limits on names, binary length and decimal precision and scale. The abstract base sets defaults
 * in its constructor; a derived class's constructor runs afterwards and overwrites whatever its
 * server needs, through the plain setters or SetAllNameLengths. Every member is a simple get/set
 * pair with no validation, so any value, negative ones included, is stored as given.
 */
namespace Devart.Common.Entity
{
  internal abstract class ProviderCapabilities
  {
    private bool quoteIdentifiers;
    private bool allowAliasInUpdate;
    private bool supportsSequences;
    private bool allowTableAlias;
    private bool allowAliasInWhere;
    private bool allowAliasInJoin;
    private bool allowFunctions;
    private bool supportsDistinct;
    private bool allowAliasInSelect;
    private bool allowAliasInOrderBy;
    private bool allowGroupByAlias;
    private bool supportsOuterJoin;
    private bool useOnlyAliases;
    private bool useTableValuedFunctions;
    /// <summary>
    /// Each limit is -1 until a derived constructor or a caller assigns it.
    /// </summary>
    private int maxTableNameLength;
    private int maxBinaryLength;
    private int maxNameLength;
    private int maxDecimalPrecision;
    private int maxDecimalScale;
    private int maxConstraintNameLength;
    private int maxCorrelationNameLength;
    private int maxIndexNameLength;

    /// <summary>
    /// Defaults: quoting, update aliases, sequences, functions, DISTINCT, outer joins, alias-only
    /// output and table-valued functions are off; table aliases and aliases in WHERE, JOIN, SELECT,
    /// ORDER BY and GROUP BY are on.
    /// </summary>
    protected ProviderCapabilities()
    {
      this.QuoteIdentifiers = false;
      this.AllowAliasInUpdate = false;
      this.SupportsSequences = false;
      AllowTableAlias = true;
      AllowAliasInWhere = true;
      AllowAliasInJoin = true;
      AllowFunctions = false;
      SupportsDistinct = false;
      AllowAliasInSelect = true;
      AllowAliasInOrderBy = true;
      AllowGroupByAlias = true;
      SupportsOuterJoin = false;
      UseOnlyAliases = false;
      UseTableValuedFunctions = false;
      SetAllNameLengths(-1);
    }

    #region Properties.
    public bool QuoteIdentifiers
    {
      get => quoteIdentifiers;
      set => quoteIdentifiers = value;
    }

    public bool AllowAliasInUpdate
    {
      get => allowAliasInUpdate;
      set => allowAliasInUpdate = value;
    }

    public bool SupportsSequences
    {
      get => supportsSequences;
      set => supportsSequences = value;
    }

    public bool AllowTableAlias
    {
      get => allowTableAlias;
      set => allowTableAlias = value;
    }

    public bool AllowAliasInWhere
    {
      get => allowAliasInWhere;
      set => allowAliasInWhere = value;
    }

    public bool AllowAliasInJoin
    {
      get => allowAliasInJoin;
      set => allowAliasInJoin = value;
    }

    public bool AllowFunctions
    {
      get => allowFunctions;
      set => allowFunctions = value;
    }

    public bool SupportsDistinct
    {
      get => supportsDistinct;
      set => supportsDistinct = value;
    }

    public bool AllowAliasInSelect
    {
      get => allowAliasInSelect;
      set => allowAliasInSelect = value;
    }

    public bool AllowAliasInOrderBy
    {
      get => allowAliasInOrderBy;
      set => allowAliasInOrderBy = value;
    }

    public bool AllowGroupByAlias
    {
      get => allowGroupByAlias;
      set => allowGroupByAlias = value;
    }

    public bool SupportsOuterJoin
    {
      get => supportsOuterJoin;
      set => supportsOuterJoin = value;
    }

    public bool UseOnlyAliases
    {
      get => useOnlyAliases;
      set => useOnlyAliases = value;
    }

    public bool UseTableValuedFunctions
    {
      get => useTableValuedFunctions;
      set => useTableValuedFunctions = value;
    }

    public int MaxTableNameLength
    {
      get => maxTableNameLength;
      set => maxTableNameLength = value;
    }

    public int MaxBinaryLength
    {
      get => maxBinaryLength;
      set => maxBinaryLength = value;
    }

    public int MaxNameLength
    {
      get => maxNameLength;
      set => maxNameLength = value;
    }

    public int MaxDecimalPrecision
    {
      get => maxDecimalPrecision;
      set => maxDecimalPrecision = value;
    }

    public int MaxDecimalScale
    {
      get => maxDecimalScale;
      set => maxDecimalScale = value;
    }

    public int MaxConstraintNameLength
    {
      get => maxConstraintNameLength;
      set => maxConstraintNameLength = value;
    }

    public int MaxCorrelationNameLength
    {
      get => maxCorrelationNameLength;
      set => maxCorrelationNameLength = value;
    }

    public int MaxIndexNameLength
    {
      get => maxIndexNameLength;
      set => maxIndexNameLength = value;
    }
    #endregion

    /// <summary>
    /// Assigns one value to all eight integer limits, the binary-length and decimal precision and
    /// scale limits as well as the name lengths, so 128 gives every limit 128; a caller that needs
    /// one limit to differ sets it afterwards, as the DB2 manifest does for the index-name limit.
    /// </summary>
    protected void SetAllNameLengths(int length)
    {
      MaxTableNameLength = length;
      MaxBinaryLength = length;
      MaxNameLength = length;
      MaxDecimalPrecision = length;
      MaxDecimalScale = length;
      MaxConstraintNameLength = length;
      MaxCorrelationNameLength = length;
      MaxIndexNameLength = length;
    }
  }
}
