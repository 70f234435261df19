/*
 * Defines a view action of kind v holding an aq source, null until set, and dispatching itself to
 * a visitor through Apply.
 */
using System;

namespace Devart.Common.Entity
{
  internal class ViewDefinition : ActionBase
  {
    private aq source;

    protected ViewDefinition() : base(ActionKind.v) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static ViewDefinition Create() => new ViewDefinition();

    public aq Source
    {
      get => source;
      set => source = value;
    }

    public override void Apply(IActionVisitor visitor) => visitor.a(this);
  }
}
