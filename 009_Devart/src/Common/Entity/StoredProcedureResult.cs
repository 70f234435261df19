/*
 * Defines an action of kind t with no state of its own that dispatches itself to a visitor's
 * matching a overload.
 */
namespace Devart.Common.Entity
{
  internal class StoredProcedureResult : dn
  {
    protected StoredProcedureResult() : base(ActionKind.t) { }

    [System.Obsolete(DbActionFactory.ConstructorWarning)]
    public static StoredProcedureResult Create() => new StoredProcedureResult();

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
