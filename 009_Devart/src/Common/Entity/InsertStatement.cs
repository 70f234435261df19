/*
 * Insert command tree holding the target, the column assignments and an optional returning
 * expression; HasBody is true only when a returning expression is set, and CommandResult.Write
 * then builds result columns and a returning clause from it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
  internal class InsertCommand : ModificationCommandTree
  {
    public InsertCommand(ExpressionBinding target, List<ModificationClause> columns, EntityExpression returning)
      : base(target)
    {
      // Each column must be a PropertyAssignment, or the cast throws.
      this.InsertColumns = columns.ConvertAll(column => (PropertyAssignment)column).ToList();
      this.ReturningExpression = returning;
    }

    public List<PropertyAssignment> InsertColumns { get; private set; }

    public EntityExpression ReturningExpression { get; set; }

    public override DbCommandTreeKind Kind
    {
      get { return DbCommandTreeKind.Insert; }
    }

    public override bool HasBody
    {
      get { return this.ReturningExpression != null; }
    }
  }
}
