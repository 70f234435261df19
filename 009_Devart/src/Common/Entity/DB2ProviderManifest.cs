/*
 * Declares four more action classes on the same pattern as the other action types. Each has a
 * protected constructor with a fixed ActionKind, a static Create marked Obsolete, and an Accept
 * that forwards to the visitor overload for its concrete type. ToggleAction derives from
 * FlagActionBase and carries a visibility flag and a caption. ClearAction and CommitAction derive
 * from aj and add nothing. FlaggedListAction combines an enabled flag, an item list and the
 * INameAliases properties.
 */
using Devart.Common.Entity;
using Devart.Data.DB2.Entity.Configuration;

namespace Devart.Common.Entity
{
  internal class ToggleAction : FlagActionBase
  {
    #region .ctor
    protected ToggleAction()
      : base(ActionKind.a)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static ToggleAction Create()
    {
      return new ToggleAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion

    #region Introduced properties

    /// <summary>
    /// IsVisible defaults to false and Caption to null, so a freshly created instance reports
    /// IsVisible as false.
    /// </summary>
    public bool IsVisible { get; set; }

    public string Caption { get; set; }

    #endregion
  }

  /// <summary>
  /// Has the same shape as CommitAction; the two differ only in the ActionKind member passed to the
  /// base, b here and w there.
  /// </summary>
  internal class ClearAction : aj
  {
    #region .ctor
    protected ClearAction()
      : base(ActionKind.b)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static ClearAction Create()
    {
      return new ClearAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }

  internal class FlaggedListAction : DbActionBase, INameAliases
  {
    #region .ctor
    protected FlaggedListAction()
      : base(ActionKind.p)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static FlaggedListAction Create()
    {
      return new FlaggedListAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion

    #region Introduced properties

    public bool IsEnabled { get; set; }

    /// <summary>
    /// Items starts as null, as it does in ListedAction, so assign a list before adding to it.
    /// </summary>
    public System.Collections.Generic.List<string> Items { get; set; }

    public string Label { get; set; }

    public string Alias { get; set; }

    public string Code { get; set; }
    #endregion
  }

  internal class CommitAction : aj
  {
    #region .ctor
    protected CommitAction()
      : base(ActionKind.w)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static CommitAction Create()
    {
      return new CommitAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }
}
