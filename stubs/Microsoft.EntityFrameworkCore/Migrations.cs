/* Stand-in for EF Core 2.2 migrations (Microsoft.EntityFrameworkCore.Migrations*): the operations, the
   migration commands and their list builder, the SQL generator interface, the history repository base and
   the annotation provider. Only what the DB2 provider calls and overrides; not EF Core itself. */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;

namespace Microsoft.EntityFrameworkCore.Migrations.Operations
{
  public abstract class MigrationOperation : Annotatable
  {
    public virtual bool IsDestructiveChange { get; set; }
  }

  public class ColumnOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual Type ClrType { get; set; }
    public virtual string ColumnType { get; set; }
    public virtual bool? IsUnicode { get; set; }
    public virtual bool IsFixedLength { get; set; }
    public virtual int? MaxLength { get; set; }
    public virtual bool IsRowVersion { get; set; }
    public virtual bool IsNullable { get; set; }
    public virtual object DefaultValue { get; set; }
    public virtual string DefaultValueSql { get; set; }
    public virtual string ComputedColumnSql { get; set; }
  }

  public class AddColumnOperation : ColumnOperation { }

  public class AlterColumnOperation : ColumnOperation
  {
    public virtual ColumnOperation OldColumn { get; set; } = new ColumnOperation();
  }

  public class DropColumnOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
  }

  public class RenameColumnOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string NewName { get; set; }
  }

  public class AddPrimaryKeyOperation : MigrationOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string Name { get; set; }
    public virtual string[] Columns { get; set; }
  }

  public class DropPrimaryKeyOperation : MigrationOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string Name { get; set; }
  }

  public class AddUniqueConstraintOperation : MigrationOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string Name { get; set; }
    public virtual string[] Columns { get; set; }
  }

  public class DropUniqueConstraintOperation : MigrationOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string Name { get; set; }
  }

  public class AddForeignKeyOperation : MigrationOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string Name { get; set; }
    public virtual string[] Columns { get; set; }
    public virtual string PrincipalSchema { get; set; }
    public virtual string PrincipalTable { get; set; }
    public virtual string[] PrincipalColumns { get; set; }
    public virtual ReferentialAction OnUpdate { get; set; }
    public virtual ReferentialAction OnDelete { get; set; }
  }

  public class DropForeignKeyOperation : MigrationOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string Name { get; set; }
  }

  public class CreateIndexOperation : MigrationOperation
  {
    public virtual bool IsUnique { get; set; }
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
    public virtual string[] Columns { get; set; }
    public virtual string Filter { get; set; }
  }

  public class DropIndexOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
  }

  public class RenameIndexOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string NewName { get; set; }
    public virtual string Schema { get; set; }
    public virtual string Table { get; set; }
  }

  public class CreateTableOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual AddPrimaryKeyOperation PrimaryKey { get; set; }
    public virtual List<AddColumnOperation> Columns { get; } = new List<AddColumnOperation>();
    public virtual List<AddForeignKeyOperation> ForeignKeys { get; } = new List<AddForeignKeyOperation>();
    public virtual List<AddUniqueConstraintOperation> UniqueConstraints { get; } = new List<AddUniqueConstraintOperation>();
  }

  public class DropTableOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
  }

  public class RenameTableOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual string NewName { get; set; }
    public virtual string NewSchema { get; set; }
  }

  public class AlterTableOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
  }

  public class EnsureSchemaOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
  }

  public class DropSchemaOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
  }

  public class SequenceOperation : MigrationOperation
  {
    public virtual int IncrementBy { get; set; } = 1;
    public virtual long? MaxValue { get; set; }
    public virtual long? MinValue { get; set; }
    public virtual bool IsCyclic { get; set; }
  }

  public class CreateSequenceOperation : SequenceOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Name { get; set; }
    public virtual Type ClrType { get; set; }
    public virtual long StartValue { get; set; } = 1L;
  }

  public class AlterSequenceOperation : SequenceOperation
  {
    public virtual string Schema { get; set; }
    public virtual string Name { get; set; }
  }

  public class DropSequenceOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
  }

  public class RenameSequenceOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual string NewName { get; set; }
    public virtual string NewSchema { get; set; }
  }

  public class RestartSequenceOperation : MigrationOperation
  {
    public virtual string Name { get; set; }
    public virtual string Schema { get; set; }
    public virtual long StartValue { get; set; } = 1L;
  }

  public class SqlOperation : MigrationOperation
  {
    public virtual string Sql { get; set; }
    public virtual bool SuppressTransaction { get; set; }
  }

  public class InsertDataOperation : MigrationOperation
  {
    public virtual string Table { get; set; }
    public virtual string Schema { get; set; }
    public virtual string[] Columns { get; set; }
    public virtual object[,] Values { get; set; }
  }

  public class DeleteDataOperation : MigrationOperation
  {
    public virtual string Table { get; set; }
    public virtual string Schema { get; set; }
    public virtual string[] KeyColumns { get; set; }
    public virtual object[,] KeyValues { get; set; }
  }

  public class UpdateDataOperation : MigrationOperation
  {
    public virtual string Table { get; set; }
    public virtual string Schema { get; set; }
    public virtual string[] KeyColumns { get; set; }
    public virtual object[,] KeyValues { get; set; }
    public virtual string[] Columns { get; set; }
    public virtual object[,] Values { get; set; }
  }

  public class AlterDatabaseOperation : MigrationOperation { }
}

