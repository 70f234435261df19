/*
 * Supplies the DB2 migrations history table to EF Core's HistoryRepository, covering the exists
 * check, the create script, and the insert and delete statements for history rows. The constructor
 * builds a private model holding only the HistoryRow entity and binds the database-creator
 * dependencies to it. Derived classes supply the exists query, the history-initialization script
 * and whether CREATE TABLE may carry IF NOT EXISTS. A script-mode flag, set and cleared through
 * SetScriptMode and ResetScriptMode, decides whether the create script is prefixed with that
 * initialization script. Idempotent script generation throws NotSupportedException.
 */
namespace Devart.Common.Entity.Migrations
{
  using System;
  using System.Data.Common;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Text;
  using global::Devart.Common;
  using Microsoft.EntityFrameworkCore;
  using Microsoft.EntityFrameworkCore.Infrastructure;
  using Microsoft.EntityFrameworkCore.Metadata;
  using Microsoft.EntityFrameworkCore.Metadata.Builders;
  using Microsoft.EntityFrameworkCore.Metadata.Conventions;
  using Microsoft.EntityFrameworkCore.Migrations;
  using Microsoft.EntityFrameworkCore.Migrations.Operations;
  using Microsoft.EntityFrameworkCore.Storage;
  using Version = System.Version;

  internal abstract class Db2HistoryRepository : HistoryRepository
  {
    protected abstract bool UseIfNotExists { get; }

    protected abstract ScriptedDatabaseCreator CreateSqlHelper();

    protected abstract ScriptWriter CreateHistoryTable();

    private IRelationalConnection connection;
    private IMigrationsModelDiffer modelDiffer;
    private IMigrationsSqlGenerator migrationSqlGenerator;
    private IRawSqlCommandBuilder rawSqlCommandBuilder;
    private RelationalDatabaseCreatorDependencies databaseCreatorDependencies;
    private IRelationalTypeMapper relationalTypeMapper;
    private IModel model;
    private bool databaseInitializing;
    private bool databaseInitialized;

    protected Db2HistoryRepository(HistoryRepositoryDependencies dependencies, RelationalDatabaseCreatorDependencies databaseDependencies, IRelationalTypeMapper relationalTypeMapper)
      : base(dependencies)
    {

      Connection = dependencies.Connection;
      ModelDiffer = dependencies.ModelDiffer;
      SqlGenerator = dependencies.MigrationsSqlGenerator;
      RawSqlCommandBuilderProperty = dependencies.RawSqlCommandBuilder;

      // Must run before the next line, which binds the creator dependencies to this model.
      // Building it calls BuildTable, which already reads TableName and TableSchema during
      // construction.
      Model = CreateModel();
      CreatorDependencies = databaseDependencies.With(Model);
      TypeMapper = relationalTypeMapper;
    }

    private IModel CreateModel()
    {
      // An empty ConventionSet means the history entity gets only the configuration that
      // BuildTable applies.
      var modelBuilder = new ModelBuilder(new ConventionSet());

      modelBuilder.Entity<HistoryRow>(BuildTable);
      return modelBuilder.Model;
    }

    protected override string ExistsSql
    {
      get
      {
        return CreateSqlHelper().GetEntityScript();
      }
    }

    protected override bool InterpretExistsResult(object value)
    {
      // The exists query's scalar is read as a count: any nonzero value means the table exists,
      // and a null value converts to 0, which means it does not.
      return Convert.ToInt64(value) != 0;
    }

    public override string GetCreateScript()
    {
      string script = base.GetCreateScript();
      if (SupportsSchemaCreation && IsScriptMode())
      {
        // In script mode the history-initialization script is placed before the base CREATE TABLE
        // script, so it runs first.
        return CreateHistoryTable().GetInitializeHistoryScript() + script;
      }
      return script;
    }

    public override string GetCreateIfNotExistsScript()
    {
      string script = GetCreateScript();
      if (UseIfNotExists)
      {
        // Inserts right after the first "CREATE TABLE". For example, CREATE TABLE "T" (...)
        // becomes CREATE TABLE IF NOT EXISTS "T" (...).
        script = script.Insert(
          script.IndexOf("CREATE TABLE") + "CREATE TABLE".Length, " IF NOT EXISTS");
      }
      return script;
    }

    public override string GetBeginIfNotExistsScript(string migrationId)
    {
      throw new NotSupportedException("Idempotent migration script generation for HistoryRepository is not supported.");
    }

    public override string GetBeginIfExistsScript(string migrationId)
    {
      throw new NotSupportedException("Idempotent migration script generation for HistoryRepository is not supported.");
    }

    public override string GetEndIfScript()
    {
      throw new NotSupportedException("Idempotent migration script generation for HistoryRepository is not supported.");
    }

    protected override string TableName
    {
      get
      {
        // While UseDefaultTableName is on, the default history table name is swapped for its
        // alternative.
        if (ProviderRegistry.GetProviderOptions().UseDefaultTableName && base.TableName == Db2ServerInfo.LegacyTableName)
          return Db2ServerInfo.DefaultTableName;
        else
          return base.TableName;
      }
    }

