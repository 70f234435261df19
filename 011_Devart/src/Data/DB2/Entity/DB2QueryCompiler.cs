/*
 * Supplies the DB2 query compiler as a thin QueryCompilerBase subclass. Its constructor takes the
 * whole set of EF Core query pipeline services and forwards each one, in the same order, to the
 * base constructor. Beyond that it only exposes the type mappings under their DB2 type and reports
 * composite queries as unsupported. All compilation logic therefore lives in QueryCompilerBase.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Microsoft.EntityFrameworkCore.Query.ExpressionVisitors;
using Microsoft.EntityFrameworkCore.Query.ExpressionVisitors.Internal;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Query;

namespace Devart.Data.DB2.Entity
{
  internal class DB2QueryCompiler : QueryCompilerBase
  {
    /// <summary>
    /// The explicit cast throws InvalidCastException if the base TypeMappings object is not a
    /// DB2TypeMappingSource. The constructor accepts only that type for its typeMappingSource
    /// argument.
    /// </summary>
    protected DB2TypeMappingSource TypeMappingSource => (DB2TypeMappingSource)TypeMappings;

    /// <summary>
    /// No argument is kept in a field here. Because the arguments reach the base constructor by
    /// position, any change to this parameter list has to be mirrored in the base call in the same
    /// order.
    /// </summary>
    public DB2QueryCompiler(
      IQueryOptimizer queryOptimizer,
      INavigationRewritingExpressionVisitorFactory navigationRewritingExpressionVisitorFactory,
      ISubQueryMemberPushDownExpressionVisitor subQueryMemberPushDownExpressionVisitor,
      IQuerySourceTracingExpressionVisitorFactory querySourceTracingExpressionVisitorFactory,
      IEntityResultFindingExpressionVisitorFactory entityResultFindingExpressionVisitorFactory,
      ITaskBlockingExpressionVisitor taskBlockingExpressionVisitor,
      IMemberAccessBindingExpressionVisitorFactory memberAccessBindingExpressionVisitorFactory,
      IOrderingExpressionVisitorFactory orderingExpressionVisitorFactory,
      IProjectionExpressionVisitorFactory projectionExpressionVisitorFactory,
      IEntityQueryableExpressionVisitorFactory entityQueryableExpressionVisitorFactory,
      IQueryAnnotationExtractor queryAnnotationExtractor,
      IResultOperatorHandler resultOperatorHandler,
      IEntityMaterializerSource entityMaterializerSource,
      IExpressionPrinter expressionPrinter,
      IRelationalAnnotationProvider relationalAnnotationProvider,
      IIncludeExpressionVisitorFactory includeExpressionVisitorFactory,
      ISqlTranslatingExpressionVisitorFactory sqlTranslatingExpressionVisitorFactory,
      ICompositePredicateExpressionVisitorFactory compositePredicateExpressionVisitorFactory,
      IConditionalRemovingExpressionVisitorFactory conditionalRemovingExpressionVisitorFactory,
      IQueryFlattenerFactory queryFlattenerFactory,
      IDbContextOptions dataContextOptions,
      RelationalQueryCompilationContext queryCompilationContext,
      DB2QueryCompiler queryCompiler,
      DB2TypeMappingSource typeMappingSource)

      : base(queryOptimizer,
          navigationRewritingExpressionVisitorFactory,
          subQueryMemberPushDownExpressionVisitor,
          querySourceTracingExpressionVisitorFactory,
          entityResultFindingExpressionVisitorFactory,
          taskBlockingExpressionVisitor,
          memberAccessBindingExpressionVisitorFactory,
          orderingExpressionVisitorFactory,
          projectionExpressionVisitorFactory,
          entityQueryableExpressionVisitorFactory,
          queryAnnotationExtractor,
          resultOperatorHandler,
          entityMaterializerSource,
          expressionPrinter,
          relationalAnnotationProvider,
          includeExpressionVisitorFactory,
          sqlTranslatingExpressionVisitorFactory,
          compositePredicateExpressionVisitorFactory,
          conditionalRemovingExpressionVisitorFactory,
          queryFlattenerFactory,
          dataContextOptions,
          queryCompilationContext,
          queryCompiler,
          typeMappingSource)
    {
    }

    /// <summary>
    /// Reports false for DB2. As a protected override, this leaves the decision about composite
    /// queries to QueryCompilerBase, which reads it.
    /// </summary>
    protected override bool SupportsCompositeQueries => false;
  }
}
