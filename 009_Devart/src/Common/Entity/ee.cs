/*
 * Defines the visitor base and a default depth-first walker for DbExpression trees.
 * ExpressionVisitor2 declares one callback per node type. Each node's Visit calls the callback for
 * its own type, so VisitNode reaches the right handler without type tests. ExpressionWalker
 * implements the abstract callbacks by visiting child nodes in a fixed order, doing nothing for
 * leaves, and calling empty hooks that subclasses can override. Most nodes that carry an
 * ExpressionBinding are walked as binding expression, then dependent children, then
 * VisitBindingTarget, so overrides can treat this as entering and leaving a scope.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Devart.Common.Entity
{
    #region EE

    /// <summary>
    /// Every node type has an abstract callback here, so a subclass must handle each type. The
    /// exception is extension nodes, whose callback already has a body.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Too long too read in one screen")]
    abstract class ExpressionVisitor2
    {
        protected void CheckNotNull(object value, string name)
        {
        }

        public abstract void VisitBinaryExpression(BinaryExpression expression);

        public abstract void VisitLambdaExpression(BinaryExpression2 expression);

        public abstract void VisitCollectionExpression(FunctionExpression2 expression);

        public abstract void VisitCaseExpression(CaseExpression expression);

        public abstract void VisitNegateExpression(UnaryExpression expression);

        public abstract void VisitArithmeticExpression(LogicalExpression expression);

        public abstract void VisitConstantExpression(ConstantExpression expression);

        public abstract void VisitBindingListExpression(ListExpression expression);

        public abstract void VisitCastExpression(NotNullNode expression);

        public abstract void VisitLengthExpression(NegateNode expression);

        public abstract void VisitTrimExpression(NullExpression expression);

        public abstract void VisitUpperExpression(IsNullNode expression);

        public abstract void VisitComparisonExpression(EqualsExpression expression);

        public abstract void VisitExpression(DbExpression expression);

        public abstract void VisitJoinExpression(ScopedExpression expression);

        public abstract void VisitFunctionExpression(FunctionExpression expression);

        public abstract void VisitSelectExpression(SelectExpression expression);

        public abstract void VisitOrExpression(ConcatExpression expression);

        public abstract void VisitAbsExpression(CountNode expression);

        public abstract void VisitNotExpression(NotExpression expression);

        public abstract void VisitReverseExpression(ScalarNode expression);

        public abstract void VisitInsertExpression(JoinExpression expression);

        public abstract void VisitConditionalExpression(ConditionalExpression expression);

        public abstract void VisitReturningClause(ConditionalExpression2 expression);

        public abstract void VisitSetClauseList(SetClauseList expression);

        public abstract void VisitIsNullExpression(IsNullExpression expression);

        public abstract void VisitTableScanExpression(TableScanExpression expression);

        public abstract void VisitExistsExpression(UnaryOperation expression);

        public abstract void VisitLikeExpression(AndExpression expression);

        public abstract void VisitConstantNullExpression(QueryParameter expression);

        public abstract void VisitApplyExpression(FieldAssignment expression);

        public abstract void VisitColumnExpression(PropertyExpression expression);

        public abstract void VisitUpdateExpression(AssignmentExpression expression);

        public abstract void VisitNegationExpression(DistinctNode expression);

        public abstract void VisitQueryExpression(ExistsNode expression);

        public abstract void VisitDerivedTableExpression(ParenthesisNode expression);

        public abstract void VisitTableExpression(TableExpression expression);

        public abstract void VisitSetOperationExpression(CaseExpression2 expression);

        public abstract void VisitExpressionSequence(FunctionCall expression);

        public abstract void VisitDistinctExpression(ExistsCheck expression);

        public abstract void VisitModuloExpression(SubqueryExpression expression);

        public abstract void VisitVariableReference(ParameterReference expression);

        /// <summary>
        /// By default, extension nodes are rejected with NotSupportedException. ExpressionWalker
        /// does not override this, so walking one throws.
        /// </summary>
        public virtual void VisitExtensionExpression(ExtensionExpression expression)
        {
            throw new NotSupportedException();
        }

        public abstract void VisitStringLiteralExpression(StringLiteralExpression expression);

        public abstract void VisitFunctionCallExpression(ExpressionList expression);

        public abstract void VisitPairExpression(PairExpression expression);
    }

    /// <summary>
    /// Visits the whole tree and keeps no state between calls. A subclass overrides only the
    /// callbacks or hooks it cares about, and everything else keeps descending. The walk is
    /// recursive, so its depth follows the depth of the tree.
    /// </summary>
    abstract class ExpressionWalker : ExpressionVisitor2
    {
        protected ExpressionWalker()
        {
        }

        #region Collections


        /// <summary>
        /// Visits each expression in index order.
        /// </summary>
        public void VisitAggregates(System.Collections.Generic.IList<DbExpression> expressionList)
        {
            this.CheckNotNull(expressionList, "expressionList");

            for (int i = 0; i < expressionList.Count; i++)
            {
                this.VisitNode(expressionList[i]);
            }
        }

        /// <summary>
        /// Handles each binding completely before the next one. For bindings x and y the order is x
        /// expression, x target, y expression, y target. VisitBindingListExpression instead visits
        /// both expressions before either target.
        /// </summary>
        public void VisitAggregates(System.Collections.Generic.IList<ExpressionBinding> expressionBindingList)
        {
            this.CheckNotNull(expressionBindingList, "expressionBindingList");

            for (int i = 0; i < expressionBindingList.Count; i++)
            {
                ExpressionBinding dbExpressionBinding = expressionBindingList[i];
                this.VisitBinding(dbExpressionBinding);
                this.VisitBindingTarget(dbExpressionBinding);
            }
        }

        /// <summary>
        /// Virtual so a subclass can change how a group of named lists is visited. By default each
        /// group goes to VisitAggregate in order.
        /// </summary>
        public virtual void VisitAggregates(System.Collections.Generic.IList<NamedExpressionList> aggregates)
        {
            this.CheckNotNull(aggregates, "aggregates");

            for (int i = 0; i < aggregates.Count; i++)
            {
                this.VisitAggregate(aggregates[i]);
            }
        }

        #endregion


        #region Subexpressions

        /// <summary>
        /// The single dispatch point: the node chooses the matching callback through its own Visit
        /// method. Every child visit in this class goes through here.
        /// </summary>
        public void VisitNode(DbExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            expression.Visit(this);
        }

        /// <summary>
        /// Visits the source expression of the select's JoinDescriptor before the columns, so the
        /// source is seen first.
        /// </summary>
        protected virtual void VisitModifierOperand(JoinDescriptor binding)
        {
            this.CheckNotNull(binding, "binding");
            this.VisitNode(binding.Source());
        }

        /// <summary>
        /// Empty hooks called after the columns and after the clauses of a select. Override them to
        /// act at those points.
        /// </summary>
        protected virtual void VisitModifier(JoinDescriptor binding)
        {
        }

        protected virtual void VisitModifierNode(JoinDescriptor binding)
        {
        }

        #endregion


        #region Override handlers

        public override void VisitBinaryExpression(BinaryExpression expression)
        {
            this.VisitBinaryBase(expression);
        }

        /// <summary>
        /// Enters the Left binding, visits Right's expression only when Right is not null, then
        /// leaves Left. The order is the same whether or not Right is present.
        /// </summary>
        public override void VisitLambdaExpression(BinaryExpression2 expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitBinding(expression.Left());

            if (expression.Right() != null)
            {
                this.VisitNode(expression.Right().Expression);
            }

            this.VisitBindingTarget(expression.Left());
        }

        public override void VisitCollectionExpression(FunctionExpression2 expression)
        {
            this.VisitCollectionNode(expression);
        }

        /// <summary>
        /// All when-clauses are visited before any then-clause, so clause pairs are not
        /// interleaved. The else-expression comes last and must not be null, because VisitNode
        /// calls Visit on it.
        /// </summary>
        public override void VisitCaseExpression(CaseExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitAggregates(expression.WhenClauses());
            this.VisitAggregates(expression.ThenClauses());
            this.VisitNode(expression.ElseExpression());
        }

        public override void VisitNegateExpression(UnaryExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Operand());
        }

        public override void VisitArithmeticExpression(LogicalExpression expression)
        {
            this.VisitBinaryBase(expression);
        }

        /// <summary>
        /// Constants have no children. This and the other leaf callbacks below do no work beyond
        /// the argument check.
        /// </summary>
        public override void VisitConstantExpression(ConstantExpression expression)
        {
            this.CheckNotNull(expression, "expression");
        }

        /// <summary>
        /// Uses two passes: every binding expression first, then every target. Targets are left
        /// only after all items are visited.
        /// </summary>
        public override void VisitBindingListExpression(ListExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            
            foreach (ExpressionBinding dbExpressionBinding in expression.Items())
            {
                this.VisitBinding(dbExpressionBinding);
            }
            
            foreach (ExpressionBinding dbExpressionBinding in expression.Items())
            {
                this.VisitBindingTarget(dbExpressionBinding);
            }
        }

        public override void VisitCastExpression(NotNullNode expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitLengthExpression(NegateNode expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitTrimExpression(NullExpression expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitUpperExpression(IsNullNode expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitComparisonExpression(EqualsExpression expression)
        {
            this.VisitBinaryBase(expression);
        }

        /// <summary>
        /// The fallback for a node whose type has no dedicated callback. It throws
        /// NotSupportedException naming the node's full type name.
        /// </summary>
        public override void VisitExpression(DbExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: {0}.", expression.GetType().FullName));
        }

        /// <summary>
        /// The body is visited between entering and leaving the scope binding, so a subclass
        /// tracking scopes sees the body with the binding active.
        /// </summary>
        public override void VisitJoinExpression(ScopedExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitBinding(expression.Scope());
            this.VisitNode(expression.Body());
            this.VisitBindingTarget(expression.Scope());
        }

        public override void VisitFunctionExpression(FunctionExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitAggregates(expression.Items());
        }

        /// <summary>
        /// Order: source, columns, the VisitModifier hook, clauses, the VisitModifierNode hook.
        /// Columns are therefore seen after the source they reference, and clauses after the
        /// columns.
        /// </summary>
        public override void VisitSelectExpression(SelectExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitModifierOperand(expression.Source());
            this.VisitAggregates(expression.Columns());
            this.VisitModifier(expression.Source());
            this.VisitAggregates(expression.Clauses());
            this.VisitModifierNode(expression.Source());
        }

        public override void VisitOrExpression(ConcatExpression expression)
        {
            this.VisitBinaryBase(expression);
        }

        public override void VisitAbsExpression(CountNode expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitNotExpression(NotExpression expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitReverseExpression(ScalarNode expression)
        {
            this.VisitUnaryBase(expression);
        }

        /// <summary>
        /// Both bindings are entered before the condition and left after it, so the condition is
        /// visited with both sides in scope.
        /// </summary>
        public override void VisitInsertExpression(JoinExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitBinding(expression.Left());
            this.VisitBinding(expression.Right());
            this.VisitNode(expression.Condition());
            this.VisitBindingTarget(expression.Left());
            this.VisitBindingTarget(expression.Right());
        }

        /// <summary>
        /// Visits condition, then the then-branch, then the else-branch.
        /// </summary>
        public override void VisitConditionalExpression(ConditionalExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Condition());
            this.VisitNode(expression.Then());
            this.VisitNode(expression.Else());
        }

        public override void VisitReturningClause(ConditionalExpression2 expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Condition());
            this.VisitNode(expression.Consequent());
        }

        public override void VisitSetClauseList(SetClauseList expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitAggregates(expression.Items());
        }

        public override void VisitIsNullExpression(IsNullExpression expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitTableScanExpression(TableScanExpression expression)
        {
            this.CheckNotNull(expression, "expression");
        }

        public override void VisitExistsExpression(UnaryOperation expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitLikeExpression(AndExpression expression)
        {
            this.VisitBinaryBase(expression);
        }

        public override void VisitConstantNullExpression(QueryParameter expression)
        {
            this.CheckNotNull(expression, "expression");
        }

        /// <summary>
        /// The value is visited between entering and leaving the field binding. The update callback
        /// below follows the same order.
        /// </summary>
        public override void VisitApplyExpression(FieldAssignment expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitBinding(expression.Field());
            this.VisitNode(expression.Value());
            this.VisitBindingTarget(expression.Field());
        }

        /// <summary>
        /// A property without an instance is treated as a leaf; otherwise the owning instance is
        /// walked.
        /// </summary>
        public override void VisitColumnExpression(PropertyExpression expression)
        {
            this.CheckNotNull(expression, "expression");

            if (expression.Instance != null)
            {
                this.VisitNode(expression.Instance);
            }
        }

        public override void VisitUpdateExpression(AssignmentExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitBinding(expression.Target());
            this.VisitNode(expression.Value());
            this.VisitBindingTarget(expression.Target());
        }

        public override void VisitNegationExpression(DistinctNode expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitQueryExpression(ExistsNode expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitDerivedTableExpression(ParenthesisNode expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Inner());
        }

        public override void VisitTableExpression(TableExpression expression)
        {
            this.CheckNotNull(expression, "expression");
        }

        /// <summary>
        /// Each branch value is visited inside the operand binding. The else-result is visited
        /// after VisitBindingTarget, so it falls outside that scope.
        /// </summary>
        public override void VisitSetOperationExpression(CaseExpression2 expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitBinding(expression.Operand());

            for (int i = 0; i < expression.Branches().Count; i++)
            {
                this.VisitNode(expression.Branches()[i].Value());
            }

            this.VisitBindingTarget(expression.Operand());
            this.VisitNode(expression.ElseResult());
        }

        /// <summary>
        /// Each argument's value is visited between entering and leaving the target binding.
        /// </summary>
        public override void VisitExpressionSequence(FunctionCall expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitBinding(expression.Target());

            for (int i = 0; i < expression.Arguments().Count; i++)
            {
                this.VisitNode(expression.Arguments()[i].Value());
            }

            this.VisitBindingTarget(expression.Target());
        }

        public override void VisitDistinctExpression(ExistsCheck expression)
        {
            this.VisitUnaryBase(expression);
        }

        public override void VisitModuloExpression(SubqueryExpression expression)
        {
            this.VisitBinaryBase(expression);
        }

        public override void VisitVariableReference(ParameterReference expression)
        {
            this.CheckNotNull(expression, "expression");
        }

        /// <summary>
        /// Walks the named list's items. Which VisitAggregates overload runs depends on the type of
        /// Items().
        /// </summary>
        public virtual void VisitAggregate(NamedExpressionList aggregate)
        {
            this.CheckNotNull(aggregate, "aggregate");
            this.VisitAggregates(aggregate.Items());
        }

        /// <summary>
        /// Visits left before right. All binary-shaped callbacks route here, so overriding this
        /// changes each of them.
        /// </summary>
        protected virtual void VisitBinaryBase(BinaryExpression3 expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Left());
            this.VisitNode(expression.Right());
        }

        /// <summary>
        /// Empty hook called after a binding's dependent children, marking where its scope ends.
        /// </summary>
        protected virtual void VisitBindingTarget(ExpressionBinding binding)
        {
        }

        /// <summary>
        /// Visits only the bound expression. The variable itself is not walked.
        /// </summary>
        protected virtual void VisitBinding(ExpressionBinding binding)
        {
            this.CheckNotNull(binding, "binding");
            this.VisitNode(binding.Expression);
        }

        /// <summary>
        /// Walks the node's arguments in order.
        /// </summary>
        protected virtual void VisitCollectionNode(FunctionExpression2 expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitAggregates(expression.Arguments());
        }

        /// <summary>
        /// The shared route for single-operand nodes such as NOT and IS NULL.
        /// </summary>
        protected virtual void VisitUnaryBase(SingleOperandExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Operand());
        }

        public override void VisitStringLiteralExpression(StringLiteralExpression expression)
        {
            this.CheckNotNull(expression, "expression");
        }

        /// <summary>
        /// Visits the owner first, then the items. OfType keeps only items that are DbExpression
        /// instances and drops nulls, and ToList copies them into a new list before the walk.
        /// </summary>
        public override void VisitFunctionCallExpression(ExpressionList expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Owner());
            this.VisitAggregates(expression.Items().OfType<DbExpression>().ToList());
        }

        /// <summary>
        /// Scan is walked before Returning.
        /// </summary>
        public override void VisitPairExpression(PairExpression expression)
        {
            this.CheckNotNull(expression, "expression");
            this.VisitNode(expression.Scan());
            this.VisitNode(expression.Returning());
        }

        #endregion
    }

    #endregion
}
