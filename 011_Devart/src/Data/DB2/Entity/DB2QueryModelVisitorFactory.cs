/*
 * Creates DB2-specific query model visitors for Entity Framework Core's relational query
 * compilation, passing each one the shared dependencies, its parent visitor and the type mapper
 * stored at construction.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.DB2.Entity
{
  internal partial class Db2QueryModelVisitorFactory : RelationalQueryModelVisitorFactory
  {
    public Db2QueryModelVisitorFactory(EntityQueryModelVisitorDependencies dependencies, RelationalQueryModelVisitorDependencies relationalDependencies, IRelationalTypeMapper typeMapper) : base(dependencies, relationalDependencies)
    {
      ArgumentValidator.ThrowIfNull((object) typeMapper, "typeMapper");
      // typeMapper is checked for null and must be a DB2TypeMapper, or the cast throws
      // InvalidCastException.
      this.typeMapper = (DB2TypeMapper) typeMapper;
    }

    public override EntityQueryModelVisitor Create(QueryCompilationContext queryCompilationContext, EntityQueryModelVisitor parentEntityQueryModelVisitor)
    {
      ArgumentValidator.ThrowIfNull((object) queryCompilationContext, "queryCompilationContext");
      // The context must be relational and any parent a Db2QueryModelVisitor; a null parent passes
      // the cast.
      return (EntityQueryModelVisitor) new Db2QueryModelVisitor(this.Dependencies, this.RelationalDependencies, (RelationalQueryCompilationContext) queryCompilationContext, (Db2QueryModelVisitor) parentEntityQueryModelVisitor, this.typeMapper);
    }
  }
}
