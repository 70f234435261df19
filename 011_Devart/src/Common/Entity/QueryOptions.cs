/*
 * A mutable set of query settings: several on/off switches, a three-state case-sensitivity value
 * and a set of QueryFlag bits. The constructor turns IsEnabled on and every other switch off, and
 * OptimizeNullComparisons follows IsEnabled. The four auto-properties at the end start false and
 * the constructor does not touch them.
 */
namespace Devart.Common.Entity
{
  internal class QueryOptions
  {
    private bool isReadOnly = false;
    private bool isTracking = false;
    private bool isBuffered = false;
    private bool isEnabled = false;
    private bool isStrict = false;
    /// <summary>
    /// Null means no choice was made. The constructor leaves it null, unlike the other settings.
    /// </summary>
    private bool? caseSensitive;
    private QueryFlag flags;

    public QueryOptions()
    {
      this.SetIsReadOnly(false);
      this.SetIsTracking(false);
      this.SetIsBuffered(false);
      this.SetIsStrict(false);
      this.SetFlags(QueryFlag.Default);
      this.SetIsEnabled(true);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsReadOnly()
    {
      return this.isReadOnly;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsReadOnly(bool value)
    {
      this.isReadOnly = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsTracking()
    {
      return this.isTracking;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsTracking(bool value)
    {
      this.isTracking = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsBuffered()
    {
      return this.isBuffered;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsBuffered(bool value)
    {
      this.isBuffered = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsEnabled()
    {
      return this.isEnabled;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsEnabled(bool value)
    {
      this.isEnabled = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool GetIsStrict()
    {
      return this.isStrict;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetIsStrict(bool value)
    {
      this.isStrict = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool? GetCaseSensitive()
    {
      return this.caseSensitive;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetCaseSensitive(bool? value)
    {
      this.caseSensitive = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public QueryFlag GetFlags()
    {
      return this.flags;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetFlags(QueryFlag value)
    {
      this.flags = value;
    }

    /// <summary>
    /// True only when every bit of context is present in the flags. If the flags hold bits 1 and 2,
    /// a context of 1 gives true and a context of 1 plus 4 gives false. A context with no bits set
    /// gives true for any flags.
    /// </summary>
    public bool HasFlag(QueryFlag context)
    {
      return (this.GetFlags() & context) == context;
    }
  

    /// <summary>
    /// The same test as HasFlag under another name.
    /// </summary>
    public bool IsSet(QueryFlag context)
    {
      return this.HasFlag(context);
    }

    /// <summary>
    /// Comparisons with null are rewritten to IS [NOT] NULL while the options are enabled.
    /// </summary>
    public bool OptimizeNullComparisons()
    {
      return this.GetIsEnabled();
    }

    /// <summary>
    /// LIKE is written without its ESCAPE clause.
    /// </summary>
    public bool RemoveLikeEscape { get; set; }

    /// <summary>
    /// Parameter values are written into the command text instead of being sent as parameters.
    /// </summary>
    public bool InlineParameters { get; set; }

    /// <summary>
    /// LIKE compares its operands case-insensitively.
    /// </summary>
    public bool CaseInsensitiveLike { get; set; }

    /// <summary>
    /// String equality compares its operands case-insensitively.
    /// </summary>
    public bool CaseInsensitiveComparison { get; set; }
  }
}
