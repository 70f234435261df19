/*
 * Defines the typed visitor that expression nodes dispatch to: each node's Accept calls the one
 * method here that takes its own type and returns whatever the visitor computes for it. All 45
 * methods from VisitBk to VisitBq are abstract, so a concrete visitor must implement every one of
 * them. VisitUnsupported is the only visit method with a body, and it throws NotSupportedException
 * unless a subclass overrides it. TRes is chosen by the caller of Accept, so one node tree can be
 * walked by several visitors that each produce a different result type.
 */
using System;

namespace Devart.Common.Entity
{
  internal abstract class ExpressionVisitor<TRes>
  {
    public abstract TRes VisitBk(BinaryExpression expression);
    /// <summary>
    /// Reached from BinaryExpression2.Accept.
    /// </summary>
    public abstract TRes VisitBinary(BinaryExpression2 expression);
    /// <summary>
    /// Reached from FunctionExpression2.Accept.
    /// </summary>
    public abstract TRes VisitFunction(FunctionExpression2 expression);
    public abstract TRes VisitAw(CaseExpression expression);
    public abstract TRes VisitO(UnaryExpression expression);
    public abstract TRes VisitCd(LogicalExpression expression);
    public abstract TRes VisitConstant(ConstantExpression expression);
    /// <summary>
    /// Reached from ListExpression.Accept.
    /// </summary>
    public abstract TRes VisitList(ListExpression expression);
    public abstract TRes VisitL(NotNullNode expression);
    public abstract TRes VisitAv(NegateNode expression);
    /// <summary>
    /// Reached from NullExpression.Accept.
    /// </summary>
    public abstract TRes VisitNull(NullExpression expression);
    public abstract TRes VisitAh(IsNullNode expression);
    /// <summary>
    /// Reached from EqualsExpression.Accept, whose node kind is Except rather than an equality
    /// kind.
    /// </summary>
    public abstract TRes VisitEquals(EqualsExpression expression);
    public abstract TRes VisitExpression(DbExpression expression);
    public abstract TRes VisitEa(ScopedExpression expression);
    public abstract TRes VisitFunctionCall(FunctionExpression expression);
    public abstract TRes VisitD7(SelectExpression expression);
    /// <summary>
    /// Reached from ConcatExpression.Accept.
    /// </summary>
    public abstract TRes VisitConcat(ConcatExpression expression);
    public abstract TRes VisitAb(CountNode expression);
    public abstract TRes VisitA1(NotExpression expression);
    public abstract TRes VisitAi(ScalarNode expression);
    public abstract TRes VisitCq(JoinExpression expression);
    public abstract TRes VisitBj(ConditionalExpression expression);
    /// <summary>
    /// Reached from ConditionalExpression2.Accept.
    /// </summary>
    public abstract TRes VisitConditional(ConditionalExpression2 expression);
    public abstract TRes VisitAp(SetClauseList expression);
    public abstract TRes VisitBo(IsNullExpression expression);
    public abstract TRes VisitEd(TableScanExpression expression);
    public abstract TRes VisitDz(UnaryOperation expression);
    public abstract TRes VisitEq(AndExpression expression);
    public abstract TRes VisitAa(QueryParameter expression);
    public abstract TRes VisitAm(FieldAssignment expression);
    public abstract TRes VisitBv(PropertyExpression expression);
    public abstract TRes VisitCw(AssignmentExpression expression);
    public abstract TRes VisitCl(DistinctNode expression);
    public abstract TRes VisitQ(ExistsNode expression);
    public abstract TRes VisitBt(ParenthesisNode expression);
    public abstract TRes VisitBp(TableExpression expression);
    /// <summary>
    /// Reached from CaseExpression2.Accept.
    /// </summary>
    public abstract TRes VisitCase(CaseExpression2 expression);
    public abstract TRes VisitA7(FunctionCall expression);
    public abstract TRes VisitE9(ExistsCheck expression);
    public abstract TRes VisitDa(SubqueryExpression expression);
    public abstract TRes VisitDh(ParameterReference expression);
    public abstract TRes VisitCv(StringLiteralExpression expression);
    public abstract TRes VisitDk(ExpressionList expression);
    public abstract TRes VisitBq(PairExpression expression);
    /// <summary>
    /// Virtual rather than abstract, so subclasses need not handle ExtensionExpression; a visitor
    /// that reaches one without overriding this gets NotSupportedException.
    /// </summary>
    public virtual TRes VisitUnsupported(ExtensionExpression expression)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Validates a visited argument. The default implementation does nothing.
    /// </summary>
    /// <param name="value">The visited value.</param>
    /// <param name="argumentName">The argument name.</param>
    protected void ValidateArgument(object value, string argumentName)
    {
    }
  }
}
