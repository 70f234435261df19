/*
 * Names of EDM facets, held as static readonly strings, so they cannot serve as switch labels or
 * attribute arguments.
 */
namespace Devart.Common.Entity
{
  // Represents constants used in edm model
  internal class FacetNames
  {
    /// <summary>
    /// This string is also the annotation key that ColumnProperty.SetMaxLength uses.
    /// </summary>
    public static readonly string MaxLengthFacet = "MaxLength";
    public static readonly string FixedLengthFacet = "FixedLength";
    public static readonly string UnicodeFacet = "Unicode";
    public static readonly string PrecisionFacet = "Precision";
    public static readonly string ScaleFacet = "Scale";
    public static readonly string DefaultValueFacet = "DefaultValue";
    public static readonly string MaximumFacet = "Maximum";
    public static readonly string StoreGeneratedPatternFacet = "StoreGeneratedPattern";
  }
}
