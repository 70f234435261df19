/*
 * Holds facet name strings such as MaxLength, Precision and Scale as static read-only fields, so
 * callers share one spelling of each name instead of repeating literals.
 */
namespace Devart.Common.Entity
{

    internal class FacetNames
    {
        #region Constants
        #region "Facet Names"
        public static readonly string MaxLength = "MaxLength";
        public static readonly string FixedLength = "FixedLength";
        public static readonly string Unicode = "Unicode";
        public static readonly string Precision = "Precision";
        public static readonly string Scale = "Scale";
        public static readonly string DefaultValue = "DefaultValue";
        public static readonly string Maximum = "Maximum";
        public static readonly string StoreGeneratedPattern = "StoreGeneratedPattern";
        #endregion
        #endregion
    }
}
