/*
 * Shared DB2 factory instance; it overrides nothing, so every node comes from DbActionFactory's
 * defaults.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class Db2ActionFactory : DbActionFactory
  {
    #region Constructors

    private Db2ActionFactory()
    {
    }

    #endregion

    internal static Db2ActionFactory Instance = new Db2ActionFactory();
  }
}