namespace Microsoft.EntityFrameworkCore.Migrations
{
  public enum ReferentialAction
  {
    NoAction,
    Restrict,
    Cascade,
    SetNull,
    SetDefault
  }

  public class MigrationCommand
  {
    private readonly IRelationalCommand relationalCommand;

    public MigrationCommand(IRelationalCommand relationalCommand, bool transactionSuppressed = false)
    {
      this.relationalCommand = relationalCommand;
      TransactionSuppressed = transactionSuppressed;
    }

    public virtual bool TransactionSuppressed { get; }
    public virtual string CommandText => relationalCommand.CommandText;
    public virtual int ExecuteNonQuery(IRelationalConnection connection, IReadOnlyDictionary<string, object> parameterValues = null) =>
      relationalCommand.ExecuteNonQuery(connection, parameterValues);
  }

  /* Builds commands; EndCommand closes the text written since the last one into a command. */
  public class MigrationCommandListBuilder
  {
    private readonly List<MigrationCommand> commands = new List<MigrationCommand>();
    private readonly IRelationalCommandBuilderFactory commandBuilderFactory;
    private IRelationalCommandBuilder commandBuilder;

    public MigrationCommandListBuilder(IRelationalCommandBuilderFactory commandBuilderFactory)
    {
      this.commandBuilderFactory = commandBuilderFactory;
      commandBuilder = commandBuilderFactory.Create();
    }

    public virtual IReadOnlyList<MigrationCommand> GetCommandList() => commands;

    public virtual MigrationCommandListBuilder EndCommand(bool suppressTransaction = false)
    {
      if (commandBuilder.GetLength() != 0)
      {
        commands.Add(new MigrationCommand(commandBuilder.Build(), suppressTransaction));
        commandBuilder = commandBuilderFactory.Create();
      }
      return this;
    }

    public virtual MigrationCommandListBuilder Append(object o)
    {
      commandBuilder.Append(o);
      return this;
    }

    public virtual MigrationCommandListBuilder AppendLine()
    {
      commandBuilder.AppendLine();
      return this;
    }

    public virtual MigrationCommandListBuilder AppendLine(object o)
    {
      commandBuilder.AppendLine(o);
      return this;
    }

    public virtual MigrationCommandListBuilder AppendLines(object o)
    {
      commandBuilder.AppendLines(o);
      return this;
    }

    public virtual IDisposable Indent() => commandBuilder.Indent();
  }

  public interface IMigrationsSqlGenerator
  {
    IReadOnlyList<MigrationCommand> Generate(IReadOnlyList<MigrationOperation> operations, IModel model = null);
  }

  public interface IMigrationCommandExecutor
  {
    void ExecuteNonQuery(IEnumerable<MigrationCommand> migrationCommands, IRelationalConnection connection);
  }

