/*
 * Abstract provider object holding one string value, null until SetValue is called. Its action
 * kind passes straight through to the base constructor.
 */
namespace Devart.Common.Entity
{
  internal abstract class SettingBase : ProviderObjectBase
  {
    private string settingValue;

    protected SettingBase(ActionKind kind)
      : base(kind)
    {
    }

    public string GetValue()
    {
      return this.settingValue;
    }

    public void SetValue(string value)
    {
      this.settingValue = value;
    }
  }
}
