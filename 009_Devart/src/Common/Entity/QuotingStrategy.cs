/*
 * Abstract base for identifier quoting; QuoteQualified falls back to QuoteIdentifier unless a
 * subclass overrides it for dotted names.
 */
namespace Devart.Common.Entity
{
  internal abstract class QuotingStrategy
  {
    internal abstract string QuoteIdentifier(string name);

    internal abstract string QuoteIfNeeded(string name);

    internal virtual string QuoteQualified(string name)
    {
      return this.QuoteIdentifier(name);
    }

    protected QuotingStrategy()
    {
    }
  }
}