    protected bool IsScriptMode()
    {
      // Besides the explicit flag, generation by the dotnet ef6 host is detected by finding
      // Migrator.GenerateScript in the current stack trace.
      if (IsInScriptMode)
        return true;
      else
        return HostDetector.Current == ConfigDefaults.DotNetEntityFramework6
          && Environment.StackTrace.Contains("Microsoft.EntityFrameworkCore.Migrations.Internal.Migrator.GenerateScript");
    }

    /// <summary>
    /// The argument is stored as HistoryTableExists, and ResetScriptMode clears both it and the
    /// flag.
    /// </summary>
    internal void SetScriptMode(bool createScriptSupportIfExists)
    {
      this.IsInScriptMode = true;
      this.HistoryTableExists = createScriptSupportIfExists;
    }

    internal void ResetScriptMode()
    {
      this.IsInScriptMode = false;
      this.HistoryTableExists = false;
    }

    public override string GetInsertScript(HistoryRow row)
    {
      // Both values are quoted through EscapeQuotes, so a null MigrationId or ProductVersion
      // throws inside Replace.
      ArgumentValidator.ThrowIfNull(row, "row");

      var builder = new StringBuilder();
      builder
        .Append("INSERT INTO ")
        .Append(SqlGenerationHelper.DelimitIdentifier(TableName, TableSchema))
        .Append(" (")
        .Append(SqlGenerationHelper.DelimitIdentifier(MigrationIdColumnName))
        .Append(", ")
        .Append(SqlGenerationHelper.DelimitIdentifier(ProductVersionColumnName))
        .AppendLine(")")
        .Append("VALUES ('")
        .Append(EscapeQuotes(row.MigrationId))
        .Append("', '")
        .Append(EscapeQuotes(row.ProductVersion))
        .Append("')")
        .AppendLine(SqlGenerationHelper.StatementTerminator);

      return builder.ToString();
    }

    public override string GetDeleteScript(string migrationId)
    {
      ArgumentValidator.ThrowIfNullOrWhiteSpace(migrationId, "migrationId");

      var builder = new StringBuilder();
      builder
        .Append("DELETE FROM ")
        .AppendLine(SqlGenerationHelper.DelimitIdentifier(TableName, TableSchema))
        .Append("WHERE ")
        .Append(SqlGenerationHelper.DelimitIdentifier(MigrationIdColumnName))
        .Append(" = '")
        .Append(EscapeQuotes(migrationId))
        .Append("'")
        .AppendLine(SqlGenerationHelper.StatementTerminator);

      return builder.ToString();
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside a SQL string literal. For example, a'b
    /// becomes 'a''b' once quoted.
    /// </summary>
    protected static string EscapeQuotes(string column)
    {
      return column.Replace("'", "''");
    }

    protected IRelationalConnection Connection
    {
      get { return connection; }
      private set { connection = value; }
    }

    protected IMigrationsModelDiffer ModelDiffer
    {
      get { return modelDiffer; }
      private set { modelDiffer = value; }
    }

    protected IMigrationsSqlGenerator SqlGenerator
    {
      get { return migrationSqlGenerator; }
      private set { migrationSqlGenerator = value; }
    }

    protected IRawSqlCommandBuilder RawSqlCommandBuilderProperty
    {
      get { return rawSqlCommandBuilder; }
      private set { rawSqlCommandBuilder = value; }
    }

    protected RelationalDatabaseCreatorDependencies CreatorDependencies
    {
      get { return databaseCreatorDependencies; }
      private set { databaseCreatorDependencies = value; }
    }

    protected IRelationalTypeMapper TypeMapper
    {
      get { return relationalTypeMapper; }
      private set { relationalTypeMapper = value; }
    }

    protected IModel Model
    {
      get { return model; }
      private set { model = value; }
    }

    protected ProviderVersionBase TypeMapperFactory
    {
      // Only works when the injected mapper is an EntityTypeMapper2; otherwise reading it throws
      // InvalidCastException.
      get { return ((EntityTypeMapper2)this.TypeMapper).Storage; }
    }

    internal bool IsInScriptMode
    {
      get { return databaseInitializing; }
      private set { databaseInitializing = value; }
    }

    protected bool HistoryTableExists
    {
      get { return databaseInitialized; }
      private set { databaseInitialized = value; }
    }

    protected virtual bool SupportsSchemaCreation
    {
      get { return true; }
    }

    private void BuildTable(EntityTypeBuilder<HistoryRow> history)
    {
      ConfigureTable(history);

      // The schema is passed only when TableSchema is non-empty, so null and "" both map the table
      // without a schema.
      if (!String.IsNullOrEmpty(TableSchema))
        history.ToTable(TableName, TableSchema);
      else
        history.ToTable(TableName);
    }

  }
}
