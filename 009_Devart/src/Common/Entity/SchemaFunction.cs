/*
 * Defines a schema-function action of kind g, with no state of its own, dispatched to a visitor
 * through Apply.
 */
using System;

namespace Devart.Common.Entity
{
  internal class SchemaFunction : al
  {
    protected SchemaFunction() : base(ActionKind.g) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static SchemaFunction Create() => new SchemaFunction();

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
