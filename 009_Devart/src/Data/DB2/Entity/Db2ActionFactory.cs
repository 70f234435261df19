namespace Devart.Data.DB2.Entity
{
  /// <summary>
  /// Represents a factory class for creating entity SQL action instances for the DB2 database server.
  /// </summary>
  internal class Db2ActionFactory : Common.Entity.DbActionFactory
  {
    /// <summary>
    /// Only the static Instance below can create this factory, so every caller shares one object.
    /// </summary>
    private Db2ActionFactory() { }

    /// <summary>
    /// This field is not readonly, so it can be replaced after startup.
    /// </summary>
    internal static Db2ActionFactory Instance = new Db2ActionFactory();
  }
}
