using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
  /// <summary>
  /// An UPDATE target with its assignments, filter and optional returning expression.
  /// </summary>
  internal class UpdateStatement : DmlTarget
  {
    public UpdateStatement(ExpressionBinding target, DbExpression where, List<ColumnBase> assignments, DbExpression returning)
      : base(target)
    {
      // Each assignment must be a ColumnAssignment, or the cast throws.
      this.Assignments = assignments.ConvertAll(column => (ColumnAssignment)column).ToList();
      this.WhereExpression = where;
      this.ReturningExpression = returning;
    }

    public DbExpression WhereExpression { get; set; }

    public List<ColumnAssignment> Assignments { get; private set; }

    public DbExpression ReturningExpression { get; set; }

    public override ConflictResolution GetStatementKind
    {
      get { return ConflictResolution.Insert2; }
    }

    public override bool HasReturning
    {
      get { return this.ReturningExpression != null; }
    }
  }
}
