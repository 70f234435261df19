/*
 * Exposes the DB2Connection behind an implementing object through a read-only property.
 */
namespace Devart.Data.DB2.Entity
{
  public interface IDB2ConnectionAdapter
  {
    DB2Connection Connection { get; }
  }
}
