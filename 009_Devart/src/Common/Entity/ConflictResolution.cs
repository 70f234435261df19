/*
 * Enumerates five conflict resolution modes numbered 0 to 4; None, being zero, is the default.
 */
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  internal enum ConflictResolution
  {
    None = 0,
    Insert2 = 1,
    Update = 2,
    Mode3 = 3,
    Mode4 = 4,
  }
}
