/*
 * The provider's side of migration generation: what a provider manifest tells (ProviderInfo),
 * literals (TypeMapper over the EF provider's LiteralFormatter), store type names (ProviderHelper),
 * server limits and syntax choices (MigrationOptions), and the StatementBuilder that writes the
 * commands as SQL through the EF provider's DDL generator (SqlGeneratorBase).
 */
using System;
using System.Collections.Generic;
using System.Data.Metadata.Edm;
using Devart.Common.Entity;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// A provider manifest as migrations see it: the manifest token it was made for.
  /// </summary>
  internal interface ProviderInfo
  {
    string Token { get; }
  }

  /// <summary>
  /// Writes values as SQL literals of the provider; a null string is written as NULL.
  /// </summary>
  internal abstract class TypeMapper
  {
    private readonly LiteralFormatter formatter;

    protected TypeMapper(LiteralFormatter formatter)
    {
      this.formatter = formatter;
    }

    public virtual string GetLiteral(object value, PrimitiveTypeKind primitiveType, int maxLength)
    {
      if (value == null)
        return "NULL";
      return formatter.FormatLiteralValue(value, primitiveType, 0);
    }

    public virtual string GetStringLiteral(string value, int maxLength)
    {
      return GetLiteral(value, PrimitiveTypeKind.String, maxLength);
    }

    public virtual string GetDateTimeLiteral(DateTime value, int precision)
    {
      return GetLiteral(value, PrimitiveTypeKind.DateTime, 0);
    }

    public virtual string GetBinaryLiteral(byte[] value, int maxLength)
    {
      return GetLiteral(value, PrimitiveTypeKind.Binary, maxLength);
    }
  }

  /// <summary>
  /// Store type text of a column (for example "varchar(128)"), from its model type or from the
  /// store type the migration names.
  /// </summary>
  internal abstract class ProviderHelper
  {
    public abstract string GetStoreTypeName(TypeUsage typeUsage, bool isIdentity, string storeType);
  }

  /// <summary>
  /// Limits and syntax choices of the server.
  /// </summary>
  internal abstract class MigrationOptions
  {
    public abstract bool AllowsMultipleIdentityColumns();
    public abstract bool AllowsIdentityOnNonKeyColumns();
    public abstract bool UseQualifiedIndexTableName();
    public abstract bool QualifyCreateIndexName();
    public abstract bool QualifyDropIndexName();
    public abstract bool QualifyPrincipalTableName();
    public abstract int MaxIndexNameLength();
    public abstract int MaxConstraintNameLength();
  }

  /// <summary>
  /// One SQL statement written for a command; GetSql() is its text.
  /// </summary>
  internal sealed class GeneratedCommand
  {
    private readonly string sql;
    private readonly MigrationCommand command;

    public GeneratedCommand(string sql, MigrationCommand command)
    {
      this.sql = sql;
      this.command = command;
    }

    public string GetSql()
    {
      return sql;
    }

    public MigrationCommand Command
    {
      get { return command; }
    }
  }

  /// <summary>
  /// The statements of a Generate call: GetCommands() the statements, GetHeader() the header of a
  /// script and GetTerminator() the text that ends each scripted statement.
  /// </summary>
  internal sealed class CommandBatch
  {
    private readonly List<GeneratedCommand> commands = new List<GeneratedCommand>();
    private readonly string header;
    private readonly string separator;

    public CommandBatch(string header, string separator)
    {
      this.header = header;
      this.separator = separator;
    }

    public List<GeneratedCommand> GetCommands()
    {
      return commands;
    }

    public string GetHeader()
    {
      return header;
    }

    public string GetTerminator()
    {
      return separator;
    }
  }

  /// <summary>
  /// Writes commands as SQL: each command becomes schema steps of the provider's action and object
  /// factories, and the provider's DDL generator writes the steps' statements. SetScripting()
  /// switches on scripting (a script for the user rather than statements to run).
  /// </summary>
  internal abstract class StatementBuilder
  {
    private bool scripting;

    protected abstract SqlGeneratorBase CreateSqlGenerator();
    protected abstract DbActionFactory Actions { get; }
    protected abstract DbObjectBase Objects { get; }

    public void SetScripting(bool value)
    {
      scripting = value;
    }

    protected bool Scripting
    {
      get { return scripting; }
    }

    protected virtual string ScriptHeader
    {
      get { return string.Format("-- Script generated at {0:yyyy-MM-dd HH:mm:ss}{1}", DateTime.Now, Environment.NewLine); }
    }

    protected virtual string StatementTerminator
    {
      get { return ";" + Environment.NewLine; }
    }

    /// <summary>
    /// A command may give several statements (DB2 alters a column in several steps); they keep the
    /// commands' order.
    /// </summary>
    public CommandBatch BuildBatch(List<MigrationCommand> commands)
    {
      CommandBatch batch = new CommandBatch(ScriptHeader, StatementTerminator);
      SqlGeneratorBase generator = CreateSqlGenerator();
      foreach (MigrationCommand command in commands)
      {
        List<SchemaStep> steps = new List<SchemaStep>();
        command.AddSteps(steps, Actions, Objects);
        foreach (ScriptStatement statement in generator.BuildScript(steps).Statements)
          batch.GetCommands().Add(new GeneratedCommand(statement.Text, command));
      }
      return batch;
    }
  }
}
