/*
 * This generator writes DB2 INSERT and UPDATE text. When a command has columns to read back, it
 * adds SQL that returns their server-generated values. Servers with the Medium dialect and a major
 * version below 6 get a separate SELECT keyed by IDENTITY_VAL_LOCAL() after the insert. All other
 * servers get the statement wrapped in a SELECT over FINAL TABLE or NEW TABLE. A command with
 * read-back columns reports LastInResultSet, and one without reports NoResults. The base hooks for
 * column values, batch separators and type names are not supported and throw.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Common.Entity;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace Devart.Data.DB2.Entity
{
  internal class Db2UpdateSqlGenerator : EntityUpdateSqlGenerator
  {
    public Db2UpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies, IRelationalTypeMapper typeMapper) : base(dependencies, typeMapper)
    {
    }

    /// <summary>
    /// Only IsWrite columns go into the INSERT. The delimited table name is used only by the
    /// older-server SELECT path in AppendReturningSql.
    /// </summary>
    public override ResultSetMapping AppendInsertOperation(StringBuilder commandText, ModificationCommand command, int commandPosition)
    {
      ArgumentValidator.ThrowIfNull(commandText, "commandText");
      ArgumentValidator.ThrowIfNull(command, "command");
      string fullyQualifiedTableName = this.SqlGenerationHelper.DelimitIdentifier(command.TableName, command.Schema);
      ColumnModification[] writeableColumns = command.ColumnModifications.Where<ColumnModification>((Func<ColumnModification, bool>) (mc => mc.IsWrite)).ToArray<ColumnModification>();
      this.AppendInsertCommand(commandText, command.TableName, command.Schema, (IReadOnlyList<ColumnModification>) writeableColumns);
      // When read-back SQL is added, the statement is left without a terminator because
      // AppendReturningSql has already ended or wrapped it.
      if (this.AppendReturningSql(commandText, command, fullyQualifiedTableName, DbCommandTreeKind.Insert))
        return ResultSetMapping.LastInResultSet;
      // An insert that reads nothing back is a statement of its own, so it ends with the
      // terminator like updates and deletes; otherwise a batch runs two inserts together.
      commandText.Append(this.SqlGenerationHelper.StatementTerminator).AppendLine();
      ResultSetMapping resultSetMapping = ResultSetMapping.NoResults;
      return resultSetMapping;
    }

    /// <summary>
    /// IsWrite columns form the assignments and IsCondition columns form the condition. Read-back
    /// on update fails with NotSupportedException on the older servers handled in
    /// AppendReturningSql.
    /// </summary>
    public override ResultSetMapping AppendUpdateOperation(StringBuilder commandText, ModificationCommand command, int commandPosition)
    {
      ArgumentValidator.ThrowIfNull(commandText, "commandText");
      ArgumentValidator.ThrowIfNull(command, "command");
      string fullyQualifiedTableName = SqlGenerationHelper.DelimitIdentifier(command.TableName, command.Schema);
      ColumnModification[] userGeneratedColumns = command.ColumnModifications.Where<ColumnModification>((Func<ColumnModification, bool>) (mc => mc.IsWrite)).ToArray<ColumnModification>();
      ColumnModification[] conditionColumns = command.ColumnModifications.Where<ColumnModification>((Func<ColumnModification, bool>) (mc => mc.IsCondition)).ToArray<ColumnModification>();
      this.AppendUpdateCommand(commandText, command.TableName, command.Schema, (IReadOnlyList<ColumnModification>) userGeneratedColumns, (IReadOnlyList<ColumnModification>) conditionColumns);
      if (this.AppendReturningSql(commandText, command, fullyQualifiedTableName, DbCommandTreeKind.Update))
        return ResultSetMapping.LastInResultSet;
      ResultSetMapping resultSetMapping = ResultSetMapping.NoResults;
      return resultSetMapping;
    }

    /// <summary>
    /// False means the base insert writer adds no terminator, so AppendInsertOperation decides
    /// whether one is needed after AppendReturningSql has run.
    /// </summary>
    protected override bool AppendTerminatorAfterInsert
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Any caller that reaches this hook fails, so column values must be written by other base
    /// paths.
    /// </summary>
    protected override void AppendColumnValue(StringBuilder commandText, ColumnModification columnModification)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Batch separators are not produced here. A batch that tries to join commands through this
    /// hook throws.
    /// </summary>
    protected override void AppendBatchSeparator(StringBuilder commandText, int commandPosition)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Returns false when no column is read, and the caller then reports NoResults. Otherwise it
    /// appends or wraps SQL and returns true.
    /// </summary>
    private bool AppendReturningSql(StringBuilder commandText, ModificationCommand command, string tableName, DbCommandTreeKind treeKind)
    {
      ColumnModification[] array = Enumerable.Where<ColumnModification>((IEnumerable<ColumnModification>) command.ColumnModifications, (Func<ColumnModification, bool>) (o => o.IsRead)).ToArray<ColumnModification>();
      if (((ICollection<ColumnModification>) array).Count == 0)
        return false;
      List<string> columnNames = Enumerable.ToList<string>(Enumerable.Select<ColumnModification, string>((IEnumerable<ColumnModification>) array, new Func<ColumnModification, string>(this.ToColumnName)));
      // On older Medium servers, only an insert that has exactly one read-only key column can
      // return generated values.
      if (this.ServerInfo.Dialect == ColumnSizeKind.Medium && this.ServerInfo.Version.Major < 6)
      {
        if (treeKind == DbCommandTreeKind.Update)
          throw new NotSupportedException("The current connected DB2 server supports server generated columns only for INSERT statements.");
        if (treeKind != DbCommandTreeKind.Insert)
          throw new InvalidOperationException(string.Format("Unexpected tree kind '{0}' for returning SQL generation.", (object) treeKind));
        List<string> keyColumnNames = new List<string>();
        foreach (ColumnModification columnModification in command.ColumnModifications)
        {
          // Only columns that are both key and read-only count. With none, or with more than one,
          // the method throws.
          if (this.IsKeyColumn(columnModification) && this.IsKeyReadOnly(columnModification))
            keyColumnNames.Add(this.GetColumnName(columnModification));
        }
        if (((ICollection<string>) keyColumnNames).Count == 0)
          throw new NotSupportedException("The current connected DB2 server can return server generated column values only if one of these columns is a primary key identity column.");
        if (((ICollection<string>) keyColumnNames).Count > 1)
          throw new NotSupportedException("The current connected DB2 server can return value of only one server generated identity key column when executing INSERT statements. More than one key column is marked as server generated.");
        // The semicolon ends the INSERT so that the SELECT runs as its own statement. For example,
        // a key Id gives text like "INSERT ...; SELECT Id FROM T WHERE Id" followed by the
        // provider's equality operator and IDENTITY_VAL_LOCAL().
        commandText.Append(";");
        this.AppendSeparatorIfRequired(commandText);
        commandText.Append("SELECT ");
        this.AppendColumnList((List<string>) columnNames, commandText);
        commandText.Append(" FROM ");
        commandText.Append(tableName);
        commandText.Append(" WHERE ");
        string identifier = global::Devart.Data.DB2.Db2NameHelper.FormatIdentifier(keyColumnNames[0]);
        commandText.Append(identifier);
        commandText.Append(ProviderRegistry.GetSqlOperatorFormat().GetEqual());
        commandText.Append("IDENTITY_VAL_LOCAL()");
      }
      else
      {
        // The prefix is inserted at index 0, so everything the builder holds becomes the inner
        // statement. For example, read columns Id and Stamp give "SELECT Id, Stamp FROM FINAL
        // TABLE (" + the statement + ")". Servers with the Large dialect use FINAL TABLE, and all
        // others use NEW TABLE.
        StringBuilder stringBuilder = new StringBuilder(50);
        stringBuilder.Append("SELECT ");
        this.AppendColumnList(columnNames, stringBuilder);
        stringBuilder.AppendLine();
        if (this.ServerInfo.Dialect == ColumnSizeKind.Large)
          stringBuilder.Append("FROM FINAL TABLE (");
        else
          stringBuilder.Append("FROM NEW TABLE (");
        stringBuilder.AppendLine();
        commandText.Insert(0, stringBuilder.ToString());
        commandText.Append(")");
      }
      return true;
    }

    /// <summary>
    /// The separator starts empty, so the first column has no leading comma, and each later column
    /// is preceded by the provider's comma format.
    /// </summary>
    private void AppendColumnList(List<string> columnNames, StringBuilder commandText)
    {
      string separator = string.Empty;
      foreach (string columnName in columnNames)
      {
        commandText.Append(separator);
        string identifier = global::Devart.Data.DB2.Db2NameHelper.FormatIdentifier(columnName);
        commandText.Append(identifier);
        // When UseDefaultTableName is set, a column whose formatted and quoted forms differ gets
        // an AS alias with the quoted name.
        if (ProviderRegistry.GetProviderOptions().UseDefaultTableName)
        {
          string alias = global::Devart.Data.DB2.Db2NameHelper.QuoteIdentifier(columnName);
          if (identifier != alias)
          {
            commandText.Append(" AS ");
            commandText.Append(alias);
          }
        }
        separator = ProviderRegistry.GetSqlOperatorFormat().GetComma();
      }
    }

    protected override string GetTypeName(PrimitiveTypeKind typeKind)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Reads the dialect and server version from GenerationHelper, which must be a Db2VersionInfo
    /// or the cast throws.
    /// </summary>
    internal Db2VersionInfo ServerInfo
    {
      get
      {
        return (Db2VersionInfo) this.GenerationHelper;
      }
    }

    private string ToColumnName(ColumnModification columnModification)
    {
      return this.GetColumnName(columnModification);
    }
  }
}
