/*
 * Concrete named entity with a string item list; its protected constructor leaves the static
 * Create method as the way for outside code to build one.
 */
using System;

namespace Devart.Common.Entity
{
  internal class BasicEntity : StringListEntity
  {
    protected BasicEntity()
    {
    }

    [Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
    public static BasicEntity Create()
    {
      return new BasicEntity();
    }
  }
}
