using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
  /// <summary>
  /// An INSERT target with its column values and an optional returning expression.
  /// </summary>
  internal class InsertStatement : DmlTarget
  {
    public InsertStatement(ExpressionBinding target, List<ColumnBase> columns, DbExpression returning)
      : base(target)
    {
      // Each column must be a ColumnAssignment, or the cast throws.
      this.InsertColumns = columns.ConvertAll(column => (ColumnAssignment)column).ToList();
      this.ReturningExpression = returning;
    }

    public List<ColumnAssignment> InsertColumns { get; private set; }

    public DbExpression ReturningExpression { get; set; }

    public override ConflictResolution GetStatementKind
    {
      get { return ConflictResolution.Update; }
    }

    public override bool HasReturning
    {
      get { return this.ReturningExpression != null; }
    }
  }
}