  public class MigrationCommandExecutor : IMigrationCommandExecutor
  {
    /// <summary>
    /// Runs each command on the opened connection without any transaction and never reads
    /// TransactionSuppressed. EF Core's executor instead wraps the commands that do not suppress
    /// transactions in a transaction and commits it.
    /// </summary>
    public virtual void ExecuteNonQuery(IEnumerable<MigrationCommand> migrationCommands, IRelationalConnection connection)
    {
      connection.Open();
      try
      {
        foreach (var command in migrationCommands)
          command.ExecuteNonQuery(connection);
      }
      finally
      {
        connection.Close();
      }
    }
  }

  public interface IMigrationsModelDiffer
  {
    bool HasDifferences(IModel source, IModel target);
    IReadOnlyList<MigrationOperation> GetDifferences(IModel source, IModel target);
  }

  public class HistoryRow
  {
    public HistoryRow(string migrationId, string productVersion)
    {
      MigrationId = migrationId;
      ProductVersion = productVersion;
    }

    public virtual string MigrationId { get; }
    public virtual string ProductVersion { get; }
  }

  public interface IHistoryRepository
  {
    bool Exists();
    IReadOnlyList<HistoryRow> GetAppliedMigrations();
    string GetCreateScript();
    string GetCreateIfNotExistsScript();
    string GetInsertScript(HistoryRow row);
    string GetDeleteScript(string migrationId);
    string GetBeginIfNotExistsScript(string migrationId);
    string GetBeginIfExistsScript(string migrationId);
    string GetEndIfScript();
  }

  public sealed class HistoryRepositoryDependencies
  {
    public HistoryRepositoryDependencies(Storage.IRelationalDatabaseCreator databaseCreator, IRawSqlCommandBuilder rawSqlCommandBuilder, IRelationalConnection connection, IDbContextOptions options, IMigrationsModelDiffer modelDiffer, IMigrationsSqlGenerator migrationsSqlGenerator, ISqlGenerationHelper sqlGenerationHelper, IRelationalTypeMapper typeMapper)
    {
      DatabaseCreator = databaseCreator;
      RawSqlCommandBuilder = rawSqlCommandBuilder;
      Connection = connection;
      Options = options;
      ModelDiffer = modelDiffer;
      MigrationsSqlGenerator = migrationsSqlGenerator;
      SqlGenerationHelper = sqlGenerationHelper;
      TypeMapper = typeMapper;
    }

    public Storage.IRelationalDatabaseCreator DatabaseCreator { get; }
    public IRawSqlCommandBuilder RawSqlCommandBuilder { get; }
    public IRelationalConnection Connection { get; }
    public IDbContextOptions Options { get; }
    public IMigrationsModelDiffer ModelDiffer { get; }
    public IMigrationsSqlGenerator MigrationsSqlGenerator { get; }
    public ISqlGenerationHelper SqlGenerationHelper { get; }
    public IRelationalTypeMapper TypeMapper { get; }
  }

  /* The __EFMigrationsHistory table: reads applied migrations and writes the scripts around them. */
  public abstract class HistoryRepository : IHistoryRepository
  {
    public const string DefaultTableName = "__EFMigrationsHistory";

    protected HistoryRepository(HistoryRepositoryDependencies dependencies)
    {
      Dependencies = dependencies;
      var extension = RelationalOptionsExtension.Extract(dependencies.Options);
      TableName = extension.MigrationsHistoryTableName ?? DefaultTableName;
      TableSchema = extension.MigrationsHistoryTableSchema;
    }

    protected virtual HistoryRepositoryDependencies Dependencies { get; }
    protected virtual ISqlGenerationHelper SqlGenerationHelper => Dependencies.SqlGenerationHelper;
    protected virtual string TableName { get; }
    protected virtual string TableSchema { get; }
    protected virtual string MigrationIdColumnName => "MigrationId";
    protected virtual string ProductVersionColumnName => "ProductVersion";
    protected abstract string ExistsSql { get; }
    protected abstract bool InterpretExistsResult(object value);

    public virtual bool Exists() =>
      Dependencies.DatabaseCreator.Exists() && InterpretExistsResult(Dependencies.RawSqlCommandBuilder.Build(ExistsSql).ExecuteScalar(Dependencies.Connection, null));

