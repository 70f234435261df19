/*
 * Singleton quoting strategy, created once in the static constructor behind a private constructor,
 * that forwards each call to IdentifierQuoter: QuoteIdentifier to QuoteIfConfigured,
 * QuoteQualified to QuoteQualifiedName, QuoteIfNeeded to its namesake.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2
{
  internal class Db2QuotingStrategy : QuotingStrategy
  {
    internal static Db2QuotingStrategy Instance;

    private Db2QuotingStrategy()
    {
    }

    static Db2QuotingStrategy()
    {
      Instance = new Db2QuotingStrategy();
    }

    internal override string QuoteIdentifier(string name)
    {
      return IdentifierQuoter.QuoteIfConfigured(name);
    }

    internal override string QuoteQualified(string name)
    {
      return IdentifierQuoter.QuoteQualifiedName(name);
    }

    internal override string QuoteIfNeeded(string name)
    {
      return IdentifierQuoter.QuoteIfNeeded(name);
    }
  }
}
