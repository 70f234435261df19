/*
 * Holds the parts of a LIKE predicate: the input, the pattern and the escape expressions, a
 * negation flag and a SortDirection modifier, each behind a get/set method pair. Outside code can
 * build one only through Create, which fixes the flag and the modifier at their starting values.
 * Any of these can then be changed through the setters. The three Accept overloads route the node
 * to a plain visitor, a result visitor or a rewriter.
 */
using System.Data.Metadata.Edm;
using System.Data.Common.CommandTrees;
using System.Data.Common;
using System.Linq.Expressions;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents a LIKE expression.
  /// </summary>
  internal class LikeExpression : EntityExpression
  {
    private EntityExpression inputField;
    private EntityExpression patternField;
    private EntityExpression escapeField;
    private bool isNegatedField;
    private SortDirection modifierField;

    /// <summary>
    /// Private, so Create is the only way in from outside; the node kind is always Like.
    /// </summary>
    private LikeExpression(EntityExpression input, EntityExpression pattern, EntityExpression escape, SortDirection modifier, bool isNegated)
      : base(DbExpressionKind.Like)
    {
      SetInput(input);
      SetPattern(pattern);
      SetEscape(escape);
      SetIsNegated(isNegated);
      SetModifier(modifier);
    }
    /// <summary>
    /// A new node starts not negated with an Ascending modifier. To get NOT LIKE, call
    /// SetIsNegated(true) on the result.
    /// </summary>
    public static LikeExpression Create(EntityExpression input, EntityExpression pattern, EntityExpression escape)
    {
      return new LikeExpression(input, pattern, escape, SortDirection.Ascending, false);
    }
    #region Properties

    /// <summary>
    /// Gets the input.
    /// </summary>
    public EntityExpression GetInput()
    {
      return inputField;
    }

    public void SetInput(EntityExpression value)
    {
      inputField = value;
    }

    /// <summary>
    /// Gets the pattern.
    /// </summary>
    public EntityExpression GetPattern()
    {
      return patternField;
    }

    public void SetPattern(EntityExpression value)
    {
      patternField = value;
    }

    /// <summary>
    /// Gets the escape.
    /// </summary>
    public EntityExpression GetEscape()
    {
      return escapeField;
    }

    public void SetEscape(EntityExpression value)
    {
      escapeField = value;
    }

    public bool IsNegated()
    {
      return isNegatedField;
    }

    public void SetIsNegated(bool value)
    {
      isNegatedField = value;
    }

    public SortDirection GetModifier()
    {
      return modifierField;
    }

    public void SetModifier(SortDirection value)
    {
      modifierField = value;
    }


    #endregion

    public override void Accept(ExpressionVisitor visitor)
    {
      visitor.VisitLikeExpression(this);
    }
    public override R Accept<R>(IResultVisitor<R> visitor)
    {
      return visitor.Visit(this);
    }

    /// <summary>
    /// Returns whatever the rewriter's Visit yields for this node, so callers should carry on with
    /// the returned expression.
    /// </summary>
    public override EntityExpression Accept(IExpressionRewriter rewriter)
    {
      return rewriter.Visit(this);
    }

  }
}
