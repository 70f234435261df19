/*
 * A single shared settings object whose Prefix and Suffix are both empty. The private constructor
 * keeps Instance as the only copy.
 */
namespace Devart.Common
{
  internal class DefaultSettings : SettingsBase
  {
    public static DefaultSettings Instance = new DefaultSettings();

    private DefaultSettings()
    {
    }

    public override string Prefix => "";

    public override string Suffix => "";
  }
}
