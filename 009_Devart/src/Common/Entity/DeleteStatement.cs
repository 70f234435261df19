namespace Devart.Common.Entity
{
  /// <summary>
  /// A DELETE target and its row filter; it never has a returning expression.
  /// </summary>
  internal class DeleteStatement : DmlTarget
  {
    public DeleteStatement(ExpressionBinding target, DbExpression where)
      : base(target)
    {
      this.WhereExpression = where;
    }

    public DbExpression WhereExpression { get; set; }

    public override ConflictResolution GetStatementKind
    {
      get { return ConflictResolution.Delete; }
    }
  }
}
