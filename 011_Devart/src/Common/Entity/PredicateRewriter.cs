/*
 * Normalizes boolean logic in Entity Framework Core relational SQL expression trees so that
 * predicates and projected values take forms a SQL backend can accept. PredicateRewriter is the
 * entry point. Rewrite hands every SelectExpression it meets to a private SqlPredicateVisitor, and
 * RewriteWhere sends a LINQ where clause's predicate straight to that visitor. The visitor edits
 * selects in place: it turns boolean logic in projections into true/false conditionals, and it
 * turns bare boolean values in predicates into explicit comparisons with true. Other nodes are
 * rebuilt only when a child changed, and most leaf SQL nodes are returned untouched.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.ExpressionVisitors;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Remotion.Linq.Clauses;

namespace Devart.Common.Entity
{
  internal class PredicateRewriter : ExpressionVisitorBase
  {
    /// <summary>
    /// Shared by Rewrite and RewriteWhere; it does the actual rewriting, while this outer visitor
    /// only locates SelectExpression nodes.
    /// </summary>
    private SqlPredicateVisitor predicateVisitor;

    public PredicateRewriter()
    {
      this.predicateVisitor = new SqlPredicateVisitor();
    }

    public Expression Rewrite(Expression expression)
    {
      // Any SelectExpression found is edited in place, so the returned tree can be the same
      // instance even when its contents changed.
      return this.Visit(expression);
    }

    public void RewriteWhere(WhereClause whereClause)
    {
      // Passes false so an always-true where predicate is kept rather than turned into null; the
      // clause is assigned only when the visitor returned a different node.
      Expression predicate = this.predicateVisitor.RewritePredicate(whereClause.Predicate, false);
      if (predicate != whereClause.Predicate)
        whereClause.Predicate = predicate;
    }

    public override Expression Visit(Expression node)
    {
      SelectExpression selectExpression;
      // A select is handed off whole and not descended into by this class; the inner visitor walks
      // its projections, predicate and nested tables itself.
      if ((selectExpression = node as SelectExpression) != null)
        return (Expression) this.predicateVisitor.VisitSelect(selectExpression);
      return base.Visit(node);
    }

    /// <summary>
    /// The ISqlExpressionVisitor methods are per-node callbacks for relational expression types;
    /// most return their node unchanged, so nothing inside columns, functions, LIKE or IS NULL is
    /// rewritten.
    /// </summary>
    private class SqlPredicateVisitor : ExpressionVisitorBase, ISqlExpressionVisitor
    {
      public Expression RewriteWrapped(Expression expression)
      {
        // Simple values are returned without being visited at all.
        if (ExpressionExtensions.IsSimpleValue(expression))
          return expression;
        Expression visited = this.Visit(expression);
        string alias = (string) null;
        Expression inner = (Expression) null;
        TypedAliasExpression typedAlias;
        // Looks through an alias or typed alias, or takes And, Or, Not and IS NULL nodes directly,
        // to find a boolean-logic node that a projection would otherwise hold as a bare predicate.
        if ((typedAlias = visited as TypedAliasExpression) != null)
        {
          alias = typedAlias.Alias;
          inner = typedAlias.Expression;
        }
        else
        {
          AliasExpression aliasExpression;
          if ((aliasExpression = visited as AliasExpression) != null)
          {
            alias = aliasExpression.Alias;
            inner = aliasExpression.Expression;
          }
          else
          {
            BinaryExpression binaryCandidate = visited as BinaryExpression;
            BinaryExpression binary = binaryCandidate;
            if (binaryCandidate != null && ExpressionExtensions.IsAnyKind((Expression) binary, DbExpressionKind.And, DbExpressionKind.Or))
            {
              inner = (Expression) binary;
            }
            else
            {
              UnaryExpression unaryCandidate = visited as UnaryExpression;
              UnaryExpression unary = unaryCandidate;
              if (unaryCandidate != null && ExpressionExtensions.IsKind((Expression) unary, DbExpressionKind.Not))
              {
                inner = (Expression) unary;
              }
              else
              {
                IsNullExpression isNull;
                if ((isNull = visited as IsNullExpression) != null)
                  inner = (Expression) isNull;
              }
            }
          }
        }
        // A node that is already a conditional needs no wrapping. Example: an alias over a AND b
        // becomes an alias with the same name over a AND b ? true : false, keeping the typed or
        // plain alias form.
        if (inner != null && !(inner is ConditionalExpression))
        {
          Expression wrapped = this.WrapAsConditional(inner);
          if (wrapped != inner)
          {
            if (visited is TypedAliasExpression)
              return TypedAliasExpression.Create(alias, wrapped);
            if (visited is AliasExpression)
              return (Expression) new AliasExpression(alias, wrapped);
            return wrapped;
          }
        }
        // Anything else, including comparisons such as a > b that were not picked out above, keeps
        // only the changes made by Visit.
        return visited;
      }

      public Expression RewritePredicate(Expression predicate, bool dropAlwaysTrue)
      {
        // Used for WHERE and join conditions: children are rewritten first, then a top-level bare
        // boolean becomes an explicit comparison with true.
        Expression visited = this.Visit(predicate);
        Expression compared = this.CompareWithTrue(visited);
        // Only VisitSelect passes true; a null return tells it to drop the WHERE entirely, for
        // example for true = true.
        if (dropAlwaysTrue && this.IsAlwaysTrue(compared))
          return (Expression) null;
        return compared;
      }

      protected override Expression VisitBinary(BinaryExpression sourceExpr)
      {
        // Children are rewritten first, so the checks below see operands that are already
        // normalized.
        BinaryExpression binary = (BinaryExpression) base.VisitBinary(sourceExpr);
        // Each operand of AND/OR goes through CompareWithTrue, so a bare boolean value such as a
        // flag becomes flag = true, while comparisons stay as they are.
        if (ExpressionExtensions.IsAnyKind((Expression) binary, DbExpressionKind.And, DbExpressionKind.Or))
        {
          Expression left = this.CompareWithTrue(binary.Left);
          Expression right = this.CompareWithTrue(binary.Right);
          binary = binary.Update(left, (LambdaExpression) binary.Conversion, right);
        }
        Expression leftOperand;
        Expression rightOperand;
        bool rightValue = false;
        bool leftValue = false;
        // Removes a redundant comparison with true around logic that already yields a boolean: (a
        // = b) = true becomes a = b. A Convert restores the node's CLR type when the stripped
        // operand's type differs, such as bool? versus bool. An operand compared with false is not
        // folded here.
        if (ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.Equals))
        {
          leftOperand = ExpressionExtensions.StripCastsAndNullable(binary.Left);
          rightOperand = ExpressionExtensions.StripCastsAndNullable(binary.Right);
          if (ExpressionExtensions.IsAnyKind(leftOperand, DbExpressionKind.And, DbExpressionKind.Or, DbExpressionKind.Equals, DbExpressionKind.NotEquals) && ExpressionExtensions.TryGetBoolean(rightOperand, out rightValue) && rightValue)
          {
            if (leftOperand.Type != binary.Type)
              return Expression.Convert(leftOperand, binary.Type);
            return leftOperand;
          }
          if (ExpressionExtensions.IsAnyKind(rightOperand, DbExpressionKind.And, DbExpressionKind.Or, DbExpressionKind.Equals, DbExpressionKind.NotEquals) && ExpressionExtensions.TryGetBoolean(leftOperand, out leftValue) && leftValue)
          {
            if (rightOperand.Type != binary.Type)
              return Expression.Convert(rightOperand, binary.Type);
            return rightOperand;
          }
        }
        if (ExpressionExtensions.IsAnyKind((Expression) binary, DbExpressionKind.Equals, DbExpressionKind.NotEquals))
        {
          Expression left = ExpressionExtensions.StripCastsAndNullable(binary.Left);
          Expression right = ExpressionExtensions.StripCastsAndNullable(binary.Right);
          // An Any operand is wrapped as CASE WHEN any THEN true ELSE false END, and the result
          // compares that CASE with the other side.
          if (ExpressionExtensions.IsKind(left, DbExpressionKind.Any))
          {
            CaseWhenClause leftWhen = new CaseWhenClause(left, (Expression) ExpressionFactory.CreateConstant((object) true, PrimitiveTypeKind.Boolean, 0, typeof (bool)));
            return ExpressionFactory.Equal((Expression) new CaseExpression((IReadOnlyList<CaseWhenClause>) new CaseWhenClause[1]
            {
              leftWhen
            }, (Expression) ExpressionFactory.CreateConstant((object) false, PrimitiveTypeKind.Boolean, 0, typeof (bool))), right);
          }
          if (ExpressionExtensions.IsKind(right, DbExpressionKind.Any))
          {
            CaseWhenClause rightWhen = new CaseWhenClause(right, (Expression) ExpressionFactory.CreateConstant((object) true, PrimitiveTypeKind.Boolean, 0, typeof (bool)));
            CaseExpression rightCase = new CaseExpression((IReadOnlyList<CaseWhenClause>) new CaseWhenClause[1]
            {
              rightWhen
            }, (Expression) ExpressionFactory.CreateConstant((object) false, PrimitiveTypeKind.Boolean, 0, typeof (bool)));
            return ExpressionFactory.Equal(left, (Expression) rightCase);
          }
          // num records whether either side was a relational comparison. Each such side becomes a
          // true/false conditional with ordinal 0, so (a > b) = (c < d) compares two conditionals.
          // The rebuilt node keeps the Equal or NotEqual kind and uses the cast-stripped operands.
          int num = 0;
          if (ExpressionExtensions.IsAnyKind(left, DbExpressionKind.GreaterThan, DbExpressionKind.GreaterThanOrEquals, DbExpressionKind.LessThan, DbExpressionKind.LessThanOrEquals))
          {
            left = this.ToConditional(left, 0);
            num = 1;
          }
          if (ExpressionExtensions.IsAnyKind(right, DbExpressionKind.GreaterThan, DbExpressionKind.GreaterThanOrEquals, DbExpressionKind.LessThan, DbExpressionKind.LessThanOrEquals))
          {
            right = this.ToConditional(right, 0);
            num = 1;
          }
          if (num != 0)
          {
            if (ExpressionExtensions.IsKind((Expression) binary, DbExpressionKind.Equals))
              return ExpressionFactory.Equal(left, right);
            return ExpressionFactory.NotEqual(left, right);
          }
        }
        // A node matching none of the cases returns with only its visited children and, for
        // AND/OR, the added comparisons with true.
        return binary;
      }

      protected override Expression VisitUnary(UnaryExpression sourceExpr)
      {
        UnaryExpression unary = (UnaryExpression) base.VisitUnary(sourceExpr);
        // NOT over a simple value becomes a comparison with false, so NOT flag turns into flag =
        // false, converted back to the operand's type if that type is not bool.
        if (unary.NodeType == ExpressionType.Not)
        {
          if (ExpressionExtensions.IsSimpleValue(unary.Operand) || this.IsNegationExempt(unary.Operand))
          {
            int operandOrdinal;
            // The success flag is ignored; the ordinal stays 0 when the operand carries no boolean
            // ordinal.
            this.TryGetBooleanOrdinal(unary.Operand, out operandOrdinal);
            return this.CompareWithConstant(unary.Operand, operandOrdinal, false);
          }
          SelectExpression operandSelect;
          SelectExpression select;
          // NOT over a subquery that projects exactly one boolean value becomes (subquery) = false
          // with ordinal 0.
          if ((operandSelect = unary.Operand as SelectExpression) != null && (select = operandSelect).Projection != null && select.Projection.Count == 1)
          {
            Expression projection = select.Projection[0];
            if (this.IsBoolean(projection))
              return this.CompareWithConstant(unary.Operand, 0, false);
          }
        }
        // Any other NOT, for example over a comparison or an AND, is kept.
        return unary;
      }

      protected override Expression VisitConditional(ConditionalExpression sourceExpr)
      {
        ConditionalExpression conditional = (ConditionalExpression) base.VisitConditional(sourceExpr);
        bool testValue;
        bool ifTrueValue;
        bool ifFalseValue;
        // Folds a boolean conditional whose test and both branches are constants; the test picks
        // the branch, so true ? false : true yields false.
        if (this.IsBoolean((Expression) conditional) && ExpressionExtensions.TryGetBoolean(conditional.Test, out testValue) && ExpressionExtensions.TryGetBoolean(conditional.IfTrue, out ifTrueValue) && ExpressionExtensions.TryGetBoolean(conditional.IfFalse, out ifFalseValue))
        {
          if (testValue)
            return conditional.IfTrue;
          return conditional.IfFalse;
        }
        // The test gets an explicit comparison with true when it is a bare boolean. For a
        // boolean-typed conditional, non-simple boolean branches become nested true/false
        // conditionals, so they act as values rather than predicates.
        Expression test = this.CompareWithTrue(conditional.Test);
        Expression ifTrue = conditional.IfTrue;
        Expression ifFalse = conditional.IfFalse;
        if (this.IsBoolean((Expression) conditional))
        {
          ifTrue = this.WrapAsConditional(ifTrue);
          ifFalse = this.WrapAsConditional(ifFalse);
        }
        conditional = conditional.Update(test, ifTrue, ifFalse);
        return conditional;
      }

      public Expression VisitCase(CaseExpression caseExpression)
      {
        // CASE clauses are not visited, so the CASE expressions built in VisitBinary are not
        // processed again.
        return (Expression) caseExpression;
      }

      private bool IsAlwaysTrue(Expression expression)
      {
        // Only a comparison of two boolean constants qualifies. Each side must be either a
        // ValueExpression of Boolean kind or a ConstantExpression of bool or bool?, holding a
        // non-null value. Anything else, including a lone constant true, returns false.
        if (!(expression is BinaryExpression))
          return false;
        BinaryExpression binary = (BinaryExpression) expression;
        switch (binary.NodeType)
        {
          case ExpressionType.Equal:
          case ExpressionType.NotEqual:
            bool leftValue = false;
            if (binary.Left is ValueExpression)
            {
              ValueExpression leftConstant = (ValueExpression) binary.Left;
              if (leftConstant.GetTypeKind() != PrimitiveTypeKind.Boolean || !(leftConstant.Value is bool))
                return false;
              leftValue = (bool) leftConstant.Value;
            }
            else
            {
              if (!(binary.Left is ConstantExpression))
                return false;
              ConstantExpression leftClrConstant = (ConstantExpression) binary.Left;
              if (leftClrConstant.Type != typeof (bool) && leftClrConstant.Type != typeof (bool?) || !(leftClrConstant.Value is bool))
                return false;
              leftValue = (bool) leftClrConstant.Value;
            }
            bool rightValue = false;
            if (binary.Right is ValueExpression)
            {
              ValueExpression rightConstant = (ValueExpression) binary.Right;
              if (rightConstant.GetTypeKind() != PrimitiveTypeKind.Boolean || !(rightConstant.Value is bool))
                return false;
              rightValue = (bool) rightConstant.Value;
            }
            else
            {
              if (!(binary.Right is ConstantExpression))
                return false;
              ConstantExpression rightClrConstant = (ConstantExpression) binary.Right;
              if (rightClrConstant.Type != typeof (bool) && rightClrConstant.Type != typeof (bool?) || !(rightClrConstant.Value is bool))
                return false;
              rightValue = (bool) rightClrConstant.Value;
            }
            // For Equal, both true or both false makes the comparison always true. For NotEqual,
            // only differing values do.
            if (binary.NodeType == ExpressionType.NotEqual)
              return leftValue != rightValue;
            if (leftValue && rightValue)
              return true;
            if (!leftValue)
              return !rightValue;
            else
              return false;
        }
        return false;
      }

      private Expression CompareWithTrue(Expression expression)
      {
        int ordinal;
        // Only simple values, conditionals and NewInstance nodes, judged after stripping casts,
        // are compared with true. Comparisons, AND/OR and other predicates already yield a truth
        // value and pass through.
        if (!ExpressionExtensions.IsSimpleValue(expression) && !(ExpressionExtensions.StripCastsAndNullable(expression) is ConditionalExpression) && !ExpressionExtensions.IsKind(ExpressionExtensions.StripCastsAndNullable(expression), DbExpressionKind.NewInstance))
          return expression;
        // Expressions that are not boolean are also returned unchanged.
        if (!this.TryGetBooleanOrdinal(expression, out ordinal))
          return expression;
        return this.CompareWithConstant(expression, ordinal, true);
      }

      public bool IsNegationExempt(Expression expression)
      {
        // Returns false for every expression, so the NOT rewrite in VisitUnary depends only on
        // IsSimpleValue.
        return false;
      }

      private Expression CompareWithConstant(Expression expression, int ordinal, bool value)
      {
        // The constant takes the expression's own CLR type and the given ordinal, so both sides
        // match. The comparison is converted to the expression's type when that type is not bool,
        // so callers get back the type they passed in.
        ValueExpression constant = ValueExpression.Create((object) value, PrimitiveTypeKind.Boolean, ordinal, expression.Type);
        BinaryExpression comparison = ExpressionFactory.Equal(expression, (Expression) constant);
        Expression result = (Expression) comparison;
        if (expression.Type != typeof (bool))
          result = Expression.Convert((Expression) comparison, expression.Type);
        return result;
      }

      private Expression WrapAsConditional(Expression expression)
      {
        // Simple values stay as they are. Other booleans become test ? true : false, and
        // non-booleans are returned unchanged.
        if (ExpressionExtensions.IsSimpleValue(expression))
          return expression;
        int ordinal;
        if (this.TryGetBooleanOrdinal(expression, out ordinal))
          return this.ToConditional(expression, ordinal);
        return expression;
      }

      private Expression ToConditional(Expression expression, int ordinal)
      {
        // The true and false results carry the original type, so a bool? input yields a bool?
        // conditional.
        Type type = expression.Type;
        ValueExpression trueValue = ValueExpression.Create((object) true, PrimitiveTypeKind.Boolean, ordinal, type);
        ValueExpression falseValue = ValueExpression.Create((object) false, PrimitiveTypeKind.Boolean, ordinal, type);
        // Expression.Condition needs a bool test, so a bool? test has its casts stripped and is
        // converted to bool if it is still not bool.
        if (expression.Type == typeof (bool?))
        {
          Expression stripped = ExpressionExtensions.StripCasts(expression);
          if (stripped != expression)
            expression = stripped;
          if (expression.Type != typeof (bool))
            expression = Expression.Convert(expression, typeof (bool));
        }
        return Expression.Condition(expression, (Expression) trueValue, (Expression) falseValue, type);
      }

      private bool IsBoolean(Expression expression)
      {
        int ordinal;
        return this.TryGetBooleanOrdinal(expression, out ordinal);
      }

      /// <summary>
      /// A provider value that reports a primitive kind is judged by that kind alone and supplies
      /// its own ordinal. Any other node counts as boolean when its CLR type is bool or bool?, with
      /// ordinal 0.
      /// </summary>
      private bool TryGetBooleanOrdinal(Expression expression, out int ordinal)
      {
        ordinal = 0;
        IKindedValue kinded;
        if ((kinded = expression as IKindedValue) != null)
        {
          if (kinded.PrimitiveKind() != PrimitiveTypeKind.Boolean)
            return false;
          ordinal = kinded.Ordinal();
          return true;
        }
        if (!(expression.Type == typeof (bool)) && expression.Type != typeof (bool?))
          return false;
        return true;
      }

      protected override Expression VisitExtension(Expression extensionExpression)
      {
        NullCompensatedExpression nullCompensated;
        NullableExpression nullable;
        // Null-compensated and nullable wrappers are looked through so that their operand is
        // rewritten; each wrapper is rebuilt only when its operand changed.
        if ((nullCompensated = extensionExpression as NullCompensatedExpression) != null)
        {
          Expression operand = this.Visit(nullCompensated.Operand);
          if (operand == nullCompensated.Operand)
            return (Expression) nullCompensated;
          return (Expression) new NullCompensatedExpression(operand);
        }
        if ((nullable = extensionExpression as NullableExpression) != null)
          return this.VisitNullable(nullable);
        return base.VisitExtension(extensionExpression);
      }

      public Expression VisitNullable(NullableExpression nullableExpression)
      {
        Expression operand = this.Visit(nullableExpression.Operand);
        if (operand == nullableExpression.Operand)
          return (Expression) nullableExpression;
        return (Expression) new NullableExpression(operand);
      }

      public Expression VisitColumn(ColumnExpression columnExpression)
      {
        return (Expression) columnExpression;
      }

      public Expression VisitColumnReference(ColumnReferenceExpression columnReferenceExpression)
      {
        return (Expression) columnReferenceExpression;
      }

      public Expression VisitAlias(AliasExpression aliasExpression)
      {
        return (Expression) aliasExpression;
      }

      public Expression VisitPropertyParameter(PropertyParameterExpression propertyParameterExpression)
      {
        return (Expression) propertyParameterExpression;
      }

      public Expression VisitTable(Microsoft.EntityFrameworkCore.Query.Expressions.TableExpression tableExpression)
      {
        return (Expression) tableExpression;
      }

      public Expression VisitFromSql(FromSqlExpression fromSqlExpression)
      {
        return (Expression) fromSqlExpression;
      }

      public Expression VisitSqlFragment(SqlFragmentExpression sqlFragmentExpression)
      {
        return (Expression) sqlFragmentExpression;
      }

      public Expression VisitIn(InExpression inExpression)
      {
        InExpression result = inExpression;
        // An IN with no subquery and a null or empty value list is returned without visiting even
        // its operand.
        if (inExpression.SubQuery != null || inExpression.Values != null && inExpression.Values.Count > 0)
        {
          bool changed = false;
          Expression operand = this.Visit(inExpression.Operand);
          if (operand != inExpression.Operand)
            changed = true;
          if (inExpression.SubQuery != null)
          {
            SelectExpression subQuery = (SelectExpression) this.Visit((Expression) inExpression.SubQuery);
            if (!changed && subQuery != inExpression.SubQuery)
              changed = true;
            // A new InExpression is built only when the operand, the subquery or some value
            // changed; otherwise the original instance is returned.
            if (changed)
              result = new InExpression(operand, subQuery);
          }
          else
          {
            List<Expression> values = new List<Expression>(inExpression.Values.Count);
            foreach (Expression value in inExpression.Values)
            {
              Expression visitedValue = this.Visit(value);
              if (!changed && visitedValue != value)
                changed = true;
              values.Add(visitedValue);
            }
            if (changed)
              result = new InExpression(operand, (IReadOnlyList<Expression>) values);
          }
        }
        return (Expression) result;
      }

      public Expression VisitSqlFunction(SqlFunctionExpression sqlFunctionExpression)
      {
        return (Expression) sqlFunctionExpression;
      }

      public Expression VisitStringCompare(StringCompareExpression stringCompareExpression)
      {
        return (Expression) stringCompareExpression;
      }

      public Expression VisitExplicitCast(ExplicitCastExpression explicitCastExpression)
      {
        return (Expression) explicitCastExpression;
      }

      public Expression VisitSelect(SelectExpression selectExpression)
      {
        // Edits the select in place and returns the same instance. Each projection goes through
        // RewriteWrapped and is written back by index through the IList cast, which relies on the
        // projection list implementing IList<Expression>.
        for (int index = 0; index < selectExpression.Projection.Count; ++index)
        {
          Expression projection = selectExpression.Projection[index];
          Expression rewritten = this.RewriteWrapped(projection);
          if (rewritten != projection)
            ((IList<Expression>) selectExpression.Projection)[index] = rewritten;
        }
        if (selectExpression.Predicate != null)
        {
          // Passes true, so an always-true WHERE such as true = true is removed by setting
          // Predicate to null.
          Expression predicate = this.RewritePredicate(selectExpression.Predicate, true);
          if (predicate != selectExpression.Predicate)
            selectExpression.Predicate = predicate;
        }
        for (int index = 0; index < selectExpression.Tables.Count; ++index)
        {
          TableExpressionBase table = selectExpression.Tables[index];
          TableExpressionBase visitedTable = table;
          // Only nested selects and joins are visited, and plain tables are kept; a changed entry
          // is replaced at its index.
          if (table is SelectExpression || table is JoinExpressionBase)
            visitedTable = (TableExpressionBase) this.Visit((Expression) table);
          if (visitedTable != table)
            ((IList<TableExpressionBase>) selectExpression.Tables)[index] = visitedTable;
        }
        return (Expression) selectExpression;
      }

      public Expression VisitInnerJoin(InnerJoinExpression innerJoinExpression)
      {
        TableExpressionBase table = (TableExpressionBase) this.Visit((Expression) ((JoinExpressionBase) innerJoinExpression).TableExpression);
        // Passes false, so an always-true ON condition is kept rather than becoming null; a new
        // join is built only if the table or the predicate changed.
        Expression predicate = this.RewritePredicate(((PredicateJoinExpressionBase) innerJoinExpression).Predicate, false);
        if (table != ((JoinExpressionBase) innerJoinExpression).TableExpression || predicate != ((PredicateJoinExpressionBase) innerJoinExpression).Predicate)
        {
          InnerJoinExpression join = new InnerJoinExpression(table);
          ((PredicateJoinExpressionBase) join).Predicate = predicate;
          return (Expression) join;
        }
        return (Expression) innerJoinExpression;
      }

      public Expression VisitLeftOuterJoin(LeftOuterJoinExpression leftOuterJoinExpression)
      {
        TableExpressionBase table = (TableExpressionBase) this.Visit((Expression) ((JoinExpressionBase) leftOuterJoinExpression).TableExpression);
        Expression predicate = this.RewritePredicate(((PredicateJoinExpressionBase) leftOuterJoinExpression).Predicate, false);
        if (table != ((JoinExpressionBase) leftOuterJoinExpression).TableExpression || predicate != ((PredicateJoinExpressionBase) leftOuterJoinExpression).Predicate)
        {
          LeftOuterJoinExpression join = new LeftOuterJoinExpression(table);
          ((PredicateJoinExpressionBase) join).Predicate = predicate;
          return (Expression) join;
        }
        return (Expression) leftOuterJoinExpression;
      }

      public Expression VisitCrossJoin(CrossJoinExpression crossJoinExpression)
      {
        // Cross joins have no condition, so only the joined source is visited.
        TableExpressionBase table = (TableExpressionBase) this.Visit((Expression) ((JoinExpressionBase) crossJoinExpression).TableExpression);
        if (table != ((JoinExpressionBase) crossJoinExpression).TableExpression)
          return (Expression) new CrossJoinExpression(table);
        return (Expression) crossJoinExpression;
      }

      public Expression VisitCrossJoinLateral(CrossJoinLateralExpression crossJoinLateralExpression)
      {
        TableExpressionBase table = (TableExpressionBase) this.Visit((Expression) ((JoinExpressionBase) crossJoinLateralExpression).TableExpression);
        if (table != ((JoinExpressionBase) crossJoinLateralExpression).TableExpression)
          return (Expression) new CrossJoinLateralExpression(table);
        return (Expression) crossJoinLateralExpression;
      }

      public Expression VisitExists(ExistsExpression existsExpression)
      {
        // The subquery is visited as a whole, and the EXISTS node is rebuilt only when a different
        // select comes back.
        SelectExpression subquery = (SelectExpression) this.Visit((Expression) existsExpression.Subquery);
        if (subquery != existsExpression.Subquery)
          return (Expression) new ExistsExpression(subquery);
        return (Expression) existsExpression;
      }

      public Expression VisitIsNull(IsNullExpression isNullExpression)
      {
        return (Expression) isNullExpression;
      }

      public Expression VisitLike(Microsoft.EntityFrameworkCore.Query.Expressions.LikeExpression likeExpression)
      {
        return (Expression) likeExpression;
      }
    }
  }
}
