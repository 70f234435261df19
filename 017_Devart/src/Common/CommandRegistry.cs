/*
 * Records commands in their connection's weak command list, so the connection can reach its
 * commands without keeping them alive.
 */
namespace Devart.Common
{
  internal static class CommandRegistry
  {
    /// <summary>
    /// A null list (a connection without a command pool) registers nothing.
    /// </summary>
    public static void Register(WeakListenerList commands, object command)
    {
      if (commands != null && command != null)
        commands.Add(command, WeakListenerList.KindSimple);
    }
  }
}
