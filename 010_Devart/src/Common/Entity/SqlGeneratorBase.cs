/*
 * Turns a list of schema steps into SQL statements by acting as a visitor. BuildScript makes a
 * fresh writer and result, then each step's Accept calls back the matching Visit method. A Visit
 * method writes text into the shared writer through overridable Write helpers and keyword hooks,
 * then calls EndStatement. EndStatement moves the finished statement into the result and clears
 * the writer, so only one statement is ever open. Derived generators supply the abstract keywords,
 * rename-index text and result object, and override Write methods for their dialect. Sequences,
 * triggers and moving tables throw NotSupportedException here unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Common.Entity
{
    internal abstract class SqlGeneratorBase : ISqlVisitor
    {
        /// <summary>
        /// Version information given to the constructor; derived generators cast it to their own
        /// type, as Db2SqlGenerator2 does.
        /// </summary>
        protected VersionInfo Provider;
        /// <summary>
        /// Only stored and exposed through its accessors; nothing in this class reads it while
        /// building a script.
        /// </summary>
        private bool isTransactional;
        /// <summary>
        /// Holds the text of the statement now being built; BuildScript replaces it and
        /// EndStatement clears it.
        /// </summary>
        private SqlWriter writer;
        /// <summary>
        /// Collects every finished statement in order and is what BuildScript returns.
        /// </summary>
        private TransientErrorDetectorBase result;

        /// <summary>
        /// These keywords are appended with no space after them before the column text, so an
        /// implementation must carry its own trailing space, as Db2 does with "ADD ".
        /// </summary>
        protected abstract string CreateKeyword();
        protected abstract string DropKeyword();
        protected abstract string AddKeyword();
        protected abstract string AlterColumnKeyword();
        protected abstract string DropColumnKeyword();
        /// <summary>
        /// Writes the rename-index text; VisitRenameIndex ends the statement afterwards.
        /// </summary>
        protected abstract void AppendRenameIndex(ExtendedPropertyNode action);
        /// <summary>
        /// Called once per BuildScript, so each script gets its own result object.
        /// </summary>
        protected abstract TransientErrorDetectorBase CreateResult();

        public SqlGeneratorBase(VersionInfo provider)
        {
            Provider = provider;
        }

        /// <summary>
        /// A new writer and result per build keep a reused generator from mixing statements into an
        /// earlier script; both must exist before any Visit method runs.
        /// </summary>
        private void Initialize()
        {
            SetWriter(CreateWriter());
            SetResult(CreateResult());
        }

        /// <summary>
        /// Initialize runs before the null check, so a null list still replaces the writer and
        /// result before throwing. Steps are visited in list order and statements come out in that
        /// order. One step may add several statements: an insert adds one per row, and a DB2 column
        /// alteration adds three or four. An empty list returns a result with nothing added.
        /// </summary>
        internal TransientErrorDetectorBase BuildScript(List<SchemaStep> actions)
        {
            Initialize();
            if (actions == null)
            {
                throw new ArgumentNullException("actions");
            }
            foreach (SchemaStep action in actions)
            {
                action.Accept(this);
            }
            return GetResult();
        }

        /// <summary>
        /// The label text is written unchanged as one whole statement.
        /// </summary>
        public override void VisitRawStatement(DbParameterNode action)
        {
            GetWriter().Append(action.Label());
            EndStatement();
        }

        /// <summary>
        /// No EndStatement here, so the comment line stays in the writer and becomes the start of
        /// whatever statement ends next.
        /// </summary>
        public override void VisitComment(SchemaNameNode action)
        {
            GetWriter().AppendLine(action.SchemaName());
        }

        public override void VisitCreateSchema(DbColumnNode action)
        {
            WriteCreateSchema(action.GetSchemaName());
            EndStatement();
        }

        protected virtual void WriteCreateSchema(string schemaName)
        {
            GetWriter().Append(CreateKeyword());
            GetWriter().Append(' ');
            GetWriter().Append(schemaName);
        }

        public override void VisitDropSchema(SynonymNode action)
        {
            WriteDropSchema(action.GetName());
            EndStatement();
        }

        protected virtual void WriteDropSchema(string schemaName)
        {
            GetWriter().Append(DropKeyword());
            GetWriter().Append(' ');
            GetWriter().Append(schemaName);
        }

        /// <summary>
        /// Create-table text is written by the overridable WriteCreateTable; this method only
        /// closes the statement.
        /// </summary>
        public override void VisitCreateTable(TableNode action)
        {
            WriteCreateTable(action);
            EndStatement();
        }

        public override void VisitDropTable(DbTableNode action)
        {
            WriteDropTable(action);
            EndStatement();
        }

        public override void VisitRenameTable(SequenceNode action)
        {
            WriteRenameTable(action);
            EndStatement();
        }

        public override void VisitMoveTable(StoredCodeNode action)
        {
            WriteMoveTable(action);
            EndStatement();
        }

        /// <summary>
        /// Every column except the last gets a trailing comma. The primary key, foreign keys and
        /// unique indexes each write their own leading comma and line break, so they follow the
        /// last column. For example, columns Id and Name give "CREATE TABLE T ( " then "  Id …,"
        /// then "  Name …", then ")" plus the dialect suffix.
        /// </summary>
        protected virtual void WriteCreateTable(TableNode action)
        {
            ObjectCollection table = action.Table;
            WriteTableHeader(table);
            GetWriter().Append(" ( ");
            for (int index = 0; index < table.GetColumns().Count; index++)
            {
                StoreColumn column = table.GetColumns()[index];
                GetWriter().AppendLine();
                GetWriter().Append("  ");
                WriteColumnDefinition(column);
                if (index < table.GetColumns().Count - 1)
                {
                    GetWriter().Append(",");
                }
            }
            // A null key writes nothing; a key with no columns is also skipped inside
            // WriteAdditionalPrimaryKey.
            if (table.GetPrimaryKey() != null)
            {
                WriteAdditionalPrimaryKey(table.GetPrimaryKey());
            }
            // The foreign-key and index collections are written only when they are not null; an
            // empty collection adds nothing.
            if (table.GetForeignKeys() != null)
            {
                WriteInlineForeignKeys(table);
            }
            // Every index listed here must be unique, or WriteInlineUniqueIndex throws and the
            // whole build stops.
            if (table.GetIndexes() != null)
            {
                WriteInlineUniqueIndexes(table);
            }
            GetWriter().AppendLine();
            GetWriter().Append(")");
            // The suffix follows the closing parenthesis; it is empty in the base, and Db2 puts
            // tablespace clauses here.
            GetWriter().Append(CreateTableSuffix(action));
        }

        protected virtual void WriteTableHeader(ObjectCollection table)
        {
            GetWriter().Append(CreateTableKeyword());
            GetWriter().Append(" ");
            GetWriter().Append(table.GetName());
        }

        /// <summary>
        /// Moving a table is unsupported by default; a dialect must override this method to allow
        /// it.
        /// </summary>
        protected virtual void WriteMoveTable(StoredCodeNode action)
        {
            throw new NotSupportedException("MoveTableOperation is not supported.");
        }

        /// <summary>
        /// Because WriteAlterTable ends with a line break, the base form is "ALTER TABLE old" and
        /// then " RENAME TO new" on the next line.
        /// </summary>
        protected virtual void WriteRenameTable(SequenceNode action)
        {
            WriteAlterTable(action.GetName());
            GetWriter().Append(" RENAME TO ");
            GetWriter().Append(action.GetNewName());
        }

        protected virtual void WriteDropTable(DbTableNode action)
        {
            GetWriter().Append(DropTableKeyword(action));
            GetWriter().Append(" ");
            GetWriter().Append(action.GetName());
        }

        protected virtual string CreateTableKeyword()
        {
            return "CREATE TABLE";
        }

        /// <summary>
        /// Receives the action so an override can choose the keyword per table; the base ignores
        /// it.
        /// </summary>
        protected virtual string DropTableKeyword(DbTableNode action)
        {
            return "DROP TABLE";
        }

        protected virtual string CreateTableSuffix(TableNode action)
        {
            return string.Empty;
        }

        /// <summary>
        /// Ends with a line break after the table name, so each caller's clause starts on the next
        /// line.
        /// </summary>
        protected void WriteAlterTable(string tableName)
        {
            GetWriter().Append("ALTER TABLE ");
            GetWriter().AppendLine(tableName);
        }

        /// <summary>
        /// For example, with Db2's "ADD " keyword this writes "ALTER TABLE T", a line break, then
        /// "ADD Qty INT NULL".
        /// </summary>
        public override void VisitAddColumn(ConnectionNode action)
        {
            WriteAlterTable(action.GetTableName());
            GetWriter().Append(AddKeyword());
            WriteColumnDefinition(action.GetColumn());
            EndStatement();
        }

        public override void VisitAlterColumn(ProcedureNode action)
        {
            WriteAlterTable(action.GetTableName());
            GetWriter().Append(AlterColumnKeyword());
            WriteColumnDefinition(action.GetColumn());
            EndStatement();
        }

        /// <summary>
        /// The table name placed after ALTER TABLE comes from action.Comment().
        /// </summary>
        public override void VisitRenameColumn(CommentNode action)
        {
            WriteAlterTable(action.Comment());
            GetWriter().Append("RENAME COLUMN ");
            GetWriter().Append(action.GetName());
            GetWriter().Append(" TO ");
            GetWriter().Append(action.GetNewName());
            EndStatement();
        }

        /// <summary>
        /// The drop-column keyword must end in a space, because the column name follows it
        /// directly.
        /// </summary>
        public override void VisitDropColumn(TriggerNode action)
        {
            WriteAlterTable(action.GetTableName());
            GetWriter().Append(DropColumnKeyword());
            GetWriter().Append(action.GetName());
            EndStatement();
        }

        /// <summary>
        /// Order is name, server type, optional dialect suffix, DEFAULT, nullability, then an
        /// inline check. The default value is appended as given, with no quoting. Example: name
        /// Qty, type INT, default 0, not nullable, no constraint name gives "Qty INT DEFAULT 0 NOT
        /// NULL". Here the check adds nothing unless SupportsInlineCheck is overridden to return
        /// true.
        /// </summary>
        protected virtual void WriteColumnDefinition(StoreColumn column)
        {
            GetWriter().Append(column.GetName());
            GetWriter().Append(" ");
            GetWriter().Append(column.ServerType);
            string suffix = ColumnSuffix(column);
            if (!string.IsNullOrEmpty(suffix))
            {
                GetWriter().Append(" ");
                GetWriter().Append(suffix);
            }
            if (column.DefaultValue != null)
            {
                GetWriter().Append(" DEFAULT ");
                GetWriter().Append(column.DefaultValue);
            }
            WriteColumnNullability(column);
            WriteCheckConstraint(column, true);
        }

        /// <summary>
        /// Always writes a space and then NULL or NOT NULL. A constraint name is added only for a
        /// non-nullable column that has one, giving for example "CONSTRAINT nn_qty NOT NULL".
        /// </summary>
        protected void WriteColumnNullability(StoreColumn column)
        {
            GetWriter().Append(" ");
            if (!column.IsNullable && !string.IsNullOrEmpty(column.NotNullConstraintName))
            {
                GetWriter().Append("CONSTRAINT ");
                GetWriter().Append(column.NotNullConstraintName);
                GetWriter().Append(" ");
            }
            GetWriter().Append(NullabilityText(column.IsNullable));
        }

        /// <summary>
        /// An inline call returns at once when the dialect has no inline checks. Nothing is written
        /// when both the expression and the restriction are empty. The expression wins over the
        /// restriction. A restriction such as "&gt; 0" on column Qty gives "CHECK (Qty &gt; 0)".
        /// Only inline calls get a leading space.
        /// </summary>
        protected void WriteCheckConstraint(StoreColumn column, bool inline)
        {
            if (inline && !SupportsInlineCheck())
            {
                return;
            }
            if (string.IsNullOrEmpty(column.CheckConstraintExpression) && string.IsNullOrEmpty(column.CheckConstraintColumnRestriction))
            {
                return;
            }
            if (inline)
            {
                GetWriter().Append(" ");
            }
            if (!string.IsNullOrEmpty(column.CheckConstraintName))
            {
                GetWriter().Append("CONSTRAINT ");
                GetWriter().Append(column.CheckConstraintName);
                GetWriter().Append(" ");
            }
            GetWriter().Append("CHECK (");
            if (!string.IsNullOrEmpty(column.CheckConstraintExpression))
            {
                GetWriter().Append(column.CheckConstraintExpression);
            }
            else
            {
                GetWriter().Append(column.GetName());
                GetWriter().Append(" ");
                GetWriter().Append(column.CheckConstraintColumnRestriction);
            }
            GetWriter().Append(")");
        }

        /// <summary>
        /// False keeps every check out of base column definitions.
        /// </summary>
        protected virtual bool SupportsInlineCheck()
        {
            return false;
        }

        /// <summary>
        /// Uses the configured list separator; if it is ", ", names A and B give "A, B".
        /// </summary>
        protected virtual string JoinNames(List<string> names)
        {
            return string.Join(EntityProviderConfig.GetSqlFormatting().GetListSeparator(), (IEnumerable<string>)names);
        }

        /// <summary>
        /// True gives "NULL" and false gives "NOT NULL".
        /// </summary>
        protected virtual string NullabilityText(bool isNullable)
        {
            return (isNullable ? "" : "NOT ") + "NULL";
        }

        /// <summary>
        /// Hook for dialect text between the server type and DEFAULT; when empty, no extra space is
        /// written.
        /// </summary>
        protected virtual string ColumnSuffix(StoreColumn column)
        {
            return string.Empty;
        }

        public override void VisitAddPrimaryKey(IndexNode action)
        {
            WriteAddPrimaryKey(action.IndexInfo());
            EndStatement();
        }

        /// <summary>
        /// A key with no columns throws InvalidOperationException. Otherwise the result is "ALTER
        /// TABLE T", a line break, then " ADD CONSTRAINT pk PRIMARY KEY (A, B)", with the
        /// CONSTRAINT part only when the key has a name.
        /// </summary>
        protected virtual void WriteAddPrimaryKey(PrimaryKeyDefinition primaryKey)
        {
            if (primaryKey.GetColumns().Count == 0)
            {
                throw new InvalidOperationException();
            }
            WriteAlterTable(primaryKey.GetTableName());
            GetWriter().Append(" ADD ");
            WritePrimaryKeyConstraint(primaryKey);
        }

        /// <summary>
        /// Used inside CREATE TABLE; unlike WriteAddPrimaryKey, a key with no columns is skipped
        /// silently.
        /// </summary>
        protected virtual void WriteAdditionalPrimaryKey(PrimaryKeyDefinition primaryKey)
        {
            if (primaryKey.GetColumns().Count > 0)
            {
                GetWriter().AppendLine(",");
                GetWriter().Append("  ");
                WritePrimaryKeyConstraint(primaryKey);
            }
        }

        protected virtual void WritePrimaryKeyConstraint(PrimaryKeyDefinition primaryKey)
        {
            if (!string.IsNullOrEmpty(primaryKey.GetName()))
            {
                GetWriter().Append("CONSTRAINT ");
                GetWriter().Append(primaryKey.GetName());
                GetWriter().Append(" ");
            }
            GetWriter().Append("PRIMARY KEY (");
            GetWriter().Append(JoinNames(primaryKey.GetColumns()));
            GetWriter().Append(")");
        }

        public override void VisitDropConstraint(DbViewNode action)
        {
            WriteDropConstraint(action);
            EndStatement();
        }

        /// <summary>
        /// Written as two parts, so a dialect can replace just the constraint part; Db2 does this.
        /// </summary>
        protected virtual void WriteDropConstraint(DbViewNode action)
        {
            WriteAlterTable(action.GetTableName());
            WriteDropConstraintName(action.GetName());
        }

        protected virtual void WriteDropConstraintName(string constraintName)
        {
            GetWriter().Append("DROP CONSTRAINT ");
            GetWriter().Append(constraintName);
        }

        public override void VisitCreateIndex(UniqueKeyNode action)
        {
            WriteCreateIndex(action.KeyInfo());
            EndStatement();
        }

        /// <summary>
        /// Example: a unique index IX on table T over A and B gives "CREATE UNIQUE INDEX IX ON T
        /// (A, B)".
        /// </summary>
        protected virtual void WriteCreateIndex(ValueHolderBase index)
        {
            GetWriter().Append("CREATE ");
            if (index.IsUnique())
            {
                GetWriter().Append("UNIQUE ");
            }
            GetWriter().Append("INDEX ");
            GetWriter().Append(index.GetName());
            GetWriter().Append(" ON ");
            GetWriter().Append(index.GetTableName());
            GetWriter().Append(" (");
            GetWriter().Append(JoinNames(index.GetColumns()));
            GetWriter().Append(")");
        }

        private void WriteInlineUniqueIndexes(ObjectCollection table)
        {
            foreach (ValueHolderBase index in table.GetIndexes())
            {
                GetWriter().AppendLine(",");
                GetWriter().Append("  ");
                WriteInlineUniqueIndex(index);
            }
        }

        /// <summary>
        /// A non-unique index throws, because only a UNIQUE clause can be written inside CREATE
        /// TABLE.
        /// </summary>
        protected virtual void WriteInlineUniqueIndex(ValueHolderBase index)
        {
            if (!index.IsUnique())
            {
                throw new NotSupportedException("Inlined non-unique indices are not supported.");
            }
            GetWriter().Append("UNIQUE (");
            GetWriter().Append(JoinNames(index.GetColumns()));
            GetWriter().Append(")");
        }

        public override void VisitDropIndex(DbFunctionNode action)
        {
            WriteDropIndex(action);
            EndStatement();
        }

        /// <summary>
        /// Only the index name is written; no table name is added.
        /// </summary>
        protected virtual void WriteDropIndex(DbFunctionNode action)
        {
            GetWriter().Append("DROP INDEX ");
            GetWriter().Append(action.GetName());
        }

        public override void VisitRenameIndex(ExtendedPropertyNode action)
        {
            AppendRenameIndex(action);
            EndStatement();
        }

        public override void VisitAddForeignKey(ForeignKeyNode action)
        {
            WriteAddForeignKey(action.ForeignKey);
            EndStatement();
        }

        public override void VisitDropForeignKey(DbProcedureNode action)
        {
            WriteDropForeignKey(action.GetTableName(), action.GetName());
            EndStatement();
        }

        protected virtual void WriteDropForeignKey(string tableName, string foreignKeyName)
        {
            WriteAlterTable(tableName);
            GetWriter().Append(DropForeignKeyKeyword());
            GetWriter().Append(" ");
            GetWriter().Append(foreignKeyName);
        }

        protected virtual string DropForeignKeyKeyword()
        {
            return "DROP CONSTRAINT";
        }

        /// <summary>
        /// Always writes a constraint name, unlike primary keys, and passes inline as false.
        /// </summary>
        protected virtual void WriteAddForeignKey(TableSpec foreignKey)
        {
            GetWriter().Append("ALTER TABLE ");
            GetWriter().AppendLine(foreignKey.GetTableName());
            GetWriter().Append("  ADD CONSTRAINT ");
            GetWriter().Append(foreignKey.GetName());
            GetWriter().Append(" ");
            WriteForeignKeyClause(foreignKey, false);
        }

        protected virtual void WriteInlineForeignKeys(ObjectCollection table)
        {
            foreach (TableSpec foreignKey in table.GetForeignKeys())
            {
                GetWriter().AppendLine(",");
                GetWriter().Append("  ");
                WriteForeignKeyClause(foreignKey, true);
            }
        }

        /// <summary>
        /// The inline flag is not read in the base, so inline and ALTER forms share the same clause
        /// text.
        /// </summary>
        protected virtual void WriteForeignKeyClause(TableSpec foreignKey, bool inline)
        {
            GetWriter().Append("FOREIGN KEY (");
            GetWriter().Append(JoinNames(foreignKey.GetColumns()));
            GetWriter().Append(") ");
            GetWriter().Append("REFERENCES ");
            GetWriter().Append(foreignKey.GetReferencedTable());
            GetWriter().Append(" (");
            GetWriter().Append(JoinNames(foreignKey.GetReferencedColumns()));
            GetWriter().Append(")");
            // A delete or update action equal to ScriptStatementKind.CreateTable writes no ON
            // clause. A line break and indent are added once before any clause, and a space
            // separates the two clauses when both appear. Example: delete AlterTable with update
            // CreateTable gives "… REFERENCES P (Id)", a line break, then "  ON DELETE CASCADE".
            bool hasDeleteAction = foreignKey.GetDeleteAction() != ScriptStatementKind.CreateTable;
            bool hasUpdateAction = foreignKey.GetUpdateAction() != ScriptStatementKind.CreateTable;
            if (hasDeleteAction || hasUpdateAction)
            {
                GetWriter().AppendLine();
                GetWriter().Append("  ");
            }
            if (hasDeleteAction)
            {
                GetWriter().Append("ON DELETE ");
                GetWriter().Append(ReferentialActionText(foreignKey.GetDeleteAction()));
                if (hasUpdateAction)
                {
                    GetWriter().Append(" ");
                }
            }
            if (hasUpdateAction)
            {
                GetWriter().Append("ON UPDATE ");
                GetWriter().Append(ReferentialActionText(foreignKey.GetUpdateAction()));
            }
        }

        /// <summary>
        /// Maps five ScriptStatementKind values to referential actions; any other value throws.
        /// CreateTable never reaches this point, because WriteForeignKeyClause filters it out.
        /// </summary>
        protected virtual string ReferentialActionText(ScriptStatementKind action)
        {
            switch (action)
            {
                case ScriptStatementKind.AlterTable:
                    return "CASCADE";
                case ScriptStatementKind.DropTable:
                    return "NO ACTION";
                case ScriptStatementKind.CreateIndex:
                    return "RESTRICT";
                case ScriptStatementKind.DropIndex:
                    return "SET NULL";
                case ScriptStatementKind.Comment:
                    return "SET DEFAULT";
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Sequences are unsupported by default; a dialect enables them by overriding these Visit
        /// methods and calling the protected Write*Sequence helpers.
        /// </summary>
        public override void VisitCreateSequence(PrimaryKeyNode action)
        {
            throw new NotSupportedException("CreateSequenceAction is not supported.");
        }

        public override void VisitAlterSequence(CheckNode action)
        {
            throw new NotSupportedException("AlterSequenceAction is not supported.");
        }

        public override void VisitRestartSequence(DefaultNode action)
        {
            throw new NotSupportedException("RestartSequenceAction is not supported.");
        }

        public override void VisitDropSequence(NullableNode action)
        {
            throw new NotSupportedException("DropSequenceAction is not supported.");
        }

        protected void WriteCreateSequence(SequenceDefinition sequence)
        {
            GetWriter().Append("CREATE ");
            WriteSequenceOptions(sequence);
        }

        protected void WriteAlterSequence(SequenceDefinition sequence)
        {
            GetWriter().Append("ALTER ");
            WriteSequenceOptions(sequence);
        }

        /// <summary>
        /// Numbers are formatted with the invariant culture, so the output does not depend on the
        /// machine locale. Example: start 1 with increment 1 writes only "SEQUENCE s". Start 1 with
        /// increment -1 writes "SEQUENCE s START WITH 1 INCREMENT BY -1". CYCLE, MINVALUE and
        /// MAXVALUE appear only when set, and no NO CYCLE text is ever written.
        /// </summary>
        private void WriteSequenceOptions(SequenceDefinition sequence)
        {
            GetWriter().Append("SEQUENCE ");
            GetWriter().Append(sequence.GetName());
            // START WITH and INCREMENT BY are left out only at their ascending default of 1; a
            // descending sequence always writes its start value.
            if (sequence.GetStartWith() != 1L || sequence.GetIncrement() < 0)
            {
                GetWriter().Append(" START WITH ");
                GetWriter().Append(sequence.GetStartWith().ToString(CultureInfo.InvariantCulture));
            }
            if (sequence.GetIncrement() != 1)
            {
                GetWriter().Append(" INCREMENT BY ");
                GetWriter().Append(sequence.GetIncrement().ToString(CultureInfo.InvariantCulture));
            }
            if (sequence.IsCycle())
            {
                GetWriter().Append(" CYCLE");
            }
            if (sequence.GetMinValue().HasValue)
            {
                GetWriter().Append(" MINVALUE ");
                GetWriter().Append(sequence.GetMinValue().Value.ToString(CultureInfo.InvariantCulture));
            }
            if (sequence.GetMaxValue().HasValue)
            {
                GetWriter().Append(" MAXVALUE ");
                GetWriter().Append(sequence.GetMaxValue().Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The restart flag is not read here. WITH is left out when the start value is 1; a start
        /// of 100 gives "ALTER SEQUENCE s RESTART WITH 100".
        /// </summary>
        protected void WriteRestartSequence(SequenceDefinition sequence, bool restart)
        {
            GetWriter().Append("ALTER SEQUENCE ");
            GetWriter().Append(sequence.GetName());
            GetWriter().Append(" RESTART");
            if (sequence.GetStartWith() != 1L)
            {
                GetWriter().Append(" WITH ");
                GetWriter().Append(sequence.GetStartWith().ToString(CultureInfo.InvariantCulture));
            }
        }

        protected void WriteDropSequence(NullableNode action)
        {
            GetWriter().AppendFormat("DROP SEQUENCE {0}", new object[] { action.GetName() });
        }

        /// <summary>
        /// Triggers are unsupported by default; a dialect must override these methods to write
        /// them.
        /// </summary>
        public override void VisitCreateTrigger(ColumnNode action)
        {
            throw new NotSupportedException("CreateTriggerAction is not supported.");
        }

        public override void VisitDropTrigger(RoleNode action)
        {
            throw new NotSupportedException("DropTriggerAction is not supported.");
        }

        /// <summary>
        /// Writes one INSERT per matrix row, and each one ends as its own statement. The column
        /// list appears only when Values() is non-null and non-empty. Matrix cells are appended
        /// unquoted. Example: a 2x2 matrix with columns A and B gives two statements like "INSERT
        /// INTO T (A, B) VALUES (1, 2)". A matrix with zero rows adds nothing.
        /// </summary>
        public override void VisitInsert(DbArrayNode action)
        {
            string separator = EntityProviderConfig.GetSqlFormatting().GetListSeparator();
            for (int row = 0; row < action.Matrix().GetLength(0); row++)
            {
                GetWriter().Append("INSERT INTO ").Append(action.GetTableName());
                if (action.Values() != null && action.Values().Length != 0)
                {
                    GetWriter().Append(" (");
                    bool first = true;
                    foreach (string columnName in action.Values())
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            GetWriter().Append(separator);
                        }
                        GetWriter().Append(columnName);
                    }
                    GetWriter().Append(")");
                }
                GetWriter().Append(" VALUES (");
                for (int column = 0; column < action.Matrix().GetLength(1); column++)
                {
                    if (column > 0)
                    {
                        GetWriter().Append(separator);
                    }
                    GetWriter().Append(action.Matrix()[row, column]);
                }
                GetWriter().Append(")");
                EndStatement();
            }
        }

        /// <summary>
        /// Writes one UPDATE per RowMatrix row. SET pairs Rows()[column] with that row's cell, and
        /// WHERE pairs Keys()[key] with the KeyMatrix cell, joined by " AND ". Example: with
        /// assignment " = ", column X, value 5, key Id and key value 1, this gives "UPDATE T SET X
        /// = 5 WHERE Id = 1".
        /// </summary>
        public override void VisitUpdate(DbCompositeArrayNode action)
        {
            string separator = EntityProviderConfig.GetSqlFormatting().GetListSeparator();
            string assignment = EntityProviderConfig.GetSqlFormatting().GetAssignment();
            for (int row = 0; row < action.RowMatrix().GetLength(0); row++)
            {
                GetWriter().Append("UPDATE ").Append(action.GetTableName());
                GetWriter().Append(" SET ");
                for (int column = 0; column < action.RowMatrix().GetLength(1); column++)
                {
                    if (column > 0)
                    {
                        GetWriter().Append(separator);
                    }
                    GetWriter().Append(action.Rows()[column]).Append(assignment).Append(action.RowMatrix()[row, column]);
                }
                GetWriter().Append(" WHERE ");
                for (int key = 0; key < action.Keys().Length; key++)
                {
                    if (key > 0)
                    {
                        GetWriter().Append(" AND ");
                    }
                    GetWriter().Append(action.Keys()[key]).Append(assignment).Append(action.KeyMatrix()[row, key]);
                }
                EndStatement();
            }
        }

        /// <summary>
        /// Writes one DELETE per ItemMatrix row, with Items() as the key columns and the same " AND
        /// " joining as VisitUpdate.
        /// </summary>
        public override void VisitDelete(DbLookupArrayNode action)
        {
            string assignment = EntityProviderConfig.GetSqlFormatting().GetAssignment();
            for (int row = 0; row < action.ItemMatrix().GetLength(0); row++)
            {
                GetWriter().Append("DELETE FROM ").Append(action.GetTableName());
                GetWriter().Append(" WHERE ");
                for (int key = 0; key < action.Items().Length; key++)
                {
                    if (key > 0)
                    {
                        GetWriter().Append(" AND ");
                    }
                    GetWriter().Append(action.Items()[key]).Append(assignment).Append(action.ItemMatrix()[row, key]);
                }
                EndStatement();
            }
        }

        /// <summary>
        /// Hook for a dialect-specific writer; called once per BuildScript.
        /// </summary>
        protected virtual SqlWriter CreateWriter()
        {
            return new SqlWriter();
        }

        /// <summary>
        /// Every Visit path that makes SQL must finish here. The statement is handed to the result
        /// before the writer is cleared for the next one.
        /// </summary>
        protected void EndStatement()
        {
            GetResult().Add(GetWriter().GetStatement());
            ResetWriter();
        }

        protected void ResetWriter()
        {
            GetWriter().Clear();
        }

        internal bool GetIsTransactional()
        {
            return isTransactional;
        }

        internal void SetIsTransactional(bool value)
        {
            isTransactional = value;
        }

        protected SqlWriter GetWriter()
        {
            return writer;
        }

        private void SetWriter(SqlWriter value)
        {
            writer = value;
        }

        protected TransientErrorDetectorBase GetResult()
        {
            return result;
        }

        private void SetResult(TransientErrorDetectorBase value)
        {
            result = value;
        }
    }
}
