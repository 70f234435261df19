/*
 * Supplies DB2 details to the shared object filter: the expression that reads the current schema,
 * and a flag saying schemas cannot be dropped.
 */
namespace Devart.Data.DB2.Entity
{
    /// <summary>
    /// DB2 existing schema name keywords
    /// </summary>
    internal class Db2SqlSyntax : global::Devart.Common.Entity.ObjectFilter
    {

        public Db2SqlSyntax()
        {
        }

        internal override string GetCurrentSchemaSql
        {
            get { return "CURRENT SCHEMA"; }
        }


        protected override bool SupportsDropSchema
        {
            get { return false; }
        }
    }
}
