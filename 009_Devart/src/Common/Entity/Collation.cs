/*
 * Defines an action tagged with kind u that dispatches itself to the visitor's matching a
 * overload.
 */
namespace Devart.Common.Entity
{
  internal class Collation : dn
  {
    protected Collation() : base(ActionKind.u) { }

    [System.Obsolete(DbActionFactory.ConstructorWarning)]
    public static Collation Create() => new Collation();

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
