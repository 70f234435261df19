/*
 * Creates the DB2 SQL generators for composed queries and for raw SQL queries. Composed queries
 * first go through DummyTableAdder and then to Db2SqlGenerator, which receives the provider
 * settings taken from the DB2 type mapper.
 */
using System.Data.Common.CommandTrees;
using System.Linq.Expressions;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Query.Expressions;
using Microsoft.EntityFrameworkCore.Query.Sql;
using Microsoft.EntityFrameworkCore.Query.Sql.Internal;

namespace Devart.Data.DB2.Entity
{
	internal partial class DB2QuerySqlGeneratorFactory : IQuerySqlGeneratorFactory
	{
		private QuerySqlGeneratorDependencies dependencies;

		public DB2QuerySqlGeneratorFactory(QuerySqlGeneratorDependencies dependencies)
		{
			ArgumentValidator.ThrowIfNull(dependencies, "dependencies");
			this.dependencies = dependencies;
			// The cast throws InvalidCastException unless the registered relational type mapper is
			// a DB2TypeMapper.
			this.typeMapper = (DB2TypeMapper)dependencies.RelationalTypeMapper;
		}

		public IQuerySqlGenerator CreateDefault(SelectExpression selectExpression)
		{
			ArgumentValidator.ThrowIfNull(selectExpression, "selectExpression");

			DummyTableAdder tableAdder = new DummyTableAdder(this.typeMapper);
			// The expression is rewritten before the generator sees it.
			// ExpressionVisitor.VisitAndConvert throws if the rewritten node is no longer a
			// SelectExpression, and it names "CreateGenerator" in that error.
			selectExpression = tableAdder.VisitAndConvert(selectExpression, "CreateGenerator");
			return new Db2SqlGenerator(this.dependencies, selectExpression, this.typeMapper.ProviderSettings);
		}

		public IQuerySqlGenerator CreateFromSql(SelectExpression selectExpression, string sql, Expression arguments)
		{
			ArgumentValidator.ThrowIfNull(selectExpression, "selectExpression");
			ArgumentValidator.ThrowIfNull(sql, "sql");
			ArgumentValidator.ThrowIfNull(arguments, "arguments");

			// Raw SQL is not passed through DummyTableAdder and uses the stock non-composed
			// generator.
			return new FromSqlNonComposedQuerySqlGenerator(this.dependencies, selectExpression, sql, arguments);
		}
	}
}
