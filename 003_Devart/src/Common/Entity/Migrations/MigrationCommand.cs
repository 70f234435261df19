/*
 * The migration command model: the commands that MigrationSqlGenerator2 builds from migration
 * operations (one per operation), the statement nodes they carry (table, column, keys, index) and
 * the factories that make both. Each command turns itself into the EF provider's schema steps
 * (DbActionFactory nodes over DbObjectBase objects), which a StatementBuilder writes as SQL.
 */
using System;
using System.Collections.Generic;
using Devart.Common.Entity;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// Anything whose schema-qualified name is resolved by the generator; the generator fills the raw
  /// and the quoted schema and the bare object name beside the full name.
  /// </summary>
  internal abstract class NameOwner
  {
    public string QuotedSchema { get; set; }
    public string Schema { get; set; }
    public string ObjectName { get; set; }
  }

  internal enum ForeignKeyAction
  {
    NoAction,
    Cascade
  }

  /// <summary>
  /// Provider state shared by all commands of one Generate call.
  /// </summary>
  internal class ProviderContext
  {
  }

  /// <summary>
  /// One command built from one migration operation. A command adds the schema steps that stand for
  /// it; the steps' nodes come from the provider's action and object factories.
  /// </summary>
  internal abstract class MigrationCommand : NameOwner
  {
    private ProviderContext context;

    public ProviderContext Context
    {
      get { return context; }
    }

    public void SetContext(ProviderContext value)
    {
      context = value;
    }

    internal abstract void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects);
  }

  /// <summary>
  /// A command that carries a statement node built by the DataTypeFormatter; GetStatement() returns it.
  /// </summary>
  internal abstract class StatementCommand : MigrationCommand
  {
    private object statement;

    public void SetStatement(object value)
    {
      statement = value;
    }

    public object GetStatement()
    {
      return statement;
    }
  }

  internal class CreateTableCommand : StatementCommand
  {
    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      TableNode step = actions.CreateTableNode();
      step.Table = ((TableDefinitionNode)GetStatement()).ToTable(objects);
      steps.Add(step);
    }
  }

  internal class DropTableCommand : MigrationCommand
  {
    public string Name { get; set; }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      DbTableNode step = actions.CreateDomainNode();
      step.SetName(Name);
      steps.Add(step);
    }
  }

  /// <summary>
  /// SetOldName() and SetNewName() set the old and the new name.
  /// </summary>
  internal class RenameTableCommand : MigrationCommand
  {
    public string OldName { get; set; }
    public string NewName { get; set; }

    public void SetOldName(string value)
    {
      OldName = value;
    }

    public void SetNewName(string value)
    {
      NewName = value;
    }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      SequenceNode step = actions.CreateSequenceNode();
      step.SetName(OldName);
      step.SetNewName(NewName);
      steps.Add(step);
    }
  }

  internal class AddColumnCommand : MigrationCommand
  {
    public string TableName { get; set; }
    public ColumnNode ColumnDefinition { get; set; }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      ConnectionNode step = actions.CreateConnectionNode();
      step.SetTableName2(TableName);
      step.SetColumn(ColumnDefinition.ToColumn(objects));
      steps.Add(step);
    }
  }

  internal class AlterColumnCommand : MigrationCommand
  {
    public string TableName { get; set; }
    public ColumnNode ColumnDefinition { get; set; }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      ProcedureNode step = actions.CreateProcedureNode();
      step.SetTableName2(TableName);
      step.SetColumn(ColumnDefinition.ToColumn(objects));
      steps.Add(step);
    }
  }

  internal class DropColumnCommand : MigrationCommand
  {
    public string Table { get; set; }
    public string Name { get; set; }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      TriggerNode step = actions.CreateTriggerNode();
      step.SetTableName2(Table);
      step.SetName(Name);
      steps.Add(step);
    }
  }

  internal class RenameColumnCommand : MigrationCommand
  {
    public string Table { get; set; }
    public string OldName { get; set; }
    public string NewName { get; set; }

    /// <summary>
    /// The rename-column step of the EF provider keeps the table name in its Comment.
    /// </summary>
    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      CommentNode step = actions.CreateViewNode();
      step.Comment = Table;
      step.SetName(OldName);
      step.SetNewName(NewName);
      steps.Add(step);
    }
  }

  /// <summary>
  /// The CREATE INDEX command; its statement (GetStatement()) is an IndexCommand.
  /// </summary>
  internal class CreateIndexNode : StatementCommand
  {
    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      UniqueKeyNode step = actions.CreateUniqueKeyNode();
      step.KeyInfo = ((IndexCommand)GetStatement()).ToIndex(objects);
      steps.Add(step);
    }
  }

  /// <summary>
  /// SetName() sets the name, GetName() and GetTable() return the name and the table.
  /// </summary>
  internal class DropIndexCommand : MigrationCommand
  {
    public string Table { get; set; }
    public string Name { get; set; }
    public bool HasDefaultName { get; set; }
    public List<string> ColumnNames { get; set; }

    public void SetName(string value)
    {
      Name = value;
    }

    public string GetName()
    {
      return Name;
    }

    public string GetTable()
    {
      return Table;
    }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      DbFunctionNode step = actions.CreateColumnDefinitionNode();
      step.SetTableName2(Table);
      step.SetName(Name);
      steps.Add(step);
    }
  }

  internal class AddPrimaryKeyCommand : StatementCommand
  {
    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      IndexNode step = actions.CreateIndexNode();
      step.IndexInfo = ((PrimaryKeyNode)GetStatement()).ToPrimaryKey(objects);
      steps.Add(step);
    }
  }

  internal class DropPrimaryKeyCommand : MigrationCommand
  {
    public string Table { get; set; }
    public string Name { get; set; }
    public bool HasDefaultName { get; set; }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      DbViewNode step = actions.CreateAssemblyNode();
      step.SetTableName2(Table);
      step.SetName(Name);
      steps.Add(step);
    }
  }

  internal class AddForeignKeyCommand : StatementCommand
  {
    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      global::Devart.Common.Entity.ForeignKeyNode step = actions.CreateForeignKeyNode();
      step.ForeignKey = ((ForeignKeyNode)GetStatement()).ToForeignKey(objects);
      steps.Add(step);
    }
  }

  internal class DropForeignKeyCommand : MigrationCommand
  {
    public string Table { get; set; }
    public string Name { get; set; }
    public bool HasDefaultName { get; set; }
    public List<string> ColumnNames { get; set; }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      DbProcedureNode step = actions.CreateCheckConstraintNode();
      step.SetTableName2(Table);
      step.SetName(Name);
      steps.Add(step);
    }
  }

  /// <summary>
  /// SQL given by the migration (and the history rows) is written as it is.
  /// </summary>
  internal class ExecuteSqlCommand : MigrationCommand
  {
    public string Sql { get; set; }
    public bool SuppressTransaction { get; set; }

    internal override void AddSteps(List<SchemaStep> steps, DbActionFactory actions, DbObjectBase objects)
    {
      DbParameterNode step = actions.CreateParameterNode();
      step.Label = Sql;
      steps.Add(step);
    }
  }

  /// <summary>
  /// A table of CREATE TABLE; becomes the provider's table object, with columns and primary key.
  /// </summary>
  internal class TableDefinitionNode : NameOwner
  {
    private readonly List<ColumnNode> columns = new List<ColumnNode>();

    public string Name { get; set; }
    public PrimaryKeyNode PrimaryKey { get; set; }

    public List<ColumnNode> Columns
    {
      get { return columns; }
    }

    internal ObjectCollection ToTable(DbObjectBase objects)
    {
      ObjectCollection table = objects.CreateTable();
      table.SetName(Name);
      table.SchemaName = Schema;
      table.TableName = ObjectName;
      foreach (ColumnNode column in columns)
        table.GetColumns().Add(column.ToColumn(objects));
      if (PrimaryKey != null)
        table.SetPrimaryKey(PrimaryKey.ToPrimaryKey(objects));
      return table;
    }
  }

  /// <summary>
  /// A column definition: quoted name, store type text, nullability and default.
  /// </summary>
  internal class ColumnNode
  {
    public string Name { get; set; }
    public bool IsNullable { get; set; }
    public bool IsIdentity { get; set; }
    public bool IsTimestamp { get; set; }
    public string TypeName { get; set; }
    public string DefaultValue { get; set; }
    public bool NotNullIsExplicit { get; set; }

    /// <summary>
    /// The store column is not marked as identity: the identity clause is already part of the type
    /// text that the provider's manifest writes for an identity column (and only for integer ones).
    /// </summary>
    internal StoreColumn ToColumn(DbObjectBase objects)
    {
      StoreColumn column = objects.CreateColumn();
      column.SetName(Name);
      column.ServerType = TypeName;
      column.IsNullable = IsNullable;
      column.DefaultValue = DefaultValue;
      return column;
    }
  }

  internal class PrimaryKeyNode
  {
    public string Name { get; set; }
    public string Table { get; set; }
    public List<string> Columns { get; set; }

    public PrimaryKeyNode()
    {
      Columns = new List<string>();
    }

    internal PrimaryKeyDefinition ToPrimaryKey(DbObjectBase objects)
    {
      PrimaryKeyDefinition primaryKey = objects.CreatePrimaryKey();
      primaryKey.Name = Name;
      primaryKey.TableName = Table;
      primaryKey.GetColumns().AddRange(Columns);
      return primaryKey;
    }
  }

  internal class ForeignKeyNode
  {
    public string Name { get; set; }
    public string Table { get; set; }
    public List<string> Columns { get; set; }
    public string PrincipalTable { get; set; }
    public List<string> PrincipalColumns { get; set; }
    public ForeignKeyAction CascadeAction { get; set; }

    public ForeignKeyNode()
    {
      Columns = new List<string>();
      PrincipalColumns = new List<string>();
    }

    /// <summary>
    /// Cascade becomes ON DELETE CASCADE; no action writes no clause (the provider's CreateTable
    /// kind stands for "no clause").
    /// </summary>
    internal TableSpec ToForeignKey(DbObjectBase objects)
    {
      TableSpec foreignKey = objects.CreateForeignKey();
      foreignKey.Name = Name;
      foreignKey.TableName = Table;
      foreignKey.GetColumns().AddRange(Columns);
      foreignKey.ReferencedTable = PrincipalTable;
      foreignKey.GetReferencedColumns().AddRange(PrincipalColumns);
      foreignKey.DeleteAction = CascadeAction == ForeignKeyAction.Cascade ? ScriptStatementKind.AlterTable : ScriptStatementKind.CreateTable;
      foreignKey.UpdateAction = ScriptStatementKind.CreateTable;
      return foreignKey;
    }
  }

  /// <summary>
  /// An index of CREATE INDEX; SetName() sets the name, GetName() and GetTable() return the name and the table.
  /// </summary>
  internal class IndexCommand
  {
    public string Name { get; set; }
    public string Table { get; set; }
    public bool Unique { get; set; }
    public List<string> Columns { get; set; }

    public void SetName(string value)
    {
      Name = value;
    }

    public string GetName()
    {
      return Name;
    }

    public string GetTable()
    {
      return Table;
    }

    internal ValueHolderBase ToIndex(DbObjectBase objects)
    {
      ValueHolderBase index = objects.CreateIndex();
      index.Name = Name;
      index.TableName = Table;
      index.Unique = Unique;
      if (Columns != null)
        index.GetColumns().AddRange(Columns);
      return index;
    }
  }

  /// <summary>
  /// Makes the statement nodes; the provider's object factory (DbObjectBase) makes the objects
  /// that the nodes become.
  /// </summary>
  internal class DataTypeFormatter
  {
    private readonly DbObjectBase objects;

    protected DataTypeFormatter(DbObjectBase objects)
    {
      this.objects = objects;
    }

    internal DbObjectBase Objects
    {
      get { return objects; }
    }

    public virtual TableDefinitionNode NewTable()
    {
      return new TableDefinitionNode();
    }

    public virtual ColumnNode NewColumn()
    {
      return new ColumnNode();
    }

    public virtual PrimaryKeyNode NewPrimaryKey()
    {
      return new PrimaryKeyNode();
    }

    public virtual ForeignKeyNode NewForeignKey()
    {
      return new ForeignKeyNode();
    }

    public virtual IndexCommand NewIndex()
    {
      return new IndexCommand();
    }
  }

  /// <summary>
  /// Makes the commands; the provider's action factory (DbActionFactory) makes the schema steps
  /// that the commands become.
  /// </summary>
  internal class DdlStatementFactory
  {
    private readonly DbActionFactory actions;

    protected DdlStatementFactory(DbActionFactory actions)
    {
      this.actions = actions;
    }

    internal DbActionFactory Actions
    {
      get { return actions; }
    }

    public virtual CreateTableCommand CreateTable() { return new CreateTableCommand(); }
    public virtual DropTableCommand DropTable() { return new DropTableCommand(); }
    public virtual RenameTableCommand RenameTable() { return new RenameTableCommand(); }
    public virtual AddColumnCommand AddColumn() { return new AddColumnCommand(); }
    public virtual AlterColumnCommand AlterColumn() { return new AlterColumnCommand(); }
    public virtual DropColumnCommand DropColumn() { return new DropColumnCommand(); }
    public virtual RenameColumnCommand RenameColumn() { return new RenameColumnCommand(); }
    public virtual CreateIndexNode CreateIndex() { return new CreateIndexNode(); }
    public virtual DropIndexCommand DropIndex() { return new DropIndexCommand(); }
    public virtual AddPrimaryKeyCommand AddPrimaryKey() { return new AddPrimaryKeyCommand(); }
    public virtual DropPrimaryKeyCommand DropPrimaryKey() { return new DropPrimaryKeyCommand(); }
    public virtual AddForeignKeyCommand AddForeignKey() { return new AddForeignKeyCommand(); }
    public virtual DropForeignKeyCommand DropForeignKey() { return new DropForeignKeyCommand(); }
    public virtual ExecuteSqlCommand ExecuteSql() { return new ExecuteSqlCommand(); }
  }
}
