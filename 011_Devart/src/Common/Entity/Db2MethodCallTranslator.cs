/*
 * Composes EF Core's relational method-call translation with one DB2-specific method translator,
 * built around the injected type mapper.
 */
namespace Devart.Common.Entity
{
  using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators;
  using Microsoft.EntityFrameworkCore.Storage;

  internal class Db2MethodCallTranslator : RelationalCompositeMethodCallTranslator
  {
    public Db2MethodCallTranslator(RelationalCompositeMethodCallTranslatorDependencies dependencies, IRelationalTypeMapper typeMapper) : base(dependencies)
    {
      // The cast requires the injected type mapper to be an EntityTypeMapper2, and any other
      // mapper type makes construction throw InvalidCastException.
      AddTranslators(new Db2MethodTranslatorImpl((EntityTypeMapper2)typeMapper));
    }
  }
}
