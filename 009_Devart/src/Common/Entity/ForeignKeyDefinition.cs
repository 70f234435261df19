/*
 * Defines a foreign-key action of kind m holding a StoreContext, null until assigned, and
 * dispatching itself to a visitor through the matching a overload.
 */
using System;

namespace Devart.Common.Entity
{
  internal class ForeignKeyDefinition : ActionBase
  {
    private StoreContext foreignKey;

    protected ForeignKeyDefinition() : base(ActionKind.m) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static ForeignKeyDefinition Create() => new ForeignKeyDefinition();

    public StoreContext ForeignKey
    {
      get { return foreignKey; }
      set { foreignKey = value; }
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
