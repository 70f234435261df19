using System;
using System.Data.Common;
using Devart.Common.Entity;
using Devart.Data.DB2;
using Devart.Data.DB2.Entity;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Microsoft.EntityFrameworkCore
{
	/// <summary>
	/// DB2 extension methods for DbContextOptionsBuilder.
	/// </summary>
	public static class DB2DbContextOptionsBuilderExtensions
	{
		/// <summary>
		/// Configures EF Core to use DB2 as the database provider.
		/// </summary>
		/// <param name="options">The DbContext options builder on which this extension for <see cref="IDbContextOptionsBuilderInfrastructure" /> is called.</param>
		/// <param name="connectionString">Connection string to database.</param>
		/// <param name="optionAction">An optional action to allow additional DB2-specific configuration.</param>
		/// <returns>The options builder, allowing it to be chained (fluent interface).</returns>
		public static DB2DbContextOptionsBuilder UseDB2(this DbContextOptionsBuilder options, string connectionString, Action<DB2DbContextOptionsBuilder> optionAction = null)
		{
			// A null connection string passes this check because ThrowIfEmpty rejects only the
			// zero-length string.
			ArgumentValidator.ThrowIfNull(options, "options");
			ArgumentValidator.ThrowIfEmpty(connectionString, "connectionString");

			// A copy of any existing DB2 extension is modified rather than the registered
			// instance, so settings from an earlier UseDB2 call carry over.
			DB2OptionsExtension extension = GetOrCreateExtension(options);
			extension = (DB2OptionsExtension)extension.WithConnectionString(connectionString);
			// Registering the extension replaces any earlier DB2 extension on the builder; the
			// returned builder wraps the same options builder.
			DB2DbContextOptionsBuilder builder = WithDB2Options(options, extension);
			// The option action runs after registration, so any change it makes goes through the
			// builder and updates the extension already added.
			optionAction?.Invoke(builder);
			return builder;
		}

		/// <summary>
		/// Configures EF Core to use DB2 as the database provider.
		/// </summary>
		/// <param name="options">The DbContext options builder on which this extension for <see cref="IDbContextOptionsBuilderInfrastructure" /> is called.</param>
		/// <param name="connection">An existing <see cref="DbConnection" /> to be used to connect to the database. If the connection is
		/// in the open state then EF will not open or close the connection. If the connection is in the
		/// closed state then EF will open and close the connection as needed.</param>
		/// <param name="optionAction">An optional action to allow additional DB2-specific configuration.</param>
		/// <returns>The options builder, allowing it to be chained (fluent interface).</returns>
		public static DB2DbContextOptionsBuilder UseDB2(this DbContextOptionsBuilder options, DbConnection connection, Action<DB2DbContextOptionsBuilder> optionAction = null)
		{
			ArgumentValidator.ThrowIfNull(options, "options");
			ArgumentValidator.ThrowIfNull(connection, "connection");

			// The caller's connection is always wrapped, so EF only ever sees a
			// DB2ConnectionWrapper.
			DB2OptionsExtension extension = GetOrCreateExtension(options);
			extension = (DB2OptionsExtension)extension.WithConnection(GetDB2Connection(connection));
			DB2DbContextOptionsBuilder builder = WithDB2Options(options, extension);
			optionAction?.Invoke(builder);
			return builder;
		}

		/// <summary>
		/// Returns a fresh instance in both cases; the registered extension is never mutated in
		/// place.
		/// </summary>
		private static DB2OptionsExtension GetOrCreateExtension(DbContextOptionsBuilder optionsBuilder)
		{
			DB2OptionsExtension originalExtension = optionsBuilder.Options.FindExtension<DB2OptionsExtension>();
			if (originalExtension != null)
				return new DB2OptionsExtension((DB2OptionsExtension)originalExtension);

			return new DB2OptionsExtension();
		}

		/// <summary>
		/// A wrapper passed in is unwrapped first so that wrappers never nest; any other connection
		/// type throws.
		/// </summary>
		private static DbConnection GetDB2Connection(DbConnection connection)
		{
			DbConnection internalConnection;
			if (connection is DB2Connection)
				internalConnection = connection;
			else if (connection is DB2ConnectionWrapper)
				internalConnection = ((DB2ConnectionWrapper)connection).InnerConnection;
			else
				throw new InvalidOperationException("Unexpected connection type '" + connection.GetType().FullName + "'.");

			return new DB2ConnectionWrapper(internalConnection);
		}

		private static DB2DbContextOptionsBuilder WithDB2Options(DbContextOptionsBuilder optionsBuilder, DB2OptionsExtension extension)
		{
			((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(extension);
			// Chaining continues on the DB2-specific builder over the same underlying options
			// builder.
			return new DB2DbContextOptionsBuilder(optionsBuilder);
		}
	}
}