    public virtual IReadOnlyList<HistoryRow> GetAppliedMigrations()
    {
      var rows = new List<HistoryRow>();
      if (!Exists())
        return rows;
      var command = Dependencies.RawSqlCommandBuilder.Build(GetAppliedMigrationsSql);
      using (var reader = command.ExecuteReader(Dependencies.Connection, null))
        while (reader.Read())
          rows.Add(new HistoryRow(reader.DbDataReader.GetString(0), reader.DbDataReader.GetString(1)));
      return rows;
    }

    protected virtual string GetAppliedMigrationsSql =>
      "SELECT " + SqlGenerationHelper.DelimitIdentifier(MigrationIdColumnName) + ", " + SqlGenerationHelper.DelimitIdentifier(ProductVersionColumnName) + Environment.NewLine +
      "FROM " + SqlGenerationHelper.DelimitIdentifier(TableName, TableSchema) + Environment.NewLine +
      "ORDER BY " + SqlGenerationHelper.DelimitIdentifier(MigrationIdColumnName) + SqlGenerationHelper.StatementTerminator;

    private IModel model;

    /* The history table: MigrationId (key, up to 150 characters) and ProductVersion (up to 32). */
    protected virtual void ConfigureTable(Metadata.Builders.EntityTypeBuilder<HistoryRow> history)
    {
      var migrationId = history.Metadata.FindProperty("MigrationId") as Metadata.Internal.Property ?? ((Metadata.Internal.EntityType)history.Metadata).AddProperty("MigrationId", typeof(string));
      migrationId.IsNullable = false;
      migrationId["MaxLength"] = 150;
      migrationId.Relational().ColumnName = MigrationIdColumnName;
      var productVersion = history.Metadata.FindProperty("ProductVersion") as Metadata.Internal.Property ?? ((Metadata.Internal.EntityType)history.Metadata).AddProperty("ProductVersion", typeof(string));
      productVersion.IsNullable = false;
      productVersion["MaxLength"] = 32;
      productVersion.Relational().ColumnName = ProductVersionColumnName;
      var key = ((Metadata.Internal.EntityType)history.Metadata).SetPrimaryKey(new[] { migrationId });
      key.Relational().Name = "PK_" + TableName;
    }

    private IModel EnsureModel()
    {
      if (model == null)
      {
        var modelBuilder = new ModelBuilder(new Metadata.Conventions.ConventionSet());
        modelBuilder.Entity<HistoryRow>(history =>
        {
          ConfigureTable(history);
          history.ToTable(TableName, TableSchema);
        });
        model = modelBuilder.Model;
      }
      return model;
    }

    /* CREATE TABLE of the history table, written by the migrations SQL generator. */
    public virtual string GetCreateScript()
    {
      var operations = Dependencies.ModelDiffer.GetDifferences(null, EnsureModel());
      var commands = Dependencies.MigrationsSqlGenerator.Generate(operations, EnsureModel());
      return string.Concat(commands.Select(c => c.CommandText));
    }

    public abstract string GetCreateIfNotExistsScript();
    public abstract string GetInsertScript(HistoryRow row);
    public abstract string GetDeleteScript(string migrationId);
    public abstract string GetBeginIfNotExistsScript(string migrationId);
    public abstract string GetBeginIfExistsScript(string migrationId);
    public abstract string GetEndIfScript();
  }

  public interface IMigrationsAnnotationProvider
  {
    IEnumerable<IAnnotation> For(IModel model);
    IEnumerable<IAnnotation> For(IEntityType entityType);
    IEnumerable<IAnnotation> For(IProperty property);
    IEnumerable<IAnnotation> For(IKey key);
    IEnumerable<IAnnotation> For(IIndex index);
    IEnumerable<IAnnotation> For(IForeignKey foreignKey);
    IEnumerable<IAnnotation> For(ISequence sequence);
  }

  public sealed class MigrationsAnnotationProviderDependencies
  {
    public MigrationsAnnotationProviderDependencies()
    {
    }
  }

  public class MigrationsAnnotationProvider : IMigrationsAnnotationProvider
  {
    public MigrationsAnnotationProvider(MigrationsAnnotationProviderDependencies dependencies)
    {
    }

