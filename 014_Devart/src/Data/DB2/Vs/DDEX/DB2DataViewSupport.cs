/*
 * The Server Explorer view of a DB2 connection, read from the DB2DataViewSupport.xml resource.
 */
using Microsoft.VisualStudio.Data;

namespace Devart.Data.DB2.Vs.DDEX
{
  internal class DB2DataViewSupport : DataViewSupport
  {
    public DB2DataViewSupport()
      : base("Devart.Data.DB2.Vs.DDEX.DB2DataViewSupport.xml", typeof(DB2DataViewSupport).Assembly)
    {
    }
  }
}
