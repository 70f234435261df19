/*
 * Turns migration operations into MigrationStatement objects: a provider-specific visitor creates
 * commands, a provider-specific builder groups them into a batch, and each batch command becomes
 * one statement. It also decides whether the run is producing a script, which sets the visitor's
 * IsInitialized flag and the builder's scripting mode and appends the batch terminator to each
 * statement. LastRunTime carries the visitor's operation time from call to call, so a script
 * header is added only when at least eight seconds have passed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Linq;

namespace Devart.Common.Entity.Migrations
{
  internal abstract class SqlStatementGeneratorBase
  {
    protected abstract MigrationSqlGenerator2 CreateOperationVisitor(ProviderInfo providerInfo);

    protected abstract StatementBuilder CreateStatementBuilder(ProviderInfo providerInfo);

    internal SqlStatementGeneratorBase(DateTime lastRunTime)
    {
      LastRunTime = lastRunTime;
    }

    public IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, ProviderInfo providerInfo)
    {
      // A null operation list throws ArgumentNullException before any provider object is created.
      if (migrationOperations == null)
        throw new ArgumentNullException("migrationOperations");

      MigrationSqlGenerator2 generator = CreateOperationVisitor(providerInfo);
      bool scripting = false;
      if (HostEnvironment.GetHostKind() == HostKind.PackageManagerConsole)
      {
        // Under the Package Manager Console, scripting is detected by a "ScriptUpdateRunner" frame
        // in the current stack trace.
        scripting = Environment.StackTrace.Contains("ScriptUpdateRunner");
      }
      else if (HostEnvironment.GetHostKind() == HostKind.DotNetCli || HostEnvironment.GetHostKind() == HostKind.EfCommandLine)
      {
        string[] args = Environment.GetCommandLineArgs();
        // For command-line hosts, args[1] and args[2] must be "database" and "update" and at least
        // four arguments must exist, e.g. "ef database update --script" has four; "--script" may
        // then appear anywhere.
        if (args.Length >= 4 &&
            string.Equals(args[1], "database", StringComparison.OrdinalIgnoreCase) &&
            string.Equals(args[2], "update", StringComparison.OrdinalIgnoreCase))
          scripting = args.Contains("--script", StringComparer.OrdinalIgnoreCase);
      }

      generator.IsInitialized = scripting;
      List<MigrationCommand> commands = generator.Generate(migrationOperations);
      StatementBuilder builder = CreateStatementBuilder(providerInfo);
      builder.SetScripting(scripting);
      CommandBatch batch = builder.BuildBatch(commands);

      // On the first call LastRunTime is usually DateTime.MinValue, so elapsed is huge and the
      // header is added; a second call three seconds later gets no header.
      TimeSpan elapsed = generator.OperationTime - LastRunTime;
      LastRunTime = generator.OperationTime;
      bool addHeader = elapsed >= new TimeSpan(0, 0, 8);

      List<MigrationStatement> statements = CreateStatementList(batch.GetCommands().Count);
      foreach (GeneratedCommand command in batch.GetCommands())
      {
        MigrationStatement statement = new MigrationStatement();
        statement.Sql = command.GetSql();
        if (scripting)
        {
          if (addHeader)
          {
            // The header goes only on the first statement of the batch.
            statement.Sql = batch.GetHeader() + statement.Sql;
            addHeader = false;
          }
          statement.Sql += batch.GetTerminator();
        }
        // Every statement runs inside the migration transaction.
        statement.SuppressTransaction = false;
        AddStatement(statements, statement);
      }
      return GetStatements(statements);
    }

    internal DateTime LastRunTime { get; private set; }

    protected object ProviderState { get; private set; }

    protected object ConnectionState { get; private set; }

    protected object StatementContext { get; private set; }

    private List<MigrationStatement> CreateStatementList(int capacity)
    {
      return new List<MigrationStatement>(capacity);
    }

    private void AddStatement(List<MigrationStatement> statements, MigrationStatement statement)
    {
      statements.Add(statement);
    }

    private IEnumerable<MigrationStatement> GetStatements(List<MigrationStatement> statements)
    {
      return statements;
    }
  }
}
