/*
 * Holds the DB2 column option for numeric identity behavior, which starts as
 * GeneratedAlwaysAsIdentity.
 */
namespace Devart.Data.DB2.Entity.Configuration
{
  using global::Devart.Common.Entity;

  public class DB2EntityProviderColumnConfig : DbEntityProviderConfig
  {
    private NumericIdentityBehavior numericIdentityBehavior;

    internal DB2EntityProviderColumnConfig()
    {
      this.NumericIdentityBehavior = NumericIdentityBehavior.GeneratedAlwaysAsIdentity;
    }

    public NumericIdentityBehavior NumericIdentityBehavior
    {
      get { return this.numericIdentityBehavior; }
      set { this.numericIdentityBehavior = value; }
    }
  }
}
