/*
 * Records what a database provider can do as fourteen boolean flags and eight maximum-length
 * limits, all freely settable. The base constructor writes the defaults first, and it runs before
 * any subclass constructor body, so a provider subclass only assigns the values that differ.
 */
namespace Devart.Common.Entity
{
  internal abstract class ProviderCapabilities
  {
    protected ProviderCapabilities()
    {
      SupportsSchemas = false;
      SupportsSequences = false;
      SupportsIdentity = false;
      SupportsUnicode = true;
      SupportsBooleanType = true;
      SupportsOutParameters = true;
      SupportsMultipleResults = false;
      SupportsSavepoints = false;
      SupportsPaging = true;
      SupportsBatch = true;
      SupportsCte = true;
      SupportsMerge = false;
      SupportsLocks = false;
      SupportsTempTables = false;
      // All eight length limits start at -1 and keep that value for any limit a subclass never
      // assigns.
      SetAllLimits(-1);
    }

    public bool SupportsSchemas { get; set; }

    public bool SupportsSequences { get; set; }

    public bool SupportsIdentity { get; set; }

    public bool SupportsUnicode { get; set; }

    public bool SupportsBooleanType { get; set; }

    public bool SupportsOutParameters { get; set; }

    public bool SupportsMultipleResults { get; set; }

    public bool SupportsSavepoints { get; set; }

    public bool SupportsPaging { get; set; }

    public bool SupportsBatch { get; set; }

    public bool SupportsCte { get; set; }

    public bool SupportsMerge { get; set; }

    public bool SupportsLocks { get; set; }

    public bool SupportsTempTables { get; set; }

    public int MaxNameLength { get; set; }

    public int MaxIdentifierLength { get; set; }

    public int MaxCommentLength { get; set; }

    public int MaxColumnNameLength { get; set; }

    public int MaxTableNameLength { get; set; }

    public int MaxParameterLength { get; set; }

    public int MaxKeyLength { get; set; }

    public int MaxSchemaLength { get; set; }

    /// <summary>
    /// Overwrites all eight limits at once, so it must be called before any individual limit is
    /// set. Db2ProviderCapabilities sets 128 this way and then lowers MaxSchemaLength to 18.
    /// </summary>
    protected void SetAllLimits(int value)
    {
      MaxNameLength = value;
      MaxIdentifierLength = value;
      MaxCommentLength = value;
      MaxColumnNameLength = value;
      MaxTableNameLength = value;
      MaxParameterLength = value;
      MaxKeyLength = value;
      MaxSchemaLength = value;
    }
  }
}
