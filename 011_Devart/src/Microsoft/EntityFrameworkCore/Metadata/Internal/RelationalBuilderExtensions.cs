/*
 * Wraps EF Core's internal builders for a model, entity type, property, key, index and
 * relationship in their matching relational annotation helpers. Each overload hands over the
 * builder and configuration source unchanged and returns a new wrapper on every call, keeping no
 * state of its own.
 */
namespace Microsoft.EntityFrameworkCore.Metadata.Internal
{
  internal static class RelationalBuilderExtensions
  {
    /// <summary>
    /// The configuration source goes to the wrapper unchanged and is what the wrapper uses when it
    /// writes annotations.
    /// </summary>
    public static RelationalModelBuilderAnnotations GetRelationalAnnotations(this InternalModelBuilder metadata, ConfigurationSource configurationSource)
    {
      return new RelationalModelBuilderAnnotations(metadata, configurationSource);
    }

    public static RelationalEntityTypeBuilderAnnotations GetRelationalAnnotations(this InternalEntityTypeBuilder metadata, ConfigurationSource configurationSource)
    {
      return new RelationalEntityTypeBuilderAnnotations(metadata, configurationSource);
    }

    public static RelationalPropertyBuilderAnnotations GetRelationalAnnotations(this InternalPropertyBuilder metadata, ConfigurationSource configurationSource)
    {
      return new RelationalPropertyBuilderAnnotations(metadata, configurationSource);
    }

    public static RelationalKeyBuilderAnnotations GetRelationalAnnotations(this InternalKeyBuilder metadata, ConfigurationSource configurationSource)
    {
      return new RelationalKeyBuilderAnnotations(metadata, configurationSource);
    }

    public static RelationalIndexBuilderAnnotations GetRelationalAnnotations(this InternalIndexBuilder metadata, ConfigurationSource configurationSource)
    {
      return new RelationalIndexBuilderAnnotations(metadata, configurationSource);
    }

    /// <summary>
    /// This is the one overload whose wrapper is not named after its builder: a relationship
    /// builder yields foreign-key annotations.
    /// </summary>
    public static RelationalForeignKeyBuilderAnnotations GetRelationalAnnotations(this InternalRelationshipBuilder metadata, ConfigurationSource configurationSource)
    {
      return new RelationalForeignKeyBuilderAnnotations(metadata, configurationSource);
    }
  }
}
