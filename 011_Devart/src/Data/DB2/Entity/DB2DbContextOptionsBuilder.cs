using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Devart.Data.DB2.Entity
{
	/// <summary>
	/// Allows DB2-specific configuration to be performed on <see cref="DbContextOptions" />.
	/// </summary>
	public class DB2DbContextOptionsBuilder : RelationalDbContextOptionsBuilder<DB2DbContextOptionsBuilder, DB2OptionsExtension>
	{
		/// <summary>
		/// Exists so DB2-specific options can be chained off UseDB2.
		/// </summary>
		public DB2DbContextOptionsBuilder(DbContextOptionsBuilder optionsBuilder) : base(optionsBuilder)
		{
		}
	}
}
