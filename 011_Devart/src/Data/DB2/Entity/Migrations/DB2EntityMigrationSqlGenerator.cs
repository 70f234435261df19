/*
 * Turns migration operations into DB2 commands. Each Generate call builds a new
 * Db2MigrationSqlGenerator, giving it the timestamp the previous call left behind. It reads back
 * the generator's timestamp afterwards, so consecutive calls on one instance share that value.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity.Migrations
{
	public class DB2EntityMigrationSqlGenerator : IMigrationsSqlGenerator
	{
		private IRelationalCommandBuilderFactory commandBuilderFactory;
		private ISqlGenerationHelper sqlGenerationHelper;
		private IRelationalTypeMapper typeMapper;
		/// <summary>
		/// Carried from one Generate call to the next; it starts at DateTime.MinValue.
		/// </summary>
		private DateTime timestamp;

		public DB2EntityMigrationSqlGenerator(IRelationalCommandBuilderFactory commandFactory, ISqlGenerationHelper sqlGenerator, IRelationalTypeMapper typeMapper)
		{
			ArgumentValidator.ThrowIfNull(commandFactory, "commandFactory");
			ArgumentValidator.ThrowIfNull(sqlGenerator, "sqlGenerator");
			ArgumentValidator.ThrowIfNull(typeMapper, "typeMapper");

			commandBuilderFactory = commandFactory;
			sqlGenerationHelper = sqlGenerator;
			this.typeMapper = typeMapper;
			timestamp = DateTime.MinValue;
		}

		public IReadOnlyList<MigrationCommand> Generate(
			IReadOnlyList<MigrationOperation> migrationOperations,
			IModel model)
		{
			string currentDatabase = null;
			// The database argument is ignored: version info always comes from the type mapper's
			// ProviderSettings, and the cast requires a DB2TypeMapper.
			Db2VersionInfo versionInfo = GetProviderVersion(currentDatabase);
			Db2MigrationSqlGenerator generator = CreateGenerator(model);
			IReadOnlyList<MigrationCommand> commands = generator.GenerateCommands(migrationOperations, versionInfo);
			// Saved so the generator for the next call starts from this one's timestamp.
			timestamp = generator.Timestamp;
			return commands;
		}

		private Db2VersionInfo GetProviderVersion(string database)
		{
			var versionInfo = ((DB2TypeMapper)this.typeMapper).ProviderSettings;
			return versionInfo;
		}

		private Db2MigrationSqlGenerator CreateGenerator(IModel model)
		{
			var generator = new Db2MigrationSqlGenerator(model, commandBuilderFactory, sqlGenerationHelper, typeMapper, timestamp);
			return generator;
		}
	}
}
