/*
 * Shared base of the provider's command builders. The INSERT, UPDATE and DELETE text is generated
 * by DbCommandBuilder from the schema table of the adapter's select command; this class adds the
 * provider hooks (parameter name formatting, quoting, identity retrieval after an insert), the
 * table-name checked Get*Command overloads, a generated SELECT and DeriveParameters (a stored
 * procedure's parameters from the server, another command's from its text).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// What a generated command reads back from the server after it runs.
  /// </summary>
  [Flags]
  public enum ReturnType
  {
    None = 0,
    /// <summary>The value of an auto-increment key after an insert.</summary>
    AutoIncrementKeyMask = 1,
    /// <summary>The non-nullable fields after an update.</summary>
    NonNullableFieldsMask = 2,
    All = AutoIncrementKeyMask | NonNullableFieldsMask
  }

  /// <summary>
  /// Base class of the provider's command builders.
  /// </summary>
  public enum RefreshRowMode
  {
    None
  }

  public abstract class DbCommandBuilderBase : DbCommandBuilder
  {
    private bool useOutputClause;
    private bool useReturning;
    private ReturnType returnType = ReturnType.None;
    private string catalogName;
    private string schemaName;
    private DataTable sourceSchema;

    /// <summary>
    /// Schema separators set through SetSchemaSeparators; null when none are set.
    /// </summary>
    protected string[] schemaSeparators;

    /// <summary>
    /// The insert command returned last; dropped when its text has been extended.
    /// </summary>
    protected DbCommand lastInsertCommand;

    protected DbCommandBuilderBase()
    {
    }

    #region Properties

    /// <summary>
    /// Whether values are read back through an output clause of the statement itself.
    /// </summary>
    [DefaultValue(false)]
    [Browsable(false)]
    public bool UseOutputClause
    {
      get { return useOutputClause; }
      set { useOutputClause = value; }
    }

    /// <summary>
    /// Which values generated commands read back from the server.
    /// </summary>
    [DefaultValue(ReturnType.None)]
    public ReturnType Return
    {
      get { return returnType; }
      set { returnType = value; }
    }

    /// <summary>
    /// The catalog that qualifies the table in generated commands; empty uses the schema table's.
    /// </summary>
    [DefaultValue(null)]
    public string CatalogName
    {
      get { return catalogName; }
      set
      {
        if (catalogName != value)
        {
          catalogName = value;
          RefreshSchema();
        }
      }
    }

    /// <summary>
    /// The schema that qualifies the table in generated commands; empty uses the schema table's.
    /// </summary>
    [DefaultValue(null)]
    public string SchemaName
    {
      get { return schemaName; }
      set
      {
        if (schemaName != value)
        {
          schemaName = value;
          RefreshSchema();
        }
      }
    }

    protected void SetUseReturning(bool value)
    {
      useReturning = value;
    }

    protected bool ShouldQuoteIdentifier()
    {
      return !string.IsNullOrEmpty(QuotePrefix) && !string.IsNullOrEmpty(QuoteSuffix);
    }

    /// <summary>
    /// Whether generated commands quote identifiers: true sets double quotes as the identifier
    /// quotes, false clears them.
    /// </summary>
    public bool Quoted
    {
      get { return ShouldQuoteIdentifier(); }
      set { SetQuotedIdentifierChars(value ? "\"\"" : null); }
    }

    /// <summary>
    /// Which rows the generated commands read back after they run.
    /// </summary>
    public RefreshRowMode RefreshMode { get; set; }

    public virtual string GetQuotedIdentifierChars()
    {
      return (QuotePrefix ?? string.Empty) + (QuoteSuffix ?? string.Empty);
    }

    /// <summary>
    /// The first character becomes the prefix, the last the suffix; empty clears both.
    /// </summary>
    public virtual void SetQuotedIdentifierChars(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        QuotePrefix = string.Empty;
        QuoteSuffix = string.Empty;
      }
      else
      {
        QuotePrefix = value.Substring(0, 1);
        QuoteSuffix = value.Substring(value.Length - 1, 1);
      }
    }

    public virtual string GetSchemaSeparators()
    {
      return schemaSeparators == null ? string.Empty : string.Join(";", schemaSeparators);
    }

    public virtual void SetSchemaSeparators(string value)
    {
      schemaSeparators = string.IsNullOrEmpty(value) ? null : value.Split(';');
      RefreshSchema();
    }

    protected virtual char[] GetIdentifierSeparators()
    {
      return new char[] { ';' };
    }

    #endregion

    #region Parameter naming

    protected override string GetParameterName(string parameterName)
    {
      return FormatParameterName(parameterName);
    }

    protected abstract string FormatParameterName(string parameterName);

    protected virtual string EnsureParameterPrefix(string parameterName)
    {
      return parameterName;
    }

    /// <summary>
    /// Tells whether the text is the identifier quote of the provider.
    /// </summary>
    protected virtual bool IsQuoteCharacter(string dataTypeName, bool isQuoted)
    {
      return dataTypeName == QuotePrefix || dataTypeName == QuoteSuffix;
    }

    #endregion

    #region Commands

    public override void RefreshSchema()
    {
      sourceSchema = null;
      lastInsertCommand = null;
      base.RefreshSchema();
    }

    public new DbCommand GetInsertCommand()
    {
      return lastInsertCommand = base.GetInsertCommand();
    }

    public new DbCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      return lastInsertCommand = base.GetInsertCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// The named tables must include the base table of the select command.
    /// </summary>
    public DbCommand GetInsertCommand(string[] tableNames, bool useColumnsForParameterNames)
    {
      CheckTableNames(tableNames);
      return GetInsertCommand(useColumnsForParameterNames);
    }

    public DbCommand GetUpdateCommand(string[] tableNames, bool useColumnsForParameterNames)
    {
      CheckTableNames(tableNames);
      return base.GetUpdateCommand(useColumnsForParameterNames);
    }

    public DbCommand GetDeleteCommand(string[] tableNames, bool useColumnsForParameterNames)
    {
      CheckTableNames(tableNames);
      return base.GetDeleteCommand(useColumnsForParameterNames);
    }

    public DbCommand GetSelectCommand()
    {
      return GetSelectCommand(false);
    }

    /// <summary>
    /// Builds SELECT with the visible base columns of the select command's table; it takes no
    /// parameters, so useColumnsForParameterNames changes nothing.
    /// </summary>
    public DbCommand GetSelectCommand(bool useColumnsForParameterNames)
    {
      DataTable schema = GetSourceSchema();
      DbCommand source = GetSourceCommand();
      StringBuilder sb = new StringBuilder("SELECT ");
      bool first = true;
      foreach (DataRow row in schema.Rows)
      {
        if (IsTrue(row, SchemaTableOptionalColumn.IsHidden) || IsTrue(row, SchemaTableColumn.IsExpression))
          continue;
        string column = row[SchemaTableColumn.BaseColumnName] as string;
        if (string.IsNullOrEmpty(column))
          continue;
        if (!first)
          sb.Append(", ");
        sb.Append(QuoteIdentifier(column));
        first = false;
      }
      if (first)
        throw new InvalidOperationException("The select command returns no base table columns.");
      sb.Append(" FROM ").Append(GetQualifiedTableName(schema));

      DbCommand command = source.Connection.CreateCommand();
      command.CommandText = sb.ToString();
      command.CommandTimeout = source.CommandTimeout;
      command.Transaction = source.Transaction;
      return command;
    }

    private void CheckTableNames(string[] tableNames)
    {
      if (tableNames == null || tableNames.Length == 0)
        return;
      DataTable schema = GetSourceSchema();
      string table = schema.Rows.Count > 0 ? schema.Rows[0][SchemaTableColumn.BaseTableName] as string : null;
      foreach (string name in tableNames)
        if (string.Equals(name, table, StringComparison.OrdinalIgnoreCase) ||
          (ShouldQuoteIdentifier() && string.Equals(name, QuoteIdentifier(table), StringComparison.OrdinalIgnoreCase)))
          return;
      throw new InvalidOperationException("The select command does not read from the tables " + string.Join(", ", tableNames) + ".");
    }

    private DbCommand GetSourceCommand()
    {
      DbDataAdapter adapter = DataAdapter;
      DbCommand source = adapter != null ? (DbCommand)((IDbDataAdapter)adapter).SelectCommand : null;
      if (source == null)
        throw new InvalidOperationException("The DataAdapter.SelectCommand property needs to be initialized.");
      if (source.Connection == null)
        throw new InvalidOperationException("The DataAdapter.SelectCommand.Connection property needs to be initialized.");
      return source;
    }

    /// <summary>
    /// The schema table of the adapter's select command, read once with key information (the
    /// connection is opened for the read when closed).
    /// </summary>
    private DataTable GetSourceSchema()
    {
      if (sourceSchema != null)
        return sourceSchema;
      DbCommand source = GetSourceCommand();
      bool opened = false;
      if (source.Connection.State == ConnectionState.Closed)
      {
        source.Connection.Open();
        opened = true;
      }
      try
      {
        sourceSchema = GetSchemaTable(source);
      }
      finally
      {
        if (opened)
          source.Connection.Close();
      }
      if (sourceSchema == null)
        throw new InvalidOperationException("The select command does not return row information.");
      return sourceSchema;
    }

    private string GetQualifiedTableName(DataTable schema)
    {
      DataRow row = schema.Rows[0];
      string table = row[SchemaTableColumn.BaseTableName] as string;
      string schemaPart = !string.IsNullOrEmpty(schemaName) ? schemaName : row[SchemaTableColumn.BaseSchemaName] as string;
      string catalogPart = !string.IsNullOrEmpty(catalogName) ? catalogName : row[SchemaTableOptionalColumn.BaseCatalogName] as string;
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(catalogPart) && !string.IsNullOrEmpty(catalogName))
        sb.Append(QuoteIdentifier(catalogPart)).Append(CatalogSeparator);
      if (!string.IsNullOrEmpty(schemaPart))
        sb.Append(QuoteIdentifier(schemaPart)).Append(SchemaSeparator);
      sb.Append(QuoteIdentifier(table));
      return sb.ToString();
    }

    private static bool IsTrue(DataRow row, string column)
    {
      if (!row.Table.Columns.Contains(column))
        return false;
      object value = row[column];
      return value != DBNull.Value && value != null && Convert.ToBoolean(value);
    }

    #endregion

    #region Returning

    protected virtual void BuildReturning(IDbCommand command, StatementType statementType)
    {
      BuildReturning(command, false, statementType);
    }

    protected virtual void BuildReturning(IDbCommand command, bool hasAutoincColumn, StatementType statementType)
    {
      ExecuteWithIdentityRetrieval(command, null, hasAutoincColumn, statementType);
    }

    /// <summary>
    /// With no retrieval text from the provider nothing is read back, so the command returns no
    /// row to map.
    /// </summary>
    protected virtual void ExecuteWithIdentityRetrieval(IDbCommand command, string[] readableColumns, bool hasAutoincColumn, StatementType statementType)
    {
      command.UpdatedRowSource = (useReturning && readableColumns != null && readableColumns.Length > 0) ?
        UpdateRowSource.FirstReturnedRecord : UpdateRowSource.None;
    }

    /// <summary>
    /// The expression that gives the last generated identity value; null when there is none.
    /// </summary>
    protected virtual string GetIdentityRetrievalSql()
    {
      return null;
    }

    /// <summary>
    /// Builds the query that reads the generated identity after an insert, aliased to the
    /// auto-increment column (columnName, or the one in the schema table) so the adapter maps it
    /// back into the row. Returns null when there is nothing to retrieve.
    /// </summary>
    protected string GetInsertSql(string tableName, string columnName, bool hasAutoincColumn)
    {
      string identity = GetIdentityRetrievalSql();
      if (string.IsNullOrEmpty(identity))
        return null;
      if (string.IsNullOrEmpty(columnName))
      {
        DataTable schema = GetSourceSchema();
        foreach (DataRow row in schema.Rows)
        {
          if (IsTrue(row, SchemaTableOptionalColumn.IsAutoIncrement))
          {
            columnName = row[SchemaTableColumn.ColumnName] as string;
            break;
          }
        }
      }
      if (string.IsNullOrEmpty(columnName))
        return null;
      return "SELECT " + identity + " AS " + QuoteIdentifier(columnName) + " FROM SYSIBM.SYSDUMMY1";
    }

    #endregion

    /// <summary>
    /// Fills the parameters of a stored procedure command from the server, and those of any other
    /// command from the markers of its text.
    /// </summary>
    public static void DeriveParameters(DbCommandBase command)
    {
      if (command == null)
        throw new ArgumentNullException("command");
      command.DeriveParameters();
    }
  }
}
