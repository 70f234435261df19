/*
 * Classifies a LINQ expression node as a command tree kind. Provider nodes deriving from
 * DbExpressionBase report their own kind. Other nodes are mapped by NodeType, and EF Core
 * relational extension nodes by their runtime type. Any node not matched falls back to
 * DbExpressionKind.All.
 */
using System;
using System.Linq.Expressions;
using Remotion.Linq.Clauses.Expressions;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using System.Data.Common.CommandTrees;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Class containing helper methods for mapping expressions to command tree kinds.
  /// </summary>
  internal static class ExpressionKindConverter
  {
    /// <summary>
    /// Maps a specified <see cref="Expression"/>
    /// to a corresponding <see cref="DbExpressionKind"/> value.
    /// </summary>
    /// <param name="expr">The expression.</param>
    /// <returns>The corresponding <see cref="DbExpressionKind"/> value.</returns>
    public static DbExpressionKind ToDbExpressionKind(Expression expr)
    {
      ArgumentValidator.ThrowIfNull(expr, "expr");

      // Provider nodes are checked first, so their own GetKind wins even when their NodeType
      // matches a case below.
      DbExpressionBase committable = expr as DbExpressionBase;
      if (committable != null)
        return committable.GetKind();

      switch (expr.NodeType)
      {
        // Checked and unchecked variants share one kind here and in the Multiply, Negate and
        // Subtract cases, so the result does not tell them apart.
        case ExpressionType.Add:
        case ExpressionType.AddChecked:
          return DbExpressionKind.Plus;
       
        // Bitwise And and short-circuit AndAlso both map to And; Or and OrElse likewise both map
        // to Or.
        case ExpressionType.And:
        case ExpressionType.AndAlso:
          return DbExpressionKind.And;

        case ExpressionType.Constant:
          return DbExpressionKind.Constant;

        case ExpressionType.Convert:
        case ExpressionType.ConvertChecked:
          return DbExpressionKind.Cast;

        case ExpressionType.Divide:
          return DbExpressionKind.Divide;

        case ExpressionType.Equal:
          return DbExpressionKind.Equals;

        case ExpressionType.GreaterThan:
          return DbExpressionKind.GreaterThan;

        case ExpressionType.GreaterThanOrEqual:
          return DbExpressionKind.GreaterThanOrEquals;

        case ExpressionType.LessThan:
          return DbExpressionKind.LessThan;

        case ExpressionType.LessThanOrEqual:
          return DbExpressionKind.LessThanOrEquals;

        case ExpressionType.Modulo:
          return DbExpressionKind.Modulo;

        case ExpressionType.Multiply:
        case ExpressionType.MultiplyChecked:
          return DbExpressionKind.Multiply;

        case ExpressionType.Negate:
        case ExpressionType.NegateChecked:
          return DbExpressionKind.UnaryMinus;

        case ExpressionType.Not:
          return DbExpressionKind.Not;

        case ExpressionType.NotEqual:
          return DbExpressionKind.NotEquals;

        case ExpressionType.Or:
        case ExpressionType.OrElse:
          return DbExpressionKind.Or;

        case ExpressionType.Parameter:
          return DbExpressionKind.ParameterReference;

        case ExpressionType.Subtract:
        case ExpressionType.SubtractChecked:
          return DbExpressionKind.Minus;

        case ExpressionType.Conditional:
          return DbExpressionKind.Case;

        case ExpressionType.MemberAccess:
          MemberExpression me = expr as MemberExpression;
          // Only a member read directly off a query source reference counts as a property. For
          // c.Name, with c the clause variable, this returns Property, but c.Address.City has a
          // MemberExpression as its target and falls through to All.
          if (me != null && me.Expression is QuerySourceReferenceExpression)
            return DbExpressionKind.Property;

          break;

        case ExpressionType.Coalesce:
          return DbExpressionKind.Coalesce;

        case ExpressionType.Extension:
          // Extension nodes are tested by type in this order, and the first match wins.
          if (expr is ColumnExpression)
            return DbExpressionKind.Property;

          if (expr is SelectExpression)
            return DbExpressionKind.NewInstance;

          if (expr is LikeExpression)
            return DbExpressionKind.Like;

          if (expr is ExistsExpression)
            return DbExpressionKind.Any;

          TypedAliasExpression alias = expr as TypedAliasExpression;
          if (alias != null)
          {
            // An alias wrapping a typed column gives PropertyAlias; an alias of anything else, or
            // of nothing, gives Alias.
            if (alias.Expression != null && alias.Expression is TypedColumnExpression)
              return DbExpressionKind.PropertyAlias;

            return DbExpressionKind.Alias;
          }

          if (expr is IsNullExpression)
            return DbExpressionKind.IsNull;

          if (expr is NullableExpression)
            return DbExpressionKind.Nullable;

          break;
      }

      // Reached for node types without a case, such as Call or Lambda, and for member access or
      // extension nodes not matched above.
      return DbExpressionKind.All;
    }

  }
}
