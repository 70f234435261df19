/*
 * Gives each Visit overload declared here an empty body. A visitor derived from this class
 * therefore overrides only the nodes it handles, and every other node kind listed is accepted and
 * ignored. No overload descends into child nodes, so a subclass that needs traversal must do it in
 * its own overrides.
 */
using System.Data.Common;

namespace Devart.Common.Entity
{
  internal abstract class BaseDbVisitor : DbExpressionVisitor
  {
    /// <summary>
    /// Bodies are empty rather than throwing, so a visitor that meets a node it does not override
    /// produces no output and no error for it.
    /// </summary>
    public override void Visit(RequiredTextAction action) { }
    public override void Visit(DropSchemaCommand command) { }
    public override void Visit(CreateTableCommand action) { }
    public override void Visit(ThreeLabelBoolAction action) { }
    public override void Visit(RenameTableSqlOperation operation) { }
    public override void Visit(b7 action) { }
    public override void Visit(AddColumnCommand action) { }
    public override void Visit(AlterColumnCommand action) { }
    public override void Visit(DropColumnCommand action) { }
    public override void Visit(RenameColumnCommand action) { }
    public override void Visit(AddPrimaryKeyCommand action) { }
    public override void Visit(ThreeTextAction action) { }
    public override void Visit(AddForeignKeyCommand action) { }
    public override void Visit(ItemListAction action) { }
    public override void Visit(CreateIndexSqlOperation operation) { }
    public override void Visit(OptionListAction action) { }
    public override void Visit(CreateSequenceCommand action) { }
    public override void Visit(AlterSequenceCommand action) { }
    public override void Visit(RestartSequenceCommand action) { }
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
