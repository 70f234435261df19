/*
 * The key comparers of the DB2 lexer tables: symbols are matched exactly, keywords without regard
 * to case.
 */
using System;
using System.Collections;

namespace Devart.Common.Devart.Data.DB2188717
{
  internal static class KeywordComparers
  {
    /// <summary>
    /// Comparer of the symbol and quote table.
    /// </summary>
    public static readonly IEqualityComparer SymbolComparer = StringComparer.Ordinal;

    /// <summary>
    /// Comparer of the keyword table.
    /// </summary>
    public static readonly IEqualityComparer KeywordComparer = StringComparer.OrdinalIgnoreCase;
  }
}
