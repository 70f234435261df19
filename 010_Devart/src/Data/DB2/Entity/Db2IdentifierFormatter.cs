/*
 * DB2 flavor of SchemaProviderBase. It only passes Db2ProviderCapabilities to the base and
 * overrides QuoteIdentifier, and everything else comes from the base class.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2IdentifierFormatter : SchemaProviderBase
  {
    public Db2IdentifierFormatter(Db2ProviderCapabilities capabilities)
      : base(capabilities)
    {
    }

    /// <summary>
    /// Quoting is left to IdentifierQuoter.QuoteIfConfigured.
    /// </summary>
    protected override string QuoteIdentifier(string name)
    {
      return IdentifierQuoter.QuoteIfConfigured(name);
    }
  }
}
