/*
 * Holds provider naming and type-mapping switches, all off by default, a nullable override left
 * unset, and a ColumnFlags set that starts as NullableUnique.
 */
namespace Devart.Common.Entity
{
    internal class ProviderOptions
    {
        public ProviderOptions()
        {
            UseLegacyNaming = false;
            RemoveSchemaFromDefaultConstraintName = false;
            AddTableNameInDefaultIndexName = false;
            UseDateTimeAsDate = false;
            Features = ColumnFlags.NullableUnique;
            TruncateLongDefaultNames = false;
        }

        public bool UseLegacyNaming { get; set; }

        public bool RemoveSchemaFromDefaultConstraintName { get; set; }

        public bool AddTableNameInDefaultIndexName { get; set; }

        public bool TruncateLongDefaultNames { get; set; }

        public bool UseDateTimeAsDate { get; set; }

        public bool? OptionalOverride { get; set; }

        public ColumnFlags Features { get; set; }

        /// <summary>
        /// True only when every bit in flags is set in Features; passing no bits returns true, and
        /// a mix with one missing bit returns false.
        /// </summary>
        public bool HasFeature(ColumnFlags flags)
        {
            return (Features & flags) == flags;
        }
    }
}
