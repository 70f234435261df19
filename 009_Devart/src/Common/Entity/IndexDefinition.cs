/*
 * Defines an index action of kind k that holds a d1 value, null until set, and dispatches itself
 * to a visitor through Apply.
 */
using System;

namespace Devart.Common.Entity
{
  internal class IndexDefinition : ActionBase
  {
    private d1 index;

    protected IndexDefinition() : base(ActionKind.k) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static IndexDefinition Create() => new IndexDefinition();

    public d1 Index
    {
      get => index;
      set => index = value;
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
