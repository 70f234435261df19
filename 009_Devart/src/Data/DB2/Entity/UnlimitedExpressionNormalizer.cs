/*
 * ExpressionNormalizer variant whose MaxTermsPerGroup of -1 puts no cap on group size.
 */
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
  internal class UnlimitedExpressionNormalizer : ExpressionNormalizer {

    protected override int MaxTermsPerGroup
    {
      get { return -1; }
    }
  }
}
