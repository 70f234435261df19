/*
 * Combines a SkipSource with a LimitExpression window into one node of kind SkipTake. Both parts
 * are given at construction and can be replaced later through their setters. Visitors reach it
 * through VisitSkipTake, and result visitors and rewriters reach it through their
 * SkipTakeExpression overloads.
 */
using System.Data.Metadata.Edm;
using System.Data.Common.CommandTrees;
using System.Data.Common;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Represents a skip/take expression.
	/// </summary>
  internal class SkipTakeExpression : EntityExpression
	{
    private SkipSource sourceField;
    private LimitExpression windowField;

    /// <summary>
    /// The constructor does not check either argument, so a null source or window is stored as
    /// given.
    /// </summary>
    public SkipTakeExpression(SkipSource source, LimitExpression window) :
      base(DbExpressionKind.SkipTake)
    {
      SetSource(source);
      SetWindow(window);

    }
    #region Properties

    /// <summary>
    /// Gets the source.
    /// </summary>
    public SkipSource GetSource()
    {
      return sourceField;
    }

    public void SetSource(SkipSource value)
    {
      sourceField = value;
    }


    /// <summary>
    /// Gets the window.
    /// </summary>
    public LimitExpression GetWindow()
    {
      return windowField;
    }

    public void SetWindow(LimitExpression value)
    {
      windowField = value;
    }

    #endregion

    public override void Accept(ExpressionVisitor visitor)
    {
      visitor.VisitSkipTake(this);
    }


    public override R Accept<R>(IResultVisitor<R> visitor)
    {
      return visitor.Visit(this);
    }

    /// <summary>
    /// The rewriter's result is returned as is and may be a different node from this one.
    /// </summary>
    public override EntityExpression Accept(IExpressionRewriter rewriter)
    {
      return rewriter.Visit(this);
    }
	}
}
