/*
 * The schema-step model that the database creator builds and SqlGeneratorBase turns into DDL/DML
 * statements: the step bases and kinds, the visitor (ISqlVisitor, one Visit per step, each handed to
 * its named VisitXxx), the object definitions (table, column, keys, index, sequence), the statement
 * writer and the script that collects the statements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Members take implicit values from zero in declared order, so Connection is 0; that is the
  /// value Kind reads on any step built through the DbCommandActionType constructor.
  /// </summary>
  internal enum SchemaObjectKind
  {
    Connection, Procedure, Trigger, Comment, Table, Sequence, StoredCode, Index, ForeignKey, UniqueKey,
    ExtendedProperty, Synonym, PrimaryKey, Check, Default, Nullable, Column, Role, SchemaName
  }

  /// <summary>
  /// Also numbered from zero, so Table is 0; that is the value ActionType reads on any step built
  /// through the SchemaObjectKind constructor.
  /// </summary>
  internal enum DbCommandActionType
  {
    Table, View, Procedure, Function, Column, Parameter, Array, CompositeArray, LookupArray
  }

  /// <summary>
  /// One step of a schema script. The names a step works on are held here for all step kinds: the
  /// table, the object name, its new name, the schema and, where a step carries them, a column or a
  /// sequence.
  /// </summary>
  internal abstract class SchemaStep
  {
    /// <summary>
    /// All six fields start null, and nothing in this class checks them. Each visitor method
    /// therefore sees only the names, column or sequence that the builder set on that step.
    /// </summary>
    private string tableName;
    private string name;
    private string newName;
    private string schemaName;
    private StoreColumn column;
    private SequenceDefinition sequence;

    /// <summary>
    /// Sets only Kind, so ActionType keeps its default (Table). Reading ActionType alone cannot
    /// tell a real Table action from a step that was built by kind.
    /// </summary>
    protected SchemaStep(SchemaObjectKind kind)
    {
      Kind = kind;
    }

    /// <summary>
    /// Sets only ActionType, so Kind keeps its default (Connection). Which property carries meaning
    /// depends on which constructor the intermediate base class chose.
    /// </summary>
    protected SchemaStep(DbCommandActionType actionType)
    {
      ActionType = actionType;
    }

    public SchemaObjectKind Kind { get; private set; }
    public DbCommandActionType ActionType { get; private set; }

    /// <summary>
    /// This is the double-dispatch entry. A concrete step calls the Visit overload that matches its
    /// own static type, and that overload forwards the step to one abstract method.
    /// </summary>
    public abstract void Accept(ISqlVisitor visitor);

    public string GetTableName() { return tableName; }
    /// <summary>
    /// Writes the same field that GetTableName reads.
    /// </summary>
    public void SetTableName2(string value) { tableName = value; }
    public string GetName() { return name; }
    public void SetName(string value) { name = value; }
    /// <summary>
    /// SetAlias and SetName write the same field. Whichever runs last wins, and GetName returns
    /// that value.
    /// </summary>
    public void SetAlias(string value) { name = value; }
    public string GetNewName() { return newName; }
    public void SetNewName(string value) { newName = value; }
    public string GetSchemaName() { return schemaName; }
    public void SetSchemaName(string value) { schemaName = value; }
    public StoreColumn GetColumn() { return column; }
    public void SetColumn(StoreColumn value) { column = value; }
    public SequenceDefinition GetSequence() { return sequence; }
    public void SetSequence(SequenceDefinition value) { sequence = value; }
  }

  /// <summary>
  /// Each of these five bases only passes a SchemaObjectKind up to SchemaStep and adds no members
  /// of its own.
  /// </summary>
  internal abstract class ServerNode : SchemaStep
  {
    protected ServerNode(SchemaObjectKind kind) : base(kind) { }
  }

  internal abstract class ObjectNode : SchemaStep
  {
    protected ObjectNode(SchemaObjectKind kind) : base(kind) { }
  }

  internal abstract class NamedObjectNode : SchemaStep
  {
    protected NamedObjectNode(SchemaObjectKind kind) : base(kind) { }
  }

  internal abstract class ConstraintNode : SchemaStep
  {
    protected ConstraintNode(SchemaObjectKind kind) : base(kind) { }
  }

  internal abstract class TriggerNodeBase : SchemaStep
  {
    protected TriggerNodeBase(SchemaObjectKind kind) : base(kind) { }
  }

  /// <summary>
  /// These four bases pass a DbCommandActionType instead, so their subclasses have a meaningful
  /// ActionType and a default Kind.
  /// </summary>
  internal abstract class DbTableActionBase : SchemaStep
  {
    protected DbTableActionBase(DbCommandActionType type) : base(type) { }
  }

  internal abstract class DbObjectActionBase : SchemaStep
  {
    protected DbObjectActionBase(DbCommandActionType type) : base(type) { }
  }

  internal abstract class DbColumnActionBase : SchemaStep
  {
    protected DbColumnActionBase(DbCommandActionType type) : base(type) { }
  }

  internal abstract class DbCommandActionBase : SchemaStep
  {
    protected DbCommandActionBase(DbCommandActionType type) : base(type) { }
  }

  /// <summary>
  /// Visitor over the schema steps: each step calls Visit, which hands it to the named method that
  /// a script generator overrides.
  /// </summary>
  internal abstract class ISqlVisitor
  {
    /// <summary>
    /// Each overload is non-virtual and forwards to the abstract method on its own line, chosen by
    /// the argument's static type. Changing a pairing here changes which generator override runs
    /// for that step class, so the pairs must stay in step with the Accept implementations.
    /// </summary>
    public void Visit(DbParameterNode action) { VisitRawStatement(action); }
    public void Visit(SchemaNameNode action) { VisitComment(action); }
    public void Visit(DbColumnNode action) { VisitCreateSchema(action); }
    public void Visit(SynonymNode action) { VisitDropSchema(action); }
    public void Visit(TableNode action) { VisitCreateTable(action); }
    public void Visit(DbTableNode action) { VisitDropTable(action); }
    public void Visit(SequenceNode action) { VisitRenameTable(action); }
    public void Visit(StoredCodeNode action) { VisitMoveTable(action); }
    public void Visit(ConnectionNode action) { VisitAddColumn(action); }
    public void Visit(ProcedureNode action) { VisitAlterColumn(action); }
    public void Visit(CommentNode action) { VisitRenameColumn(action); }
    public void Visit(TriggerNode action) { VisitDropColumn(action); }
    public void Visit(IndexNode action) { VisitAddPrimaryKey(action); }
    public void Visit(DbViewNode action) { VisitDropConstraint(action); }
    public void Visit(UniqueKeyNode action) { VisitCreateIndex(action); }
    public void Visit(DbFunctionNode action) { VisitDropIndex(action); }
    public void Visit(ExtendedPropertyNode action) { VisitRenameIndex(action); }
    public void Visit(ForeignKeyNode action) { VisitAddForeignKey(action); }
    public void Visit(DbProcedureNode action) { VisitDropForeignKey(action); }
    public void Visit(PrimaryKeyNode action) { VisitCreateSequence(action); }
    public void Visit(CheckNode action) { VisitAlterSequence(action); }
    public void Visit(DefaultNode action) { VisitRestartSequence(action); }
    public void Visit(NullableNode action) { VisitDropSequence(action); }
    public void Visit(ColumnNode action) { VisitCreateTrigger(action); }
    public void Visit(RoleNode action) { VisitDropTrigger(action); }
    public void Visit(DbArrayNode action) { VisitInsert(action); }
    public void Visit(DbCompositeArrayNode action) { VisitUpdate(action); }
    public void Visit(DbLookupArrayNode action) { VisitDelete(action); }

    /// <summary>
    /// A concrete generator must override each of these 28 methods. Every one receives the step
    /// object itself and reads its data through the SchemaStep accessors or the extension methods
    /// below.
    /// </summary>
    public abstract void VisitRawStatement(DbParameterNode action);
    public abstract void VisitComment(SchemaNameNode action);
    public abstract void VisitCreateSchema(DbColumnNode action);
    public abstract void VisitDropSchema(SynonymNode action);
    public abstract void VisitCreateTable(TableNode action);
    public abstract void VisitDropTable(DbTableNode action);
    public abstract void VisitRenameTable(SequenceNode action);
    public abstract void VisitMoveTable(StoredCodeNode action);
    public abstract void VisitAddColumn(ConnectionNode action);
    public abstract void VisitAlterColumn(ProcedureNode action);
    public abstract void VisitRenameColumn(CommentNode action);
    public abstract void VisitDropColumn(TriggerNode action);
    public abstract void VisitAddPrimaryKey(IndexNode action);
    public abstract void VisitDropConstraint(DbViewNode action);
    public abstract void VisitCreateIndex(UniqueKeyNode action);
    public abstract void VisitDropIndex(DbFunctionNode action);
    public abstract void VisitRenameIndex(ExtendedPropertyNode action);
    public abstract void VisitAddForeignKey(ForeignKeyNode action);
    public abstract void VisitDropForeignKey(DbProcedureNode action);
    public abstract void VisitCreateSequence(PrimaryKeyNode action);
    public abstract void VisitAlterSequence(CheckNode action);
    public abstract void VisitRestartSequence(DefaultNode action);
    public abstract void VisitDropSequence(NullableNode action);
    public abstract void VisitCreateTrigger(ColumnNode action);
    public abstract void VisitDropTrigger(RoleNode action);
    public abstract void VisitInsert(DbArrayNode action);
    public abstract void VisitUpdate(DbCompositeArrayNode action);
    public abstract void VisitDelete(DbLookupArrayNode action);
  }

  /// <summary>
  /// Accessors that the script generator calls in method form on the step classes' properties.
  /// </summary>
  internal static class SchemaStepExtensions
  {
    /// <summary>
    /// Each accessor returns the property of the same name on the node and has no null check.
    /// Calling it on a null node throws a NullReferenceException.
    /// </summary>
    public static string Label(this DbParameterNode node) { return node.Label; }
    public static string SchemaName(this SchemaNameNode node) { return node.SchemaName; }
    public static string Comment(this CommentNode node) { return node.Comment; }
    public static PrimaryKeyDefinition IndexInfo(this IndexNode node) { return node.IndexInfo; }
    public static ValueHolderBase KeyInfo(this UniqueKeyNode node) { return node.KeyInfo; }
    public static string[] Values(this DbArrayNode node) { return node.Values; }
    public static string[,] Matrix(this DbArrayNode node) { return node.Matrix; }
    public static string[] Keys(this DbCompositeArrayNode node) { return node.Keys; }
    public static string[,] KeyMatrix(this DbCompositeArrayNode node) { return node.KeyMatrix; }
    public static string[] Rows(this DbCompositeArrayNode node) { return node.Rows; }
    public static string[,] RowMatrix(this DbCompositeArrayNode node) { return node.RowMatrix; }
    public static string[] Items(this DbLookupArrayNode node) { return node.Items; }
    public static string[,] ItemMatrix(this DbLookupArrayNode node) { return node.ItemMatrix; }
  }

  /// <summary>
  /// A table of the store model with its columns, primary key, foreign keys and indexes.
  /// </summary>
  internal class ObjectCollection
  {
    /// <summary>
    /// The three lists are created once and are readonly. The getters hand out these live lists, so
    /// callers add columns, foreign keys and indexes by mutating them in place.
    /// </summary>
    private readonly List<StoreColumn> columns = new List<StoreColumn>();
    private readonly List<TableSpec> foreignKeys = new List<TableSpec>();
    private readonly List<ValueHolderBase> indexes = new List<ValueHolderBase>();
    private PrimaryKeyDefinition primaryKey;
    private string name;

    protected internal ObjectCollection()
    {
    }

    /// <summary>
    /// Forwards to the protected internal constructor. Because it is marked Obsolete with a message
    /// only, each call compiles with a warning, not an error.
    /// </summary>
    [Obsolete(DbObjectBase.ConstructorWarning)]
    public static ObjectCollection Create() { return new ObjectCollection(); }

    public string GetName() { return name; }
    public void SetName(string value) { name = value; }
    /// <summary>
    /// Shares the backing field with GetName and SetName. SchemaName and TableName are separate
    /// auto-properties that GetName never reads.
    /// </summary>
    public string Name { get { return name; } set { name = value; } }
    public string SchemaName { get; set; }
    public string TableName { get; set; }
    public List<StoreColumn> GetColumns() { return columns; }
    /// <summary>
    /// Returns the same list instance as GetColumns, so an addition through one is seen through the
    /// other.
    /// </summary>
    public List<StoreColumn> Columns { get { return columns; } }
    public PrimaryKeyDefinition GetPrimaryKey() { return primaryKey; }
    public void SetPrimaryKey(PrimaryKeyDefinition value) { primaryKey = value; }
    public List<TableSpec> GetForeignKeys() { return foreignKeys; }
    public List<ValueHolderBase> GetIndexes() { return indexes; }
  }

  /// <summary>
  /// A column of a store table as it is written in CREATE TABLE.
  /// </summary>
  internal class StoreColumn
  {
    protected internal StoreColumn()
    {
      // Columns default to nullable. A builder must set IsNullable to false explicitly to get a
      // non-null column.
      IsNullable = true;
    }

    [Obsolete(DbObjectBase.ConstructorWarning)]
    public static StoreColumn Create() { return new StoreColumn(); }

    public string Name { get; set; }
    public string GetName() { return Name; }
    public void SetName(string value) { Name = value; }
    /// <summary>
    /// Virtual, so a derived column can compute or rewrite the type text that the generator writes.
    /// </summary>
    public virtual string ServerType { get; set; }
    public bool IsNullable { get; set; }
    public string DefaultValue { get; set; }
    public bool IsIdentity { get; set; }
    public string NotNullConstraintName { get; set; }
    public string CheckConstraintName { get; set; }
    public string CheckConstraintExpression { get; set; }
    public string CheckConstraintColumnRestriction { get; set; }
  }

  /// <summary>
  /// A primary key: its constraint name, table and column list.
  /// </summary>
  internal class PrimaryKeyDefinition
  {
    /// <summary>
    /// Starts empty and is only reachable through GetColumns. Column order is the order of the Add
    /// calls.
    /// </summary>
    private readonly List<string> columns = new List<string>();

    protected internal PrimaryKeyDefinition()
    {
    }

    [Obsolete(DbObjectBase.ConstructorWarning)]
    public static PrimaryKeyDefinition Create() { return new PrimaryKeyDefinition(); }

    public string Name { get; set; }
    public string TableName { get; set; }
    public string GetName() { return Name; }
    public string GetTableName() { return TableName; }
    public List<string> GetColumns() { return columns; }
  }

  /// <summary>
  /// A foreign key: its table, columns, referenced table and columns and referential actions
  /// (ScriptStatementKind.CreateTable stands for "no action clause").
  /// </summary>
  internal class TableSpec
  {
    /// <summary>
    /// Both lists start empty and are filled in place through GetColumns (or ColumnNames, which
    /// returns the same list) and GetReferencedColumns.
    /// </summary>
    private readonly List<string> columns = new List<string>();
    private readonly List<string> referencedColumns = new List<string>();

    protected internal TableSpec()
    {
    }

    [Obsolete(DbObjectBase.ConstructorWarning)]
    public static TableSpec Create() { return new TableSpec(); }

    public string Name { get; set; }
    public string TableName { get; set; }
    public string ReferencedTable { get; set; }
    /// <summary>
    /// An action left unset keeps the default value of ScriptStatementKind. Both properties are
    /// read through the Get methods below without any validation.
    /// </summary>
    public ScriptStatementKind DeleteAction { get; set; }
    public ScriptStatementKind UpdateAction { get; set; }
    public string GetName() { return Name; }
    public string GetTableName() { return TableName; }
    public List<string> GetColumns() { return columns; }
    public List<string> ColumnNames { get { return columns; } }
    public string GetReferencedTable() { return ReferencedTable; }
    public List<string> GetReferencedColumns() { return referencedColumns; }
    public ScriptStatementKind GetDeleteAction() { return DeleteAction; }
    public ScriptStatementKind GetUpdateAction() { return UpdateAction; }
  }

  /// <summary>
  /// An index of a table (unique or not).
  /// </summary>
  internal class ValueHolderBase
  {
    private readonly List<string> columns = new List<string>();

    protected internal ValueHolderBase()
    {
    }

    [Obsolete(DbObjectBase.ConstructorWarning)]
    public static ValueHolderBase Create() { return new ValueHolderBase(); }

    public string Name { get; set; }
    public string TableName { get; set; }
    /// <summary>
    /// IsUnique returns this same property. Indexes start as non-unique.
    /// </summary>
    public bool Unique { get; set; }
    public bool IsUnique() { return Unique; }
    public string GetName() { return Name; }
    public string GetTableName() { return TableName; }
    public List<string> GetColumns() { return columns; }
  }

  /// <summary>
  /// A sequence and its options.
  /// </summary>
  internal class SequenceDefinition
  {
    protected internal SequenceDefinition()
    {
      // The start value and the increment both default to 1 until they are set. MinValue and
      // MaxValue stay null unless set, and nothing here checks that StartWith lies between them.
      StartWith = 1;
      Increment = 1;
    }

    [Obsolete(DbObjectBase.ConstructorWarning)]
    public static SequenceDefinition Create() { return new SequenceDefinition(); }

    public string Name { get; set; }
    public long StartWith { get; set; }
    public int Increment { get; set; }
    public bool Cycle { get; set; }
    /// <summary>
    /// Nullable, so "not given" (null) is distinct from an explicit bound such as 0.
    /// </summary>
    public long? MinValue { get; set; }
    public long? MaxValue { get; set; }
    public string GetName() { return Name; }
    public long GetStartWith() { return StartWith; }
    public int GetIncrement() { return Increment; }
    public bool IsCycle() { return Cycle; }
    public long? GetMinValue() { return MinValue; }
    public long? GetMaxValue() { return MaxValue; }
  }

  /// <summary>
  /// A named table constraint with its expression.
  /// </summary>
  internal class ConstraintDefinition
  {
    protected internal ConstraintDefinition()
    {
    }

    [Obsolete(DbObjectBase.ConstructorWarning)]
    public static ConstraintDefinition Create() { return new ConstraintDefinition(); }

    public string Name { get; set; }
    public string TableName { get; set; }
    public string Expression { get; set; }
  }

  /// <summary>
  /// One statement of a script and the server error codes that may be ignored when it runs (for
  /// example "object not found" on a DROP).
  /// </summary>
  internal class ScriptStatement
  {
    /// <summary>
    /// Each statement starts with an empty list. Codes are added through the list that ErrorCodes
    /// returns, because there is no setter.
    /// </summary>
    private readonly List<int> errorCodes = new List<int>();

    /// <summary>
    /// Text is fixed at construction. A statement whose text changes needs a new instance, which is
    /// how SqlWriter.GetStatement keeps its statement current.
    /// </summary>
    public ScriptStatement(string text)
    {
      Text = text;
    }

    public string Text { get; private set; }
    public List<int> ErrorCodes { get { return errorCodes; } }

    public override string ToString()
    {
      return Text;
    }
  }

  /// <summary>
  /// Builds the text of the current statement.
  /// </summary>
  internal class SqlWriter
  {
    /// <summary>
    /// A single buffer per writer, reused for each statement after Clear.
    /// </summary>
    private readonly StringBuilder text = new StringBuilder();
    private ScriptStatement statement;

    /// <summary>
    /// Every Append method returns this, so calls can be chained.
    /// </summary>
    public SqlWriter Append(string value) { text.Append(value); return this; }
    public SqlWriter Append(char value) { text.Append(value); return this; }
    public SqlWriter AppendLine() { text.AppendLine(); return this; }
    public SqlWriter AppendLine(string value) { text.AppendLine(value); return this; }
    public SqlWriter AppendFormat(string format, params object[] args)
    {
      // Formatting uses the invariant culture, so a value such as 1.5 is written as "1.5" even
      // under a culture that uses a comma as the decimal separator.
      text.AppendFormat(CultureInfo.InvariantCulture, format, args);
      return this;
    }

    /// <summary>
    /// The statement written so far; error codes added to it stay with it until Clear.
    /// </summary>
    public ScriptStatement GetStatement()
    {
      // The first call after Clear (or on a new writer) wraps the current text and caches it. If
      // the text is unchanged, later calls return that same instance.
      if (statement == null)
        statement = new ScriptStatement(text.ToString());
      else if (statement.Text != text.ToString())
      {
        // If the text has changed since the last call, a new statement replaces the cached one and
        // the error codes already added are copied over. For example, after "DROP TABLE A" has a
        // code added, appending " CASCADE" and calling again returns a new instance that still
        // holds the code.
        ScriptStatement current = new ScriptStatement(text.ToString());
        current.ErrorCodes.AddRange(statement.ErrorCodes);
        statement = current;
      }
      return statement;
    }

    public void Clear()
    {
      // Clearing the cached statement along with the text ensures the next statement does not
      // inherit the previous statement's error codes.
      text.Length = 0;
      statement = null;
    }
  }
}
