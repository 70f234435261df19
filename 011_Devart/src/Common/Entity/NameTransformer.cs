/*
 * Abstract provider naming contract: format names, quote identifiers; aliases format as names
 * unless overridden.
 */
namespace Devart.Common.Entity
{
  internal abstract class NameTransformer
  {
    internal abstract string FormatName(string name);

    internal abstract string QuoteIdentifier(string name);

    internal virtual string FormatAlias(string name)
    {
      return FormatName(name);
    }

    protected NameTransformer()
    {
    }
  }
}
