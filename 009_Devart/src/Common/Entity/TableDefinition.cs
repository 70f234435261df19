/*
 * Defines a table action of kind c that holds a TableDefinition2, null until assigned, and
 * dispatches itself to a visitor through the matching a overload.
 */
using System;

namespace Devart.Common.Entity
{
  internal class TableDefinition : ActionBase
  {
    private TableDefinition2 table;

    protected TableDefinition() : base(ActionKind.c) { }

    [Obsolete(DbActionFactory.ConstructorWarning)]
    public static TableDefinition Create() => new TableDefinition();

    public TableDefinition2 Table
    {
      get { return table; }
      set { table = value; }
    }

    public override void Apply(IActionVisitor visitor) { visitor.a(this); }
  }
}
