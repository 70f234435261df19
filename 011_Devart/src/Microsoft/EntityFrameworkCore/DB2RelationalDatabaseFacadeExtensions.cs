using Devart.Data.DB2;
using Devart.Data.DB2.Entity;
using System;
using System.Data.Common;

namespace Microsoft.EntityFrameworkCore
{
	using Microsoft.EntityFrameworkCore.Infrastructure;

	/// <summary>
	/// Extension methods for relational-specific parts of <see cref="DatabaseFacade"/>.
	/// </summary>
	public static class DB2RelationalDatabaseFacadeExtensions
	{
		/// <summary>
		/// Returns the DB2 specific connection object.
		/// </summary>
		/// <param name="databaseFacade">Database facade.</param>
		/// <returns>The connection object being used by EF.</returns>
		public static DB2Connection GetDB2Connection(this DatabaseFacade databaseFacade)
		{
			// Throws InvalidCastException when the facade's connection does not implement
			// IDB2ConnectionAdapter.
			return ((IDB2ConnectionAdapter)RelationalDatabaseFacadeExtensions.GetDbConnection(databaseFacade)).Connection;
		}

		/// <summary>
		/// Determines whether DB2 database is being used.
		/// </summary>
		/// <returns>True if DB2 is being used.</returns>
		public static bool IsDB2(this DatabaseFacade databaseFacade)
		{
			// Ordinal comparison, so the provider name must match exactly, including case.
			return string.Equals(databaseFacade.ProviderName, "Devart.Data.DB2.Entity.EFCore", StringComparison.Ordinal);
		}
	}
}
