/*
 * Base of a settings object that names things by wrapping them in a prefix and a suffix; the
 * derived class says what the two are.
 */
namespace Devart.Common
{
  internal abstract class SettingsBase
  {
    public abstract string Prefix { get; }

    public abstract string Suffix { get; }
  }
}
