/*
 * Holds an alter-column-type step with a type name, column name, default value and enabled flag.
 * It is created through Create and passed to visitors through VisitTypedString.
 */
using System;

namespace Devart.Common.Entity
{
  internal class TypedStringAction : ActionBase, INamedAction
  {
    protected TypedStringAction()
      : base(ActionKind.AlterColumnType)
    {
    }

    [Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static TypedStringAction Create()
    {
      return new TypedStringAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.VisitTypedString(this);
    }

    public bool IsEnabled { get; set; }

    public string TypeName { get; set; }

    public string ColumnName { get; set; }

    public string DefaultValue { get; set; }

    /// <summary>
    /// Through INamedAction, Name, TableName and SchemaName read TypeName, ColumnName and
    /// DefaultValue respectively.
    /// </summary>
    string INamedAction.Name => TypeName;

    string INamedAction.TableName => ColumnName;

    string INamedAction.SchemaName => DefaultValue;
  }
}
