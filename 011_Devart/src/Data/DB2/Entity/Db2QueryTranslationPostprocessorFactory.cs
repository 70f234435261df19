/*
 * Supplies EF Core with the DB2 query translation postprocessor. The factory passes its
 * dependencies to the base and creates a Db2QueryTranslationPostprocessor for each query
 * compilation context it is given.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.DB2.Entity
{
	internal class Db2QueryTranslationPostprocessorFactory : RelationalQueryPostprocessorFactory
	{
		public Db2QueryTranslationPostprocessorFactory(QueryTranslationPostprocessorDependencies dependencies, RelationalQueryTranslationPostprocessorDependencies relationalDependencies, IRelationalTypeMappingSource typeMappingSource)
			: base(dependencies, relationalDependencies, typeMappingSource)
		{
		}

		protected override QueryTranslationPostprocessor CreatePostprocessor(QueryTranslationPostprocessorDependencies dependencies, RelationalQueryTranslationPostprocessorDependencies relationalDependencies, IRelationalTypeMappingSource typeMappingSource, QueryCompilationContext queryCompilationContext)
		{
			// The DB2 postprocessor takes the compilation context before the type mapping source,
			// the reverse of this method's parameter order.
			return new Db2QueryTranslationPostprocessor(dependencies, relationalDependencies, queryCompilationContext, typeMappingSource);
		}
	}
}