    public virtual IEnumerable<IAnnotation> For(IModel model) => Enumerable.Empty<IAnnotation>();
    public virtual IEnumerable<IAnnotation> For(IEntityType entityType) => Enumerable.Empty<IAnnotation>();
    public virtual IEnumerable<IAnnotation> For(IProperty property) => Enumerable.Empty<IAnnotation>();
    public virtual IEnumerable<IAnnotation> For(IKey key) => Enumerable.Empty<IAnnotation>();
    public virtual IEnumerable<IAnnotation> For(IIndex index) => Enumerable.Empty<IAnnotation>();
    public virtual IEnumerable<IAnnotation> For(IForeignKey foreignKey) => Enumerable.Empty<IAnnotation>();
    public virtual IEnumerable<IAnnotation> For(ISequence sequence) => Enumerable.Empty<IAnnotation>();
  }
}

namespace Microsoft.EntityFrameworkCore.Migrations.Internal
{
  /* Only creation from an empty model: one CreateTableOperation per entity type and one CreateIndexOperation
     per index. */
  public class MigrationsModelDiffer : IMigrationsModelDiffer
  {
    public virtual bool HasDifferences(IModel source, IModel target) => GetDifferences(source, target).Count > 0;

    public virtual IReadOnlyList<MigrationOperation> GetDifferences(IModel source, IModel target)
    {
      var operations = new List<MigrationOperation>();
      // Any non-null source model, or a null target, gives an empty list, so HasDifferences is
      // false for two non-empty models even when they differ. EF Core diffs both models instead.
      if (source != null || target == null)
        return operations;
      // Tables are emitted in the model's order and no EnsureSchemaOperation is produced for their
      // schemas. EF Core adds schema operations and sorts the creates so that principal tables
      // come before their dependents.
      foreach (var entityType in target.GetEntityTypes())
      {
        var t = entityType.Relational();
        var create = new CreateTableOperation { Name = t.TableName, Schema = t.Schema };
        foreach (var p in entityType.GetProperties())
        {
          var r = p.Relational();
          // Only these column facets are copied. IsUnicode, IsFixedLength and IsRowVersion keep
          // their defaults, and no annotations are taken from a migrations annotation provider,
          // whereas EF Core's differ fills both.
          create.Columns.Add(new AddColumnOperation { Name = r.ColumnName, Table = t.TableName, Schema = t.Schema, ClrType = p.ClrType, ColumnType = r.ColumnType, IsNullable = p.IsNullable, DefaultValue = r.DefaultValue, DefaultValueSql = r.DefaultValueSql, ComputedColumnSql = r.ComputedColumnSql, MaxLength = (int?)p["MaxLength"] });
        }
        var pk = entityType.FindPrimaryKey();
        if (pk != null)
          create.PrimaryKey = new AddPrimaryKeyOperation { Name = pk.Relational().Name, Table = t.TableName, Schema = t.Schema, Columns = pk.Properties.Select(p => p.Relational().ColumnName).ToArray() };
        // DeleteBehavior.Cascade maps to Cascade, and every other value, SetNull included, maps to
        // Restrict. EF Core maps SetNull to ReferentialAction.SetNull.
        foreach (var fk in entityType.GetForeignKeys())
          create.ForeignKeys.Add(new AddForeignKeyOperation { Name = fk.Relational().Name, Table = t.TableName, Schema = t.Schema, Columns = fk.Properties.Select(p => p.Relational().ColumnName).ToArray(), PrincipalTable = fk.PrincipalEntityType.Relational().TableName, PrincipalSchema = fk.PrincipalEntityType.Relational().Schema, PrincipalColumns = fk.PrincipalKey.Properties.Select(p => p.Relational().ColumnName).ToArray(), OnDelete = fk.DeleteBehavior == DeleteBehavior.Cascade ? ReferentialAction.Cascade : ReferentialAction.Restrict });
        operations.Add(create);
      }
      foreach (var entityType in target.GetEntityTypes())
        foreach (var index in entityType.GetIndexes())
          operations.Add(new CreateIndexOperation { Name = index.Relational().Name, Table = entityType.Relational().TableName, Schema = entityType.Relational().Schema, Columns = index.Properties.Select(p => p.Relational().ColumnName).ToArray(), IsUnique = index.IsUnique, Filter = index.Relational().Filter });
      return operations;
    }
  }
}
