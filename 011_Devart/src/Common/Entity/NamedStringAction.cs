/*
 * Describes a drop-index step by index, table and schema name. It is created through the static
 * Create factory and passed to visitors through VisitNamedString.
 */
using System;

namespace Devart.Common.Entity
{
  internal class NamedStringAction : ActionBaseWithKind, INamedAction
  {
    protected NamedStringAction()
      : base(ActionKind.DropIndex)
    {
    }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static NamedStringAction Create()
    {
      return new NamedStringAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.VisitNamedString(this);
    }

    public string IndexName { get; set; }

    public string TableName { get; set; }

    public string SchemaName { get; set; }

    /// <summary>
    /// Through INamedAction, the index name serves as the action's Name.
    /// </summary>
    string INamedAction.Name => IndexName;

    string INamedAction.TableName => TableName;

    string INamedAction.SchemaName => SchemaName;
  }
}
