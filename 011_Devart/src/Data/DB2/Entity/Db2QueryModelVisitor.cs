/*
 * Specialises the shared query model visitor for DB2, passing every constructor argument straight
 * to the base and changing only two members.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Query;

namespace Devart.Data.DB2.Entity
{
  internal class Db2QueryModelVisitor : DevartQueryModelVisitor
  {
    public Db2QueryModelVisitor(EntityQueryModelVisitorDependencies dependencies, RelationalQueryModelVisitorDependencies relationalDependencies, RelationalQueryCompilationContext queryCompilationContext, RelationalQueryModelVisitor parentQueryModelVisitor, DB2TypeMapper typeMapper) : base(dependencies, relationalDependencies, queryCompilationContext, parentQueryModelVisitor, typeMapper)
    {
    }

    protected DB2TypeMapper GetSqlVisitor => (DB2TypeMapper)TypeMapper;

    /// <summary>
    /// Overrides the base flag with a constant false for every DB2 query.
    /// </summary>
    protected override bool ShouldCollectFilters => false;
  }
}
