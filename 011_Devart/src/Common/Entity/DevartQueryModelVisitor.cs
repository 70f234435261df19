/*
 * Runs the relational base visitor over a LINQ query model, then passes each SQL SELECT recorded
 * for the main from clause, and for each body clause that is a query source, to RegisterSelect,
 * and passes every where clause to the predicate rewriter. The rewriter exists only when
 * ShouldCollectFilters is false; the default returns true, so only a subclass overriding it gets
 * rewriting. TypeMapper is set once, at construction, and must not be null.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Remotion.Linq;
using Remotion.Linq.Clauses;

namespace Devart.Common.Entity
{
  internal abstract class DevartQueryModelVisitor : RelationalQueryModelVisitor
  {
    private PredicateRewriter _predicateRewriter;
    private EntityTypeMapper2 _typeMapper;

    public DevartQueryModelVisitor(
      EntityQueryModelVisitorDependencies dependencies,
      RelationalQueryModelVisitorDependencies relationalDependencies,
      RelationalQueryCompilationContext queryCompilationContext,
      RelationalQueryModelVisitor parentQueryModelVisitor,
      EntityTypeMapper2 typeMapper) :
      base(dependencies, relationalDependencies, queryCompilationContext, parentQueryModelVisitor)
    {
      ArgumentValidator.ThrowIfNull(typeMapper, "typeMapper");
      TypeMapper = typeMapper;

      // ShouldCollectFilters is virtual and is read here during construction, before any derived
      // constructor body has run.
      if (!ShouldCollectFilters)
        _predicateRewriter = new PredicateRewriter();
    }

    public override void VisitQueryModel(QueryModel queryModel)
    {
      // The base visit runs first, so the SELECT expressions it records per query source exist for
      // the lookups below.
      base.VisitQueryModel(queryModel);

      SelectExpression mainSelect;
      if (QueriesBySource.TryGetValue(queryModel.MainFromClause, out mainSelect))
        RegisterSelect(mainSelect);

      ObservableCollection<IBodyClause> bodyClauses = queryModel.BodyClauses;
      foreach (IQuerySource querySource in bodyClauses.OfType<IQuerySource>())
      {
        SelectExpression select;
        if (QueriesBySource.TryGetValue(querySource, out select))
          RegisterSelect(select);
      }

      if (_predicateRewriter != null)
      {
        foreach (WhereClause whereClause in bodyClauses.OfType<WhereClause>())
          _predicateRewriter.RewriteWhere(whereClause);
      }
    }

    protected virtual void RegisterSelect(SelectExpression select)
    {
      if (_predicateRewriter != null)
        _predicateRewriter.Rewrite(select);
    }

    protected EntityTypeMapper2 TypeMapper
    {
      get { return _typeMapper; }
      private set { _typeMapper = value; }
    }

    protected virtual bool ShouldCollectFilters
    {
      get { return true; }
    }
  }
}
