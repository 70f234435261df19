/*
 * Supplies the query pipeline's select expressions: both overloads of Create, with and without a
 * table alias, build a ProviderSelectExpression from the factory's dependencies and the given
 * compilation context instead of the base relational type.
 */
using Microsoft.EntityFrameworkCore.Query.Expressions;

namespace Devart.Common.Entity
{
    internal class EntitySelectExpressionFactory : SelectExpressionFactory
    {
        public EntitySelectExpressionFactory(SelectExpressionDependencies dependencies) : base(dependencies)
        {
        }

        public override SelectExpression Create(Microsoft.EntityFrameworkCore.Query.RelationalQueryCompilationContext queryCompilationContext)
        {
            return new ProviderSelectExpression(Dependencies, queryCompilationContext);
        }

        public override SelectExpression Create(Microsoft.EntityFrameworkCore.Query.RelationalQueryCompilationContext queryCompilationContext, string alias)
        {
            return new ProviderSelectExpression(Dependencies, queryCompilationContext, alias);
        }
    }
}
