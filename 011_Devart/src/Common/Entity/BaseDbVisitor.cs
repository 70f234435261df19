using System.Data.Common;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Every visit is a no-op, so a subclass overrides only the node types it handles.
  /// </summary>
  internal abstract class BaseDbVisitor : DbExpressionVisitor
  {
    public override void Visit(RequiredTextAction action) { }
    public override void Visit(DropSchemaCommand command) { }
    public override void Visit(bc action) { }
    public override void Visit(ThreeLabelBoolAction action) { }
    public override void Visit(RenameTableSqlOperation operation) { }
    public override void Visit(b7 action) { }
    public override void Visit(bg action) { }
    public override void Visit(bh action) { }
    public override void Visit(bz action) { }
    public override void Visit(b5 action) { }
    public override void Visit(bd action) { }
    public override void Visit(ThreeTextAction action) { }
    public override void Visit(be action) { }
    public override void Visit(ItemListAction action) { }
    public override void Visit(CreateIndexSqlOperation operation) { }
    public override void Visit(OptionListAction action) { }
    public override void Visit(bj action) { }
    public override void Visit(bk action) { }
    public override void Visit(bl action) { }
    public override void Visit(SequenceDropCommand command) { }
    public override void Visit(bm action) { }
    public override void Visit(bx action) { }
    public override void Visit(CodeActiveAction action) { }
    public override void Visit(CommentCommand command) { }
    public override void Visit(NameTableAction action) { }
    public override void Visit(AliasedNameTableAction action) { }
    public override void Visit(ValueTableAction action) { }
  }
}
