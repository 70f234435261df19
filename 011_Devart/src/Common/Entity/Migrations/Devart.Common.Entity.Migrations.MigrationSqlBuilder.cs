/*
 * Turns a sequence of Entity Framework Core migration operations into provider command objects,
 * which derived classes render as SQL. Generate first builds the provider helpers through the
 * abstract factory methods. It then sends each operation, by kind, to a virtual Generate method,
 * which fills a command from those factories and appends it to a shared command list. Along the
 * way, names are split into schema and object parts, unquoted and requoted through the abstract
 * quoting pair, and optionally trimmed to length limits, and column store types are resolved
 * against the model and the type mapper. When every operation is done, each command gets the batch
 * collection as its sink when there is one, and a copy of the list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using ModelProperty = Microsoft.EntityFrameworkCore.Metadata.IProperty;
using ModelEntityType = Microsoft.EntityFrameworkCore.Metadata.IEntityType;
using MigrationReferentialAction = Microsoft.EntityFrameworkCore.Migrations.ReferentialAction;
namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// Concrete subclasses supply quoting, the five factory methods and optional hooks. The
  /// constructor calls none of the factory methods; they run at the start of each Generate call, so
  /// a subclass's own fields are already set when they execute.
  /// </summary>
  internal abstract class MigrationSqlBuilder
  {
    /// <summary>
    /// Cast to EntityTypeMapper2 on every Generate call, so a mapper of any other type makes that
    /// cast throw InvalidCastException. ResolveStoreType also uses it directly to look up mappings.
    /// </summary>
    private Microsoft.EntityFrameworkCore.Storage.IRelationalTypeMapper typeMapper;
    /// <summary>
    /// Created on the first column that has no matching model property, then reused for later
    /// columns for the whole life of this builder, including later Generate calls.
    /// </summary>
    private global::Devart.Common.Entity.GuidNamedEntityType defaultEntityType;
    /// <summary>
    /// Unless something during operation dispatch changes it, Generate replaces it with the local
    /// time after the operations are processed.
    /// </summary>
    private System.DateTime migrationTime;
    private bool suppressFlag;
    private bool qualifiedNames;
    private bool tableNameTrimmed;
    /// <summary>
    /// Shared accumulator: GenerateOperation appends to it, ClearCommands empties it at the start
    /// of each Generate, and Generate returns a new list copied from it.
    /// </summary>
    private System.Collections.Generic.List<ProviderObjectBase> commands;
    private ProviderVersionBase connectionInfo;
    /// <summary>
    /// This field and the five after it are assigned only in InitializeComponents, so the Generate*
    /// handlers and the naming helpers that read the options need Generate to have started.
    /// </summary>
    private ValueLiteralFormatter literalFormatter;
    private EntityTypeMapper2 storeTypeFormatter;
    private EntityMetadataReader options;
    private EntitySqlGenerator tableBuilderFactory;
    private EntityProviderInfo commandFactory;
    private EntityScriptBuilder batchCollection;
    private Microsoft.EntityFrameworkCore.Metadata.IModel model;
    /// <summary>
    /// Must return the identifier in the provider's quoted form; table, column, index, key and
    /// sequence names pass through it before they are placed on commands.
    /// </summary>
    protected abstract string QuoteIdentifier(string identifier);
    /// <summary>
    /// SplitMultiPartName calls it on each name part, and it receives both raw operation names and
    /// names already quoted by QuoteName, so it has to handle both forms.
    /// </summary>
    protected abstract string UnquoteIdentifier(string identifier);
    /// <summary>
    /// The factory hooks are called once per Generate, in the order set by InitializeComponents.
    /// CreateBatchCollection may return null, in which case no sink is attached to the commands.
    /// </summary>
    protected abstract ValueLiteralFormatter CreateLiteralFormatter();
    protected abstract EntityMetadataReader CreateOptions();
    protected abstract EntitySqlGenerator CreateTableBuilderFactory();
    protected abstract EntityProviderInfo CreateCommandFactory();
    protected abstract EntityScriptBuilder CreateBatchCollection();
    
    /// <summary>
    /// Stores the inputs and creates an empty command list. The model may be null: no property is
    /// then found for any column, and a synthesized property stands in during store-type
    /// resolution.
    /// </summary>
    internal MigrationSqlBuilder(ProviderVersionBase providerVersion, Microsoft.EntityFrameworkCore.Metadata.IModel model, Microsoft.EntityFrameworkCore.Storage.IRelationalTypeMapper typeMapper, System.DateTime migrationTime)
    {
      this.SetModel(model);
      this.typeMapper = typeMapper;
      this.SetConnectionInfo(providerVersion);
      this.SetMigrationTime(migrationTime);
      this.SetCommands(new System.Collections.Generic.List<ProviderObjectBase>());
    }
    
    /// <summary>
    /// Reassigns all six helpers on every call, so the options and factories used by one Generate
    /// come from that call's factory results.
    /// </summary>
    private void InitializeComponents()
    {
      this.SetStoreTypeFormatter((EntityTypeMapper2) typeMapper);
      this.SetLiteralFormatter(this.CreateLiteralFormatter());
      this.SetOptions(this.CreateOptions());
      this.SetTableBuilderFactory(this.CreateTableBuilderFactory());
      this.SetCommandFactory(this.CreateCommandFactory());
      this.SetBatchCollection(this.CreateBatchCollection());
    }
    
    /// <summary>
    /// Entry point; operations must not be null. Operations are handled in input order, so the
    /// returned list follows that order, with no entry for skipped ones. An exception from any
    /// handler stops generation and leaves the shared list partly filled until the next Generate
    /// clears it.
    /// </summary>
    internal System.Collections.Generic.List<ProviderObjectBase> Generate(System.Collections.Generic.IEnumerable<Microsoft.EntityFrameworkCore.Migrations.Operations.MigrationOperation> operations)
    {
      this.InitializeComponents();
      this.ClearCommands();
      System.DateTime startTime = this.GetMigrationTime();
      foreach (Microsoft.EntityFrameworkCore.Migrations.Operations.MigrationOperation operation in operations)
      {
        this.GenerateOperation(operation);
      }
      // No handler changed the migration time, so it is stamped with the local time at which
      // dispatch finished.
      if (startTime == this.GetMigrationTime())
      {
        this.SetMigrationTime(System.DateTime.Now);
      }
      // Sinks are attached only after every operation has produced its command. When the batch
      // collection is null, the commands' sinks are left as they are.
      if (this.GetBatchCollection() != null)
      {
        foreach (ProviderObjectBase command in this.GetCommands())
        {
          command.SetSink(this.GetBatchCollection());
        }
      }
      // Runs before the copy is taken, so an override can still add, remove or reorder entries in
      // GetCommands(); commands it adds do not get the sink set above.
      this.OnGenerationCompleted();
      return System.Linq.Enumerable.ToList(this.GetCommands());
    }
    
    /// <summary>
    /// Hook with an empty body in the base class.
    /// </summary>
    protected virtual void OnGenerationCompleted()
    {
    }
    
    private void ClearCommands()
    {
      this.GetCommands().Clear();
    }
    
    /// <summary>
    /// Casts the operation to the EF Core type that matches its kind and calls that kind's handler.
    /// A null result is skipped only for CreateTable and EnsureSchema; the result of every other
    /// handler is added to the list as returned.
    /// </summary>
    protected virtual void GenerateOperation(Microsoft.EntityFrameworkCore.Migrations.Operations.MigrationOperation operation)
    {
      OperationKind kind = MigrationOperationExtensions.GetOperationKind(operation);
      ProviderObjectBase command;
      switch (kind)
      {
        case OperationKind.CreateTableOperation:
          command = this.GenerateCreateTable((Microsoft.EntityFrameworkCore.Migrations.Operations.CreateTableOperation) operation);
          if (command == null)
          {
            return;
          }
          break;
        case OperationKind.DropTableOperation:
          command = this.GenerateDropTable((Microsoft.EntityFrameworkCore.Migrations.Operations.DropTableOperation) operation);
          break;
        case OperationKind.RenameTableOperation:
          command = this.GenerateRenameTable((Microsoft.EntityFrameworkCore.Migrations.Operations.RenameTableOperation) operation);
          break;
        case OperationKind.AddColumnOperation:
          command = this.GenerateAddColumn((Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation) operation);
          break;
        case OperationKind.AlterColumnOperation:
          command = this.GenerateAlterColumn((Microsoft.EntityFrameworkCore.Migrations.Operations.AlterColumnOperation) operation);
          break;
        case OperationKind.RenameColumnOperation:
          command = this.GenerateRenameColumn((Microsoft.EntityFrameworkCore.Migrations.Operations.RenameColumnOperation) operation);
          break;
        case OperationKind.DropColumnOperation:
          command = this.GenerateDropColumn((Microsoft.EntityFrameworkCore.Migrations.Operations.DropColumnOperation) operation);
          break;
        case OperationKind.CreateIndexOperation:
          command = this.GenerateCreateIndex((Microsoft.EntityFrameworkCore.Migrations.Operations.CreateIndexOperation) operation);
          break;
        case OperationKind.DropIndexOperation:
          command = this.GenerateDropIndex((Microsoft.EntityFrameworkCore.Migrations.Operations.DropIndexOperation) operation);
          break;
        case OperationKind.RenameIndexOperation:
          command = this.GenerateRenameIndexOperation(operation);
          break;
        case OperationKind.AddUniqueConstraintOperation:
          command = this.GenerateAddUniqueConstraint((Microsoft.EntityFrameworkCore.Migrations.Operations.AddUniqueConstraintOperation) operation);
          break;
        case OperationKind.DropUniqueConstraintOperation:
          command = this.GenerateDropUniqueConstraint((Microsoft.EntityFrameworkCore.Migrations.Operations.DropUniqueConstraintOperation) operation);
          break;
        case OperationKind.AddPrimaryKeyOperation:
          command = this.GenerateAddPrimaryKey((Microsoft.EntityFrameworkCore.Migrations.Operations.AddPrimaryKeyOperation) operation);
          break;
        case OperationKind.DropPrimaryKeyOperation:
          command = this.GenerateDropPrimaryKey((Microsoft.EntityFrameworkCore.Migrations.Operations.DropPrimaryKeyOperation) operation);
          break;
        case OperationKind.AddForeignKeyOperation:
          // With foreign keys disabled in the registry, no command is added and
          // GenerateAddForeignKey is not called from here. GenerateCreateTable still builds inline
          // foreign keys, because it calls GenerateAddForeignKey directly.
          if (!ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey().GetEnabled())
          {
            return;
          }
          command = this.GenerateAddForeignKey((Microsoft.EntityFrameworkCore.Migrations.Operations.AddForeignKeyOperation) operation);
          break;
        case OperationKind.DropForeignKeyOperation:
          if (!ProviderRegistry.GetDatabaseCreatorOptions().GetForeignKey().GetEnabled())
          {
            return;
          }
          command = this.GenerateDropForeignKey((Microsoft.EntityFrameworkCore.Migrations.Operations.DropForeignKeyOperation) operation);
          break;
        case OperationKind.CreateSequenceOperation:
          command = this.GenerateCreateSequence((Microsoft.EntityFrameworkCore.Migrations.Operations.CreateSequenceOperation) operation);
          break;
        case OperationKind.AlterSequenceOperation:
          command = this.GenerateAlterSequence((Microsoft.EntityFrameworkCore.Migrations.Operations.AlterSequenceOperation) operation);
          break;
        case OperationKind.RestartSequenceOperation:
          command = this.GenerateRestartSequence((Microsoft.EntityFrameworkCore.Migrations.Operations.RestartSequenceOperation) operation);
          break;
        case OperationKind.DropSequenceOperation:
          command = this.GenerateDropSequence((Microsoft.EntityFrameworkCore.Migrations.Operations.DropSequenceOperation) operation);
          break;
        case OperationKind.SqlOperation:
          command = this.GenerateRawSql((Microsoft.EntityFrameworkCore.Migrations.Operations.SqlOperation) operation);
          break;
        case OperationKind.EnsureSchemaOperation:
          // The base GenerateEnsureSchema returns null, so schema creation adds no command unless
          // a subclass overrides it.
          command = this.GenerateEnsureSchema((Microsoft.EntityFrameworkCore.Migrations.Operations.EnsureSchemaOperation) operation);
          if (command == null)
          {
            return;
          }
          break;
        case OperationKind.DropSchemaOperation:
          // The base handler throws, so any migration that contains DropSchema fails unless a
          // subclass overrides it.
          command = this.GenerateDropSchema((Microsoft.EntityFrameworkCore.Migrations.Operations.DropSchemaOperation) operation);
          break;
        case OperationKind.InsertDataOperation:
          command = this.GenerateInsertData((Microsoft.EntityFrameworkCore.Migrations.Operations.InsertDataOperation) operation);
          break;
        case OperationKind.UpdateDataOperation:
          command = this.GenerateUpdateData((Microsoft.EntityFrameworkCore.Migrations.Operations.UpdateDataOperation) operation);
          break;
        case OperationKind.DeleteDataOperation:
          command = this.GenerateDeleteData((Microsoft.EntityFrameworkCore.Migrations.Operations.DeleteDataOperation) operation);
          break;
        // Any other kind stops generation with an InvalidOperationException that names the kind.
        default:
          throw new System.InvalidOperationException(string.Format("Unsupported migration operation '{0}'.", kind));
      }
      this.GetCommands().Add(command);
    }
    
    /// <summary>
    /// Builds one table description that holds columns, primary key, foreign keys and unique
    /// constraints inline, then wraps it in a create-table command.
    /// </summary>
    protected virtual ProviderObjectBase GenerateCreateTable(Microsoft.EntityFrameworkCore.Migrations.Operations.CreateTableOperation operation)
    {
      TableDescription table = this.GetTableBuilderFactory().NewTable();
      // Example: schema 'dbo' and name 'Blogs' give 'dbo.Blogs'. QualifyTableName splits it,
      // requotes both parts and records the schema and object name on the table.
      string tableName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Name : operation.Name;
      table.SetName(this.QualifyTableName(tableName, table));
      // A primary key with an empty column list is treated as no key at all.
      if (operation.PrimaryKey != null && operation.PrimaryKey.Columns.Count() > 0)
      {
        BasicEntity primaryKey = this.GetTableBuilderFactory().NewPrimaryKey();
        // The key name is set when the operation names the key.
        if (!string.IsNullOrEmpty(operation.PrimaryKey.Name))
        {
          // GetPrimaryKeyName may strip a schema prefix and truncate the name before it is quoted.
          primaryKey.SetName(this.GetPrimaryKeyName(OperationDefinitionMapper.ToPrimaryKeyDefinition(operation.PrimaryKey)));
        }
        // The key refers to the table by its already qualified, quoted name, so the table name
        // must be set before this step.
        primaryKey.SetTable(table.GetName());
        foreach (var keyColumn in operation.PrimaryKey.Columns)
        {
          // Key column names are quoted here, independently of the quoting CreateColumnDefinition
          // applies to the same columns.
          primaryKey.GetItems().Add(this.QuoteIdentifier(keyColumn));
        }
        table.SetPrimaryKey(primaryKey);
      }
      System.Collections.Generic.List<string> identityColumns = null;
      foreach (var columnOperation in operation.Columns)
      {
        Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation column = columnOperation;
        ColumnSpec columnSpec = this.CreateAddColumnInfo(column);
        bool isKey = false;
        if (operation.PrimaryKey != null)
        {
          // Compares the unquoted column name with the key's column names exactly and
          // case-sensitively.
          isKey = operation.PrimaryKey.Columns.Any(keyColumn => keyColumn == column.Name);
        }
        // The spec's identity flag comes from the model's OnAdd value generation or from the
        // identity annotation; IsIdentityColumn then narrows it by key status and integer kind.
        bool isIdentity = IsIdentityColumn(isKey, columnSpec.GetIsIdentity(), columnSpec.GetTypeKind());
        // Identity columns are collected only so that more than one can be rejected. When
        // options.AllowsManyIdentityColumns() is true, no list is kept and no count check is made.
        if (isIdentity && !this.GetOptions().AllowsManyIdentityColumns())
        {
          if (identityColumns == null)
          {
            identityColumns = new System.Collections.Generic.List<string>();
          }
          identityColumns.Add(column.Name);
        }
        // isNewColumn is false here, so a column created with its table gets no implicit type
        // default.
        ColumnDefinition columnDefinition = this.CreateColumnDefinition(columnSpec, isKey, isIdentity, false, false);
        table.GetColumns().Add(columnDefinition);
      }
      // Example: with a single identity column not allowed, generated Int32 columns 'Id' (the key)
      // and 'Seq' (allowed as a non-key identity) both land in the list, and the message lists
      // them as "Id", "Seq".
      if (identityColumns != null && identityColumns.Count > 1)
      {
        throw new System.InvalidOperationException(string.Format("The table {0} can have only one identity column. The list of identity columns: \"{1}\".", table.GetName(), string.Join("\", \"", identityColumns.ToArray())));
      }
      if (operation.ForeignKeys != null && operation.ForeignKeys.Count > 0)
      {
        // The list is created only when there is at least one foreign key; with none, the table
        // keeps whatever NewTable gave it. The unique-constraint list below follows the same rule.
        table.SetForeignKeys(new System.Collections.Generic.List<TableDefinition>(operation.ForeignKeys.Count));
        foreach (var foreignKey in operation.ForeignKeys)
        {
          // The full AddForeignKey command is built and only its inner definition is kept. The
          // casts rely on the factories returning AddForeignKeyCommand and CreateIndexSqlOperation.
          AddForeignKeyCommand foreignKeyCommand = (AddForeignKeyCommand) this.GenerateAddForeignKey(foreignKey);
          table.GetForeignKeys().Add(foreignKeyCommand.GetForeignKey());
        }
      }
      if (operation.UniqueConstraints != null && operation.UniqueConstraints.Count > 0)
      {
        table.SetUniqueConstraints(new System.Collections.Generic.List<ProviderSettingBase>(operation.UniqueConstraints.Count));
        foreach (var uniqueConstraint in operation.UniqueConstraints)
        {
          CreateIndexSqlOperation uniqueCommand = (CreateIndexSqlOperation) this.GenerateAddUniqueConstraint(uniqueConstraint);
          // Only the index object is kept. Its unique flag is true, and its table name follows the
          // same schema rule as BuildCreateIndex.
          table.GetUniqueConstraints().Add(uniqueCommand.GetIndex());
        }
      }
      CreateTableCommand createCommand = this.GetCommandFactory().NewCreateTable();
      createCommand.SetTable(table);
      return createCommand;
    }
    
    /// <summary>
    /// A column is an identity column only when it is value-generated, it is either a key or
    /// options.AllowsNonKeyIdentity() allows non-key identities, and its kind is Int16, Int32 or Int64. A generated
    /// Guid or decimal column is never an identity.
    /// </summary>
    private bool IsIdentityColumn(bool isKey, bool isGenerated, PrimitiveTypeKind kind)
    {
      if (isGenerated)
      {
        if (isKey || this.GetOptions().AllowsNonKeyIdentity())
        {
          // Example: a generated Int64 column that is not a key, with non-key identities not
          // allowed, falls through and returns false; the same column as a key returns true.
          return kind == PrimitiveTypeKind.Int32 || kind == PrimitiveTypeKind.Int64 || kind == PrimitiveTypeKind.Int16;
        }
      }
      return false;
    }
    
    /// <summary>
    /// QualifyTableName also stores the quoted schema, the schema and the object name on the
    /// command as side effects.
    /// </summary>
    protected virtual ProviderObjectBase GenerateDropTable(Microsoft.EntityFrameworkCore.Migrations.Operations.DropTableOperation operation)
    {
      ThreeLabelBoolAction command = this.GetCommandFactory().NewDropTable();
      string tableName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Name : operation.Name;
      command.SetName(this.QualifyTableName(tableName, command));
      return command;
    }
    
    /// <summary>
    /// Uses NormalizeName rather than QualifyTableName, so the table-name substitution in
    /// QualifyName is not applied and nothing is recorded on the command. The old and new schemas
    /// are taken independently, so the two names may have different schemas.
    /// </summary>
    protected virtual ProviderObjectBase GenerateRenameTable(Microsoft.EntityFrameworkCore.Migrations.Operations.RenameTableOperation operation)
    {
      RenameTableSqlOperation command = this.GetCommandFactory().NewRenameTable();
      string oldName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Name : operation.Name;
      string newName = !string.IsNullOrEmpty(operation.NewSchema) ? operation.NewSchema + "." + operation.NewName : operation.NewName;
      command.SetOldName(this.NormalizeName(oldName));
      command.SetNewName(this.NormalizeName(newName));
      return command;
    }
    
    /// <summary>
    /// Passing null as the target means no schema parts are recorded anywhere.
    /// </summary>
    protected virtual ProviderObjectBase GenerateAddColumn(Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation operation)
    {
      AddColumnCommand command = this.GetCommandFactory().NewAddColumn();
      string tableName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Table : operation.Table;
      command.SetTable(this.QualifyTableName(tableName, null));
      // The isNewColumn flag passed as true lets GetDefaultExpression supply a type default literal for
      // added columns.
      command.SetColumn(this.CreateColumnDefinition(this.CreateAddColumnInfo(operation), false, false, true, false));
      return command;
    }
    
    /// <summary>
    /// Both the new and the old definitions are built with isNewColumn false, so neither gets an
    /// implicit type default. The old column bypasses the model lookup, so its store type comes
    /// from the old operation's own type and a synthesized property.
    /// </summary>
    protected virtual ProviderObjectBase GenerateAlterColumn(Microsoft.EntityFrameworkCore.Migrations.Operations.AlterColumnOperation operation)
    {
      AlterColumnCommand command = this.GetCommandFactory().NewAlterColumn();
      string tableName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Table : operation.Table;
      command.SetTable(this.QualifyTableName(tableName, null));
      command.SetColumn(this.CreateColumnDefinition(this.CreateAlterColumnInfo(operation), false, false, false, true));
      if (operation.OldColumn != null)
      {
        ColumnSpec oldColumn = this.CreateColumnInfo(operation.OldColumn, operation.Schema, operation.Table, operation.Name, true);
        command.SetOldColumn(this.CreateColumnDefinition(oldColumn, false, false, false, true));
      }
      return command;
    }
    
    /// <summary>
    /// The column name is quoted as a whole without splitting, so a dotted column name becomes a
    /// single quoted identifier.
    /// </summary>
    protected virtual ProviderObjectBase GenerateDropColumn(Microsoft.EntityFrameworkCore.Migrations.Operations.DropColumnOperation operation)
    {
      DropColumnCommand command = this.GetCommandFactory().NewDropColumn();
      string tableName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Table : operation.Table;
      command.SetTable(this.QualifyTableName(tableName, null));
      command.SetColumn(this.QuoteIdentifier(operation.Name));
      return command;
    }
    
    /// <summary>
    /// The table goes through NormalizeName, which skips the QualifyName substitution; the old and
    /// new column names are quoted directly.
    /// </summary>
    protected virtual ProviderObjectBase GenerateRenameColumn(Microsoft.EntityFrameworkCore.Migrations.Operations.RenameColumnOperation operation)
    {
      RenameColumnCommand command = this.GetCommandFactory().NewRenameColumn();
      string tableName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Table : operation.Table;
      command.SetTable(this.NormalizeName(tableName));
      command.SetOldName(this.QuoteIdentifier(operation.Name));
      command.SetNewName(this.QuoteIdentifier(operation.NewName));
      return command;
    }
    
    /// <summary>
    /// Nullability defaults to true when the spec has no value. The store type must be resolved
    /// before GetDefaultExpression runs, because GetDefaultExpression reads the definition's flags.
    /// </summary>
    protected virtual ColumnDefinition CreateColumnDefinition(ColumnSpec column, bool isKey, bool isIdentity, bool isNewColumn, bool isAltered)
    {
      ColumnDefinition definition = this.GetTableBuilderFactory().NewColumn();
      definition.SetName(this.QuoteIdentifier(column.GetName()));
      definition.SetIsNullable(column.GetNullable() ?? true);
      definition.SetIsIdentity(column.GetIsIdentity());
      definition.SetComputedExpression(column.GetComputedColumnSql());
      // The spec's DbType is passed as the declared store type; ResolveStoreType has already
      // filled it when the operation gave none.
      definition.SetStoreType(this.GetColumnStoreType(column, isKey, isIdentity, column.GetDbType()));
      definition.SetDefaultExpression(this.GetDefaultExpression(definition, column, isKey, isNewColumn));
      definition.c(false);
      return definition;
    }
    
    /// <summary>
    /// The precedence is: explicit SQL from GetDefaultSql(), then a literal of the default value
    /// from GetDefaultValue(), then, only for new columns with none of the four definition flags
    /// set, a zero-like default for the type. Otherwise the result is null.
    /// </summary>
    protected virtual string GetDefaultExpression(ColumnDefinition definition, ColumnSpec column, bool isKey, bool isNewColumn)
    {
      if (column.GetDefaultSql() != null)
      {
        return column.GetDefaultSql();
      }
      // ToPrimitiveKind returns its input unchanged in the base class.
      PrimitiveTypeKind kind = ToPrimitiveKind(column.GetTypeKind());
      // The base returns 0, so the literal formatter receives length 0 unless a subclass overrides
      // GetColumnLength.
      int length = this.GetColumnLength(column);
      if (column.GetDefaultValue() != null)
      {
        // An explicit default value is formatted even for identity, computed or nullable columns;
        // the flag checks below apply only to the implicit default.
        return this.FormatColumnValue(definition, kind, length, column.GetDefaultValue());
      }
      else if (isNewColumn && !definition.GetIsIdentity() && !definition.c() && !definition.HasComputedExpression() && !definition.GetIsNullable())
      {
        return this.GetDefaultLiteral(definition, kind, length);
      }
      return null;
    }
    
    protected virtual string FormatColumnValue(ColumnDefinition definition, PrimitiveTypeKind kind, int length, object value)
    {
      return this.GetLiteralFormatter().FormatPrimitiveValue(value, kind, length);
    }
    
    /// <summary>
    /// Supplies a zero-like literal for the listed kinds; any kind not listed falls to the default
    /// case and returns null, so such a column gets no implicit default.
    /// </summary>
    protected virtual string GetDefaultLiteral(ColumnDefinition definition, PrimitiveTypeKind kind, int length)
    {
      switch (kind)
      {
        case PrimitiveTypeKind.Boolean:
          return this.GetLiteralFormatter().FormatPrimitiveValue(false, kind, length);
        case PrimitiveTypeKind.DateTime:
          return this.GetLiteralFormatter().FormatPrimitiveValue(System.DateTime.MinValue, kind, length);
        case PrimitiveTypeKind.DateTimeOffset:
          return this.GetLiteralFormatter().FormatPrimitiveValue(System.DateTimeOffset.MinValue, kind, length);
        case PrimitiveTypeKind.Single:
        case PrimitiveTypeKind.Double:
        case PrimitiveTypeKind.Decimal:
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16:
        case PrimitiveTypeKind.Int32:
        case PrimitiveTypeKind.Int64:
          // For every numeric kind, the boxed Int32 value 0 is passed together with the column's
          // own kind and length.
          return this.GetLiteralFormatter().FormatPrimitiveValue(0, kind, length);
        case PrimitiveTypeKind.String:
          return this.GetLiteralFormatter().FormatPrimitiveValue(string.Empty, kind, length);
        case PrimitiveTypeKind.Time:
          return this.GetLiteralFormatter().FormatPrimitiveValue(System.TimeSpan.Zero, kind, length);
        case PrimitiveTypeKind.Guid:
          return this.GetLiteralFormatter().FormatPrimitiveValue(System.Guid.Empty, kind, length);
        default:
          return null;
      }
    }
    
    protected virtual int GetColumnLength(ColumnSpec column)
    {
      return 0;
    }
    
    /// <summary>
    /// Delegates to the store-type formatter with the identity flag and the declared store type.
    /// </summary>
    protected virtual string GetColumnStoreType(ColumnSpec column, bool isKey, bool isIdentity, string storeType)
    {
      return this.GetStoreTypeFormatter().BuildColumnType(column, isIdentity, storeType);
    }
    
    protected static PrimitiveTypeKind ToPrimitiveKind(PrimitiveTypeKind kind)
    {
      return kind;
    }
    
    protected ColumnSpec CreateAddColumnInfo(Microsoft.EntityFrameworkCore.Migrations.Operations.AddColumnOperation operation)
    {
      return this.CreateColumnInfo(operation, operation.Schema, operation.Table, operation.Name, false);
    }
    
    protected ColumnSpec CreateAlterColumnInfo(Microsoft.EntityFrameworkCore.Migrations.Operations.AlterColumnOperation operation)
    {
      return this.CreateColumnInfo(operation, operation.Schema, operation.Table, operation.Name, false);
    }
    
    /// <summary>
    /// Copies the column operation's fields into a ColumnSpec, then resolves the store type and the
    /// identity flag. Either the model's OnAdd generation or the identity annotation can set the
    /// flag, and neither step clears it.
    /// </summary>
    protected ColumnSpec CreateColumnInfo(Microsoft.EntityFrameworkCore.Migrations.Operations.ColumnOperation operation, string schema, string table, string columnName, bool ignoreModel = false)
    {
      ColumnSpec column = new ColumnSpec();
      column.SetName(columnName);
      column.SetType(operation.ClrType);
      column.SetTypeKind(ClrTypeHelpers.GetPrimitiveTypeKind(operation.ClrType));
      column.SetDbType(operation.ColumnType);
      // Nullability is always set here, so the true fallback in CreateColumnDefinition matters
      // only for specs built some other way.
      column.SetNullable(new bool?(operation.IsNullable));
      column.SetMaxLength(operation.MaxLength);
      column.SetDefaultValue(operation.DefaultValue);
      column.SetDefaultSql(operation.DefaultValueSql);
      column.SetComputedColumnSql(operation.ComputedColumnSql);
      column.SetAnnotations(operation.GetAnnotations());
      this.ResolveStoreType(column, schema, table, columnName, ignoreModel);
      this.ApplyIdentityAnnotation(column);
      return column;
    }
    
    /// <summary>
    /// Only the first annotation whose name equals IdentityAnnotationName is checked, and only a
    /// boxed true sets the flag. Because the base property returns null, the base class never
    /// enters the check.
    /// </summary>
    private void ApplyIdentityAnnotation(ColumnSpec column)
    {
      if (column.GetAnnotations() != null && column.GetAnnotations().Any() && !string.IsNullOrEmpty(this.IdentityAnnotationName))
      {
        Microsoft.EntityFrameworkCore.Infrastructure.Annotation annotation = column.GetAnnotations().FirstOrDefault((Microsoft.EntityFrameworkCore.Infrastructure.Annotation candidate) => this.IsIdentityAnnotation(candidate));
        if (annotation != null && annotation.Value != null && annotation.Value is bool && (bool) annotation.Value)
        {
          column.SetIsIdentity(true);
        }
      }
    }
    
    /// <summary>
    /// Overrides name the annotation that marks identity columns; null or empty turns the
    /// annotation check off.
    /// </summary>
    protected virtual string IdentityAnnotationName
    {
      get
      {
        return null;
      }
    }
    
    /// <summary>
    /// Finds the model property for the column, or synthesizes one from the spec, then fills in or
    /// widens the store type and marks OnAdd-generated properties as identity.
    /// </summary>
    private void ResolveStoreType(ColumnSpec column, string schema, string table, string columnName, bool ignoreModel)
    {
      // AlterColumn passes ignoreModel for the old column definition, which skips the model
      // lookup.
      ModelProperty property = ignoreModel ? null : this.FindProperty(schema, table, columnName);
      if (property == null)
      {
        if (defaultEntityType == null)
        {
          defaultEntityType = new global::Devart.Common.Entity.GuidNamedEntityType(GetModel());
        }
        // The synthesized property wraps the spec and the shared entity type so that the type
        // mapper can be asked by property.
        property = new Db2ScaffoldingCodeGenerator(column, defaultEntityType);
      }
      // When the operation declares no column type, the store type comes entirely from the mapper.
      if (string.IsNullOrEmpty(column.GetDbType()))
      {
        RelationalTypeMapping mapping;
        if (property != null)
        {
          mapping = typeMapper.GetMapping(property);
        }
        else
        {
          mapping = typeMapper.GetMapping(column.GetClrType());
        }
        column.SetDbType(mapping.StoreType);
      }
      else if (property != null)
      {
        RelationalTypeMapping propertyMapping = typeMapper.GetMapping(property);
        string mappedType = propertyMapping.StoreType.ToLowerInvariant();
        string declaredType = column.GetDbType().ToLowerInvariant();
        // A declared type is replaced only when the mapped type extends it. Example: declared
        // 'VARCHAR' and mapped 'varchar(100)' compare in lower case; the mapped one starts with
        // 'varchar' and differs, so 'varchar(100)' is used in the mapper's casing. Declared
        // 'nvarchar(50)' against mapped 'varchar(100)' is kept.
        if (mappedType != declaredType && mappedType.StartsWith(declaredType))
        {
          column.SetDbType(propertyMapping.StoreType);
        }
      }
      // Only OnAdd counts; OnAddOrUpdate and OnUpdate leave the identity flag as it was.
      if (property != null && property.ValueGenerated == Microsoft.EntityFrameworkCore.Metadata.ValueGenerated.OnAdd)
      {
        column.SetIsIdentity(true);
      }
    }
    
    /// <summary>
    /// Searches every entity type mapped to the same schema and table, so when several types share
    /// a table, the first property with the exact column name wins.
    /// </summary>
    private ModelProperty FindProperty(string schema, string table, string columnName)
    {
      IEnumerable<ModelEntityType> entityTypes = this.FindEntityTypes(schema, table);
      if (entityTypes == null || !entityTypes.Any())
      {
        return null;
      }
      return entityTypes.SelectMany(entityType => entityType.GetProperties()).FirstOrDefault(property => Microsoft.EntityFrameworkCore.RelationalMetadataExtensions.Relational(property).ColumnName == columnName);
    }
    
    private IEnumerable<ModelEntityType> FindEntityTypes(string schema, string table)
    {
      if (this.GetModel() == null)
      {
        return null;
      }
      // A null schema on either side counts as empty, so an entity with no schema matches an
      // operation with no schema; table names must match exactly.
      return this.GetModel().GetEntityTypes().Where(entityType => (Microsoft.EntityFrameworkCore.RelationalMetadataExtensions.Relational(entityType).Schema ?? string.Empty) == (schema ?? string.Empty) && Microsoft.EntityFrameworkCore.RelationalMetadataExtensions.Relational(entityType).TableName == table);
    }
    
    protected virtual ProviderObjectBase GenerateCreateIndex(Microsoft.EntityFrameworkCore.Migrations.Operations.CreateIndexOperation operation)
    {
      IndexDefinition definition = OperationDefinitionMapper.ToCreateIndexDefinition(operation);
      // Unique indexes and unique constraints share BuildCreateIndex and differ only in where the
      // unique flag comes from.
      return this.BuildCreateIndex(definition, operation.IsUnique);
    }
    
    protected virtual ProviderObjectBase GenerateAddUniqueConstraint(Microsoft.EntityFrameworkCore.Migrations.Operations.AddUniqueConstraintOperation operation)
    {
      IndexDefinition definition = OperationDefinitionMapper.ToAddUniqueConstraintDefinition(operation);
      return this.BuildCreateIndex(definition, true);
    }
    
    /// <summary>
    /// When options.KeepsIndexTableSchema() is false, only the bare quoted table name is set and the schema is dropped.
    /// </summary>
    private CreateIndexSqlOperation BuildCreateIndex(IndexDefinition definition, bool isUnique)
    {
      ProviderSettingBase index = this.GetTableBuilderFactory().NewIndex();
      // forDrop false makes BuildIndexName consult PutsNewIndexInTableSchema.
      index.SetName(this.GetIndexName(definition, false));
      if (this.GetOptions().KeepsIndexTableSchema())
      {
        index.SetTable(this.NormalizeName(definition.Table));
      }
      else
      {
        string schema;
        string tableName;
        this.SplitName(definition.Table, out schema, out tableName);
        index.SetTable(this.QuoteIdentifier(tableName));
      }
      index.SetIsUnique(isUnique);
      // Each index column is quoted whole; a dotted column name is not split.
      index.SetColumns(definition.Columns.Select(QuoteIndexColumn).ToList());
      CreateIndexSqlOperation command = this.GetCommandFactory().NewCreateIndex();
      command.SetIndex(index);
      return command;
    }
    
    /// <summary>
    /// A drop-index command also carries the index's unquoted column names as options when the
    /// definition has them; a unique-constraint drop does not set options.
    /// </summary>
    protected virtual ProviderObjectBase GenerateDropIndex(Microsoft.EntityFrameworkCore.Migrations.Operations.DropIndexOperation operation)
    {
      IndexDefinition definition = OperationDefinitionMapper.ToDropIndexDefinition(operation);
      OptionListAction command = this.BuildDropIndex(definition);
      if (definition.Columns != null)
      {
        command.Options = definition.Columns.Select(UnquoteIndexColumn).ToList();
      }
      return command;
    }
    
    protected virtual ProviderObjectBase GenerateDropUniqueConstraint(Microsoft.EntityFrameworkCore.Migrations.Operations.DropUniqueConstraintOperation operation)
    {
      IndexDefinition definition = OperationDefinitionMapper.ToDropUniqueConstraintDefinition(operation);
      return this.BuildDropIndex(definition);
    }
    
    /// <summary>
    /// forDrop true makes BuildIndexName consult PutsDroppedIndexInTableSchema; QualifyTableName
    /// records the table's schema parts on the command.
    /// </summary>
    private OptionListAction BuildDropIndex(IndexDefinition definition)
    {
      OptionListAction command = this.GetCommandFactory().NewDropIndex();
      command.SetTableName(this.QualifyTableName(definition.Table, command));
      command.SetIndexName(this.GetIndexName(definition, true));
      return command;
    }
    
    /// <summary>
    /// Receives the base operation type and does the cast itself, unlike the other cases in
    /// GenerateOperation.
    /// </summary>
    private ProviderObjectBase GenerateRenameIndexOperation(Microsoft.EntityFrameworkCore.Migrations.Operations.MigrationOperation operation)
    {
      return this.GenerateRenameIndex((Microsoft.EntityFrameworkCore.Migrations.Operations.RenameIndexOperation) operation);
    }
    
    /// <summary>
    /// trimName is fixed to true, so the old and new names are both subject to the same truncation.
    /// The index-names option decides whether the old name carries the operation's schema; the new
    /// name takes no schema from the operation.
    /// </summary>
    protected virtual ProviderObjectBase GenerateRenameIndex(Microsoft.EntityFrameworkCore.Migrations.Operations.RenameIndexOperation operation)
    {
      RenameIndexSqlOperation command = this.GetCommandFactory().NewRenameIndex();
      string tableName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Table : operation.Table;
      bool trimName = true;
      string indexName;
      if (ProviderRegistry.GetDatabaseCreatorOptions().GetIndexNames().GetWithoutSchema())
      {
        indexName = operation.Name;
      }
      else
      {
        indexName = !string.IsNullOrEmpty(operation.Schema) ? operation.Schema + "." + operation.Name : operation.Name;
      }
      command.SetTable(this.NormalizeName(tableName));
      command.SetOldName(this.BuildIndexName(indexName, tableName, trimName, false));
      command.SetNewName(this.BuildIndexName(operation.NewName, tableName, trimName, false));
      return command;
    }
    
    private string GetIndexName(IndexDefinition definition, bool forDrop)
    {
      return this.BuildIndexName(definition.GetName(), definition.Table, definition.GetIsEnabled(), forDrop);
    }
    
    /// <summary>
    /// Quotes the index name, optionally truncates its unqualified part, optionally requotes a
    /// schema part, then optionally prefixes the table's schema. Example: 'IX_Blogs_Url' on
    /// 'dbo.Blogs', with no truncation and PutsNewIndexInTableSchema true, becomes quoted 'dbo'
    /// joined by a dot to quoted 'IX_Blogs_Url'.
    /// </summary>
    private string BuildIndexName(string indexName, string tableName, bool trimName, bool forDrop)
    {
      string quotedSchema;
      string name;
      string result = this.QuoteName(indexName, out quotedSchema, out name);
      if (trimName)
      {
        // ApplyTypeSize returns the name unchanged unless the registry enables truncation of
        // default names.
        string trimmed = this.ApplyTypeSize(NamingConstants.IndexPrefix, name, this.GetOptions().GetMaxIndexNameLength());
        if (trimmed != name)
        {
          name = trimmed;
          // The schema part, if any, stays as already quoted, and only the shortened name is
          // requoted.
          if (string.IsNullOrEmpty(quotedSchema))
          {
            result = this.QuoteIdentifier(trimmed);
          }
          else
          {
            result = quotedSchema + "." + this.QuoteIdentifier(trimmed);
          }
        }
      }
      // Splits the result again and requotes only the schema part. resultName comes back unquoted
      // from SplitName, so after this step the name part is no longer quoted.
      if (ProviderRegistry.GetValueConverters().GetAddTableNameInDefaultIndexName())
      {
        string resultSchema;
        string resultName;
        this.SplitName(result, out resultSchema, out resultName);
        if (!string.IsNullOrEmpty(resultSchema))
        {
          result = JoinName(this.QuoteIdentifier(resultSchema), resultName);
        }
        else
        {
          result = resultName;
        }
      }
      // The table schema is added only when the index name has no schema of its own. Options
      // PutsNewIndexInTableSchema() and PutsDroppedIndexInTableSchema() control create and drop
      // separately.
      if (!forDrop && this.GetOptions().PutsNewIndexInTableSchema() || forDrop && this.GetOptions().PutsDroppedIndexInTableSchema())
      {
        string tableSchema;
        string tableOnlyName;
        this.SplitName(tableName, out tableSchema, out tableOnlyName);
        if (!string.IsNullOrEmpty(tableSchema))
        {
          string indexSchema;
          string indexOnlyName;
          this.SplitName(result, out indexSchema, out indexOnlyName);
          if (string.IsNullOrEmpty(indexSchema))
          {
            // If the result ends with the unquoted name, that name is kept as it is; otherwise it
            // is requoted, so the output keeps whatever quoting the name part already had.
            if (result.EndsWith(indexOnlyName))
            {
              result = JoinName(this.QuoteIdentifier(tableSchema), indexOnlyName);
            }
            else
            {
              result = JoinName(this.QuoteIdentifier(tableSchema), this.QuoteIdentifier(indexOnlyName));
            }
          }
        }
      }
      return result;
    }
    
    /// <summary>
    /// operation.Table goes to QualifyTableName without operation.Schema, so a schema appears only
    /// if Table itself is dotted. GetPrimaryKeyName is called whether or not the operation names
    /// the key.
    /// </summary>
    protected virtual ProviderObjectBase GenerateAddPrimaryKey(Microsoft.EntityFrameworkCore.Migrations.Operations.AddPrimaryKeyOperation operation)
    {
      BasicEntity primaryKey = this.GetTableBuilderFactory().NewPrimaryKey();
      primaryKey.SetTable(this.QualifyTableName(operation.Table, null));
      primaryKey.SetName(this.GetPrimaryKeyName(OperationDefinitionMapper.ToPrimaryKeyDefinition(operation)));
      primaryKey.SetItems(operation.Columns.Select(QuoteKeyColumn).ToList());
      AddPrimaryKeyCommand command = this.GetCommandFactory().NewAddPrimaryKey();
      command.SetPrimaryKey(primaryKey);
      return command;
    }
    
    /// <summary>
    /// The table is first qualified without the schema. If the command then has an empty Name, the
    /// operation has a schema and Table has no dot, it is qualified again as schema.table.
    /// </summary>
    protected virtual ProviderObjectBase GenerateDropPrimaryKey(Microsoft.EntityFrameworkCore.Migrations.Operations.DropPrimaryKeyOperation operation)
    {
      PrimaryKeyDefinition definition = OperationDefinitionMapper.ToDropPrimaryKeyDefinition(operation);
      ThreeTextAction command = this.GetCommandFactory().NewDropPrimaryKey();
      command.SetIsDefaultName(definition.GetIsEnabled());
      command.SetKeyName(this.GetPrimaryKeyName(definition));
      command.SetTable(this.QualifyTableName(operation.Table, command));
      if (string.IsNullOrEmpty(command.Name) && !string.IsNullOrEmpty(operation.Schema) && !operation.Table.Contains('.'))
      {
        command.SetTable(this.QualifyTableName(operation.Schema + "." + operation.Table, command));
      }
      return command;
    }
    
    /// <summary>
    /// When GetIsEnabled() is true, the registry asks for it, and the name contains the dotted
    /// table name, the table's schema plus dot is removed. Example: table 'dbo.Blogs' and name
    /// 'PK_dbo.Blogs' give 'PK_Blogs', which may then be truncated and is quoted.
    /// </summary>
    private string GetPrimaryKeyName(PrimaryKeyDefinition definition)
    {
      string name = definition.GetName();
      if (definition.GetIsEnabled() && ProviderRegistry.GetValueConverters().GetRemoveSchemaFromDefaultConstraintName() && definition.Table.Contains('.') && name.Contains(definition.Table))
      {
        name = this.RemoveSchemaPrefix(definition.Table, name);
      }
      name = this.ApplyTypeSize(NamingConstants.PrimaryKeyPrefix, name, this.GetOptions().GetMaxConstraintNameLength());
      return this.QuoteIdentifier(name);
    }
    
    /// <summary>
    /// The dependent table keeps its schema through NormalizeName; the principal table keeps its
    /// schema only when KeepsPrincipalTableSchema is true. Dependent columns come from the mapped
    /// definition, principal columns from the operation itself.
    /// </summary>
    protected virtual ProviderObjectBase GenerateAddForeignKey(Microsoft.EntityFrameworkCore.Migrations.Operations.AddForeignKeyOperation operation)
    {
      ForeignKeyDefinition definition = OperationDefinitionMapper.ToForeignKeyDefinition(operation);
      TableDefinition foreignKey = this.GetTableBuilderFactory().NewForeignKey();
      foreignKey.SetTable(this.NormalizeName(definition.Table));
      foreignKey.SetName(this.GetForeignKeyName(definition));
      // A null dependent column list leaves the items as the factory created them.
      if (definition.Columns != null)
      {
        foreignKey.SetItems(definition.Columns.Select(QuoteForeignKeyColumn).ToList());
      }
      if (this.GetOptions().KeepsPrincipalTableSchema())
      {
        foreignKey.SetTableName(this.NormalizeName(definition.PrincipalTable));
      }
      else
      {
        string principalSchema;
        string principalName;
        this.SplitName(definition.PrincipalTable, out principalSchema, out principalName);
        foreignKey.SetTableName(this.QuoteIdentifier(principalName));
      }
      foreignKey.SetColumns(operation.PrincipalColumns.Select(QuotePrincipalColumn).ToList());
      foreignKey.SetUniqueKey(this.GetForeignKeyAction(operation));
      AddForeignKeyCommand command = this.GetCommandFactory().NewAddForeignKey();
      command.SetForeignKey(foreignKey);
      return command;
    }
    
    /// <summary>
    /// NoAction and any action not listed return the same member.
    /// </summary>
    protected virtual KeyDefinition GetForeignKeyAction(Microsoft.EntityFrameworkCore.Migrations.Operations.AddForeignKeyOperation operation)
    {
      switch (operation.OnDelete)
      {
        case MigrationReferentialAction.NoAction:
          return KeyDefinition.b;
        case MigrationReferentialAction.Cascade:
          return KeyDefinition.c;
        case MigrationReferentialAction.Restrict:
          return KeyDefinition.d;
        case MigrationReferentialAction.SetNull:
          return KeyDefinition.e;
        case MigrationReferentialAction.SetDefault:
          return KeyDefinition.f;
        default:
          return KeyDefinition.b;
      }
    }
    
    /// <summary>
    /// Uses QualifyTableName, which records the schema parts on the command, and carries the
    /// unquoted dependent column names as items when the definition has them.
    /// </summary>
    protected virtual ProviderObjectBase GenerateDropForeignKey(Microsoft.EntityFrameworkCore.Migrations.Operations.DropForeignKeyOperation operation)
    {
      ForeignKeyDefinition definition = OperationDefinitionMapper.ToDropForeignKeyDefinition(operation);
      ItemListAction command = this.GetCommandFactory().NewDropForeignKey();
      command.SetIsDefaultName(definition.GetIsEnabled());
      command.SetTableName(this.QualifyTableName(definition.Table, command));
      command.SetName(this.GetForeignKeyName(definition));
      if (definition.Columns != null)
      {
        command.Items = definition.Columns.Select(UnquoteForeignKeyColumn).ToList();
      }
      return command;
    }
    
    /// <summary>
    /// Both the dependent and the principal table schema prefixes are removed from the name before
    /// it is truncated to GetMaxConstraintNameLength() characters.
    /// </summary>
    private string GetForeignKeyName(ForeignKeyDefinition definition)
    {
      string name = definition.GetName();
      if (definition.GetIsEnabled() && ProviderRegistry.GetValueConverters().GetRemoveSchemaFromDefaultConstraintName())
      {
        if (definition.Table.Contains('.') && name.Contains(definition.Table))
        {
          name = this.RemoveSchemaPrefix(definition.Table, name);
        }
        // Example: table 'dbo.Posts', principal 'dbo.Blogs' and name
        // 'FK_dbo.Posts_dbo.Blogs_BlogId'. The first replacement removes every 'dbo.', so this
        // check no longer finds 'dbo.Blogs' and is skipped, leaving 'FK_Posts_Blogs_BlogId'.
        if (!string.IsNullOrEmpty(definition.PrincipalTable) && definition.PrincipalTable.Contains('.') && name.Contains(definition.PrincipalTable))
        {
          name = this.RemoveSchemaPrefix(definition.PrincipalTable, name);
        }
      }
      name = this.ApplyTypeSize(NamingConstants.ForeignKeyPrefix, name, this.GetOptions().GetMaxConstraintNameLength());
      return this.QuoteIdentifier(name);
    }
    
    /// <summary>
    /// Start value, increment, cycle flag, minimum and maximum go to SetVersion, SetDepth,
    /// SetIsDeleted, SetParentId and SetModifiedId, in that order. ConcatName skips the table-name
    /// substitution.
    /// </summary>
    protected virtual ProviderObjectBase GenerateCreateSequence(Microsoft.EntityFrameworkCore.Migrations.Operations.CreateSequenceOperation operation)
    {
      VersionedRecord sequence = this.GetTableBuilderFactory().NewSequence();
      sequence.SetName(this.ConcatName(operation.Schema, operation.Name));
      sequence.SetVersion(operation.StartValue);
      sequence.SetDepth(operation.IncrementBy);
      sequence.SetIsDeleted(operation.IsCyclic);
      sequence.SetParentId(operation.MinValue);
      sequence.SetModifiedId(operation.MaxValue);
      CreateSequenceCommand command = this.GetCommandFactory().NewCreateSequence();
      command.SetSequence(sequence);
      return command;
    }
    
    /// <summary>
    /// Same field mapping as for create, except that no start value is set.
    /// </summary>
    protected virtual ProviderObjectBase GenerateAlterSequence(Microsoft.EntityFrameworkCore.Migrations.Operations.AlterSequenceOperation operation)
    {
      VersionedRecord sequence = this.GetTableBuilderFactory().NewSequence();
      sequence.SetName(this.ConcatName(operation.Schema, operation.Name));
      sequence.SetDepth(operation.IncrementBy);
      sequence.SetIsDeleted(operation.IsCyclic);
      sequence.SetParentId(operation.MinValue);
      sequence.SetModifiedId(operation.MaxValue);
      AlterSequenceCommand command = this.GetCommandFactory().NewAlterSequence();
      command.SetSequence(sequence);
      return command;
    }
    
    /// <summary>
    /// Only the name and the start value are set on the sequence record.
    /// </summary>
    protected virtual ProviderObjectBase GenerateRestartSequence(Microsoft.EntityFrameworkCore.Migrations.Operations.RestartSequenceOperation operation)
    {
      VersionedRecord sequence = this.GetTableBuilderFactory().NewSequence();
      sequence.SetName(this.ConcatName(operation.Schema, operation.Name));
      sequence.SetVersion(operation.StartValue);
      RestartSequenceCommand command = this.GetCommandFactory().NewRestartSequence();
      command.SetSequence(sequence);
      return command;
    }
    
    protected virtual ProviderObjectBase GenerateDropSequence(Microsoft.EntityFrameworkCore.Migrations.Operations.DropSequenceOperation operation)
    {
      SequenceDropCommand command = this.GetCommandFactory().NewDropSequence();
      command.SetName(this.ConcatName(operation.Schema, operation.Name));
      return command;
    }
    
    /// <summary>
    /// The SQL text is passed through unchanged, with no splitting or quoting.
    /// </summary>
    protected virtual ProviderObjectBase GenerateRawSql(Microsoft.EntityFrameworkCore.Migrations.Operations.SqlOperation operation)
    {
      CodeActiveAction command = this.GetCommandFactory().NewSql();
      command.Code = operation.Sql;
      return command;
    }
    
    protected virtual ProviderObjectBase GenerateEnsureSchema(Microsoft.EntityFrameworkCore.Migrations.Operations.EnsureSchemaOperation operation)
    {
      return null;
    }
    
    protected virtual ProviderObjectBase GenerateDropSchema(Microsoft.EntityFrameworkCore.Migrations.Operations.DropSchemaOperation operation)
    {
      throw new System.InvalidOperationException("Unsupported migration operation 'DropSchema'.");
    }
    
    /// <summary>
    /// Rejects a blank table and a values array that is empty in either dimension before any
    /// command is created. The table is quoted whole, without splitting, so a dotted Table becomes
    /// one identifier. A null Columns leaves Names unset.
    /// </summary>
    protected virtual ProviderObjectBase GenerateInsertData(Microsoft.EntityFrameworkCore.Migrations.Operations.InsertDataOperation operation)
    {
      if (string.IsNullOrWhiteSpace(operation.Table))
      {
        throw new System.InvalidOperationException("Empty Table argument of InsertData operation.");
      }
      if (operation.Values == null || operation.Values.GetLength(0) == 0 || operation.Values.GetLength(1) == 0)
      {
        throw new System.InvalidOperationException("Empty Values argument of InsertData operation.");
      }
      NameTableAction command = this.GetCommandFactory().NewInsertData();
      string quotedSchema;
      command.SetValue(this.BuildQuotedName(operation.Schema, operation.Table, out quotedSchema));
      
      if (operation.Columns != null)
      {
        command.Names = this.QuoteColumnNames(operation.Columns);
      }
      command.NameTable = this.FormatValues(operation.Values);
      return command;
    }
    
    /// <summary>
    /// Aliases and AliasTable hold the updated column names and their values; Names and Table hold
    /// the key column names and key values. Each row of Values pairs with the row of KeyValues at
    /// the same index.
    /// </summary>
    protected virtual ProviderObjectBase GenerateUpdateData(Microsoft.EntityFrameworkCore.Migrations.Operations.UpdateDataOperation operation)
    {
      if (string.IsNullOrWhiteSpace(operation.Table))
      {
        throw new System.InvalidOperationException("Empty Table argument of UpdateData operation.");
      }
      if (operation.KeyColumns == null || operation.KeyColumns.Length == 0)
      {
        throw new System.InvalidOperationException("Empty KeyColumns argument of UpdateData operation.");
      }
      if (operation.KeyValues == null || operation.KeyValues.GetLength(0) == 0 || operation.KeyValues.GetLength(1) == 0)
      {
        throw new System.InvalidOperationException("Empty KeyValues argument of UpdateData operation.");
      }
      if (operation.Columns == null || operation.Columns.Length == 0)
      {
        throw new System.InvalidOperationException("Empty Columns argument of UpdateData operation.");
      }
      if (operation.Values == null || operation.Values.GetLength(0) == 0 || operation.Values.GetLength(1) == 0)
      {
        throw new System.InvalidOperationException("Empty Values argument of UpdateData operation.");
      }
      // Example: Values of object[2,3] and KeyValues of object[1,1] stop generation with a message
      // that reports both shapes.
      if (operation.Values.GetLength(0) != operation.KeyValues.GetLength(0))
      {
        throw new System.InvalidOperationException(
          string.Format("The length of the first array dimension is different for Values (object[{0},{1}]) and KeyValues (object[{2},{3}]) arguments of UpdateData operation. They must have the same length of the first dimension.", operation.Values.GetLength(0), operation.Values.GetLength(1), operation.KeyValues.GetLength(0), operation.KeyValues.GetLength(1)));
      }
      AliasedNameTableAction command = this.GetCommandFactory().NewUpdateData();
      string quotedSchema;
      command.SetValue(this.BuildQuotedName(operation.Schema, operation.Table, out quotedSchema));
      command.Aliases = this.QuoteColumnNames(operation.Columns);
      command.Names = this.QuoteColumnNames(operation.KeyColumns);
      command.AliasTable = this.FormatValues(operation.Values);
      command.Table = this.FormatValues(operation.KeyValues);
      return command;
    }
    
    /// <summary>
    /// Runs the same table and key checks as UpdateData; Values and ValueTable hold the key column
    /// names and the formatted key values.
    /// </summary>
    protected virtual ProviderObjectBase GenerateDeleteData(Microsoft.EntityFrameworkCore.Migrations.Operations.DeleteDataOperation operation)
    {
      if (string.IsNullOrWhiteSpace(operation.Table))
      {
        throw new System.InvalidOperationException("Empty Table argument of DeleteData operation.");
      }
      if (operation.KeyColumns == null || operation.KeyColumns.Length == 0)
      {
        throw new System.InvalidOperationException("Empty KeyColumns argument of DeleteData operation.");
      }
      if (operation.KeyValues == null || operation.KeyValues.GetLength(0) == 0 || operation.KeyValues.GetLength(1) == 0)
      {
        throw new System.InvalidOperationException("Empty KeyValues argument of DeleteData operation.");
      }
      ValueTableAction command = this.GetCommandFactory().NewDeleteData();
      string quotedSchema;
      command.SetValue(this.BuildQuotedName(operation.Schema, operation.Table, out quotedSchema));
      command.Values = this.QuoteColumnNames(operation.KeyColumns);
      command.ValueTable = this.FormatValues(operation.KeyValues);
      return command;
    }
    
    private string[] QuoteColumnNames(string[] columns)
    {
      return columns.Select(QuoteDataColumn).ToArray();
    }
    
    /// <summary>
    /// Keeps the two-dimensional shape: result[r, c] is the literal for values[r, c].
    /// </summary>
    private string[,] FormatValues(object[,] values)
    {
      string[,] result = new string[values.GetLength(0), values.GetLength(1)];
      for (int row = 0; row < values.GetLength(0); row++)
      {
        for (int column = 0; column < values.GetLength(1); column++)
        {
          object value = values[row, column];
          result[row, column] = this.FormatValue(value);
        }
      }
      return result;
    }
    
    private string FormatValue(object value)
    {
      // Null and DBNull both become the keyword NULL without the formatter being called.
      if (value == null || value == System.DBNull.Value)
      {
        return "NULL";
      }
      return this.GetLiteralFormatter().FormatObjectValue(value);
    }
    
    /// <summary>
    /// Splits, unquotes and requotes a name that may carry a schema, and discards the separate
    /// parts. Example: 'dbo.Blogs' becomes quoted 'dbo' and quoted 'Blogs' joined by a dot, after
    /// the schema has passed through WrittenSchema.
    /// </summary>
    protected string NormalizeName(string name)
    {
      string quotedSchema;
      string unquotedName;
      return this.QuoteName(name, out quotedSchema, out unquotedName);
    }
    
    /// <summary>
    /// Table variant of QualifyName, with the table-name substitution turned on.
    /// </summary>
    protected string QualifyTableName(string name, IDescribedAction target)
    {
      return this.QualifyName(name, target, true);
    }
    
    /// <summary>
    /// Joins schema and name with a dot and then splits them again, so the schema goes through
    /// WrittenSchema and both parts are quoted, with no substitution.
    /// </summary>
    protected string ConcatName(string schema, string name)
    {
      string fullName = JoinName(schema, name);
      return this.QualifyName(fullName, null, false);
    }
    
    /// <summary>
    /// The substitution applies only when mapDefaultName is true, the provider option is on,
    /// default naming is active and the object name equals LegacyTableName; the object name is then
    /// replaced by DefaultTableName before quoting. The target, when given, receives the quoted
    /// schema, the schema and the possibly replaced object name.
    /// </summary>
    private string QualifyName(string name, IDescribedAction target, bool mapDefaultName)
    {
      string quotedSchema;
      string schema;
      string objectName;
      this.SplitName(name, out schema, out objectName);
      if (mapDefaultName && ProviderRegistry.GetProviderOptions().UseDefaultTableName && Db2ServerInfo.IsDefaultNaming() && objectName == Db2ServerInfo.LegacyTableName)
      {
        objectName = Db2ServerInfo.DefaultTableName;
      }
      string result = this.BuildQuotedName(schema, objectName, out quotedSchema);
      if (target != null)
      {
        target.SetQuotedSchema(quotedSchema);
        target.SetSchema(schema);
        target.SetObjectName(objectName);
      }
      return result;
    }
    
    private string QuoteName(string name, out string quotedSchema, out string unquotedName)
    {
      string schema;
      this.SplitName(name, out schema, out unquotedName);
      return this.BuildQuotedName(schema, unquotedName, out quotedSchema);
    }
    
    /// <summary>
    /// Example: schema 'dbo' and name 'Blogs' set quotedSchema to quoted 'dbo' and return it joined
    /// to quoted 'Blogs'; a null or empty schema sets quotedSchema to null and returns only the
    /// quoted name.
    /// </summary>
    private string BuildQuotedName(string schema, string name, out string quotedSchema)
    {
      if (!string.IsNullOrEmpty(schema))
      {
        quotedSchema = this.QuoteIdentifier(schema);
      }
      else
      {
        quotedSchema = null;
      }
      return JoinName(quotedSchema, this.QuoteIdentifier(name));
    }
    
    /// <summary>
    /// An empty name wins: the result is an empty string even when a schema is given.
    /// </summary>
    protected string JoinName(string schema, string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        return string.Empty;
      }
      if (string.IsNullOrEmpty(schema))
      {
        return name;
      }
      return schema + "." + name;
    }
    
    /// <summary>
    /// Same split as SplitMultiPartName, but the schema then passes through WrittenSchema before
    /// use; RemoveSchemaPrefix uses the raw split instead.
    /// </summary>
    protected void SplitName(string fullName, out string schema, out string name)
    {
      this.SplitMultiPartName(fullName, out schema, out name);
      schema = EntitySqlGenerationHelper.WrittenSchema(schema);
    }
    
    /// <summary>
    /// Accepts at most one dot. Examples: 'Blogs' gives a null schema and the unquoted 'Blogs';
    /// 'dbo.Blogs' gives 'dbo' and 'Blogs'; 'a.b.c' throws the multi-part error; '.Blogs' and
    /// 'dbo.' throw the invalid-identifier error. A null or empty input comes back as the name with
    /// a null schema.
    /// </summary>
    protected void SplitMultiPartName(string fullName, out string schema, out string name)
    {
      schema = null;
      name = fullName;
      if (string.IsNullOrEmpty(fullName))
      {
        return;
      }
      // The dots are searched in the raw text, so a dot inside a quoted part also counts as a
      // separator.
      int firstDot = fullName.IndexOf('.');
      if (firstDot < 0)
      {
        name = this.UnquoteIdentifier(fullName);
        return;
      }
      int lastDot = fullName.LastIndexOf('.');
      if (firstDot != lastDot)
      {
        throw new System.InvalidOperationException(string.Format("The multi-part identifier '{0}' could not be used. Use two-part identifier instead.", fullName));
      }
      if (firstDot == 0 || firstDot == (fullName.Length - 1))
      {
        throw new System.InvalidOperationException(string.Format("Invalid multi-part identifier '{0}'.", fullName));
      }
      schema = this.UnquoteIdentifier(fullName.Substring(0, firstDot));
      name = this.UnquoteIdentifier(fullName.Substring(firstDot + 1, fullName.Length - firstDot - 1));
    }
    
    /// <summary>
    /// Removes every occurrence of the unquoted schema followed by a dot anywhere in the name, not
    /// only at its start.
    /// </summary>
    private string RemoveSchemaPrefix(string tableName, string name)
    {
      string schema;
      string table;
      this.SplitMultiPartName(tableName, out schema, out table);
      return name.Replace(schema + ".", string.Empty);
    }
    
    /// <summary>
    /// The prefix and the limit reach the shared truncation helper only when the registry's value
    /// converters enable truncation; otherwise the name is returned as given.
    /// </summary>
    protected string ApplyTypeSize(string prefix, string name, int maxLength)
    {
      if (ProviderRegistry.GetValueConverters().TruncatesDefaultNames())
      {
        return ScriptedDatabaseCreator.TruncateName(prefix, name, maxLength);
      }
      return name;
    }
    
    internal System.DateTime GetMigrationTime()
    {
      return this.migrationTime;
    }
    
    internal void SetMigrationTime(System.DateTime value)
    {
      this.migrationTime = value;
    }
    
    internal bool GetSuppressFlag()
    {
      return this.suppressFlag;
    }
    
    internal void SetSuppressFlag(bool value)
    {
      this.suppressFlag = value;
    }
    
    protected bool IsQualifiedNames()
    {
      return this.qualifiedNames;
    }
    
    private void SetQualifiedNames(bool value)
    {
      this.qualifiedNames = value;
    }
    
    protected bool IsTableNameTrimmed()
    {
      return this.tableNameTrimmed;
    }
    
    private void SetTableNameTrimmed(bool value)
    {
      this.tableNameTrimmed = value;
    }
    
    protected System.Collections.Generic.List<ProviderObjectBase> GetCommands()
    {
      return this.commands;
    }
    
    private void SetCommands(System.Collections.Generic.List<ProviderObjectBase> value)
    {
      this.commands = value;
    }
    
    protected ProviderVersionBase GetConnectionInfo()
    {
      return this.connectionInfo;
    }
    
    private void SetConnectionInfo(ProviderVersionBase value)
    {
      this.connectionInfo = value;
    }
    
    protected ValueLiteralFormatter GetLiteralFormatter()
    {
      return this.literalFormatter;
    }
    
    private void SetLiteralFormatter(ValueLiteralFormatter value)
    {
      this.literalFormatter = value;
    }
    
    protected EntityTypeMapper2 GetStoreTypeFormatter()
    {
      return this.storeTypeFormatter;
    }
    
    private void SetStoreTypeFormatter(EntityTypeMapper2 value)
    {
      this.storeTypeFormatter = value;
    }
    
    protected EntityMetadataReader GetOptions()
    {
      return this.options;
    }
    
    private void SetOptions(EntityMetadataReader value)
    {
      this.options = value;
    }
    
    protected EntitySqlGenerator GetTableBuilderFactory()
    {
      return this.tableBuilderFactory;
    }
    
    private void SetTableBuilderFactory(EntitySqlGenerator value)
    {
      this.tableBuilderFactory = value;
    }
    
    protected EntityProviderInfo GetCommandFactory()
    {
      return this.commandFactory;
    }
    
    private void SetCommandFactory(EntityProviderInfo value)
    {
      this.commandFactory = value;
    }
    
    protected EntityScriptBuilder GetBatchCollection()
    {
      return this.batchCollection;
    }
    
    private void SetBatchCollection(EntityScriptBuilder value)
    {
      this.batchCollection = value;
    }
    
    protected Microsoft.EntityFrameworkCore.Metadata.IModel GetModel()
    {
      return this.model;
    }
    
    private void SetModel(Microsoft.EntityFrameworkCore.Metadata.IModel value)
    {
      this.model = value;
    }
    
    /// <summary>
    /// Reads ProviderName from the connection info passed to the constructor.
    /// </summary>
    protected string GetDefaultSchema()
    {
      return this.GetConnectionInfo().ProviderName;
    }
    
    /// <summary>
    /// Compares the annotation name exactly and case-sensitively.
    /// </summary>
    private bool IsIdentityAnnotation(Microsoft.EntityFrameworkCore.Infrastructure.Annotation annotation)
    {
      return annotation.Name == this.IdentityAnnotationName;
    }
    
    /// <summary>
    /// These one-line wrappers are passed as method groups to Select in the index, key, foreign-key
    /// and data builders.
    /// </summary>
    private string QuoteIndexColumn(string column)
    {
      return QuoteIdentifier(column);
    }
    
    private string UnquoteIndexColumn(string column)
    {
      return UnquoteIdentifier(column);
    }
    
    private string QuoteKeyColumn(string column)
    {
      return QuoteIdentifier(column);
    }
    
    private string QuoteForeignKeyColumn(string column)
    {
      return QuoteIdentifier(column);
    }
    
    private string QuotePrincipalColumn(string column)
    {
      return QuoteIdentifier(column);
    }
    
    private string UnquoteForeignKeyColumn(string column)
    {
      return UnquoteIdentifier(column);
    }
    
    private string QuoteDataColumn(string column)
    {
      return QuoteIdentifier(column);
    }
  }
}
