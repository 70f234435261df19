/*
 * Single shared DB2 naming instance that forwards to Db2NameHelper; aliases go through
 * QualifyName, so a one-dot alias is split and each part formatted.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2
{
  internal class Db2SqlNaming : NameTransformer
  {
    internal static Db2SqlNaming Instance;

    private Db2SqlNaming()
    {
    }

    static Db2SqlNaming()
    {
      Instance = new Db2SqlNaming();
    }

    internal override string FormatName(string name)
    {
      return Db2NameHelper.FormatIdentifier(name);
    }

    internal override string FormatAlias(string name)
    {
      return Db2NameHelper.QualifyName(name);
    }

    internal override string QuoteIdentifier(string name)
    {
      return Db2NameHelper.QuoteIdentifier(name);
    }
  }
}
