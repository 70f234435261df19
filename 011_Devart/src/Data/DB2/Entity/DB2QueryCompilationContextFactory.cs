/*
 * Builds the DB2 query compilation context, choosing synchronous or asynchronous LINQ operator and
 * query method providers.
 */
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.Internal;

namespace Devart.Data.DB2.Entity
{
    internal class DB2QueryCompilationContextFactory : RelationalQueryCompilationContextFactory
    {
        public DB2QueryCompilationContextFactory(
            QueryCompilationContextDependencies queryCompilationContextDependencies,
            RelationalQueryCompilationContextDependencies relationalQueryCompilationContextDependencies)
            : base(queryCompilationContextDependencies, relationalQueryCompilationContextDependencies)
        {
        }

        /// <summary>
        /// The async flag picks which pair of operator and method providers is used. Both branches
        /// pass the same dependencies and the TrackQueryResults setting inherited from the base
        /// factory.
        /// </summary>
        public override QueryCompilationContext Create(bool async)
        {
            return async
                ? new Db2QueryCompilationContext(Dependencies, new AsyncLinqOperatorProvider(), new AsyncQueryMethodProvider(), TrackQueryResults)
                : new Db2QueryCompilationContext(Dependencies, new LinqOperatorProvider(), new QueryMethodProvider(), TrackQueryResults);
        }
    }
}
