/*
 * Sealed action of kind y holding a synonym name, built directly with new and dispatched through
 * Apply.
 */
namespace Devart.Common.Entity
{
  internal sealed class SynonymInfo : ActionBase
  {
    private string name;

    public SynonymInfo() : base(ActionKind.y) { }

    public string Name
    {
      get => name;
      set => name = value;
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
