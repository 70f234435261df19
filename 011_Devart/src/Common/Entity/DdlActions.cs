/*
 * The DDL action model behind MigrationSqlBuilder and ScriptedDatabaseCreator: the kinds of
 * actions, the roots every action derives from (ProviderObjectBase with its ActionKind and
 * DbActionKind families), the interfaces through which the builders fill names in, and the three
 * visitors (DbExpressionVisitor, IActionVisitor, IDbActionVisitor) that a script writer uses to
 * turn actions into statements.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Kinds of the actions made by the migrations builder.
  /// </summary>
  internal enum ActionKind
  {
    LabeledFlag, ThreeText, ItemList, OptionList, RequiredText, CodeActive, NameTable, AliasedNameTable,
    ValueTable, AlterColumnType, DropIndex, CreateTable, DropTable, RenameTable, AddColumn, AlterColumn,
    DropColumn, RenameColumn, AddPrimaryKey, DropPrimaryKey, AddForeignKey, DropForeignKey, CreateIndex,
    RenameIndex, CreateSequence, AlterSequence, RestartSequence, DropSequence, CreateSchema, DropSchema,
    Comment, Other
  }

  /// <summary>
  /// Kinds of the actions made by the database creator.
  /// </summary>
  internal enum DbActionKind
  {
    Array, ColumnList, Constraint, CreateTable, CreateView, ExecuteScript, Index, PrimaryKey, Sequence
  }

  /// <summary>
  /// A referential action of a foreign key: b NoAction, c Cascade, d Restrict, e SetNull,
  /// f SetDefault (a: none given).
  /// </summary>
  internal enum KeyDefinition
  {
    a, b, c, d, e, f
  }

  /// <summary>
  /// An action whose target the builder names: the quoted schema, the schema, the object name.
  /// </summary>
  internal interface IDescribedAction
  {
    string GetQuotedSchema();
    void SetQuotedSchema(string value);
    string GetSchema();
    void SetSchema(string value);
    string GetObjectName();
    void SetObjectName(string value);
  }

  /// <summary>
  /// An action on a named object of a table.
  /// </summary>
  internal interface INamedAction
  {
    string Name { get; }
    string TableName { get; }
    string SchemaName { get; }
  }

  /// <summary>
  /// An object name in up to three parts.
  /// </summary>
  internal interface IQualifiedName
  {
    string GetFirstPart();
    string GetSecondPart();
    string GetThirdPart();
  }

  /// <summary>
  /// Root of every action. An action accepts the visitor of its family; the other Accept
  /// overloads do nothing, so an action a visitor does not know is skipped.
  /// </summary>
  internal abstract class ProviderObjectBase
  {
    private readonly ActionKind kind;
    private readonly DbActionKind dbKind;

    protected ProviderObjectBase(ActionKind kind)
    {
      this.kind = kind;
    }

    protected ProviderObjectBase(DbActionKind kind)
    {
      this.kind = ActionKind.Other;
      this.dbKind = kind;
    }

    public ActionKind Kind
    {
      get { return this.kind; }
    }

    public DbActionKind DbKind
    {
      get { return this.dbKind; }
    }

    /// <summary>
    /// The statement sink the action is written to; SetSink attaches it.
    /// </summary>
    public EntityScriptBuilder Sink { get; private set; }

    public void SetSink(EntityScriptBuilder sink)
    {
      this.Sink = sink;
    }

    public virtual void Accept(DbExpressionVisitor visitor)
    {
    }

    public virtual void Accept(IActionVisitor visitor)
    {
    }

    public virtual void Accept(IDbActionVisitor visitor)
    {
    }
  }

  internal abstract class ActionBase : ProviderObjectBase
  {
    protected ActionBase(ActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class ActionBaseWithKind : ActionBase
  {
    protected ActionBaseWithKind(ActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class NamedActionBase : ActionBase
  {
    protected NamedActionBase(ActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class FlagActionBase : ActionBase
  {
    protected FlagActionBase(ActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class DbActionBase : ProviderObjectBase
  {
    protected DbActionBase(DbActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class NamedDbActionBase : DbActionBase
  {
    protected NamedDbActionBase(DbActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class ArrayDbActionBase : DbActionBase
  {
    protected ArrayDbActionBase(DbActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class SimpleDbActionBase : DbActionBase
  {
    protected SimpleDbActionBase(DbActionKind kind)
      : base(kind)
    {
    }
  }

  internal abstract class FlaggedDbActionBase : DbActionBase
  {
    protected FlaggedDbActionBase(DbActionKind kind)
      : base(kind)
    {
    }
  }

  /// <summary>
  /// Visitor of the migrations actions. VisitLabeled and VisitNamed lead to Visit.
  /// </summary>
  internal abstract class DbExpressionVisitor
  {
    public abstract void Visit(RequiredTextAction action);
    public abstract void Visit(DropSchemaCommand action);
    public abstract void Visit(CreateTableCommand action);
    public abstract void Visit(ThreeLabelBoolAction action);
    public abstract void Visit(RenameTableSqlOperation action);
    public abstract void Visit(b7 action);
    public abstract void Visit(AddColumnCommand action);
    public abstract void Visit(AlterColumnCommand action);
    public abstract void Visit(DropColumnCommand action);
    public abstract void Visit(RenameColumnCommand action);
    public abstract void Visit(AddPrimaryKeyCommand action);
    public abstract void Visit(ThreeTextAction action);
    public abstract void Visit(AddForeignKeyCommand action);
    public abstract void Visit(ItemListAction action);
    public abstract void Visit(CreateIndexSqlOperation action);
    public abstract void Visit(OptionListAction action);
    public abstract void Visit(CreateSequenceCommand action);
    public abstract void Visit(AlterSequenceCommand action);
    public abstract void Visit(RestartSequenceCommand action);
    public abstract void Visit(SequenceDropCommand action);
    public abstract void Visit(bm action);
    public abstract void Visit(bx action);
    public abstract void Visit(CodeActiveAction action);
    public abstract void Visit(CommentCommand action);
    public abstract void Visit(NameTableAction action);
    public abstract void Visit(AliasedNameTableAction action);
    public abstract void Visit(ValueTableAction action);

    public virtual void Visit(RenameIndexSqlOperation action)
    {
    }

    public virtual void VisitLabeled(ThreeLabelBoolAction action)
    {
      this.Visit(action);
    }

    public virtual void VisitNamed(ThreeTextAction action)
    {
      this.Visit(action);
    }

    public virtual void VisitNamed(OptionListAction action)
    {
      this.Visit(action);
    }
  }

  /// <summary>
  /// Visitor of the column type change and index drop actions.
  /// </summary>
  internal interface IActionVisitor
  {
    void VisitNamedString(NamedStringAction action);
    void VisitTypedString(TypedStringAction action);
  }

  /// <summary>
  /// Visitor of the database creator's actions.
  /// </summary>
  internal interface IDbActionVisitor
  {
    void Visit(ArrayDbAction action);
    void Visit(ColumnListAction action);
    void Visit(ConstraintAction action);
    void Visit(CreateTableAction action);
    void Visit(CreateViewAction action);
    void Visit(ExecuteScriptAction action);
    void Visit(IndexAction action);
    void Visit(PrimaryKeyAction action);
    void Visit(SequenceAction action);
  }


  /// <summary>
  /// ALTER TABLE ... ADD COLUMN of a column of a table.
  /// </summary>
  internal class AddColumnCommand : ActionBase
  {
    private string table;
    private ColumnDefinition column;

    public AddColumnCommand()
      : base(ActionKind.AddColumn)
    {
    }

    public void SetTable(string value) { this.table = value; }
    public string GetTable() { return this.table; }
    public void SetColumn(ColumnDefinition value) { this.column = value; }
    public ColumnDefinition GetColumn() { return this.column; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// ALTER TABLE ... ALTER COLUMN of a table: the new column and the old one, when known.
  /// </summary>
  internal class AlterColumnCommand : ActionBase
  {
    private string table;
    private ColumnDefinition column;
    private ColumnDefinition oldColumn;

    public AlterColumnCommand()
      : base(ActionKind.AlterColumn)
    {
    }

    public void SetTable(string value) { this.table = value; }
    public string GetTable() { return this.table; }
    public void SetColumn(ColumnDefinition value) { this.column = value; }
    public ColumnDefinition GetColumn() { return this.column; }
    public void SetOldColumn(ColumnDefinition value) { this.oldColumn = value; }
    public ColumnDefinition GetOldColumn() { return this.oldColumn; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// ALTER TABLE ... DROP COLUMN of a column of a table.
  /// </summary>
  internal class DropColumnCommand : ActionBase
  {
    private string table;
    private string column;

    public DropColumnCommand()
      : base(ActionKind.DropColumn)
    {
    }

    public void SetTable(string value) { this.table = value; }
    public string GetTable() { return this.table; }
    public void SetColumn(string value) { this.column = value; }
    public string GetColumn() { return this.column; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// ALTER TABLE ... RENAME COLUMN of a table: old name, new name.
  /// </summary>
  internal class RenameColumnCommand : ActionBase
  {
    private string table;
    private string oldName;
    private string newName;

    public RenameColumnCommand()
      : base(ActionKind.RenameColumn)
    {
    }

    public void SetTable(string value) { this.table = value; }
    public string GetTable() { return this.table; }
    public void SetOldName(string value) { this.oldName = value; }
    public string GetOldName() { return this.oldName; }
    public void SetNewName(string value) { this.newName = value; }
    public string GetNewName() { return this.newName; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// CREATE TABLE of a table description.
  /// </summary>
  internal class CreateTableCommand : ActionBase
  {
    private TableDescription table;

    public CreateTableCommand()
      : base(ActionKind.CreateTable)
    {
    }

    public void SetTable(TableDescription value) { this.table = value; }
    public TableDescription GetTable() { return this.table; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// ALTER TABLE ... ADD PRIMARY KEY of a key description.
  /// </summary>
  internal class AddPrimaryKeyCommand : ActionBase
  {
    private BasicEntity key;

    public AddPrimaryKeyCommand()
      : base(ActionKind.AddPrimaryKey)
    {
    }

    public void SetPrimaryKey(BasicEntity value) { this.key = value; }
    public BasicEntity GetPrimaryKey() { return this.key; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// ALTER TABLE ... ADD FOREIGN KEY of a foreign key description (GetForeignKey() gives it back
  /// for an inline constraint of CREATE TABLE).
  /// </summary>
  internal class AddForeignKeyCommand : ActionBase
  {
    private TableDefinition foreignKey;

    public AddForeignKeyCommand()
      : base(ActionKind.AddForeignKey)
    {
    }

    public void SetForeignKey(TableDefinition value) { this.foreignKey = value; }
    public TableDefinition GetForeignKey() { return this.foreignKey; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// CREATE SEQUENCE (CreateSequenceCommand), ALTER SEQUENCE (AlterSequenceCommand), ALTER SEQUENCE ... RESTART (RestartSequenceCommand) of a sequence
  /// description.
  /// </summary>
  internal class CreateSequenceCommand : ActionBase
  {
    private VersionedRecord sequence;

    public CreateSequenceCommand()
      : base(ActionKind.CreateSequence)
    {
    }

    public void SetSequence(VersionedRecord value) { this.sequence = value; }
    public VersionedRecord GetSequence() { return this.sequence; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class AlterSequenceCommand : ActionBase
  {
    private VersionedRecord sequence;

    public AlterSequenceCommand()
      : base(ActionKind.AlterSequence)
    {
    }

    public void SetSequence(VersionedRecord value) { this.sequence = value; }
    public VersionedRecord GetSequence() { return this.sequence; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class RestartSequenceCommand : ActionBase
  {
    private VersionedRecord sequence;

    public RestartSequenceCommand()
      : base(ActionKind.RestartSequence)
    {
    }

    public void SetSequence(VersionedRecord value) { this.sequence = value; }
    public VersionedRecord GetSequence() { return this.sequence; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// Kinds the visitor names but no builder makes yet.
  /// </summary>
  internal class b7 : ActionBase
  {
    public b7()
      : base(ActionKind.Other)
    {
    }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class bm : ActionBase
  {
    public bm()
      : base(ActionKind.Other)
    {
    }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class bx : ActionBase
  {
    public bx()
      : base(ActionKind.Other)
    {
    }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// CREATE [UNIQUE] INDEX of an index description; GetIndex() gives it back for an inline unique
  /// constraint of CREATE TABLE.
  /// </summary>
  internal class CreateIndexSqlOperation : ActionBase
  {
    private ProviderSettingBase index;

    public CreateIndexSqlOperation()
      : base(ActionKind.CreateIndex)
    {
    }

    public void SetIndex(ProviderSettingBase value) { this.index = value; }
    public ProviderSettingBase GetIndex() { return this.index; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// RENAME TABLE: old name, new name.
  /// </summary>
  internal class RenameTableSqlOperation : ActionBase
  {
    private string oldName;
    private string newName;

    public RenameTableSqlOperation()
      : base(ActionKind.RenameTable)
    {
    }

    public void SetOldName(string value) { this.oldName = value; }
    public string GetOldName() { return this.oldName; }
    public void SetNewName(string value) { this.newName = value; }
    public string GetNewName() { return this.newName; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// RENAME INDEX of a table: old name, new name.
  /// </summary>
  internal class RenameIndexSqlOperation : ActionBase
  {
    private string table;
    private string oldName;
    private string newName;

    public RenameIndexSqlOperation()
      : base(ActionKind.RenameIndex)
    {
    }

    public void SetTable(string value) { this.table = value; }
    public string GetTable() { return this.table; }
    public void SetOldName(string value) { this.oldName = value; }
    public string GetOldName() { return this.oldName; }
    public void SetNewName(string value) { this.newName = value; }
    public string GetNewName() { return this.newName; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// DROP SEQUENCE of a sequence name (SetName(name) or Name).
  /// </summary>
  internal class SequenceDropCommand : ActionBase
  {
    public SequenceDropCommand()
      : base(ActionKind.DropSequence)
    {
    }

    public string Name { get; set; }

    public void SetName(string value) { this.Name = value; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// DROP SCHEMA of a schema name.
  /// </summary>
  internal class DropSchemaCommand : ActionBase
  {
    public DropSchemaCommand()
      : base(ActionKind.DropSchema)
    {
    }

    public string Name { get; set; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// A comment line of a generated script; it is not run.
  /// </summary>
  internal class CommentCommand : ActionBase
  {
    public CommentCommand()
      : base(ActionKind.Comment)
    {
    }

    public string CommentText { get; set; }

    public override void Accept(DbExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }
}

namespace Devart.Common.Entity
{
  /// <summary>
  /// The column names and rows of values of an array action.
  /// </summary>
  internal partial class ArrayDbAction
  {
    private string[] _columnNames;
    private string[,] _valueGrid;
  }
}
