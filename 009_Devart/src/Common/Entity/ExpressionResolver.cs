/*
 * Walks a DbExpression tree to find the one FunctionParameter2 node that the expression reduces
 * to, or null when none can be picked. Resolve returns the input directly when it already is a
 * FunctionParameter2. Otherwise it dispatches through Accept to a single shared ResolverVisitor.
 * Each visit method does one of three things: it returns the node itself, it recurses into one
 * chosen child, or it gives up with NotResolved. Children it follows include the operand, the left
 * side or a single list item. The walk stops at the first node that returns itself.
 * VisitExpression is the exception, because it throws instead of giving up.
 */
using System;
using System.Linq;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Finds the simple expression that a <see cref="DbExpression"/> stands for.
  /// </summary>
  internal static class ExpressionResolver
  {
    /// <summary>
    /// Returns the simple expression that the specified expression stands for.
    /// </summary>
    /// <param name="expression"><see cref="DbExpression"/> to analyze.</param>
    /// <returns>Simple expression or null.</returns>
    public static FunctionParameter2 Resolve(DbExpression expression)
    {
      // A null input resolves to null rather than throwing, so the visitor is never handed null
      // from here.
      if (expression == null)
        return null;

      // A node that already is a FunctionParameter2 is returned as is, without dispatch; for
      // example, a ConstantExpression passed in directly comes back unchanged.
      FunctionParameter2 parameter = expression as FunctionParameter2;
      if (parameter != null)
        return parameter;
      return expression.Accept<FunctionParameter2>(s_ResolverVisitor);
    }

    /// <summary>
    /// ResolverVisitor has no fields, so this one static instance serves every call to Resolve.
    /// </summary>
    private static ResolverVisitor s_ResolverVisitor = new ResolverVisitor();

    /// <summary>
    /// Represents an <see cref="ExpressionVisitor{TResultType}"/> that returns a <see cref="FunctionParameter2"/>.
    /// </summary>
    private class ResolverVisitor : ExpressionVisitor<FunctionParameter2>
    {
      public ResolverVisitor()
      {
      }

      public override FunctionParameter2 VisitBk(BinaryExpression expression)
      {
        return NotResolved;
      }

      /// <summary>
      /// Only the Left binding's expression is followed; the right side never contributes to the
      /// result.
      /// </summary>
      public override FunctionParameter2 VisitBinary(BinaryExpression2 expression)
      {
        return expression.Left.Expression.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitFunction(FunctionExpression2 expression)
      {
        // Only the first argument is followed; a call with no arguments resolves to null.
        if (expression.Arguments.Count > 0)
          return expression.Arguments[0].Accept<FunctionParameter2>(this);

        return NotResolved;
      }

      public override FunctionParameter2 VisitAw(CaseExpression expression)
      {
        // The ELSE branch is tried before any THEN branch. A branch counts only if it is directly
        // a FunctionParameter2 whose kind is not Scan, and branches are not searched recursively.
        // For CASE WHEN c THEN x ELSE y, y is returned when it qualifies, otherwise x, otherwise
        // null.
        if (expression.ElseExpression != null && !expression.ElseExpression.IsKind(ExpressionKind2.Scan) && expression.ElseExpression is FunctionParameter2)
          return (FunctionParameter2)expression.ElseExpression;

        foreach (DbExpression then in expression.ThenClauses)
        {
          if (then != null && !then.IsKind(ExpressionKind2.Scan) && then is FunctionParameter2)
            return (FunctionParameter2)then;
        }
        return NotResolved;
      }

      /// <summary>
      /// Node types that are themselves FunctionParameter2 end the walk by returning the node.
      /// These are this one, ConstantExpression, FunctionExpression, TableScanExpression,
      /// QueryParameter and PropertyExpression.
      /// </summary>
      public override FunctionParameter2 VisitO(UnaryExpression expression)
      {
        return expression;
      }

      public override FunctionParameter2 VisitCd(LogicalExpression expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitConstant(ConstantExpression expression)
      {
        return expression;
      }

      public override FunctionParameter2 VisitList(ListExpression expression)
      {
        return NotResolved;
      }

      /// <summary>
      /// Wrapper and single-operand nodes pass straight through to their operand; a NotNullNode
      /// over a ConstantExpression, for instance, resolves via VisitConstant to that constant.
      /// </summary>
      public override FunctionParameter2 VisitL(NotNullNode expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitAv(NegateNode expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitNull(NullExpression expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitAh(IsNullNode expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      /// <summary>
      /// Only the left side of the equality is followed; the right side is ignored.
      /// </summary>
      public override FunctionParameter2 VisitEquals(EqualsExpression expression)
      {
        return expression.Left.Accept<FunctionParameter2>(this);
      }

      /// <summary>
      /// Unlike the NotResolved cases, this overload throws NotSupportedException naming the node's
      /// runtime type, so reaching it aborts the whole Resolve call.
      /// </summary>
      public override FunctionParameter2 VisitExpression(DbExpression expression)
      {
        throw new NotSupportedException(String.Format("The specified expression is of an unsupported type: '{0}'.", expression.GetType().FullName));
      }

      public override FunctionParameter2 VisitEa(ScopedExpression expression)
      {
        return expression.Scope.Expression.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitFunctionCall(FunctionExpression expression)
      {
        return expression;
      }

      public override FunctionParameter2 VisitD7(SelectExpression expression)
      {
        // Resolves only when the SELECT has exactly one clause holding exactly one item, and
        // Columns are not consulted. Two clauses, or one clause with two items, give null.
        if (expression.Clauses.Count == 1)
        {
          NamedExpressionList clause = expression.Clauses[0];
          if (clause.Items.Count == 1)
            return clause.Items[0].Accept<FunctionParameter2>(this);
        }
        return NotResolved;
      }

      public override FunctionParameter2 VisitConcat(ConcatExpression expression)
      {
        return expression.Left.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitAb(CountNode expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitA1(NotExpression expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitAi(ScalarNode expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitCq(JoinExpression expression)
      {
        return NotResolved;
      }

      /// <summary>
      /// Both conditional node types follow their Condition, not their branches.
      /// </summary>
      public override FunctionParameter2 VisitBj(ConditionalExpression expression)
      {
        return expression.Condition.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitConditional(ConditionalExpression2 expression)
      {
        return expression.Condition.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitAp(SetClauseList expression)
      {
        // A SetClauseList resolves only when it has exactly one item.
        if (expression.Items.Count == 1)
          return expression.Items[0].Expression.Accept<FunctionParameter2>(this);

        return NotResolved;
      }

      public override FunctionParameter2 VisitBo(IsNullExpression expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitEd(TableScanExpression expression)
      {
        return expression;
      }

      public override FunctionParameter2 VisitDz(UnaryOperation expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitEq(AndExpression expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitAa(QueryParameter expression)
      {
        return expression;
      }

      public override FunctionParameter2 VisitAm(FieldAssignment expression)
      {
        // FieldAssignment follows its Value, whereas AssignmentExpression follows its Target's
        // expression.
        return expression.Value.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitBv(PropertyExpression expression)
      {
        return expression;
      }

      public override FunctionParameter2 VisitCw(AssignmentExpression expression)
      {
        return expression.Target.Expression.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitCl(DistinctNode expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitQ(ExistsNode expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitBt(ParenthesisNode expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitBp(TableExpression expression)
      {
        // Count() enumerates Columns through LINQ. Exactly one column is followed, and any other
        // count gives null.
        if (expression.Columns.Count() == 1)
          return expression.Columns.First().Accept<FunctionParameter2>(this);

        return NotResolved;
      }

      public override FunctionParameter2 VisitCase(CaseExpression2 expression)
      {
        // CaseExpression2 follows its Operand's expression, unlike CaseExpression, which inspects
        // its ELSE and THEN branches.
        return expression.Operand.Expression.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitA7(FunctionCall expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitE9(ExistsCheck expression)
      {
        return expression.Operand.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitDa(SubqueryExpression expression)
      {
        return expression.Left.Accept<FunctionParameter2>(this);
      }

      public override FunctionParameter2 VisitDh(ParameterReference expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitCv(StringLiteralExpression expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitDk(ExpressionList expression)
      {
        return NotResolved;
      }

      public override FunctionParameter2 VisitBq(PairExpression expression)
      {
        // PairExpression resolves through its Scan child.
        return expression.Scan.Accept<FunctionParameter2>(this);
      }

      /// <summary>
      /// Returns null. This named property marks each place where the visitor gives up, and Resolve
      /// passes that null on to its caller.
      /// </summary>
      private FunctionParameter2 NotResolved
      {
        get { return null; }
      }
    }
  }
}
