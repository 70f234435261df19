/*
 * The parts around the DDL actions: the descriptions the actions carry (table TableDescription, column
 * ColumnDefinition, index ProviderSettingBase), the factory of descriptions (EntitySqlGenerator),
 * the factory of actions (EntityProviderInfo), the provider's DDL settings (EntityMetadataReader),
 * the statement sink (EntityScriptBuilder), and the writer (EntityTypeMapper) that visits a list
 * of actions and makes a script (ScriptWriter of SqlStatement) that can be shown or run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// One statement of a generated script; a comment is shown but not run.
  /// </summary>
  internal class SqlStatement
  {
    public SqlStatement(string text, bool isComment)
    {
      this.Text = text;
      this.IsComment = isComment;
    }

    public string Text { get; private set; }

    public bool IsComment { get; private set; }

    /// <summary>
    /// The server's error codes that the run passes over for this statement (a missing object on
    /// DROP).
    /// </summary>
    public List<int> ErrorCodes { get; } = new List<int>();
  }

  /// <summary>
  /// A generated script: its statements in order (GetRunnableStatements() gives the runnable ones).
  /// </summary>
  internal class ScriptWriter
  {
    private readonly List<SqlStatement> statements = new List<SqlStatement>();

    public ScriptWriter()
    {
    }

    public void AddStatement(string sql, params int[] errorCodes)
    {
      if (!string.IsNullOrEmpty(sql))
      {
        SqlStatement statement = new SqlStatement(sql, false);
        statement.ErrorCodes.AddRange(errorCodes);
        this.statements.Add(statement);
      }
    }

    public void AddComment(string text)
    {
      this.statements.Add(new SqlStatement(text, true));
    }

    /// <summary>
    /// The statements to run, without the comments.
    /// </summary>
    public List<SqlStatement> GetRunnableStatements()
    {
      return this.statements.Where(statement => !statement.IsComment).ToList();
    }

    /// <summary>
    /// The script as text: comments as "--" lines, each statement ended by ";".
    /// </summary>
    public string GetText()
    {
      StringBuilder text = new StringBuilder();
      foreach (SqlStatement statement in this.statements)
      {
        if (statement.IsComment)
          text.Append("-- ").AppendLine(statement.Text);
        else
          text.Append(statement.Text).AppendLine(";");
      }
      return text.ToString();
    }

    /// <summary>
    /// The script that prepares the history table, written ahead of its CREATE TABLE.
    /// </summary>
    public virtual string GetInitializeHistoryScript()
    {
      return this.GetText();
    }

    /// <summary>
    /// True when the error is one that the statement lists as harmless; the dialect's script
    /// reads the error's code.
    /// </summary>
    protected virtual bool IsIgnorable(SqlStatement statement, Exception exception)
    {
      return false;
    }

    /// <summary>
    /// Runs the statements one by one on the connection, opening it for the run when it is
    /// closed; a statement's harmless error is passed over.
    /// </summary>
    public void Execute(DbConnection connection, int? commandTimeout)
    {
      bool wasClosed = connection.State == ConnectionState.Closed;
      if (wasClosed)
        connection.Open();
      try
      {
        foreach (SqlStatement statement in this.GetRunnableStatements())
        {
          using (DbCommand command = connection.CreateCommand())
          {
            command.CommandText = statement.Text;
            if (commandTimeout.HasValue)
              command.CommandTimeout = commandTimeout.Value;
            try
            {
              command.ExecuteNonQuery();
            }
            catch (Exception e) when (this.IsIgnorable(statement, e))
            {
            }
          }
        }
      }
      finally
      {
        if (wasClosed)
          connection.Close();
      }
    }
  }

  /// <summary>
  /// A column of CREATE TABLE or ADD/ALTER COLUMN: name, store type, nullable, identity, default
  /// expression, computed expression.
  /// </summary>
  internal class ColumnDefinition
  {
    private bool flag;

    public ColumnDefinition()
    {
    }

    public string Name { get; private set; }
    public string StoreType { get; private set; }
    public bool IsNullable { get; private set; }
    public bool IsIdentity { get; private set; }
    public string DefaultExpression { get; private set; }
    public string ComputedExpression { get; private set; }

    public void SetName(string value) { this.Name = value; }
    public void SetIsNullable(bool value) { this.IsNullable = value; }
    public void SetIsIdentity(bool value) { this.IsIdentity = value; }
    public void SetStoreType(string value) { this.StoreType = value; }
    public void SetDefaultExpression(string value) { this.DefaultExpression = value; }
    public void c(bool value) { this.flag = value; }
    public void SetComputedExpression(string value) { this.ComputedExpression = value; }

    public bool GetIsIdentity() { return this.IsIdentity; }
    public bool c() { return this.flag; }
    public bool HasComputedExpression() { return !string.IsNullOrEmpty(this.ComputedExpression); }
    public bool GetIsNullable() { return this.IsNullable; }
  }

  /// <summary>
  /// A table of CREATE TABLE: its name (SetName, or the parts through IDescribedAction), columns,
  /// primary key, foreign keys and unique constraints.
  /// </summary>
  internal class TableDescription : IDescribedAction
  {
    private readonly List<ColumnDefinition> columns = new List<ColumnDefinition>();
    private List<TableDefinition> foreignKeys = new List<TableDefinition>();
    private List<ProviderSettingBase> uniqueConstraints = new List<ProviderSettingBase>();
    private string quotedSchema;
    private string schema;
    private string objectName;

    public TableDescription()
    {
    }

    public string Name { get; private set; }
    public BasicEntity PrimaryKey { get; private set; }

    public void SetName(string value) { this.Name = value; }
    public string GetName() { return this.Name; }
    public void SetPrimaryKey(BasicEntity value) { this.PrimaryKey = value; }
    public List<ColumnDefinition> GetColumns() { return this.columns; }
    public void SetForeignKeys(List<TableDefinition> value) { this.foreignKeys = value; }
    public List<TableDefinition> GetForeignKeys() { return this.foreignKeys; }
    public void SetUniqueConstraints(List<ProviderSettingBase> value) { this.uniqueConstraints = value; }
    public List<ProviderSettingBase> GetUniqueConstraints() { return this.uniqueConstraints; }

    string IDescribedAction.GetQuotedSchema() { return this.quotedSchema; }
    void IDescribedAction.SetQuotedSchema(string value) { this.quotedSchema = value; }
    string IDescribedAction.GetSchema() { return this.schema; }
    void IDescribedAction.SetSchema(string value) { this.schema = value; }
    string IDescribedAction.GetObjectName() { return this.objectName; }
    void IDescribedAction.SetObjectName(string value) { this.objectName = value; }
  }

  /// <summary>
  /// An index or unique constraint: name, table, unique, columns; GetName() and GetTable() read
  /// the name and the table back.
  /// </summary>
  internal class ProviderSettingBase
  {
    public string Name { get; private set; }
    public string Table { get; private set; }
    public bool IsUnique { get; private set; }
    public List<string> Columns { get; private set; }

    public void SetName(string value) { this.Name = value; }
    public void SetTable(string value) { this.Table = value; }
    public void SetIsUnique(bool value) { this.IsUnique = value; }
    public void SetColumns(List<string> value) { this.Columns = value; }
    public string GetName() { return this.Name; }
    public string GetTable() { return this.Table; }
  }

  /// <summary>
  /// The provider's DDL settings: name lengths and what the server allows.
  /// </summary>
  internal abstract class EntityMetadataReader
  {
    public abstract int MaxIdentifierLength { get; }
    public abstract int MaxConstraintNameLength { get; }
    public abstract int MaxIndexNameLength { get; }
    public abstract bool CanDropForeignKeys { get; }
    public abstract bool DropForeignKeysEnabled { get; }
    public abstract bool IncludeSchemaName { get; }

    /// <summary>A generated non-key integer column may be an identity column.</summary>
    public abstract bool AllowsNonKeyIdentity();
    /// <summary>A table may have more than one identity column.</summary>
    public abstract bool AllowsManyIdentityColumns();
    /// <summary>The principal table of a foreign key keeps its schema.</summary>
    public abstract bool KeepsPrincipalTableSchema();
    /// <summary>The table of a new index keeps its schema.</summary>
    public abstract bool KeepsIndexTableSchema();
    /// <summary>A new or a dropped index is put in its table's schema.</summary>
    public abstract bool PutsNewIndexInTableSchema();
    public abstract bool PutsDroppedIndexInTableSchema();

    /// <summary>The identifier, constraint name and index name lengths.</summary>
    public int GetMaxIdentifierLength() { return this.MaxIdentifierLength; }
    public int GetMaxConstraintNameLength() { return this.MaxConstraintNameLength; }
    public int GetMaxIndexNameLength() { return this.MaxIndexNameLength; }
  }

  /// <summary>
  /// Makes the descriptions that actions carry: a table, column, primary key, foreign key, index
  /// or sequence.
  /// </summary>
  internal class EntitySqlGenerator
  {
#pragma warning disable 618
    public virtual TableDescription NewTable() { return new TableDescription(); }
    public virtual ColumnDefinition NewColumn() { return new ColumnDefinition(); }
    public virtual BasicEntity NewPrimaryKey() { return BasicEntity.Create(); }
    public virtual TableDefinition NewForeignKey() { return TableDefinition.Create(); }
    public virtual ProviderSettingBase NewIndex() { return new ProviderSettingBase(); }
    public virtual VersionedRecord NewSequence() { return VersionedRecord.Create(); }
#pragma warning restore 618
  }

  /// <summary>
  /// Makes the actions. The migrations builder uses the New* methods, the database creator the
  /// Create* ones.
  /// </summary>
  internal class EntityProviderInfo
  {
#pragma warning disable 618
    public virtual AddColumnCommand NewAddColumn() { return new AddColumnCommand(); }
    public virtual AlterColumnCommand NewAlterColumn() { return new AlterColumnCommand(); }
    public virtual DropColumnCommand NewDropColumn() { return new DropColumnCommand(); }
    public virtual RenameColumnCommand NewRenameColumn() { return new RenameColumnCommand(); }
    public virtual CreateTableCommand NewCreateTable() { return new CreateTableCommand(); }
    public virtual ThreeLabelBoolAction NewDropTable() { return ThreeLabelBoolAction.CreateInstance(); }
    public virtual RenameTableSqlOperation NewRenameTable() { return new RenameTableSqlOperation(); }
    public virtual AddPrimaryKeyCommand NewAddPrimaryKey() { return new AddPrimaryKeyCommand(); }
    public virtual ThreeTextAction NewDropPrimaryKey() { return ThreeTextAction.CreateInstance(); }
    public virtual AddForeignKeyCommand NewAddForeignKey() { return new AddForeignKeyCommand(); }
    public virtual ItemListAction NewDropForeignKey() { return ItemListAction.CreateInstance(); }
    public virtual CreateIndexSqlOperation NewCreateIndex() { return new CreateIndexSqlOperation(); }
    public virtual OptionListAction NewDropIndex() { return OptionListAction.CreateInstance(); }
    public virtual RenameIndexSqlOperation NewRenameIndex() { return new RenameIndexSqlOperation(); }
    public virtual CreateSequenceCommand NewCreateSequence() { return new CreateSequenceCommand(); }
    public virtual AlterSequenceCommand NewAlterSequence() { return new AlterSequenceCommand(); }
    public virtual RestartSequenceCommand NewRestartSequence() { return new RestartSequenceCommand(); }
    public virtual SequenceDropCommand NewDropSequence() { return new SequenceDropCommand(); }
    public virtual CodeActiveAction NewSql() { return new CodeActiveAction(); }
    public virtual NameTableAction NewInsertData() { return NameTableAction.CreateInstance(); }
    public virtual AliasedNameTableAction NewUpdateData() { return AliasedNameTableAction.CreateInstance(); }
    public virtual ValueTableAction NewDeleteData() { return ValueTableAction.CreateInstance(); }

    public RequiredTextAction CreateSchemaCommand() { return RequiredTextAction.CreateInstance(); }
    public ThreeLabelBoolAction CreateTableDrop() { return this.NewDropTable(); }
    public DropSchemaCommand CreateSchemaDrop() { return new DropSchemaCommand(); }
    public ItemListAction CreateForeignKeyDrop() { return this.NewDropForeignKey(); }
    public SequenceDropCommand CreateSequenceDrop() { return this.NewDropSequence(); }
    public CodeActiveAction CreateHistoryCommand() { return this.NewSql(); }
#pragma warning restore 618
  }

  /// <summary>
  /// Receives the actions of a script (ProviderObjectBase.SetSink attaches it); it carries the
  /// provider's DDL settings to the writer.
  /// </summary>
  internal class EntityScriptBuilder
  {
    public EntityScriptBuilder(EntityMetadataReader settings)
    {
      this.Settings = settings;
    }

    public EntityMetadataReader Settings { get; private set; }
  }

  /// <summary>
  /// Writes a list of actions as a script, for the migrations generator and the database creator.
  /// The provider's subclass gives the writer of its SQL.
  /// </summary>
  internal abstract class EntityTypeMapper
  {
    protected abstract DbExpressionVisitor CreateWriter(ScriptWriter script);

    protected virtual ScriptWriter NewScript()
    {
      return new ScriptWriter();
    }

    public ScriptWriter CreateScript(List<ProviderObjectBase> actions)
    {
      ScriptWriter script = this.NewScript();
      DbExpressionVisitor writer = this.CreateWriter(script);
      foreach (ProviderObjectBase action in actions)
        action.Accept(writer);
      return script;
    }
  }
}
