/*
 * Declares LabeledAction, which derives from aj and follows the shared action pattern. Its
 * protected constructor fixes ActionKind.d, its static Create is marked Obsolete, and Accept
 * forwards to the visitor overload for its type. It adds IsEnabled, which is false by default, and
 * the INameAliases properties, which start as null.
 */
#region Using Directives

using System;
using System.Data.Common;
using Devart.Common.Entity;

#endregion

namespace Devart.Common.Entity
{
  internal class LabeledAction : aj, INameAliases
  {
    #region .ctor
    protected LabeledAction()
      : base(ActionKind.d)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static LabeledAction Create()
    {
      return new LabeledAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion

    #region Introduced properties

    public bool IsEnabled { get; set; }

    public string Label { get; set; }

    public string Alias { get; set; }

    public string Code { get; set; }
    #endregion
  }
}
