/*
 * Marks the object that a connection uses as its provider back end; a command asks its connection
 * for it through GetSessionHandle.
 */
namespace Devart.Common
{
  /// <summary>
  /// The provider back end of a connection.
  /// </summary>
  public interface IProvider
  {
  }
}
