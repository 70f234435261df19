/*
 * A CASE-kind node with a single condition, a then-branch and an else-branch, plus a nesting flag
 * and an ExpansionMode. All five values are stored in plain fields that pairs of overloaded
 * methods read and write: the call with no argument reads, and the call with one argument writes.
 * Because nothing else changes them, a rewriter or builder can replace a branch in place after
 * construction.
 */
namespace Devart.Common.Entity
{
	internal class ConditionalExpression : DbExpression
	{
		private DbExpression conditionExpression;
		private DbExpression thenExpression;
		private DbExpression elseExpression;
		private bool isNested;
		private ExpansionMode kind;
		private ConditionalExpression(DbExpression condition, DbExpression then, DbExpression otherwise, ExpansionMode kind, bool isNested) : base(ExpressionKind2.Case)
		{
			Condition(condition);
			Then(then);
			Else(otherwise);
			IsNested(isNested);
			Kind(kind);
		}
		/// <summary>
		/// The only public way to construct this node. It always starts with ExpansionMode.a and
		/// IsNested false. Callers that need other values change them afterwards through
		/// Kind(value) and IsNested(value).
		/// </summary>
		public static ConditionalExpression Create(DbExpression condition, DbExpression then, DbExpression otherwise)
		{
			return new ConditionalExpression(condition, then, otherwise, ExpansionMode.a, false);
		}
		public DbExpression Condition()
		{
			return this.conditionExpression;
		}
		public void Condition(DbExpression value)
		{
			this.conditionExpression = value;
		}
		public DbExpression Then()
		{
			return this.thenExpression;
		}
		public void Then(DbExpression value)
		{
			this.thenExpression = value;
		}
		public DbExpression Else()
		{
			return this.elseExpression;
		}
		public void Else(DbExpression value)
		{
			this.elseExpression = value;
		}
		public bool IsNested()
		{
			return this.isNested;
		}
		public void IsNested(bool value)
		{
			this.isNested = value;
		}
		public ExpansionMode Kind()
		{
			return this.kind;
		}
		public void Kind(ExpansionMode value)
		{
			this.kind = value;
		}
		/// <summary>
		/// ExpressionWalker visits Condition, then Then, then Else, each without a null test. All
		/// three branches therefore need to be set before a walk.
		/// </summary>
		public override void Visit(ExpressionVisitor2 visitor)
		{
			visitor.VisitConditionalExpression(this);
		}
		public override TResultType Accept<TResultType>(ExpressionVisitor<TResultType> visitor)
		{
			return visitor.VisitBj(this);
		}
		public override DbExpression Transform(ExpressionRewriter rewriter)
		{
			return rewriter.a(this);
		}
	}
}
