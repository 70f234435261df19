/*
 * The DB2 type mapper that the query model visitor factory and the query SQL generator factory
 * hand to the visitors and generators they make.
 */
namespace Devart.Data.DB2.Entity
{
  internal partial class Db2QueryModelVisitorFactory
  {
    private readonly DB2TypeMapper typeMapper;
  }

  internal partial class DB2QuerySqlGeneratorFactory
  {
    private readonly DB2TypeMapper typeMapper;
  }
}
