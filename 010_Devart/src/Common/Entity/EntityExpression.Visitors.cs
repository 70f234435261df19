/*
 * Visitor contracts of the expression model: IResultVisitor (the SQL generator's dispatch, one
 * overload per node), IExpressionRewriter (node-for-node rewriting) and the Visit overloads that
 * lead the node files' void-visitor calls into ExpressionVisitor's named methods.
 */
namespace Devart.Common.Entity
{
  /// <summary>
  /// Result-producing visitor: each node's Accept calls one of these.
  /// </summary>
  internal interface IResultVisitor<TResult>
  {
    /// <summary>
    /// Reached from ArgumentExpression and also from ConstantExpression, which inherits that
    /// Accept. Both carry the kind Constant, so only the runtime type tells them apart.
    /// </summary>
    TResult Visit(ArgumentExpression expression);
    TResult Visit(ArithmeticExpression expression);
    /// <summary>
    /// Reached by every BinaryExpression subclass that keeps the inherited Accept, including
    /// AndNode, whose kind is Or, so an implementation has to branch on ExpressionKind.
    /// </summary>
    TResult Visit(BinaryExpression expression);
    TResult Visit(BinaryExpression2 expression);
    TResult Visit(CaseExpression expression);
    TResult Visit(CastExpression expression);
    TResult Visit(ColumnExpression expression);
    /// <summary>
    /// CrossJoinExpression overrides Accept, so a cross join arrives here and never at the
    /// JoinExpression overload below.
    /// </summary>
    TResult Visit(CrossJoinExpression expression);
    TResult Visit(ElementExpression expression);
    TResult Visit(ExceptExpression expression);
    TResult Visit(ExistsExpression expression);
    TResult Visit(FilterExpression expression);
    TResult Visit(FunctionExpression expression);
    TResult Visit(GroupByExpression expression);
    TResult Visit(InExpression expression);
    TResult Visit(IntersectExpression expression);
    TResult Visit(JoinExpression expression);
    TResult Visit(LikeExpression expression);
    TResult Visit(LimitExpression expression);
    /// <summary>
    /// OrderByExpression and SkipSource each override Accept, so they come here and to the
    /// SkipSource overload rather than to the RowsetExpression overload. Their kinds are Sort and
    /// Skip.
    /// </summary>
    TResult Visit(OrderByExpression expression);
    TResult Visit(ParameterReferenceExpression expression);
    TResult Visit(PropertyExpression expression);
    TResult Visit(RowsetExpression expression);
    TResult Visit(ScanExpression expression);
    TResult Visit(SkipSource expression);
    TResult Visit(SkipTakeExpression expression);
    TResult Visit(SubqueryExpression expression);
    TResult Visit(TupleExpression expression);
    TResult Visit(VariableReferenceExpression expression);
    TResult Visit(UnionAllExpression expression);
    /// <summary>
    /// Fallback of the root: a node that overrides none of the Accept entry names reaches this
    /// through AcceptResultVisitor and AcceptTypedVisitor, as ServerVersionExpression does.
    /// UnsupportedExpression throws NotSupportedException before any visitor method is called.
    /// </summary>
    TResult VisitOther(EntityExpression expression);
    TResult VisitAnd(AndExpression expression);
    TResult VisitFunction(FunctionExpression expression);
    TResult VisitIsNull(IsNullExpression expression);
    TResult VisitNot(NotExpression expression);
    TResult VisitSql(SqlExpression expression);
    TResult VisitNull(NullExpression expression);
    TResult VisitNewInstance(NewInstanceExpression expression);
  }

  /// <summary>
  /// Node-for-node rewriter: returns the node to use in place of the visited one.
  /// </summary>
  internal interface IExpressionRewriter
  {
    /// <summary>
    /// Called from BinaryExpression.Rewrite. A node that overrides none of Rewrite, Accept or
    /// AcceptTransformer comes back from Rewrite unchanged, so the rewriter sees it only if an
    /// override routes it here.
    /// </summary>
    EntityExpression Visit(BinaryExpression expression);
    EntityExpression Visit(CastExpression expression);
    EntityExpression Visit(FilterExpression expression);
    EntityExpression Visit(FunctionExpression expression);
    EntityExpression Visit(InExpression expression);
    EntityExpression Visit(LikeExpression expression);
    EntityExpression Visit(ParameterReferenceExpression expression);
    EntityExpression Visit(PropertyExpression expression);
    EntityExpression Visit(ScanExpression expression);
    EntityExpression Visit(SkipTakeExpression expression);
    EntityExpression Bind(BinaryExpression2 expression);
    EntityExpression VisitAnd(AndExpression expression);
    EntityExpression VisitIsNull(IsNullExpression expression);
    EntityExpression VisitNewInstance(NewInstanceExpression expression);
    EntityExpression VisitNot(NotExpression expression);
    EntityExpression VisitNull(NullExpression expression);
    EntityExpression VisitSql(SqlExpression expression);
  }

  /// <summary>
  /// The overloads the node files call, each handed to the visitor's named method.
  /// </summary>
  abstract partial class ExpressionVisitor
  {
    /// <summary>
    /// Each overload only forwards, so the work for these nodes is done by VisitCast, VisitIn,
    /// VisitProperty and VisitScan.
    /// </summary>
    public void Visit(CastExpression expression) { VisitCast(expression); }
    public void Visit(InExpression expression) { VisitIn(expression); }
    public void Visit(PropertyExpression expression) { VisitProperty(expression); }
    public void Visit(ScanExpression expression) { VisitScan(expression); }
    public void VisitLikeExpression(LikeExpression expression) { VisitLike(expression); }
    /// <summary>
    /// This and Visit(PropertyExpression) both reach VisitProperty, and VisitScanExpression matches
    /// Visit(ScanExpression), so either entry name gives the same result.
    /// </summary>
    public void VisitPropertyExpression(PropertyExpression expression) { VisitProperty(expression); }
    public void VisitScanExpression(ScanExpression expression) { VisitScan(expression); }
  }
}
