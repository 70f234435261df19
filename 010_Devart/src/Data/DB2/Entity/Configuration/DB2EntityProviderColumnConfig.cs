/*
 * Holds the DB2 setting for numeric identity columns, which is GeneratedAlwaysAsIdentity when the
 * object is created.
 */
namespace Devart.Data.DB2.Entity.Configuration
{
    public class DB2EntityProviderColumnConfig : Common.Entity.DbEntityProviderConfig
    {
        NumericIdentityBehavior numericIdentityBehavior;

        internal DB2EntityProviderColumnConfig() : base()
        {
            NumericIdentityBehavior = NumericIdentityBehavior.GeneratedAlwaysAsIdentity;
        }

        public NumericIdentityBehavior NumericIdentityBehavior
        {
            get { return this.numericIdentityBehavior; }
            set { this.numericIdentityBehavior = value; }
        }
    }
}
