/*
 * Turns a sequence of Entity Framework migration operations into provider-specific migration
 * commands. Generate first builds the provider helpers through the abstract factory methods and
 * clears the shared Commands list. It then passes each operation through DispatchOperation to a
 * Build method, which fills a node or statement with quoted, schema-resolved names and returns a
 * command that is appended in input order. Name handling runs through SplitQualifiedIdentifier,
 * SplitNameOmittingDefaultSchema and the quoting helpers, shaped by ConfigurationHost settings.
 * History-table rows are written as literal INSERT and DELETE SQL whose columns depend on the
 * migrations assembly version, and OperationTime is carried from one insert to the next so their
 * timestamps keep rising.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity.Migrations
{
    /// <summary>
    /// Derived provider classes supply identifier quoting and the helper factories. Commands and
    /// OperationTime are instance state that persists from one Generate call to the next.
    /// </summary>
    internal abstract class MigrationSqlGenerator2
    {
        #region Fields

        private readonly object _model;
        private readonly object _productVersion;
        /// <summary>
        /// Running timestamp for history rows. It is seeded by the constructor and moved forward by
        /// GetMigrationTimestamp each time a row's timestamp is computed.
        /// </summary>
        private DateTime _operationTime;

        private bool _isInitialized;
        private bool _hasUpdatedAtColumn;
        private bool _hasContextKeyColumn;
        /// <summary>
        /// Created once in the constructor and then cleared, not replaced, at the start of every
        /// Generate.
        /// </summary>
        private List<MigrationCommand> _commands;
        private ProviderInfo _provider;
        private TypeMapper _literalGenerator;
        private ProviderHelper _typeNames;
        private MigrationOptions _options;
        private DataTypeFormatter _nodeFactory;
        private DdlStatementFactory _statementFactory;
        private ProviderContext _context;
        private object _userState;

        #endregion

        #region ctor

        /// <summary>
        /// The history column flags are fixed here, once per instance. TypeNames, LiteralGenerator,
        /// Options, NodeFactory, StatementFactory and Context are not assigned until Generate calls
        /// InitializeProperties, and the Build methods rely on them.
        /// </summary>
        internal MigrationSqlGenerator2(ProviderInfo provider, object userState, object model, object productVersion, DateTime operationTime)
        {
            UserState = userState;
            _model = model;
            _productVersion = productVersion;
            Provider = provider;
            OperationTime = operationTime;
            Commands = new List<MigrationCommand>();
            InitializeHistoryColumns();
        }

        /// <summary>
        /// Leaves user state, model and product version as null.
        /// </summary>
        internal MigrationSqlGenerator2(ProviderInfo provider, DateTime operationTime)
            : this(provider, null, null, null, operationTime)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Provider hooks. Quote and Unquote must invert each other, because names are split,
        /// unquoted and quoted again throughout. Every Create method below is invoked again at the
        /// start of each Generate.
        /// </summary>
        protected abstract string QuoteIdentifier(string identifier);
        protected abstract string UnquoteIdentifier(string identifier);
        protected abstract TypeMapper CreateLiteralGenerator();
        protected abstract ProviderHelper CreateTypeNameBuilder();
        protected abstract MigrationOptions CreateOptions();
        protected abstract DataTypeFormatter CreateNodeFactory();
        protected abstract DdlStatementFactory CreateStatementFactory();
        protected abstract ProviderContext CreateContext();

        #endregion

        #region Methods

        /// <summary>
        /// Assigns each factory result to the property the Build methods read. Because it runs on
        /// every Generate, whatever the previous run left in these properties is overwritten.
        /// </summary>
        private void InitializeProperties()
        {
            TypeNames = CreateTypeNameBuilder();
            LiteralGenerator = CreateLiteralGenerator();
            Options = CreateOptions();
            NodeFactory = CreateNodeFactory();
            StatementFactory = CreateStatementFactory();
            Context = CreateContext();
        }

        /// <summary>
        /// Flow: set up helpers, clear Commands, dispatch every operation in order, settle
        /// OperationTime, attach the context, run the completion hook, and return a copy. Returning
        /// ToList means a later Generate, which clears Commands, does not empty the list a caller
        /// already holds.
        /// </summary>
        internal List<MigrationCommand> Generate(IEnumerable<MigrationOperation> migrationOperations)
        {
            InitializeProperties();
            Reset();
            // Within this class, OperationTime only moves inside GetMigrationTimestamp, which runs
            // only for history inserts when the created-on column exists. If nothing moved it, it
            // is stamped with the current local time instead.
            var firstWriteTime = OperationTime;
            foreach (var migrationOperation in migrationOperations)
            {
                DispatchOperation(migrationOperation);
            }
            if (firstWriteTime == OperationTime)
            {
                OperationTime = DateTime.Now;
            }
            // The context is attached after every command exists, so commands made by overridden
            // Build methods receive it too. This step is skipped when CreateContext returns null.
            if (Context != null)
            {
                foreach (var command in Commands)
                {
                    command.SetContext(Context);
                }
            }

            OnGenerationCompleted();
            return Commands.ToList();
        }

        /// <summary>
        /// Empty by default. It runs once per Generate, after all commands carry the context and
        /// before the result list is copied, so an override can still add to or change Commands.
        /// </summary>
        protected virtual void OnGenerationCompleted()
        {
        }

        private void Reset()
        {
            Commands.Clear();
        }

        /// <summary>
        /// The operation kind comes from OperationClassifier, not from a type test, and each branch
        /// casts to the matching operation class. Only the create-table and move-table branches
        /// treat a null result as "emit nothing". Foreign key operations are skipped silently when
        /// the feature is off, and an unknown kind throws InvalidOperationException naming that
        /// kind.
        /// </summary>
        protected virtual void DispatchOperation(MigrationOperation migrationOperation)
        {
            OperationKind operationKind = OperationClassifier.GetKind(migrationOperation);
            MigrationCommand statement;
            switch (operationKind)
            {
                case OperationKind.CreateTableOperation:
                    var createTableOperation = (CreateTableOperation)migrationOperation;
                    statement = BuildCreateTable(createTableOperation);
                    // The base BuildCreateTable never returns null; this check lets an override
                    // suppress a table entirely.
                    if (statement == null)
                        return;
                    break;

                case OperationKind.DropTableOperation:
                    statement = BuildDropTable((DropTableOperation)migrationOperation);
                    break;

                case OperationKind.RenameTableOperation:
                    statement = BuildRenameTable((RenameTableOperation)migrationOperation);
                    break;

                case OperationKind.MoveTableOperation:
                    statement = BuildMoveTable((MoveTableOperation)migrationOperation);
                    // BuildMoveTable returns null for moves it deliberately ignores, so they
                    // produce no command instead of an empty entry.
                    if (statement == null)
                        return;
                    break;

                case OperationKind.AddColumnOperation:
                    statement = BuildAddColumn((AddColumnOperation)migrationOperation);
                    break;

                case OperationKind.AlterColumnOperation:
                    statement = BuildAlterColumn((AlterColumnOperation)migrationOperation);
                    break;

                case OperationKind.RenameColumnOperation:
                    statement = BuildRenameColumn((RenameColumnOperation)migrationOperation);
                    break;

                case OperationKind.DropColumnOperation:
                    statement = BuildDropColumn((DropColumnOperation)migrationOperation);
                    break;

                case OperationKind.CreateIndexOperation:
                    statement = BuildCreateIndex((CreateIndexOperation)migrationOperation);
                    break;

                case OperationKind.DropIndexOperation:
                    statement = BuildDropIndex((DropIndexOperation)migrationOperation);
                    break;

                case OperationKind.AddPrimaryKeyOperation:
                    statement = BuildAddPrimaryKey((AddPrimaryKeyOperation)migrationOperation);
                    break;

                case OperationKind.DropPrimaryKeyOperation:
                    statement = BuildDropPrimaryKey((DropPrimaryKeyOperation)migrationOperation);
                    break;

                case OperationKind.AddForeignKeyOperation:
                    var addForeignKeyOperation = (AddForeignKeyOperation)migrationOperation;
                    // Add and drop both check the same switch, so with foreign keys unsupported
                    // neither a constraint nor its later removal is emitted, and no error is
                    // raised.
                    if (!ConfigurationHost.Features().ForeignKeys().Supported())
                    {
                        return;
                    }
                    statement = BuildAddForeignKey(addForeignKeyOperation);
                    break;

                case OperationKind.DropForeignKeyOperation:
                    var dropForeignKeyOperation = (DropForeignKeyOperation)migrationOperation;
                    if (!ConfigurationHost.Features().ForeignKeys().Supported())
                    {
                        return;
                    }
                    statement = BuildDropForeignKey(dropForeignKeyOperation);
                    break;

                case OperationKind.SqlOperation:
                    statement = BuildSql((SqlOperation)migrationOperation);
                    break;

                case OperationKind.DeleteHistoryOperation:
                    var deleteHistoryOperation = (DeleteHistoryOperation)migrationOperation;
                    statement = BuildDeleteHistory(deleteHistoryOperation);
                    break;

                case OperationKind.InsertHistoryOperation:
                    var insertHistoryOperation = (InsertHistoryOperation)migrationOperation;
                    statement = BuildInsertHistory(insertHistoryOperation);
                    break;

                default:
                    throw new InvalidOperationException(string.Format("Unsupported migration operation '{0}'.", operationKind));
            }

            // Commands keep the order of the incoming operations, which callers depend on when,
            // for example, a table must exist before its index.
            Commands.Add(statement);
        }

        /// <summary>
        /// Generates a statement for creating a table in the database based on a CreateTableOperation.
        /// </summary>
        /// <param name="createTableOperation">The operation to create the table from.</param>
        protected virtual MigrationCommand BuildCreateTable(CreateTableOperation createTableOperation)
        {
            // The table node is also passed as the NameOwner, so ResolveNameWithOwner records its
            // quoted schema, schema and object name alongside the quoted full name.
            var createTableStatement = NodeFactory.NewTable();
            var tableName = createTableOperation.Name;
            createTableStatement.Name = ResolveNameWithOwner(tableName, createTableStatement);

            List<string> identityColumns;

            // A key node is made only when the key has at least one column. An explicitly named
            // key gets its name from GetPrimaryKeyName; a default-named one keeps whatever Name
            // NewPrimaryKey gave it.
            if (createTableOperation.PrimaryKey != null && createTableOperation.PrimaryKey.Columns.Count() > 0)
            {
                var primaryKeyStatement = NodeFactory.NewPrimaryKey();

                if (!OperationModelAccessor.AsBaseOperation(createTableOperation.PrimaryKey).HasDefaultName)
                {
                    primaryKeyStatement.Name = GetPrimaryKeyName(OperationModelAccessor.AsBaseOperation(createTableOperation.PrimaryKey));
                }

                // Reuses the already quoted and resolved table name; each key column is quoted
                // separately.
                primaryKeyStatement.Table = createTableStatement.Name;
                foreach (var column in createTableOperation.PrimaryKey.Columns)
                {
                    primaryKeyStatement.Columns.Add(QuoteIdentifier(column));
                }

                createTableStatement.PrimaryKey = primaryKeyStatement;
            }

            // Stays null unless the provider forbids several identity columns and one is found.
            // Names are collected so the error below can list every offender at once.
            identityColumns = null;
            foreach (var column in createTableOperation.Columns)
            {
                var columnModel = GetColumn(column);
                var isPrimaryKeyColumn = false;
                if (createTableOperation.PrimaryKey != null)
                {
                    // Key membership is an exact, case-sensitive string match between the column
                    // name and the key's column names.
                    isPrimaryKeyColumn = createTableOperation.PrimaryKey.Columns.Any(x => x == column.Name);
                }

                // The model's identity flag is only a request; IsIdentityColumn decides from key
                // membership, provider options and type.
                var isIdentityColumn = IsIdentityColumn(isPrimaryKeyColumn, columnModel.IsIdentity, columnModel.Type);
                if (isIdentityColumn && !Options.AllowsMultipleIdentityColumns())
                {
                    if (identityColumns == null)
                    {
                        identityColumns = new List<string>();
                    }
                    identityColumns.Add(column.Name);
                }
                // forAdd is false here, so create-table columns never get a synthesized default;
                // only explicit defaults apply.
                var columnDefinition = BuildColumn(columnModel, isPrimaryKeyColumn, isIdentityColumn, false, false);
                createTableStatement.Columns.Add(columnDefinition);
            }

            // Example: if columns Id and Seq both qualify as identity while Options forbid
            // several, the message lists "Id", "Seq", because the join separator and the
            // surrounding quotes wrap each name.
            if (identityColumns != null && identityColumns.Count > 1)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "The table {0} can have only one identity column. The list of identity columns: \"{1}\".",
                        createTableStatement.Name, string.Join("\", \"", identityColumns.ToArray())));
            }

            var command = StatementFactory.CreateTable();
            command.SetStatement(createTableStatement);

            return command;
        }

        /// <summary>
        /// Returns true only when all three hold: the model marks the column as identity; it is a
        /// key column or the provider allows identity on non-key columns; and its type is Int16,
        /// Int32 or Int64. For example, a non-key Int64 identity with that option off, or a Guid
        /// key marked identity, becomes a plain column.
        /// </summary>
        private bool IsIdentityColumn(bool isPrimaryKeyColumn, bool isIdentityColumn, System.Data.Metadata.Edm.PrimitiveTypeKind type)
        {
            if (isIdentityColumn)
            {
                if (isPrimaryKeyColumn || Options.AllowsIdentityOnNonKeyColumns())
                {
                    return type == System.Data.Metadata.Edm.PrimitiveTypeKind.Int32
                           || type == System.Data.Metadata.Edm.PrimitiveTypeKind.Int64
                           || type == System.Data.Metadata.Edm.PrimitiveTypeKind.Int16;
                }
            }
            return false;
        }

        /// <summary>
        /// Generates a statement for dropping a table from the database based on a 
        /// DropTableOperation.
        /// </summary>
        /// <param name="dropTableOperation">The operation to drop the table.</param>
        protected virtual MigrationCommand BuildDropTable(DropTableOperation dropTableOperation)
        {
            // The drop statement is its own NameOwner, so it receives the split schema and object
            // name as well as the quoted table name.
            var dropTableStatement = StatementFactory.DropTable();
            var tableName = dropTableOperation.Name;
            dropTableStatement.Name = ResolveNameWithOwner(tableName, dropTableStatement);

            return dropTableStatement;
        }

        /// <summary>
        /// Moves are never turned into SQL. The three cases below return null and are skipped; any
        /// other move throws NotSupportedException, which ends the whole Generate call.
        /// </summary>
        protected virtual MigrationCommand BuildMoveTable(MoveTableOperation moveTableOperation)
        {
            if (ConfigurationHost.Schemas().IgnoreSchemas())
            {
                return null;
            }

            // With the default schema omitted, names in that schema are already written without
            // it, so moving a table into it changes nothing in the generated SQL.
            if (ConfigurationHost.Schemas().OmitDefaultSchema() && moveTableOperation.NewSchema == HistoryConstants.DefaultSchema)
            {
                return null;
            }

            // Covers the history table addressed through the default-schema prefix, which the
            // default-schema omission already handles elsewhere.
            if (ConfigurationHost.Schemas().OmitDefaultSchema() && moveTableOperation.Name == HistoryConstants.DefaultSchemaPrefix + HistoryConstants.HistoryTableName)
            {
                return null;
            }

            throw new NotSupportedException("MoveTableOperation is not supported.");
        }

        /// <summary>
        /// Generates a statement for renaming a table in the database based on a 
        /// RenameTableOperation.
        /// </summary>
        /// <param name="renameTableOperation">The operation to rename the table.</param>
        protected virtual MigrationCommand BuildRenameTable(RenameTableOperation renameTableOperation)
        {
            // Both names go through QuoteQualifiedName rather than ResolveNameWithOwner, so the
            // history-table replacement name is not applied here and no owner is filled.
            var renameTableStatement = StatementFactory.RenameTable();
            var tableName = renameTableOperation.Name;
            var newName = renameTableOperation.NewName;
            renameTableStatement.OldName = QuoteQualifiedName(tableName);
            renameTableStatement.NewName = QuoteQualifiedName(newName);

            return renameTableStatement;
        }

        /// <summary>
        /// Generates a statement for adding a column to the database based on a 
        /// AddColumnOperation.
        /// </summary>
        /// <param name="addColumnOperation">The operation to add the column to.</param>
        protected virtual MigrationCommand BuildAddColumn(AddColumnOperation addColumnOperation)
        {
            // A null owner still gets schema omission and history-table renaming, but nothing is
            // recorded. forAdd set to true lets GetDefaultValueSql synthesize a default for a new
            // non-nullable column.
            var addColumn = StatementFactory.AddColumn();
            var tableName = addColumnOperation.Table;

            addColumn.TableName = ResolveNameWithOwner(tableName, null);
            addColumn.ColumnDefinition = BuildColumn(GetColumn(addColumnOperation), false, false, true, false);
            return addColumn;
        }

        /// <summary>
        /// Generates a statement for altering a column in the database based on an 
        /// AlterColumnOperation.
        /// </summary>
        /// <param name="alterColumnOperation">The operation to alter the column of.</param>
        protected virtual MigrationCommand BuildAlterColumn(AlterColumnOperation alterColumnOperation)
        {
            // forAlter is set to true, although the base BuildColumn does not read that flag; nor
            // does an altered column get a synthesized default, because forAdd is false.
            var alterColumnStatement = StatementFactory.AlterColumn();
            var tableName = alterColumnOperation.Table;

            alterColumnStatement.TableName = ResolveNameWithOwner(tableName, null);
            alterColumnStatement.ColumnDefinition = BuildColumn(GetColumn(alterColumnOperation), false, false, false, true);

            return alterColumnStatement;
        }

        /// <summary>
        /// Generates a statement for dropping a column from the database based on a 
        /// DropColumnOperation.
        /// </summary>
        /// <param name="dropColumnOperation">The operation to drop the column from.</param>
        protected virtual MigrationCommand BuildDropColumn(DropColumnOperation dropColumnOperation)
        {
            // Only the column name is quoted. The table name comes back already quoted and
            // qualified from ResolveNameWithOwner.
            var dropColumnStatement = StatementFactory.DropColumn();
            var tableName = dropColumnOperation.Table;

            dropColumnStatement.Table = ResolveNameWithOwner(tableName, null);
            dropColumnStatement.Name = QuoteIdentifier(dropColumnOperation.Name);

            return dropColumnStatement;
        }

        /// <summary>
        /// Generates a statement for renaming a column in the database based on a 
        /// RenameColumnOperation.
        /// </summary>
        /// <param name="renameColumnOperation">The operation to rename the column of.</param>
        protected virtual MigrationCommand BuildRenameColumn(RenameColumnOperation renameColumnOperation)
        {
            // Each of the three names is quoted separately; the table name may carry a schema,
            // while the column names are single identifiers.
            var renameColumn = StatementFactory.RenameColumn();
            var tableName = renameColumnOperation.Table;

            renameColumn.Table = QuoteQualifiedName(tableName);
            renameColumn.OldName = QuoteIdentifier(renameColumnOperation.Name);
            renameColumn.NewName = QuoteIdentifier(renameColumnOperation.NewName);

            return renameColumn;
        }

        /// <summary>
        /// Creates a column definition based on a ColumnModel.
        /// </summary>
        /// <param name="column">The model to create a column definition from.</param>
        protected virtual ColumnNode BuildColumn(ColumnModel column,
                                                 bool isPrimaryKey, bool isIdentity,
                                                 bool forAdd, bool forAlter)
        {
            // Nullability defaults to true when the model leaves it unset, so such a column never
            // gets a synthesized default. DefaultValue is computed before NotNullIsExplicit is set
            // to false, so GetDefaultValueSql sees whatever value NewColumn gave that flag. In the
            // base class, isPrimaryKey and forAlter have no effect on the result.
            var columnDefinitionStatement = NodeFactory.NewColumn();

            columnDefinitionStatement.Name = QuoteIdentifier(column.Name);
            columnDefinitionStatement.IsNullable = column.IsNullable ?? true;
            columnDefinitionStatement.IsIdentity = column.IsIdentity;
            columnDefinitionStatement.IsTimestamp = column.IsTimestamp;
            columnDefinitionStatement.TypeName = GetStoreType(column, isPrimaryKey, isIdentity, column.StoreType);
            columnDefinitionStatement.DefaultValue = GetDefaultValueSql(columnDefinitionStatement, column, isPrimaryKey, forAdd);
            columnDefinitionStatement.NotNullIsExplicit = false;

            return columnDefinitionStatement;
        }

        /// <summary>
        /// Precedence: raw DefaultValueSql is returned verbatim, for example CURRENT_TIMESTAMP.
        /// Otherwise DefaultValue is formatted as a literal. Otherwise, only when adding a column
        /// that is not nullable, not identity, not timestamp and not explicitly NOT NULL, a
        /// zero-like literal is produced so that rows already in the table get a value. In every
        /// other case the result is null.
        /// </summary>
        protected virtual string GetDefaultValueSql(ColumnNode columnDefinitionStatement, ColumnModel column, bool isPrimaryKey, bool forAdd)
        {
            if (column.DefaultValueSql != null)
            {
                return column.DefaultValueSql;
            }

            // Both values are computed up front because both literal paths below need them.
            // maxLength is 0 unless GetMaxLength is overridden.
            var primitiveType = ConvertTypeKind(column.Type);
            var maxLength = GetMaxLength(column);
            if (column.DefaultValue != null)
            {
                return FormatLiteral(columnDefinitionStatement, primitiveType, maxLength, column.DefaultValue);
            }

            if (forAdd && !columnDefinitionStatement.IsNullable && !columnDefinitionStatement.IsIdentity &&
                    !columnDefinitionStatement.IsTimestamp && !columnDefinitionStatement.NotNullIsExplicit)
            {
                return GetDefaultLiteral(columnDefinitionStatement, primitiveType, maxLength);
            }
            return null;
        }

        /// <summary>
        /// Override point for provider-specific literal formatting; the base ignores the column
        /// node.
        /// </summary>
        protected virtual string FormatLiteral(ColumnNode columnDefinitionStatement,
                                               PrimitiveTypeKind primitiveType, int maxLength,
                                               object defaultValue)
        {
            return LiteralGenerator.GetLiteral(defaultValue, primitiveType, maxLength);
        }

        /// <summary>
        /// Chooses a zero-like value per kind. Every numeric kind passes the int 0, whatever the
        /// column's exact type, and the literal generator formats it for primitiveType. Kinds not
        /// listed here fall through to null, so those columns get no synthesized default.
        /// </summary>
        protected virtual string GetDefaultLiteral(ColumnNode columnDefinition,
                                                   PrimitiveTypeKind primitiveType, int maxLength)
        {
            switch (primitiveType)
            {
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.Decimal:
                case PrimitiveTypeKind.Double:
                case PrimitiveTypeKind.Single:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64:
                    return LiteralGenerator.GetLiteral(0, primitiveType, maxLength);

                case PrimitiveTypeKind.String:
                    return LiteralGenerator.GetLiteral(string.Empty, primitiveType, maxLength);

                case PrimitiveTypeKind.Boolean:
                    return LiteralGenerator.GetLiteral(false, primitiveType, maxLength);

                case PrimitiveTypeKind.DateTime:
                    return LiteralGenerator.GetLiteral(DateTime.MinValue, primitiveType, maxLength);

                case PrimitiveTypeKind.DateTimeOffset:
                    return LiteralGenerator.GetLiteral(DateTimeOffset.MinValue, primitiveType, maxLength);

                case PrimitiveTypeKind.Time:
                    return LiteralGenerator.GetLiteral(TimeSpan.Zero, primitiveType, maxLength);

                case PrimitiveTypeKind.Guid:
                    return LiteralGenerator.GetLiteral(Guid.Empty, primitiveType, maxLength);
            }

            return null;
        }

        /// <summary>
        /// Base returns 0 for every column; providers override it to feed a length into literal
        /// formatting.
        /// </summary>
        protected virtual int GetMaxLength(ColumnModel column)
        {
            return 0;
        }

        /// <summary>
        /// type is the model's StoreType, passed by BuildColumn. In the base, the name comes only
        /// from TypeUsage, the identity flag and that store type; isPrimaryKey is not used.
        /// </summary>
        protected virtual string GetStoreType(ColumnModel column, bool isPrimaryKey, bool isIdentity, string type)
        {
            return TypeNames.GetStoreTypeName(column.TypeUsage, isIdentity, type);
        }

        /// <summary>
        /// Shifts the ordinal by one: an EDM kind with numeric value n becomes this enum's value n
        /// + 1. Reordering either enum would silently change the mapping.
        /// </summary>
        protected static PrimitiveTypeKind ConvertTypeKind(System.Data.Metadata.Edm.PrimitiveTypeKind kind)
        {
            return (PrimitiveTypeKind)((int)kind + 1);
        }

        /// <summary>
        /// These overloads give create, add and alter one call shape: table columns are already
        /// ColumnModel, while add and alter operations wrap theirs in Column.
        /// </summary>
        protected ColumnModel GetColumn(ColumnModel operation)
        {
            return operation;
        }

        protected ColumnModel GetColumn(AddColumnOperation operation)
        {
            return operation.Column;
        }

        protected ColumnModel GetColumn(AlterColumnOperation operation)
        {
            return operation.Column;
        }

        /// <summary>
        /// Generates a statement for adding an index to the database based on a CreateIndexOperation.
        /// </summary>
        /// <param name="createIndexOperation"></param>
        protected virtual MigrationCommand BuildCreateIndex(CreateIndexOperation createIndexOperation)
        {
            // Create and drop share the IndexOperation shape returned by OperationModelAccessor,
            // so one name routine serves both.
            var indexOperation = OperationModelAccessor.AsBaseOperation(createIndexOperation);

            return CreateIndex(indexOperation, createIndexOperation.IsUnique);
        }

        /// <summary>
        /// The index name is built in create mode, the table is named per the provider option, and
        /// columns are quoted in the order the operation lists them.
        /// </summary>
        private CreateIndexNode CreateIndex(IndexOperation indexOperation, bool unique)
        {
            var createIndexStatement = NodeFactory.NewIndex();

            createIndexStatement.Name = GetIndexName(indexOperation, false);

            if (Options.UseQualifiedIndexTableName())
            {
                createIndexStatement.Table = QuoteQualifiedName(indexOperation.Table);
            }
            else
            {
                // Without a qualified table, the schema is discarded: "sales.Orders" yields just
                // the quoted form of Orders.
                string schemaName, tableName;
                SplitNameOmittingDefaultSchema(indexOperation.Table, out schemaName, out tableName);
                createIndexStatement.Table = QuoteIdentifier(tableName);
            }
            createIndexStatement.Unique = unique;
            createIndexStatement.Columns = indexOperation.Columns.Select(x => QuoteIdentifier(x)).ToList();

            var createIndex = StatementFactory.CreateIndex();
            createIndex.SetStatement(createIndexStatement);

            return createIndex;
        }

        /// <summary>
        /// Generates a statement for dropping an index from the database based on a DropIndexOperation.
        /// </summary>
        /// <param name="dropIndexOperation"></param>
        protected virtual MigrationCommand BuildDropIndex(DropIndexOperation dropIndexOperation)
        {
            // Column names are passed unquoted here, unlike create, where they are quoted. When
            // the operation has no columns, ColumnNames is left as DropIndex created it.
            var indexOperation = OperationModelAccessor.AsBaseOperation(dropIndexOperation);

            var dropIndexStatement = CreateDropIndexStatement(indexOperation);
            dropIndexStatement.HasDefaultName = dropIndexOperation.HasDefaultName;
            if (indexOperation.Columns != null)
            {
                dropIndexStatement.ColumnNames = indexOperation.Columns.Select(x => UnquoteIdentifier(x)).ToList();
            }

            return dropIndexStatement;
        }

        /// <summary>
        /// The drop statement serves as the owner for the table's split name, and the index name is
        /// built in remove mode, which selects the QualifyDropIndexName option.
        /// </summary>
        private DropIndexCommand CreateDropIndexStatement(IndexOperation indexOperation)
        {
            var dropIndexStatement = StatementFactory.DropIndex();

            dropIndexStatement.Table = ResolveNameWithOwner(indexOperation.Table, dropIndexStatement);
            dropIndexStatement.Name = GetIndexName(indexOperation, true);

            return dropIndexStatement;
        }

        private string GetIndexName(IndexOperation indexOperation, bool forRemove)
        {
            return GetIndexName(indexOperation.Name, indexOperation.Table, indexOperation.HasDefaultName, forRemove);
        }

        /// <summary>
        /// Built in three stages, each reading the previous result: rewrite legacy default names,
        /// optionally strip the schema, then optionally qualify with the table's schema for create
        /// or drop.
        /// </summary>
        private string GetIndexName(string name, string table, bool isIndexDefaultName, bool forRemove)
        {
            string schemaName;
            string originalName;
            // index starts as the quoted, possibly schema-qualified name. schemaName is the quoted
            // schema, and originalName is the bare unquoted name.
            var index = QuoteName(name, out schemaName, out originalName);
            if (isIndexDefaultName && ConfigurationHost.Naming().UseLegacyIndexNames())
            {
                string schema, entity;
                SplitNameOmittingDefaultSchema(table, out schema, out entity);

                // Insert at position 2 assumes a two-letter prefix. Example: "UX_Code" on table
                // "sales.Orders" becomes "UX_Orders_Code", which is then truncated, quoted and
                // prefixed with a schema.
                if (originalName.StartsWith(NamingPrefixes.Index) || originalName.StartsWith("UX_"))
                {
                    index = TruncateIdentifier(NamingPrefixes.Index, originalName.Insert(2, "_" + entity), Options.MaxIndexNameLength());
                    index = QuoteIdentifier(index);
                    // A schema on the index name wins. Otherwise the table's schema, after
                    // default-schema omission, is used.
                    if (!string.IsNullOrEmpty(schemaName))
                    {
                        index = JoinNameParts(schemaName, index);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(schema))
                        {
                            index = JoinNameParts(QuoteIdentifier(schema), index);
                        }
                    }
                }
                else
                {
                    // A default-named index that does not start with one of the two expected
                    // prefixes cannot be rewritten, so generation stops here.
                    throw new InvalidOperationException("Unexpected default index name");
                }
            }

            // The split here unquotes both parts. Only the schema is quoted again, so entity is
            // joined in its unquoted form.
            if (ConfigurationHost.Naming().StripIndexSchema())
            {
                string schema, entity;
                SplitNameOmittingDefaultSchema(index, out schema, out entity);
                if (!string.IsNullOrEmpty(schema))
                {
                    index = JoinNameParts(QuoteIdentifier(schema), entity);
                }
                else
                {
                    index = entity;
                }
            }

            // Applies only when the table has a schema and the index does not. For example, table
            // "sales.Orders" with index "[IX_A]" gives the quoted sales schema joined to the index
            // name.
            if (!forRemove && Options.QualifyCreateIndexName()
                 || forRemove && Options.QualifyDropIndexName())
            {
                string tableSchema, tableName;
                SplitNameOmittingDefaultSchema(table, out tableSchema, out tableName);
                if (!string.IsNullOrEmpty(tableSchema))
                {
                    string indexSchema, indexName;
                    SplitNameOmittingDefaultSchema(index, out indexSchema, out indexName);
                    if (string.IsNullOrEmpty(indexSchema))
                    {
                        // An unquoted index (as left by schema stripping) ends with its bare name
                        // and is kept as is; a quoted one ends with a quote character and is
                        // re-quoted from the bare name.
                        if (index.EndsWith(indexName))
                        {
                            index = JoinNameParts(QuoteIdentifier(tableSchema), indexName);
                        }
                        else
                        {
                            index = JoinNameParts(QuoteIdentifier(tableSchema), QuoteIdentifier(indexName));
                        }
                    }
                }
            }

            return index;
        }

        /// <summary>
        /// Generates a statement for adding a primary key constraint to the database based on an 
        /// AddPrimaryKeyOperation.
        /// </summary>
        /// <param name="addPrimaryKeyOperation">The operation to add the primary key constraint to.</param>
        protected virtual MigrationCommand BuildAddPrimaryKey(AddPrimaryKeyOperation addPrimaryKeyOperation)
        {
            var addPrimaryKeyStatement = NodeFactory.NewPrimaryKey();
            addPrimaryKeyStatement.Table = ResolveNameWithOwner(addPrimaryKeyOperation.Table, null);
            addPrimaryKeyStatement.Name = GetPrimaryKeyName(OperationModelAccessor.AsBaseOperation(addPrimaryKeyOperation));
            addPrimaryKeyStatement.Columns = addPrimaryKeyOperation.Columns.Select(c => QuoteIdentifier(c)).ToList();
            var addPrimaryKey = StatementFactory.AddPrimaryKey();
            addPrimaryKey.SetStatement(addPrimaryKeyStatement);
            return addPrimaryKey;
        }

        /// <summary>
        /// Generates a statement for dropping a primary key constraint from the database based on a 
        /// DropPrimaryKeyOperation.
        /// </summary>
        /// <param name="dropPrimaryKeyOperation">The operation to drop the primary key constraint from.</param>
        protected virtual MigrationCommand BuildDropPrimaryKey(DropPrimaryKeyOperation dropPrimaryKeyOperation)
        {
            var primaryKeyOperation = OperationModelAccessor.AsBaseOperation(dropPrimaryKeyOperation);
            var dropPrimaryKeyStatement = StatementFactory.DropPrimaryKey();
            dropPrimaryKeyStatement.HasDefaultName = primaryKeyOperation.HasDefaultName;
            dropPrimaryKeyStatement.Name = GetPrimaryKeyName(primaryKeyOperation);
            dropPrimaryKeyStatement.Table = ResolveNameWithOwner(dropPrimaryKeyOperation.Table, dropPrimaryKeyStatement);
            return dropPrimaryKeyStatement;
        }

        /// <summary>
        /// Example: default name "PK_dbo.Orders" on table "dbo.Orders" with schema removal enabled
        /// becomes "PK_Orders". Truncation runs before quoting, so the length limit applies to the
        /// unquoted name.
        /// </summary>
        private string GetPrimaryKeyName(PrimaryKeyOperation primaryKeyOperation)
        {
            string name = primaryKeyOperation.Name;
            if (primaryKeyOperation.HasDefaultName && ConfigurationHost.Naming().RemoveSchemaFromDefaultNames()
                && primaryKeyOperation.Table.Contains('.') && name.Contains(primaryKeyOperation.Table))
            {
                name = RemoveSchemaPrefix(primaryKeyOperation.Table, name);
            }
            name = TruncateIdentifier(NamingPrefixes.PrimaryKey, name, Options.MaxConstraintNameLength());
            return QuoteIdentifier(name);
        }

        /// <summary>
        /// Generates a statement for adding a foreign key constraint to the database based on a 
        /// AddForeignKeyOperation.
        /// </summary>
        /// <param name="addForeignKeyOperation">The operation to add the foreign key constraint to.</param>
        protected virtual MigrationCommand BuildAddForeignKey(AddForeignKeyOperation addForeignKeyOperation)
        {
            // The dependent table is always fully qualified; the principal table is qualified only
            // if the provider asks for it.
            var foreignKeyOperation = OperationModelAccessor.AsBaseOperation(addForeignKeyOperation);
            var addForeignKeyStatement = NodeFactory.NewForeignKey();

            addForeignKeyStatement.Table = QuoteQualifiedName(foreignKeyOperation.DependentTable);
            addForeignKeyStatement.Name = GetForeignKeyName(foreignKeyOperation);
            if (foreignKeyOperation.DependentColumns != null)
            {
                addForeignKeyStatement.Columns = foreignKeyOperation.DependentColumns.Select(c => QuoteIdentifier(c)).ToList();
            }

            if (Options.QualifyPrincipalTableName())
            {
                addForeignKeyStatement.PrincipalTable = QuoteQualifiedName(foreignKeyOperation.PrincipalTable);
            }
            else
            {
                string schemaName, tableName;
                SplitNameOmittingDefaultSchema(foreignKeyOperation.PrincipalTable, out schemaName, out tableName);
                // Without qualification, the principal's schema is dropped and only its quoted
                // object name is used.
                addForeignKeyStatement.PrincipalTable = QuoteIdentifier(tableName);
            }

            addForeignKeyStatement.PrincipalColumns = addForeignKeyOperation.PrincipalColumns.Select(c => QuoteIdentifier(c)).ToList();
            addForeignKeyStatement.CascadeAction = GetCascadeAction(addForeignKeyOperation);

            var addForeignKey = StatementFactory.AddForeignKey();
            addForeignKey.SetStatement(addForeignKeyStatement);
            return addForeignKey;
        }

        /// <summary>
        /// Maps the single cascade flag to Cascade or NoAction; no other action is produced in the
        /// base class.
        /// </summary>
        protected virtual ForeignKeyAction GetCascadeAction(AddForeignKeyOperation addForeignKeyOperation)
        {
            if (addForeignKeyOperation.CascadeDelete)
            {
                return ForeignKeyAction.Cascade;
            }
            else
            {
                return ForeignKeyAction.NoAction;
            }
        }

        /// <summary>
        /// Generates a statement for dropping a foreign key constraint from the database based on a 
        /// DropForeignKeyOperation.
        /// </summary>
        /// <param name="dropForeignKeyOperation">The operation to drop the foreign key constraint from.</param>
        protected virtual MigrationCommand BuildDropForeignKey(DropForeignKeyOperation dropForeignKeyOperation)
        {
            // As with index drops, dependent columns are passed unquoted, and the statement
            // records the split table name as its owner.
            var foreignKeyOperation = OperationModelAccessor.AsBaseOperation(dropForeignKeyOperation);
            var dropForeignKeyStatement = StatementFactory.DropForeignKey();
            dropForeignKeyStatement.HasDefaultName = foreignKeyOperation.HasDefaultName;
            dropForeignKeyStatement.Table = ResolveNameWithOwner(foreignKeyOperation.DependentTable, dropForeignKeyStatement);
            dropForeignKeyStatement.Name = GetForeignKeyName(foreignKeyOperation);
            if (foreignKeyOperation.DependentColumns != null)
            {
                dropForeignKeyStatement.ColumnNames = foreignKeyOperation.DependentColumns.Select(c => UnquoteIdentifier(c)).ToList();
            }
            return dropForeignKeyStatement;
        }

        /// <summary>
        /// Example: "FK_dbo.Orders_dbo.Customers_CustomerId" becomes
        /// "FK_Orders_Customers_CustomerId". The first replacement removes every "dbo.", so the
        /// principal check then finds no match. With different schemas on the two tables, both
        /// removals apply.
        /// </summary>
        private string GetForeignKeyName(ForeignKeyOperation foreignKeyOperation)
        {
            string name = foreignKeyOperation.Name;
            if (foreignKeyOperation.HasDefaultName && ConfigurationHost.Naming().RemoveSchemaFromDefaultNames())
            {
                if (foreignKeyOperation.DependentTable.Contains('.'))
                {
                    if (name.Contains(foreignKeyOperation.DependentTable))
                    {
                        name = RemoveSchemaPrefix(foreignKeyOperation.DependentTable, name);
                    }
                }
                if (!string.IsNullOrEmpty(foreignKeyOperation.PrincipalTable) && foreignKeyOperation.PrincipalTable.Contains('.'))
                {
                    if (name.Contains(foreignKeyOperation.PrincipalTable))
                    {
                        name = RemoveSchemaPrefix(foreignKeyOperation.PrincipalTable, name);
                    }
                }
            }
            name = TruncateIdentifier(NamingPrefixes.ForeignKey, name, Options.MaxConstraintNameLength());
            return QuoteIdentifier(name);
        }

        /// <summary>
        /// Generates a statement for sql migration script.
        /// </summary>
        /// <param name="sqlOperation">The operation to execute the script.</param>
        protected virtual MigrationCommand BuildSql(SqlOperation sqlOperation)
        {
            // The script is passed through unchanged, along with the transaction flag; no quoting
            // or name resolution happens.
            var statement = StatementFactory.ExecuteSql();
            statement.Sql = sqlOperation.Sql;
            statement.SuppressTransaction = sqlOperation.SuppressTransaction;
            return statement;
        }
        
        /// <summary>
        /// Reads the version of the assembly that defines HistoryOperation. Below 4.4 the history
        /// table has a created-on column; from 6.0 on it has a context key column; in between,
        /// neither. Both flags drive the INSERT and DELETE shapes.
        /// </summary>
        private void InitializeHistoryColumns()
        {
            var migrationAssemblyVersion = typeof(HistoryOperation).Assembly.GetName().Version;
            HasUpdatedAtColumn = (migrationAssemblyVersion < new Version(4, 4, 0, 0));
            HasContextKeyColumn = migrationAssemblyVersion >= new Version(6, 0, 0, 0);
        }

        /// <summary>
        /// These lengths, all 0 here, are passed to the literal generator for each history value.
        /// Providers override them to match their column sizes.
        /// </summary>
        protected virtual int MigrationIdLength
        {
            get
            {
                return 0;
            }
        }

        protected virtual int UpdatedAtPrecision
        {
            get
            {
                return 0;
            }
        }

        protected virtual int ContextKeyLength
        {
            get
            {
                return 0;
            }
        }

        protected virtual int ModelLength
        {
            get
            {
                return 0;
            }
        }

        protected virtual int ProductVersionLength
        {
            get
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Model must not be null, since its length sizes the buffer. Literals for columns the
        /// table lacks are set to null, and AppendInsertStatement skips them using the same flags.
        /// The timestamp call also advances OperationTime.
        /// </summary>
        protected virtual MigrationCommand BuildInsertHistory(InsertHistoryOperation insertHistoryOperation)
        {
            var sql = new StringBuilder(300 + insertHistoryOperation.Model.Length * 2);
            AppendInsertStatement(sql,
              GetHistoryTableName(insertHistoryOperation.Table),
              LiteralGenerator.GetStringLiteral(insertHistoryOperation.MigrationId, MigrationIdLength),
              HasUpdatedAtColumn ? LiteralGenerator.GetDateTimeLiteral(GetMigrationTimestamp(insertHistoryOperation), UpdatedAtPrecision) : null,
              HasContextKeyColumn ? LiteralGenerator.GetStringLiteral(GetInsertContextKey(insertHistoryOperation), ContextKeyLength) : null,
              LiteralGenerator.GetBinaryLiteral(insertHistoryOperation.Model, ModelLength),
              LiteralGenerator.GetStringLiteral(insertHistoryOperation.ProductVersion, ProductVersionLength),
              true,
              HistoryConstants.MigrationIdColumn,
              HistoryConstants.CreatedOnColumn,
              HistoryConstants.ContextKeyColumn,
              HistoryConstants.ModelColumn,
              HistoryConstants.ProductVersionColumn);
            var command = StatementFactory.ExecuteSql();
            command.Sql = sql.ToString();
            return command;
        }

        /// <summary>
        /// The column list and the value list are guarded by the same two flags in the same order,
        /// so each value stays aligned with its column. Example with neither flag and column names
        /// on: INSERT INTO t (id, model, version) VALUES (a, b, c), with separators taken from the
        /// configured syntax.
        /// </summary>
        protected void AppendInsertStatement(StringBuilder sql, string tableName,
                            string migrationIdLiteral, string createdOnLiteral, string contextKeyLiteral,
                            string modelLiteral, string productVersionLiteral, bool includeColumnNames,
                            string migrationIdColumnName, string createdOnColumnName, string contextKeyColumnName,
                            string modelColumnName, string productVersionColumnName)
        {
            sql.Append("INSERT INTO ");
            sql.Append(tableName);
          
            if (includeColumnNames)
            {
                sql.Append(" (");
                sql.Append(QuoteIdentifier(migrationIdColumnName));

                if (HasUpdatedAtColumn)
                {
                    sql.Append(ConfigurationHost.Syntax().ListSeparator());
                    sql.Append(QuoteIdentifier(createdOnColumnName));
                }

                if (HasContextKeyColumn)
                {
                    sql.Append(ConfigurationHost.Syntax().ListSeparator());
                    sql.Append(QuoteIdentifier(contextKeyColumnName));
                }

                sql.Append(ConfigurationHost.Syntax().ListSeparator());
                sql.Append(QuoteIdentifier(modelColumnName));
                sql.Append(ConfigurationHost.Syntax().ListSeparator());
                sql.Append(QuoteIdentifier(productVersionColumnName));
                sql.Append(")");
            }

            sql.Append(" VALUES (");
            sql.Append(migrationIdLiteral);

            if (HasUpdatedAtColumn)
            {
                sql.Append(ConfigurationHost.Syntax().ListSeparator());
                sql.Append(createdOnLiteral);
            }

            if (HasContextKeyColumn)
            {
                sql.Append(ConfigurationHost.Syntax().ListSeparator());
                sql.Append(contextKeyLiteral);
            }


            sql.Append(ConfigurationHost.Syntax().ListSeparator());
            sql.Append(modelLiteral);
            sql.Append(ConfigurationHost.Syntax().ListSeparator());
            sql.Append(productVersionLiteral);

            sql.Append(")");
        }

        /// <summary>
        /// The replacement name is returned exactly as stored, without passing through
        /// QuoteQualifiedName.
        /// </summary>
        protected string GetHistoryTableName(string tableName)
        {
            if (ConfigurationHost.Schemas().RenameHistoryTable() &&
                HistoryConstants.IsHistoryTableRenamed() &&
                tableName == HistoryConstants.HistoryTableName)
                return HistoryConstants.ReplacementHistoryTableName;
            // The history rows name the table without a schema while the table is created in the
            // default schema, so the default schema is put back (and left out again when omitted).
            else if (tableName == HistoryConstants.HistoryTableName)
                return QuoteQualifiedName(HistoryConstants.DefaultSchemaPrefix + tableName);
            else
                return QuoteQualifiedName(tableName);
        }


        /// <summary>
        /// CreatedOn is found by name through reflection and must hold a DateTime; if the property
        /// is missing, generation stops with InvalidOperationException. Each result is written back
        /// to OperationTime, so rows in one run form a rising chain.
        /// </summary>
        protected virtual DateTime GetMigrationTimestamp(InsertHistoryOperation operation)
        {
            var props = operation.GetType().GetProperty(HistoryConstants.CreatedOnColumn);
            if (props == null)
                throw new InvalidOperationException("InsertHistoryOperation has no '" + HistoryConstants.CreatedOnColumn + "'.");
            var res = (DateTime)props.GetValue(operation, null);
            if (TruncateMilliseconds && res.Millisecond != 0)
            {
                res = res.AddMilliseconds(-res.Millisecond);
            }

            // 10000 ticks make one millisecond. Example: OperationTime 12:00:00.000 and a row time
            // of 12:00:00.005 differ by less than 10 ms, so the row is stamped 12:00:00.010. An
            // earlier row time is raised the same way.
            if (res - OperationTime < new TimeSpan(MinimumTimestampStepMs * 10000L))
            {
                res = OperationTime.AddMilliseconds(MinimumTimestampStepMs);
            }

            OperationTime = res;
            return res;
        }

        /// <summary>
        /// When an override returns true, 12:00:00.123 becomes 12:00:00.000 before the step check.
        /// </summary>
        protected virtual bool TruncateMilliseconds
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Minimum gap in milliseconds between consecutive history timestamps in one run.
        /// </summary>
        protected virtual int MinimumTimestampStepMs
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Not virtual and returns null for every operation; the value reaches GetStringLiteral
        /// only when HasContextKeyColumn is set.
        /// </summary>
        protected string GetInsertContextKey(InsertHistoryOperation operation)
        {
            return null;
        }

        /// <summary>
        /// Deletes by migration id, adding a context key match only when the table has that column.
        /// The equality operator comes from the configured syntax.
        /// </summary>
        protected virtual MigrationCommand BuildDeleteHistory(DeleteHistoryOperation deleteHistoryOperation)
        {
            var migrationIdColumn = HistoryConstants.MigrationIdColumn;
            var contextKey = HistoryConstants.ContextKeyColumn;

            var sql = new StringBuilder(150);

            sql.Append("DELETE FROM ");
            sql.Append(GetHistoryTableName(deleteHistoryOperation.Table));
            sql.Append(" WHERE ");
            sql.Append(QuoteIdentifier(migrationIdColumn));
            sql.Append(ConfigurationHost.Syntax().EqualsOperator());
            sql.Append(LiteralGenerator.GetStringLiteral(deleteHistoryOperation.MigrationId, MigrationIdLength));

            if (HasContextKeyColumn)
            {
                sql.Append(" AND ");
                sql.Append(QuoteIdentifier(contextKey));
                sql.Append(ConfigurationHost.Syntax().EqualsOperator());
                sql.Append(LiteralGenerator.GetStringLiteral(GetDeleteContextKey(deleteHistoryOperation), ContextKeyLength));
            }

            var command = StatementFactory.ExecuteSql();
            command.Sql = sql.ToString();
            return command;
        }

        private string GetDeleteContextKey(DeleteHistoryOperation operation)
        {
            return null;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Splits, omits the default schema when configured, and quotes each part. Example:
        /// "sales.Orders" gives the quoted sales joined by a dot to the quoted Orders; "Orders"
        /// alone gives just its quoted form.
        /// </summary>
        protected string QuoteQualifiedName(string identifier)
        {
            string schemaName, objectName;
            return QuoteName(identifier, out schemaName, out objectName);
        }

        /// <summary>
        /// Unlike QuoteQualifiedName, this also swaps in the replacement history-table name and can
        /// fill an owner.
        /// </summary>
        protected string ResolveNameWithOwner(string tableName, NameOwner owner)
        {
            return ResolveName(tableName, owner, true);
        }

        /// <summary>
        /// Joins then resolves without the history-table swap. An empty identifier yields an empty
        /// join, which then passes through the split and quoting helpers.
        /// </summary>
        protected string QualifyName(string qualifier, string identifier)
        {
            var name = JoinNameParts(qualifier, identifier);
            return ResolveName(name, null, false);
        }

        /// <summary>
        /// The swap compares only the unquoted object name, so a history table in any schema is
        /// renamed. The owner receives the quoted schema (null when omitted), the raw schema and
        /// the final object name.
        /// </summary>
        private string ResolveName(string tableName, NameOwner owner, bool checkHistoryTable)
        {
            string quotedSchemaName, schemaName, objectName;
            SplitNameOmittingDefaultSchema(tableName, out schemaName, out objectName);
            if (checkHistoryTable && 
                ConfigurationHost.Schemas().RenameHistoryTable() && 
                HistoryConstants.IsHistoryTableRenamed() && 
                objectName == HistoryConstants.HistoryTableName)
                objectName = HistoryConstants.ReplacementHistoryTableName;
            var name = QuoteNameParts(schemaName, objectName, out quotedSchemaName);
            if (owner != null)
            {
                owner.QuotedSchema = quotedSchemaName;
                owner.Schema = schemaName;
                owner.ObjectName = objectName;
            }
            return name;
        }

        private string QuoteName(string identifier, out string quotedSchemaName, out string objectName)
        {
            string schemaName;
            SplitNameOmittingDefaultSchema(identifier, out schemaName, out objectName);
            return QuoteNameParts(schemaName, objectName, out quotedSchemaName);
        }

        /// <summary>
        /// A null or empty schema produces just the quoted identifier, with no leading dot.
        /// </summary>
        private string QuoteNameParts(string schemaName, string identifier, out string quotedSchemaName)
        {
            if (!string.IsNullOrEmpty(schemaName))
                quotedSchemaName = QuoteIdentifier(schemaName);
            else
                quotedSchemaName = null;
            return JoinNameParts(quotedSchemaName, QuoteIdentifier(identifier));
        }

        /// <summary>
        /// Examples: ("s", "t") gives "s.t"; (null, "t") gives "t"; ("s", "") gives an empty
        /// string, because the identifier is checked first.
        /// </summary>
        protected string JoinNameParts(string qualifier, string identifier)
        {
            if (string.IsNullOrEmpty(identifier)) 
                return string.Empty;
            if (String.IsNullOrEmpty(qualifier)) 
                return identifier;
            return qualifier + "." + identifier;
        }

        /// <summary>
        /// Clears the schema when schemas are ignored globally, or when it equals the default
        /// schema and default-schema omission is on; the object name is kept either way.
        /// </summary>
        protected void SplitNameOmittingDefaultSchema(string tableName, out string schemaName, out string objectName)
        {
            SplitQualifiedIdentifier(tableName, out schemaName, out objectName);
            if (ConfigurationHost.Schemas().IgnoreSchemas() ||
                ConfigurationHost.Schemas().OmitDefaultSchema() && schemaName == HistoryConstants.DefaultSchema)
                schemaName = null;
        }

        /// <summary>
        /// Splits on the single dot. Examples: "dbo.Orders" gives schema dbo and object Orders;
        /// "Orders" gives only the object; "a.b.c", ".x" and "x." throw. A null or empty input
        /// returns the input as the object name, without unquoting. Quoted names containing dots
        /// are split too.
        /// </summary>
        protected void SplitQualifiedIdentifier(string tableName, out string schemaName, out string objectName)
        {
            schemaName = null;
            objectName = tableName;

            if (string.IsNullOrEmpty(tableName))
            {
                return;
            }

            var index = tableName.IndexOf('.');
            if (index < 0)
            {
                objectName = UnquoteIdentifier(tableName);
                return;
            }

            var lastIndexOf = tableName.LastIndexOf('.');
            if (index != lastIndexOf)
            {
                throw new InvalidOperationException(string.Format("The multi-part identifier '{0}' could not be used. Use two-part identifier instead.", tableName));
            }
            
            if (index == 0 || index == tableName.Length - 1)
            {
                throw new InvalidOperationException(string.Format("Invalid multi-part identifier '{0}'.", tableName));
            }
            
            schemaName = UnquoteIdentifier(tableName.Substring(0, index));
            objectName = UnquoteIdentifier(tableName.Substring(index + 1, tableName.Length - index - 1));
        }

        /// <summary>
        /// Removes every occurrence of the schema followed by a dot, not only the first one, and
        /// compares case-sensitively.
        /// </summary>
        private string RemoveSchemaPrefix(string tableName, string name)
        {
            string schemaName, objectName;
            SplitQualifiedIdentifier(tableName, out schemaName, out objectName);
            return name.Replace(schemaName + ".", string.Empty);
        }

        /// <summary>
        /// When truncation is switched off, the name is returned at full length whatever the limit.
        /// </summary>
        protected string TruncateIdentifier(string type, string name, int maxIdentifierLength)
        {
            if (ConfigurationHost.Naming().TruncateIdentifiers())
              return IdentifierTruncator.Truncate(type, name, maxIdentifierLength);
            else
              return name;
        }

        #endregion

        #region Fields2

        /// <summary>
        /// Generate treats an unchanged value after dispatch as a sign that no history timestamp
        /// was produced.
        /// </summary>
        internal DateTime OperationTime
        {
            get
            {
                return _operationTime;
            }
            set
            {
                _operationTime = value;
            }
        }
        internal bool IsInitialized
        {
            get
            {
                return _isInitialized;
            }
            set
            {
                _isInitialized = value;
            }
        }
        /// <summary>
        /// Set only from the migrations assembly version in the constructor; it must agree between
        /// the column list and the value list.
        /// </summary>
        protected bool HasUpdatedAtColumn
        {
            get
            {
                return _hasUpdatedAtColumn;
            }
            private set
            {
                _hasUpdatedAtColumn = value;
            }
        }
        protected bool HasContextKeyColumn
        {
            get
            {
                return _hasContextKeyColumn;
            }
            private set
            {
                _hasContextKeyColumn = value;
            }
        }
        /// <summary>
        /// Per-run output list; Generate returns a copy of it.
        /// </summary>
        protected List<MigrationCommand> Commands
        {
            get
            {
                return _commands;
            }
            private set
            {
                _commands = value;
            }
        }
        protected ProviderInfo Provider
        {
            get
            {
                return _provider;
            }
            private set
            {
                _provider = value;
            }
        }
        protected TypeMapper LiteralGenerator
        {
            get
            {
                return _literalGenerator;
            }
            private set
            {
                _literalGenerator = value;
            }
        }
        protected ProviderHelper TypeNames
        {
            get
            {
                return _typeNames;
            }
            private set
            {
                _typeNames = value;
            }
        }
        protected MigrationOptions Options
        {
            get
            {
                return _options;
            }
            private set
            {
                _options = value;
            }
        }
        protected DataTypeFormatter NodeFactory
        {
            get
            {
                return _nodeFactory;
            }
            private set
            {
                _nodeFactory = value;
            }
        }
        protected DdlStatementFactory StatementFactory
        {
            get
            {
                return _statementFactory;
            }
            private set
            {
                _statementFactory = value;
            }
        }
        protected ProviderContext Context
        {
            get
            {
                return _context;
            }
            private set
            {
                _context = value;
            }
        }
        protected object UserState
        {
            get
            {
                return _userState;
            }
            private set
            {
                _userState = value;
            }
        }

        /// <summary>
        /// Reads through Provider, so it needs the ProviderInfo given to the constructor.
        /// </summary>
        protected string ProviderToken
        {
            get
            {
                return Provider.Token;
            }
        }

        #endregion
    }
}
