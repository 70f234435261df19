/*
 * Facet-name keys for store types; each value except "Nullable" is the same string as a FacetNames
 * entry.
 */
namespace Devart.Common.Entity
{
  internal static class StoreFacetNames
  {
    public static readonly string StoreFixedLength = "FixedLength";
    public static readonly string StoreMaxLength = "MaxLength";
    public static readonly string StoreNullable = "Nullable";
    public static readonly string StorePrecision = "Precision";
    public static readonly string StoreScale = "Scale";
    public static readonly string StoreUnicode = "Unicode";
  }
}
