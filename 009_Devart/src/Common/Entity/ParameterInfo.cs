/*
 * Sealed action of kind x holding a string value and an enabled flag that defaults to false,
 * created with its public constructor and dispatched through Apply.
 */
namespace Devart.Common.Entity
{
  internal sealed class ParameterInfo : ActionBase
  {
    private string value;
    private bool isEnabled;

    public ParameterInfo() : base(ActionKind.x) { }

    public string Value
    {
      get => value;
      set => this.value = value;
    }

    public bool IsEnabled
    {
      get => isEnabled;
      set => isEnabled = value;
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
