/*
 * Specializes the shared SQL helper for DB2: "@" parameter prefix, Db2SqlNaming for identifiers,
 * and no schema resolver.
 */
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Data.DB2.Entity
{
    internal class DB2SqlGenerationHelper : EntitySqlGenerationHelper
    {
        public DB2SqlGenerationHelper(RelationalSqlGenerationHelperDependencies dependencies) : base(dependencies)
        {
        }

    	protected override string GetParameterPrefix()
    	{
    		return "@";
    	}

        protected override NameTransformer GetKeywordSet()
        {
            return Db2SqlNaming.Instance;
        }

        /// <summary>
        /// Because this returns null, the inherited Resolver property is null for DB2.
        /// </summary>
        protected override ValueLiteralFormatter GetSchemaResolver()
        {
            return null;
        }
    }
}
