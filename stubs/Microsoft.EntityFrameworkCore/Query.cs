/* Stand-in for EF Core 2.2 query compilation (Microsoft.EntityFrameworkCore.Query*): compilation contexts,
   query model visitors and the member/method translators, as far as the DB2 provider derives from them.
   Only what the DB2 provider calls and overrides; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using Remotion.Linq;

namespace Microsoft.EntityFrameworkCore.Query.Internal
{
  public interface ILinqOperatorProvider { }
  public interface IQueryMethodProvider { }
  public class LinqOperatorProvider : ILinqOperatorProvider { }
  public class AsyncLinqOperatorProvider : ILinqOperatorProvider { }
  public class QueryMethodProvider : IQueryMethodProvider { }
  public class AsyncQueryMethodProvider : IQueryMethodProvider { }
}

namespace Microsoft.EntityFrameworkCore.Query
{
  public sealed class QueryCompilationContextDependencies
  {
    public QueryCompilationContextDependencies(IModel model, ICurrentDbContext currentContext)
    {
      Model = model;
      CurrentContext = currentContext;
    }

    public IModel Model { get; }
    public ICurrentDbContext CurrentContext { get; }
  }

  public class QueryCompilationContext
  {
    public QueryCompilationContext(QueryCompilationContextDependencies dependencies, ILinqOperatorProvider linqOperatorProvider, IQueryMethodProvider queryMethodProvider, bool trackQueryResults)
    {
      Model = dependencies.Model;
      LinqOperatorProvider = linqOperatorProvider;
      QueryMethodProvider = queryMethodProvider;
      TrackQueryResults = trackQueryResults;
    }

    public virtual IModel Model { get; }
    public virtual ILinqOperatorProvider LinqOperatorProvider { get; }
    public virtual IQueryMethodProvider QueryMethodProvider { get; }
    public virtual bool TrackQueryResults { get; }
  }

  public class RelationalQueryCompilationContext : QueryCompilationContext
  {
    public RelationalQueryCompilationContext(QueryCompilationContextDependencies dependencies, ILinqOperatorProvider linqOperatorProvider, IQueryMethodProvider queryMethodProvider, bool trackQueryResults)
      : base(dependencies, linqOperatorProvider, queryMethodProvider, trackQueryResults)
    {
    }

    public virtual int ParameterLimit => 2100;
    public virtual bool IsLateralJoinSupported => false;
  }

  public interface IQueryCompilationContextFactory
  {
    QueryCompilationContext Create(bool async);
  }

  public sealed class RelationalQueryCompilationContextDependencies
  {
    public RelationalQueryCompilationContextDependencies()
    {
    }
  }

  public class RelationalQueryCompilationContextFactory : IQueryCompilationContextFactory
  {
    public RelationalQueryCompilationContextFactory(QueryCompilationContextDependencies dependencies, RelationalQueryCompilationContextDependencies relationalDependencies)
    {
      Dependencies = dependencies;
    }

    protected virtual QueryCompilationContextDependencies Dependencies { get; }
    /// <summary>
    /// Always true in this stub. EF Core tracks results only when the current context's
    /// QueryTrackingBehavior is TrackAll.
    /// </summary>
    protected virtual bool TrackQueryResults => true;

    public virtual QueryCompilationContext Create(bool async) =>
      async
        ? new RelationalQueryCompilationContext(Dependencies, new AsyncLinqOperatorProvider(), new AsyncQueryMethodProvider(), TrackQueryResults)
        : new RelationalQueryCompilationContext(Dependencies, new LinqOperatorProvider(), new QueryMethodProvider(), TrackQueryResults);
  }

  public sealed class EntityQueryModelVisitorDependencies
  {
    public EntityQueryModelVisitorDependencies()
    {
    }
  }

  public sealed class RelationalQueryModelVisitorDependencies
  {
    public RelationalQueryModelVisitorDependencies(ISelectExpressionFactory selectExpressionFactory)
    {
      SelectExpressionFactory = selectExpressionFactory;
    }

    public ISelectExpressionFactory SelectExpressionFactory { get; }
  }

  public abstract class EntityQueryModelVisitor : QueryModelVisitorBase
  {
    protected EntityQueryModelVisitor(EntityQueryModelVisitorDependencies dependencies, QueryCompilationContext queryCompilationContext)
    {
      QueryCompilationContext = queryCompilationContext;
    }

    public virtual QueryCompilationContext QueryCompilationContext { get; }
    public virtual Expression Expression { get; set; }
  }

  /// <summary>
  /// Holds state only here: it visits no query model clauses and builds no SQL. EF Core's visitor
  /// translates the query model into SelectExpressions.
  /// </summary>
  public class RelationalQueryModelVisitor : EntityQueryModelVisitor
  {
    public RelationalQueryModelVisitor(EntityQueryModelVisitorDependencies dependencies, RelationalQueryModelVisitorDependencies relationalDependencies, RelationalQueryCompilationContext queryCompilationContext, RelationalQueryModelVisitor parentQueryModelVisitor)
      : base(dependencies, queryCompilationContext)
    {
      ParentQueryModelVisitor = parentQueryModelVisitor;
    }

    public virtual RelationalQueryModelVisitor ParentQueryModelVisitor { get; }
    public virtual ICollection<SelectExpression> Queries { get; } = new List<SelectExpression>();
    protected virtual Dictionary<Remotion.Linq.Clauses.IQuerySource, SelectExpression> QueriesBySource { get; } = new Dictionary<Remotion.Linq.Clauses.IQuerySource, SelectExpression>();
    public virtual bool RequiresClientEval { get; set; }
    public virtual bool RequiresClientFilter { get; set; }
    public virtual bool RequiresClientProjection { get; set; }
  }

  public interface IEntityQueryModelVisitorFactory
  {
    EntityQueryModelVisitor Create(QueryCompilationContext queryCompilationContext, EntityQueryModelVisitor parentEntityQueryModelVisitor);
  }

  public class RelationalQueryModelVisitorFactory : IEntityQueryModelVisitorFactory
  {
    public RelationalQueryModelVisitorFactory(EntityQueryModelVisitorDependencies dependencies, RelationalQueryModelVisitorDependencies relationalDependencies)
    {
      Dependencies = dependencies;
      RelationalDependencies = relationalDependencies;
    }

    protected virtual EntityQueryModelVisitorDependencies Dependencies { get; }
    protected virtual RelationalQueryModelVisitorDependencies RelationalDependencies { get; }

    public virtual EntityQueryModelVisitor Create(QueryCompilationContext queryCompilationContext, EntityQueryModelVisitor parentEntityQueryModelVisitor) =>
      new RelationalQueryModelVisitor(Dependencies, RelationalDependencies, (RelationalQueryCompilationContext)queryCompilationContext, (RelationalQueryModelVisitor)parentEntityQueryModelVisitor);
  }
}

namespace Microsoft.EntityFrameworkCore.Query.ExpressionVisitors
{
  public abstract class ExpressionVisitorBase : Remotion.Linq.Parsing.RelinqExpressionVisitor
  {
  }
}

namespace Microsoft.EntityFrameworkCore.Query.ExpressionTranslators
{
  public interface IMemberTranslator
  {
    Expression Translate(MemberExpression memberExpression);
  }

  public interface IMethodCallTranslator
  {
    Expression Translate(MethodCallExpression methodCallExpression);
  }

  public interface ICompositeMethodCallTranslator
  {
    Expression Translate(MethodCallExpression methodCallExpression, IModel model);
  }

  public sealed class RelationalCompositeMemberTranslatorDependencies
  {
    public RelationalCompositeMemberTranslatorDependencies() { }
  }

  public sealed class RelationalCompositeMethodCallTranslatorDependencies
  {
    public RelationalCompositeMethodCallTranslatorDependencies() { }
  }

  /* Asks the added translators in turn; the first non-null result wins. */
  public abstract class RelationalCompositeMemberTranslator : IMemberTranslator
  {
    private readonly List<IMemberTranslator> translators = new List<IMemberTranslator>();

    protected RelationalCompositeMemberTranslator(RelationalCompositeMemberTranslatorDependencies dependencies)
    {
    }

    public virtual Expression Translate(MemberExpression memberExpression) =>
      translators.Select(t => t.Translate(memberExpression)).FirstOrDefault(e => e != null);

    protected virtual void AddTranslators(IEnumerable<IMemberTranslator> translators) => this.translators.AddRange(translators);
  }

  public abstract class RelationalCompositeMethodCallTranslator : ICompositeMethodCallTranslator
  {
    private readonly List<IMethodCallTranslator> translators = new List<IMethodCallTranslator>();

    protected RelationalCompositeMethodCallTranslator(RelationalCompositeMethodCallTranslatorDependencies dependencies)
    {
    }

    /// <summary>
    /// The model argument is ignored here, so functions mapped in it with DbFunction are not
    /// translated. EF Core checks the model's mapped functions before asking the added translators.
    /// </summary>
    public virtual Expression Translate(MethodCallExpression methodCallExpression, IModel model) =>
      translators.Select(t => t.Translate(methodCallExpression)).FirstOrDefault(e => e != null);

    protected virtual void AddTranslators(IEnumerable<IMethodCallTranslator> translators) => this.translators.AddRange(translators);
  }
}
