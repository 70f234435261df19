/*
 * Enumerates three expansion modes; None is zero and therefore the default.
 */
namespace Devart.Common.Entity
{
  internal enum ExpansionMode
  {
    None = 0,
    Source = 1,
    Self = 2,
  }
}
