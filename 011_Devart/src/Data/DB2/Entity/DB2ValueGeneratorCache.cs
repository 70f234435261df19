/*
 * Uses the stock value generator cache unchanged under a DB2-specific type.
 */
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace Devart.Data.DB2.Entity
{
    internal class DB2ValueGeneratorCache : ValueGeneratorCache
    {
        public DB2ValueGeneratorCache(ValueGeneratorCacheDependencies dependencies)
            : base(dependencies)
        {
        }
    }
}
