/*
 * The DataLink component that the provider's add-in places on the toolbox (with its own toolbox
 * item); it carries no behaviour of its own in this build.
 */
using System.ComponentModel;

namespace Devart.Data
{
  public class DataLink : Component
  {
  }
}
