/*
 * Composes EF Core's relational member translation with one DB2-specific member translator,
 * registered when an instance is built. The translator array is static, so every instance
 * registers the same single translator object.
 */
namespace Devart.Common.Entity
{
  using Microsoft.EntityFrameworkCore.Query.ExpressionTranslators;

  internal class Db2MemberTranslator : RelationalCompositeMemberTranslator
  {
    public Db2MemberTranslator(RelationalCompositeMemberTranslatorDependencies dependencies) : base(dependencies)
    {
      AddTranslators(_memberTranslators);
    }

    /// <summary>
    /// Static and shared, so every instance of this class hands the same translator object to its
    /// base composite.
    /// </summary>
    private static readonly IMemberTranslator[] _memberTranslators =
    {
      new Db2MemberTranslatorImpl()
    };

  }
}
