/*
 * Defines an action of kind r with no state of its own that dispatches itself to a visitor's a
 * overload.
 */
using System;

namespace Devart.Common.Entity
{
  internal class FunctionParameter : dn
  {
    protected FunctionParameter() : base(ActionKind.r) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static FunctionParameter Create() => new FunctionParameter();

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
