/*
 * The server dialects that DataTypeHelper picks its catalog queries by.
 */
namespace Devart.Data.DB2.Devart.Data.Keywords
{
  internal enum SQLDialectType
  {
    /// <summary>No server type given.</summary>
    None = 0,
    /// <summary>DB2 for Linux, UNIX and Windows.</summary>
    Classic,
    /// <summary>DB2 for z/OS.</summary>
    DB2,
    /// <summary>DB2 for i (AS/400).</summary>
    AS
  }
}
