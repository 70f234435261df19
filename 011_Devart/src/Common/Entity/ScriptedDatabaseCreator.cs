/*
 * Builds and runs the create and drop scripts for an Entity Framework Core model on a relational
 * database. Create and drop each begin by clearing the shared Commands list. They then fill it
 * with command objects according to the configured DeleteDatabaseBehaviour, give every command the
 * command sink so it can build its object names, and hand the list to a script writer. The writer
 * either executes the script on the inner connection or renders it as text. The verbose flag is
 * set by the Generate methods and cleared by the Execute methods, and it decides whether banner
 * comment commands are added. Derived classes supply quoting, helper objects and the
 * provider-specific create and drop steps, while constraint and index names are shortened to
 * configured limits by a hash or by a per-instance counter that numbers repeats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;

namespace Devart.Common.Entity
{
    internal abstract class ScriptedDatabaseCreator : Microsoft.EntityFrameworkCore.Storage.RelationalDatabaseCreator
    {
        /// <summary>
        /// Remembers, per truncated name, how many times it has been handed out; it lives as long
        /// as the creator and is never cleared, so repeats across several script builds keep
        /// getting higher numbers.
        /// </summary>
        private Dictionary<string, int> nameToCounter = new Dictionary<string, int>();
        private IRawSqlCommandBuilder commandBuilder;
        /// <summary>
        /// Shared list that every Add and Drop step appends to; each collection clears it first and
        /// returns this same instance, so a list returned earlier is emptied by the next build.
        /// </summary>
        protected List<ProviderObjectBase> Commands = new List<ProviderObjectBase>();
        internal abstract bool UsesSchemaNames();
        protected abstract string BuildTableListSql(IEnumerable<IEntityType> tables, bool databaseIsEmpty);
        protected abstract string TableDropComment();
        public abstract string AllObjectsDropComment();
        protected abstract void DropTables(List<string> schemaSet);
        protected abstract string SchemaDropComment();
        protected abstract List<string> GetIgnoredTableNames();
        protected abstract string QuoteIdentifier(string name);
        protected abstract string QuoteObjectName(string name);
        protected abstract EntityMetadataReader CreateSettings();
        protected abstract ObjectFilter CreateSqlSyntax();
        protected abstract EntityTypeMapper CreateScriptWriterFactory();
        protected abstract EntitySqlGenerator CreateScriptFactory();
        protected abstract EntityProviderInfo CreateCommandFactory();
        protected abstract EntityScriptBuilder CreateCommandSink();

        public ScriptedDatabaseCreator(RelationalDatabaseCreatorDependencies dependencies,
            IRawSqlCommandBuilder rawSqlCommandBuilder, IRelationalTypeMapper typeMapper)
            : base(dependencies)
        {
            ArgumentValidator.ThrowIfNull(rawSqlCommandBuilder, "commandBuilder");
            ArgumentValidator.ThrowIfNull(typeMapper, "typeMapper");
            this.RawCommandBuilder = rawSqlCommandBuilder;
            // The type mapper must be an EntityTypeMapper2; any other implementation fails this
            // cast with InvalidCastException.
            TypeMapper = (EntityTypeMapper2)typeMapper;
            CommandTimeout = dependencies.Connection.CommandTimeout;
            // CreateHelpers calls the abstract factory methods while this base constructor runs,
            // so the overrides of CreateSettings, CreateScriptFactory, CreateCommandFactory and
            // CreateCommandSink execute before any derived constructor body and cannot rely on
            // fields it sets.
            CreateHelpers();
        }

        private void GenerateSequenceToDdl()
        {

            IReadOnlyList<ISequence> seqlst = Dependencies.Model.Relational().Sequences;

            // An empty sequence list adds nothing, not even the banner comment.
            if (seqlst.Any())
            {
                if (IsVerbose)
                    AddComment("Deleting independent sequences");

                foreach (ISequence sequence in seqlst)
                {
                    GenerateSequenceDdl(sequence);
                }

            }
        }

        private void GenerateSequenceDdl(ISequence sequence)
        {

            SequenceDropCommand separator = CommandFactory.CreateSequenceDrop();

            string sequenceSchema = sequence.Schema;
            // The schema is left off the sequence name when schema names are ignored, or when
            // default schema names are in use and the sequence sits in the DB2 default schema;
            // GetFullName then yields only the quoted sequence name.
            if (ProviderRegistry.GetProviderOptions().IgnoreSchemaName || (ProviderRegistry.GetProviderOptions().UseDefaultSchemaName && sequenceSchema == Db2ServerInfo.DefaultSchemaName))
                sequenceSchema = null;
            separator.Name = GetFullName(sequenceSchema, sequence.Name);

            Commands.Add(separator);

        }

        private void AddCustomScript()
        {
            string script = GetCustomScript();
            // The custom script is optional: null or empty text adds no command, and derived
            // classes supply text by overriding GetCustomScript.
            if (!string.IsNullOrEmpty(script))
            {
                CodeActiveAction scriptOp = CommandFactory.CreateHistoryCommand();

                scriptOp.Code = script;
                Commands.Add(scriptOp);
            }
        }

        protected virtual string GetCustomScript()
        {
            return null;
        }

        protected IRawSqlCommandBuilder RawCommandBuilder
        {
            get { return commandBuilder; }
            private set { commandBuilder = value; }
        }

        private void CreateHelpers()
        {
            this.Settings = CreateSettings();
            this.SqlFactory = CreateScriptFactory();
            this.CommandFactory = CreateCommandFactory();
            this.CommandSink = CreateCommandSink();
        }

        internal string GetEntityScript()
        {
            List<IEntityType> tables = GetEntityTypes2();
            bool databaseIsEmpty = (tables.Count == 0);
            string sql = BuildTableListSql(tables, databaseIsEmpty);
            return sql;
        }

        public void ExecuteCreateScript()
        {
            // Execution leaves out banner comments; GenerateCreateScript sets the flag instead, so
            // its text carries them.
            this.IsVerbose = false;
            this.BuildCreateScript().Execute(DbConnection, CommandTimeout);
        }

        public string GenerateCreateScript()
        {
            this.IsVerbose = true;
            return this.BuildCreateScript().GetText();
        }

        private ScriptWriter BuildCreateScript()
        {
            // Naming must come after collection, because SetSink runs once per collected command
            // and a command added later would keep no built name.
            List<ProviderObjectBase> scriptOps = this.CollectCreateCommands();
            this.BuildSchemaObjectsNames(scriptOps);
            // Providers may rename objects here after the names are built; the base version
            // changes nothing, and the drop path has no such step.
            this.ResolveSchemaNamingConflicts(scriptOps);
            return this.CreateScriptWriterFactory().CreateScript(scriptOps);
        }

        protected virtual void ResolveSchemaNamingConflicts(List<ProviderObjectBase> scriptOps)
        {
        }

        private List<ProviderObjectBase> CollectCreateCommands()
        {
            // Each call collects its own commands.
            this.Commands.Clear();
            // Hook for derived classes, called after the list is cleared and before any command is
            // added.
            this.OnBeforeCollect();
            List<IEntityType> tablesSorted = GetEntityTypes2();
            // Only the Schema and Database behaviours add create commands; with ModelObjectsOnly
            // or AllSchemaObjects the list holds just what the two hooks add.
            if ((ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.Schema)
                || (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.Database))
            {
                if (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.Database)
                {
                    // The base CreateDatabase throws NotSupportedException, so Database behaviour
                    // needs a provider override.
                    CreateDatabase();
                }
                string[] cSchemas = GetExtraDatabaseNames();
                // Schemas are created only when the model has entity types or the provider names
                // extra databases.
                if ((tablesSorted.Count > 0) || (cSchemas.Length > 0))
                {
                    CheckCreateOperationsSupported();
                    // Example: tables in schemas A, A and B give [A, B]; extra names [B, C] add
                    // only C, giving [A, B, C]; ignored names and the default schema are then
                    // removed.
                    List<string> schemaCollection = this.BuildSchemasCollection(tablesSorted);
                    CorrectSchemaCollection(schemaCollection, tablesSorted, "CreateDatabase");
                    foreach (string s in cSchemas)
                    {
                        if (!schemaCollection.Contains(s))
                        {
                            schemaCollection.Add(s);
                        }
                    }
                    ExcludeBuiltInSchemaNames(schemaCollection);
                    // BuildSchemasCollection adds the default schema when it finds no other, and
                    // it is taken out here so no create command is issued for it.
                    if (schemaCollection.Contains(ObjectFilter.DefaultSchema))
                    {
                        schemaCollection.Remove(ObjectFilter.DefaultSchema);
                    }
                    CreateSchemas(schemaCollection);
                }
            }

            this.OnAfterCollect();
            return this.Commands;
        }

        protected List<string> ReadSchemaColumn(string collectionName, string columnName)
        {
            var lst = new List<string>();
            // With no connection the result is an empty list.
            if (DbConnection != null)
            {
                // The connection is opened only if it was closed, and it is closed again in
                // finally, so a caller's open connection stays open.
                bool wasClosed = DbConnection.State == ConnectionState.Closed;
                if (wasClosed)
                {
                    DbConnection.Open();
                }
                try
                {

                    DataTable schema = DbConnection.GetSchema(collectionName);

                    foreach (DataRow row in schema.Rows)
                    {
                        // Each value is cast to string, so a DBNull in the column throws
                        // InvalidCastException.
                        string schemaName = (string)row[columnName];
                        lst.Add(schemaName);

                    }


                }
                finally
                {
                    if (wasClosed)
                    {
                        DbConnection.Close();
                    }
                }


            }

            return lst;

        }

        protected virtual void OnSchemaLoaded(DbConnection connection, List<string> sqlList)
        {
        }

        protected virtual void OnBeforeCollect()
        {
        }

        protected virtual void OnAfterCollect()
        {
        }

        protected virtual string[] GetExtraDatabaseNames()
        {
            return new string[0];
        }

        protected virtual void CreateDatabase()
        {
            throw new NotSupportedException("Create database is not supported.");
        }

        private void CreateSchemas(List<string> schemaCollection)
        {
            // An empty list adds nothing, not even the banner comment.
            if (schemaCollection.Count == 0)
            {
                return;
            }

            if (IsVerbose)
                AddComment(TableDropComment());
            foreach (string schemaName in schemaCollection)
            {
                AddDropCommand(schemaName);
            }
        }

        protected virtual void AddDropCommand(string schemaName)
        {
            RequiredTextAction createOp = CommandFactory.CreateSchemaCommand();

            // Each schema name is quoted by the provider before it is stored on the command.
            createOp.Name = QuoteIdentifier(schemaName);
            Commands.Add(createOp);
        }

        internal virtual void ExecuteDrop()
        {
            IsVerbose = false;
            this.BuildDropScript().Execute(DbConnection, CommandTimeout);
        }

        internal virtual string GenerateDropScript()
        {
            this.IsVerbose = true;
            return this.BuildDropScript().GetText();
        }

        private ScriptWriter BuildDropScript()
        {
            List<ProviderObjectBase> scriptOps = this.CollectDropCommands();
            this.BuildSchemaObjectsNames(scriptOps);
            return this.CreateScriptWriterFactory().CreateScript(scriptOps);
        }

        private List<ProviderObjectBase> CollectDropCommands()
        {
            // Each call collects its own commands.
            this.Commands.Clear();
            this.OnBeforeCollect();
            List<IEntityType> tables = GetEntityTypes2();
            bool databaseIsEmpty = (tables.Count == 0);
            // ModelObjectsOnly drops what the model knows, in this order: foreign keys first, so
            // no table is dropped while another table's key still points at it; then every entity
            // table; then the model's sequences; then the custom script.
            if (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.ModelObjectsOnly)
            {
                // Foreign keys are dropped only when the ignore options are enabled, the provider
                // settings can drop them and the model has at least one; DropForeignKeys checks
                // one further setting.
                if (ProviderRegistry.GetDatabaseCreatorOptions().IgnoreOptions.IsEnabled && Settings.CanDropForeignKeys && GetForeignKeys().Count > 0)
                {
                    DropForeignKeys();
                }
                if (!databaseIsEmpty)
                {
                    if (IsVerbose)
                        AddComment("Deleting all tables");
                    DeleteTables(tables);
                }
                GenerateSequenceToDdl();
                AddTrailingCommands();
            }
            else if (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.Database)
            {
                // The base DropDatabase throws NotSupportedException unless a provider overrides
                // it.
                DropDatabase();
            }
            else
            {
                // For Schema and AllSchemaObjects the list holds the model's schemas, or only the
                // default schema when none are named or schema names are ignored.
                List<string> schemaCollection = BuildSchemasCollection(tables);
                if (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.Schema)
                {
                    // With no entity types, Schema behaviour adds no commands at all.
                    if (!databaseIsEmpty)
                    {
                        CheckCreateOperationsSupported();
                        CorrectSchemaCollection(schemaCollection, tables, "DeleteDatabase");
                        if (schemaCollection.Contains(ObjectFilter.DefaultSchema))
                        {
                            schemaCollection.Remove(ObjectFilter.DefaultSchema);
                        }
                        DropSchemas(schemaCollection);
                        AddTrailingCommands();
                    }
                }
                else if (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.AllSchemaObjects)
                {
                    // AllSchemaObjects drops through the provider's DropTables even for an empty
                    // model, but adds the custom script only when there are tables.
                    DropAllObjects(schemaCollection);
                    if (!databaseIsEmpty)
                    {
                        AddTrailingCommands();
                    }
                }
                else
                {
                    // Any behaviour value not handled above ends the collection with
                    // InvalidOperationException.
                    throw GetUnexpectedDeleteDatabaseBehaviourValueException(ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour);
                }
            }
            this.OnAfterCollect();
            return this.Commands;
        }

        protected virtual void DropDatabase()
        {
            throw new System.NotSupportedException("Drop database is not supported.");
        }

        private static void CheckCreateOperationsSupported()
        {
            // Throws only for ignored schema names combined with Schema behaviour; every other
            // setting passes.
            if ((ProviderRegistry.GetProviderOptions().IgnoreSchemaName) && (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour == DeleteDatabaseBehaviour.Schema))
            {
                throw new System.NotSupportedException("IgnoreSchemaName and DeleteDatabaseBehaviour.Schema cannot be used simultaneously.");
            }
        }

        protected virtual void DeleteTables(List<IEntityType> tables)
        {
            foreach (IEntityType table in tables)
            {
                AddTableDrop(table);
            }
        }

        protected virtual void AddTableDrop(IEntityType table)
        {
            ThreeLabelBoolAction dropOp = CommandFactory.CreateTableDrop();

            // WriteTableName also stores the quoted schema, the raw schema and the table name on
            // the command for later name building.
            dropOp.Name = WriteTableName(table, dropOp);
            Commands.Add(dropOp);
        }

        private void AddTrailingCommands()
        {
            AddCustomScript();
        }

        protected virtual void DropAllObjects(List<string> schemaSet)
        {
            if (IsVerbose)
                AddComment(AllObjectsDropComment());
            DropTables(schemaSet);
        }

        protected virtual void DropSchemas(List<string> schemaSet)
        {
            if (IsVerbose)
                AddComment(SchemaDropComment());
            DropSchemaNames(schemaSet);
        }

        protected virtual void DropSchemaNames(List<string> schemaSet)
        {
            foreach (string schemaName in schemaSet)
            {
                AddSchemaDrop(schemaName);
            }
        }

        private void AddSchemaDrop(string schemaName)
        {
            DropSchemaCommand dropOp = CommandFactory.CreateSchemaDrop();

            dropOp.Name = QuoteIdentifier(schemaName);
            Commands.Add(dropOp);
        }

        protected virtual void DropForeignKeys()
        {
            // A provider setting can turn foreign key drops off even after the caller's checks
            // passed.
            if (!Settings.DropForeignKeysEnabled)
            {
                return;
            }

            if (IsVerbose)
                AddComment("Deleting all foreign keys");
            foreach (IForeignKey FK in GetForeignKeys())
            {
                AddForeignKeyDrop(FK);
            }
        }

        protected virtual void AddForeignKeyDrop(IForeignKey constraint)
        {
            IForeignKey foreignKey = constraint;
            var table = constraint.DeclaringEntityType;
            // Unquoted returns its input unchanged, so these are the model's schema and table
            // names as written.
            var schemaName = Unquoted(GetSchemaName(table));
            var name = Unquoted(GetTableName(table));

            ItemListAction dropOp = CommandFactory.CreateForeignKeyDrop();

            // The constraint name is prefixed and shortened by GetForeignKeyName before quoting,
            // while the table name is schema-qualified by GetFullName.
            dropOp.Name = QuoteIdentifier(GetForeignKeyName(foreignKey));
            dropOp.TableName = GetFullName(schemaName, name);

            this.Commands.Add(dropOp);
        }

        protected virtual void OnDropping()
        {
        }

        protected virtual void OnDropped()
        {
        }

        private void CorrectSchemaCollection(List<string> schemaSet, List<IEntityType> tablesSorted, string method)
        {
            // Accepts only Database and Schema behaviour and throws InvalidOperationException for
            // any other.
            if ((ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour != DeleteDatabaseBehaviour.Database)
                && (ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour != DeleteDatabaseBehaviour.Schema))
            {
                throw GetUnexpectedDeleteDatabaseBehaviourValueException(ProviderRegistry.GetDatabaseCreatorOptions().DeleteOptions.DeleteBehaviour);
            }
            // When DB2 default naming is on, the model has a single table that is the legacy or
            // default table, and exactly one schema was found, the schema list is emptied so no
            // schema is created or dropped for it.
            if (Db2ServerInfo.IsDefaultNaming() && tablesSorted.Count == 1)
            {
                IEntityType entityType = tablesSorted[0];
                bool isSpecial = IsSpecialTable(entityType);
                if (schemaSet.Count == 1 & isSpecial)
                    schemaSet.Clear();
            }
        }

        protected bool IsSpecialTable(IEntityType entityType)
        {
            if (!Db2ServerInfo.IsDefaultNaming())
                return false;
            string tableName = GetTableName(entityType);
            // A table is special if it has the legacy name, or the default name when default table
            // names are enabled.
            return ((tableName == Db2ServerInfo.LegacyTableName) || (ProviderRegistry.GetProviderOptions().UseDefaultTableName && (tableName == Db2ServerInfo.DefaultTableName)));
        }

        private void ExcludeBuiltInSchemaNames(List<string> schemaSet)
        {
            // An empty schema list skips the lookup; otherwise each name from GetIgnoredTableNames
            // is removed where present.
            if (schemaSet.Count > 0)
            {
                List<string> buildSchemas = GetIgnoredTableNames();

                foreach (string schemaName in buildSchemas)
                {
                    if (schemaSet.Contains(schemaName))
                        schemaSet.Remove(schemaName);
                }
            }
        }

        protected List<IEntityType> GetEntityTypes2()
        {
            return EntityModel.GetEntityTypes().ToList();
        }

        protected string GetSchemaName(IEntityType table)
        {
            return table.Relational().Schema;
        }

        protected string GetTableName(IEntityType table)
        {
            return table.Relational().TableName;
        }

        protected List<IForeignKey> GetForeignKeys()
        {
            // Collects the foreign keys of every entity type, each listed under the entity type
            // that declares it.
            return EntityModel.GetEntityTypes().SelectMany(e => e.GetForeignKeys()).ToList();
        }

        protected IModel EntityModel
        {
            get { return Dependencies.Model; }
        }

        private void AddComment(string commentText)
        {
            // Banner layout: an empty line, a dashed rule, the text after a SQL line comment
            // marker, then another rule; every caller adds it only when IsVerbose is set.
            StringBuilder message = new StringBuilder(250);
            message.AppendLine();
            message.AppendLine("-- ------------------------------------------------------------------------------");
            message.Append("-- ");
            message.AppendLine(commentText);
            message.AppendLine("-- ------------------------------------------------------------------------------");

            CommentCommand createOp = new CommentCommand();
            createOp.CommentText = message.ToString();
            Commands.Add(createOp);
        }


        private static Exception GetUnexpectedDeleteDatabaseBehaviourValueException(DeleteDatabaseBehaviour deleteDatabaseBehaviour)
        {
            return new InvalidOperationException(string.Format("Unexpected DeleteDatabaseBehaviour value {0}.", deleteDatabaseBehaviour));
        }

        protected DbDataReader ExecuteReader(string commandText)
        {
            var behavior = CommandBehavior.Default;

            // If the connection was not open, it is opened here and the reader gets
            // CloseConnection, so disposing the reader closes it again; the caller must dispose
            // the reader.
            if (DbConnection.State != ConnectionState.Open)
            {
                DbConnection.Open();
                behavior = CommandBehavior.CloseConnection;
            }

            try
            {
                DbCommand command = DbConnection.CreateCommand();

                if (CommandTimeout != null)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                command.CommandText = commandText;

                return command.ExecuteReader(behavior);
            }
            catch
            {
                // If building or running the command fails, a connection opened here is closed
                // before the exception is rethrown.
                if (behavior == CommandBehavior.CloseConnection)
                {
                    DbConnection.Close();
                }

                throw;
            }
        }

        protected object ExecuteScalar2(string sql)
        {
            return RawCommandBuilder.Build(sql).ExecuteScalar(Dependencies.Connection, null);
        }

        internal static string TruncateName(string prefix, string name, int maxLength)
        {
            // A limit of zero or less means no limit, so such a name is always returned unchanged.
            if (maxLength <= 0)
                maxLength = int.MaxValue;
            
            if (name.Length <= maxLength)
                return name;

            // The hash is taken from the characters alone, so every process and runtime gives the
            // same name for the same input.
            int hash = GetNameHash(name);

            // Example: GetNameHash("AB") is 65*31+66 = 2081, so TruncateName("IX_", "AB", 1)
            // returns "IX_2081".
            if (hash >= 0)
                return prefix + hash.ToString(CultureInfo.InvariantCulture);
            else
                // Prefix with N for negative to avoid hyphen, which would need escaping
                return prefix + "N" + Math.Abs(hash).ToString(CultureInfo.InvariantCulture);
        }

        protected string Unquoted(string name)
        {
            return name;
        }

        protected string GetFullName(string schemaName, string name)
        {
            string outSchemaName;
            var createdName = GetFullNameWithSchema(schemaName, name, out outSchemaName);
            return createdName;
        }

        protected string GetFullNameWithSchema(string schemaName, string name, out string outSchemaName)
        {
            // The schema is left out when it is empty, when the settings exclude schema names or
            // when the SQL generators leave it out; outSchemaName then comes back null.
            if (!string.IsNullOrEmpty(EntitySqlGenerationHelper.WrittenSchema(schemaName)) && Settings.IncludeSchemaName)
                outSchemaName = QuoteIdentifier(schemaName);
            else
                outSchemaName = null;

            // Example: schema S and name T give QuoteIdentifier(S) + "." + QuoteIdentifier(T);
            // when the schema is left out, only the quoted name is returned.
            return this.JoinNameParts(outSchemaName, QuoteIdentifier(name));
        }

        protected string JoinNameParts(string schemaName, string name)
        {
            // An empty name yields an empty string whatever the schema.
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            if (string.IsNullOrEmpty(schemaName))
                return name;

            return schemaName + "." + name;
        }

        protected string GetFullTableName(IEntityType entityType)
        {
            string quotedSchema;
            string tableSchema;
            string tableName;
            return ResolveTableName(entityType, out quotedSchema, out tableSchema, out tableName);
        }

        protected string ResolveTableName(IEntityType entityType, out string quotedSchema,
            out string tableSchema)
        {
            string tableName;
            return ResolveTableName(entityType, out quotedSchema, out tableSchema, out tableName);
        }

        protected string WriteTableName(IEntityType entityType, IDescribedAction tableInfo)
        {
            string quotedSchema;
            string tableSchema;
            string tableName;
            var name = ResolveTableName(entityType, out quotedSchema, out tableSchema, out tableName);
            tableInfo.SetQuotedSchema(quotedSchema);
            tableInfo.SetSchema(tableSchema);
            tableInfo.SetObjectName(tableName);
            return name;
        }

        private string ResolveTableName(IEntityType entityType, out string quotedSchema,
            out string tableSchema, out string tableName)
        {
            tableSchema = Unquoted(GetSchemaName(entityType));
            // The table name goes through NormalizeTableName, so a legacy DB2 table name can be
            // replaced by the default one before quoting.
            tableName = NormalizeTableName(GetTableName(entityType));
            return GetFullNameWithSchema(tableSchema, tableName, out quotedSchema);
        }

        protected virtual string NormalizeTableName(string tableName)
        {
            // The name is swapped only when default table names are enabled, default naming is on
            // and the name equals the legacy name.
            if (ProviderRegistry.GetProviderOptions().UseDefaultTableName && Db2ServerInfo.IsDefaultNaming() && tableName == Db2ServerInfo.LegacyTableName)
            {
                return Db2ServerInfo.DefaultTableName;
            }

            return Unquoted(tableName);
        }

        protected void CheckTableName(IEntityType table)
        {
            // The result is discarded; the call records the table name in the counter dictionary,
            // so a later unique name request for the same text gets a numbered suffix.
            GetUniqueName(GetTableName(table), Settings.MaxIdentifierLength);
        }

        protected string ApplyPrefix(string tableName)
        {
            string primaryKeyIndentifier = NamingConstants.PrimaryKeyPrefix + tableName;
            // With no limit the prefixed name is returned as is and bypasses the counter, so
            // repeats are not numbered.
            if (Settings.MaxConstraintNameLength <= 0)
                return primaryKeyIndentifier;
            return GetLimitedName(NamingConstants.PrimaryKeyPrefix, primaryKeyIndentifier, Settings.MaxConstraintNameLength);
        }

        protected string ApplySuffix(string tableName)
        {
            string indentifier = NamingConstants.IndexPrefix + tableName;
            // Same rule as ApplyPrefix, using the index prefix and the index name limit.
            if (Settings.MaxIndexNameLength <= 0)
                return indentifier;
            return GetLimitedName(NamingConstants.IndexPrefix, indentifier, Settings.MaxIndexNameLength);
        }

        protected virtual string GetForeignKeyName(IForeignKey constraint)
        {
            string identifierName = GetConstraintName(constraint);
            string identifierPrefix = string.Empty;
            string UIdentifierName = identifierName.ToUpper();
            // The prefix is added only when the upper-cased name neither starts with the foreign
            // key prefix nor ends with the foreign key suffix, so names already marked either way
            // keep their text.
            if (UIdentifierName.StartsWith(NamingConstants.ForeignKeyPrefix) == false &&
                UIdentifierName.EndsWith(NamingConstants.ForeignKeySuffix) == false)
            {
                identifierPrefix = NamingConstants.ForeignKeyPrefix;
            }

            string identifier = identifierPrefix + identifierName;
            // With a positive limit, GetLimitedName may hash or count the name; with no limit it
            // still passes through the counter, so duplicates get numbered but are never cut.
            if (Settings.MaxConstraintNameLength > 0)
            {
                return (GetLimitedName(NamingConstants.ForeignKeyPrefix, identifier, Settings.MaxConstraintNameLength));
            }
            else
            {
                return (GetUniqueName(identifier, Settings.MaxConstraintNameLength));
            }
        }

        protected virtual string GetConstraintName(IForeignKey constraint)
        {
            return constraint.Relational().Name;
        }

        protected string GetLimitedName(string pPrefix, string pIdentifier, int pMaxLength)
        {
            // The UseHashedNames converter setting picks a stable hash name; otherwise the
            // per-instance counter decides.
            if (ProviderRegistry.GetValueConverters().UseHashedNames)
            {
                return TruncateName(pPrefix, pIdentifier, pMaxLength);
            }
            return GetUniqueName(pIdentifier, pMaxLength);
        }

        private string GetUniqueName(string pIdentifier, int pMaxLength)
        {
            return TruncateUnique(pIdentifier, pMaxLength, nameToCounter);
        }

        /// <summary>
        /// Creates a unique name for a given longName using a counter
        /// starting a 1 that is incremented for every call using the same
        /// longName and a given maximum length.
        /// </summary>
        internal static string TruncateUnique(string longName, int maxLength, Dictionary<string, int> nameToCounter)
        {
            // Example with maxLength 10 and PK_ORDERS_ITEMS: the text is cut to PK_ORDERS_. The
            // first call stores it with 0 and returns it; the second sets the count to 1 and
            // returns PK_ORDERS1; the eleventh, with count 10, returns PK_ORDER10.
            if (maxLength <= 0)
                maxLength = int.MaxValue;

            if (longName.Length > maxLength)
                longName = longName.Substring(0, maxLength);

            if (!nameToCounter.Keys.Contains(longName))
            {
                nameToCounter.Add(longName, 0);
                return longName;
            }

            int newCounter = nameToCounter[longName] = nameToCounter[longName] + 1;
            // The loop finds the digit count i of the counter and cuts i characters so the name
            // plus the number fits maxLength; a shorter name keeps its full text, and from a count
            // of 1000000 on, the cut name comes back with no number.
            for (int i = 1; i < 7; i++)
            {
                if (newCounter < Math.Pow(10, i))
                {
                    int tbLen = maxLength - i;

                    if (longName.Length < tbLen)
                        tbLen = longName.Length;

                    return longName.Substring(0, tbLen) + newCounter.ToString();
                }
            }

            return longName;
        }

        internal List<string> b(List<IEntityType> entitySetCollection)
        {
            return this.BuildSchemasCollection(entitySetCollection);
        }

        protected List<string> BuildSchemasCollection(List<IEntityType> entitySetCollection)
        {
            if (entitySetCollection == null)
            {
                throw new ArgumentNullException("entitySetCollection");
            }

            List<string> schemasCollection;

            // When schema names are ignored, no schemas are read from the model.
            if (ProviderRegistry.GetProviderOptions().IgnoreSchemaName)
            {
                schemasCollection = new List<string>();
            }
            else
            {
                // One schema per entity type, with null or empty ones dropped and duplicates
                // merged.
                schemasCollection = entitySetCollection
                    .Select(SelectSchema)
                    .Where(x => !string.IsNullOrEmpty(x))
                    .Distinct()
                    .ToList();
            }

            if (schemasCollection.Count == 0)
            {
                // An empty result always comes back as a single default schema entry, so callers
                // remove ObjectFilter.DefaultSchema when they must not act on it.
                schemasCollection.Add(ObjectFilter.DefaultSchema);
            }

            return schemasCollection;
        }

        private void BuildSchemaObjectsNames(List<ProviderObjectBase> opList)
        {
            // Without a command sink the commands are passed on with no names built.
            if (CommandSink == null)
            {
                return;
            }

            foreach (ProviderObjectBase op in opList)
            {
                op.SetSink(this.CommandSink);
            }
        }

        private static int GetNameHash(string name)
        {
            int hash = 0;
            // Each character's code is added after multiplying the running value by 31; overflow
            // wraps silently in the unchecked context.
            foreach (char c in name)
                hash = unchecked(hash * 31 + c);
            return hash;
        }

        protected EntityTypeMapper2 TypeMapper { get; private set; }

        protected EntityMetadataReader Settings { get; private set; }

        protected EntitySqlGenerator SqlFactory { get; private set; }

        protected EntityProviderInfo CommandFactory { get; private set; }

        protected EntityScriptBuilder CommandSink { get; private set; }

        protected bool IsVerbose { get; set; }

        protected int? CommandTimeout { get; private set; }

        protected ProviderVersionBase TypeMappings
        {
            get { return TypeMapper.Storage; }
        }

        protected DbConnection DbConnection
        {
            // The connection's DbConnection must be a ConnectionWrapper; schema reads and readers
            // run on its inner connection.
            get { return ((ConnectionWrapper)Dependencies.Connection.DbConnection).InnerConnection; }
        }

        private string SelectSchema(IEntityType table)
        {
            return GetSchemaName(table);
        }
    }
}
