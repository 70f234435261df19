/*
 * Delete command tree: the inherited target binding plus a WHERE filter, reporting its kind as
 * Delete.
 */
namespace Devart.Common.Entity
{
  internal class DbModificationCommand : ModificationCommandTree
  {
    public DbModificationCommand(ExpressionBinding target, EntityExpression where)
      : base(target)
    {
      this.WhereExpression = where;
    }

    public EntityExpression WhereExpression { get; set; }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Delete; }
    }
  }
}
