/*
 * The DB2 server editions that the catalog queries tell apart, as DB2Utils.ParseServerType reads
 * them from the connection's server type.
 */
namespace Devart.Data.DB2
{
  public enum ServerKind
  {
    /// <summary>No server type given.</summary>
    Automatic = 0,
    /// <summary>DB2 for Linux, UNIX and Windows.</summary>
    LUW,
    /// <summary>DB2 for z/OS.</summary>
    zOS,
    /// <summary>DB2 for i (AS/400).</summary>
    iSeries,

    ZOS = zOS,
    ISeries = iSeries
  }
}
