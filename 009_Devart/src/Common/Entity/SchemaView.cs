/*
 * Defines a schema-view action of kind h holding a TableDescriptor, null until set, and
 * dispatching itself to a visitor through Apply.
 */
using System;

namespace Devart.Common.Entity
{
  internal class SchemaView : al
  {
    private TableDescriptor table;

    protected SchemaView() : base(ActionKind.h) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static SchemaView Create() => new SchemaView();

    public override void Apply(IActionVisitor visitor) => visitor.a(this);

    public TableDescriptor Table
    {
      get => table;
      set => table = value;
    }
  }
}
