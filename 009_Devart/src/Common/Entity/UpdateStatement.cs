/*
 * Update command tree holding the target, a WHERE filter, the assignments and an optional
 * returning expression. HasBody is true only when returning is set; CommandResult.Write then
 * builds result columns from it and, in its SELECT-only form, selects it instead of 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
  internal class UpdateCommand : ModificationCommandTree
  {
    public UpdateCommand(ExpressionBinding target, EntityExpression where, List<ModificationClause> assignments, EntityExpression returning)
      : base(target)
    {
      // Each assignment must be a PropertyAssignment, or the cast throws.
      this.Assignments = assignments.ConvertAll(column => (PropertyAssignment)column).ToList();
      this.WhereExpression = where;
      this.ReturningExpression = returning;
    }

    public EntityExpression WhereExpression { get; set; }

    public List<PropertyAssignment> Assignments { get; private set; }

    public EntityExpression ReturningExpression { get; set; }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Update; }
    }

    public override bool HasBody
    {
      get { return this.ReturningExpression != null; }
    }
  }
}
