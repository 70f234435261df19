/*
 * Holds provider option name constants; apart from EntityNamespace, each value spells its
 * identifier exactly.
 */
namespace Devart.Data.DB2.Entity.Configuration
{
  internal static class ProviderOptionNames
  {
    /// <summary>
    /// Holds a dotted, namespace-style string rather than an option name like the other entries.
    /// </summary>
    internal const string EntityNamespace = "Devart.Data.DB2.Entity";
    internal const string UseNonUnicodeStrings = "UseNonUnicodeStrings";
    internal const string UseNonLobStrings = "UseNonLobStrings";
    internal const string UseDateTimeAsDate = "UseDateTimeAsDate";
    internal const string CaseInsensitiveComparison = "CaseInsensitiveComparison";
    internal const string Authorization = "Authorization";
    internal const string TableTablespace = "TableTablespace";
    internal const string IndexTablespace = "IndexTablespace";
    internal const string LongTablespace = "LongTablespace";
    /// <summary>
    /// Shares its name with the NumericIdentityBehavior enum in this namespace; inside this class,
    /// the name refers to the string.
    /// </summary>
    internal const string NumericIdentityBehavior = "NumericIdentityBehavior";
  }
}
