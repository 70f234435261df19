/*
 * Declares action classes that share one pattern. A protected constructor hands a fixed ActionKind
 * to the base class, and a static Create is the way for outside code to get an instance. Accept
 * sends the instance to the visitor overload for its own type. Create carries the Obsolete
 * attribute, which raises a compiler warning at call sites but does not stop the call. The classes
 * differ in base type and in the plain auto-properties they add. Several of them implement
 * INameAliases through Label, Alias and Code. None of the properties check their input, and the
 * reference-typed ones start as null.
 */
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  internal class NamedAction : DbValueActionBase
  {
    #region .ctor
    /// <summary>
    /// Protected, so subclasses can chain to it while other code goes through Create. The
    /// ActionKind value is fixed per class and no caller can change it.
    /// </summary>
    protected NamedAction()
      : base(ActionKind.j)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static NamedAction Create()
    {
      return new NamedAction();
    }

    public string Name { get; set; }

    /// <summary>
    /// Overload resolution for visitor.a happens at compile time on the static type of this, so
    /// this call reaches the NamedAction overload. A subclass that did not override Accept would
    /// still reach this overload.
    /// </summary>
    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }

  internal class ResetAction : DbValueActionBase
  {
    #region .ctor
    protected ResetAction()
      : base(ActionKind.e)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static ResetAction Create()
    {
      return new ResetAction();
    }
    #endregion

    #region property Overriden methods

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }

  /// <summary>
  /// Unlike NamedAction, ResetAction and TitledAction, this class derives from DbActionBase rather
  /// than DbValueActionBase.
  /// </summary>
  internal class AliasedAction : DbActionBase, INameAliases
  {
    #region .ctor
    protected AliasedAction()
      : base(ActionKind.l)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static AliasedAction Create()
    {
      return new AliasedAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion

    #region Introduced properties

    public string Label { get; set; }

    public string Alias { get; set; }

    public string Code { get; set; }
    #endregion
  }

  internal class TitledAction : DbValueActionBase
  {
    #region .ctor
    protected TitledAction()
      : base(ActionKind.f)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static TitledAction Create()
    {
      return new TitledAction();
    }

    public string Title { get; set; }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }

  internal class ListedAction : DbActionBase, INameAliases
  {
    #region .ctor
    protected ListedAction()
      : base(ActionKind.n)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static ListedAction Create()
    {
      return new ListedAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion

    #region Introduced properties

    /// <summary>
    /// Items has no initializer, so it is null until a caller assigns a list; check it or set it
    /// before adding to it.
    /// </summary>
    public System.Collections.Generic.List<string> Items { get; set; }

    public string Label { get; set; }

    public string Alias { get; set; }

    public string Code { get; set; }
    #endregion
  }

  /// <summary>
  /// Derives from aj; IsActive defaults to false until it is set.
  /// </summary>
  internal class ConditionalAction : aj
  {
    #region .ctor
    protected ConditionalAction()
      : base(ActionKind.s)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static ConditionalAction Create()
    {
      return new ConditionalAction();
    }

    public bool IsActive { get; set; }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }

  internal class DescribedAction : DbValueActionBase
  {
    #region .ctor
    protected DescribedAction()
      : base(ActionKind.q)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static DescribedAction Create()
    {
      return new DescribedAction();
    }

    public string Description { get; set; }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }

  /// <summary>
  /// Adds no properties, so its only traits are the kind passed to the base and the visitor
  /// overload it reaches.
  /// </summary>
  internal class NullAction : DbActionBase
  {
    #region .ctor
    protected NullAction()
      : base(ActionKind.i)
    {
    }
    #endregion

    #region Overriden and introduced methods
    [System.Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
    public static NullAction Create()
    {
      return new NullAction();
    }

    public override void Accept(IActionVisitor visitor)
    {
      visitor.a(this);
    }
    #endregion
  }
}
