/*
 * Formats the parts of DB2 object identifiers, quoting a part only when DB2 needs it.
 */
using System;
using System.Globalization;
using Microsoft.VisualStudio.Data;

namespace Devart.Data.DB2.Vs.DDEX
{
  internal class DB2DataObjectIdentifierConverter : DataObjectIdentifierConverter
  {
    private readonly DataConnection connection;

    public DB2DataObjectIdentifierConverter(DataConnection connection)
    {
      this.connection = connection;
    }

    protected override string FormatPart(string typeName, object identifierPart, bool withQuotes)
    {
      string part = Convert.ToString(identifierPart, CultureInfo.InvariantCulture);
      return withQuotes ? DB2Utils.QuoteIfNeed(part) : part;
    }
  }
}
