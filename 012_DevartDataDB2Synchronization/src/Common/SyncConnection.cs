/*
 * Shared sync connection: wraps the provider connection, names the sync objects (prefix, schema,
 * quoting, length limit), collects the statements of a provisioning run so they can be scripted
 * or applied, reads table descriptions and the stored scope configuration. The dialect members
 * (quoting, catalog lookups, type text, templates) are supplied by the derived connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using Microsoft.Synchronization.Data;
using Devart.Data.Synchronization.Extensions;

namespace Devart.Data.Synchronization
{
    internal abstract partial class SyncConnection
    {
        private readonly DbConnection dbConnection;
        private readonly List<SyncStatement> statements = new List<SyncStatement>();
        private IDictionary<string, object> tableValues;
        private int connectionDepth;
        private bool openedHere;
        private string objectPrefix = string.Empty;

        protected SyncConnection(DbConnection dbConnection)
        {
            this.dbConnection = dbConnection;
            CommandTimeout = 30;
        }

        public DbConnection DbConnection
        {
            get { return dbConnection; }
        }

        public int CommandTimeout { get; set; }

        /// <summary>
        /// Prefix put before the names of all sync objects; null counts as empty.
        /// </summary>
        public string ObjectPrefix
        {
            get { return objectPrefix; }
            set { objectPrefix = value ?? string.Empty; }
        }

        /// <summary>
        /// Schema of all sync objects; when empty, store objects go to the default schema and table
        /// objects to the schema of their table.
        /// </summary>
        public string ObjectSchema { get; set; }

        #region Dialect

        public abstract string Quote { get; }

        protected abstract int MaxNameLength { get; }

        public abstract DbParameter CreateParameter();

        public abstract string EscapeGuid(Guid guid);

        public abstract bool SequenceExists(string name);

        public abstract bool TriggerExists(string name);

        public abstract bool TableExists(string name);

        public abstract bool ProcedureExists(string name);

        protected abstract List<string> GetPrimaryKeys(string tableName);

        protected abstract DataTable GetSchemaColumns(string name);

        /// <summary>
        /// Column of the GetSchemaColumns result that holds the column name.
        /// </summary>
        protected abstract string KeyColumnName { get; }

        protected abstract void DeriveParameters(IDbCommand command);

        /// <summary>
        /// SQL expression giving a new local timestamp.
        /// </summary>
        protected abstract string LocalCreatePeerTimestamp { get; }

        protected abstract string GetColumnName(DataRow columnDesc);

        protected abstract void GetDataType(DataRow columnDesc, out string type, out int length, out int precision, out int scale, out bool nullable);

        protected abstract string GetColumnTypeDefinition(DbSyncColumnDescription column);

        protected abstract string GetColumnTypeParameterDefinition(DbSyncColumnDescription column);

        protected abstract string GetFilterParameterDefinition(DbParameter filterParameter);

        protected abstract string GenerateTemplate(string tempalteName, string objectName, object parameters);

        protected abstract string GetColumnName(DbSyncColumnDescription column);

        public abstract string PopulateTrackingTableNewFilterColumns(string tableName, string trackingTableName, IEnumerable<DbSyncColumnDescription> primaryKey, IEnumerable<DbSyncColumnDescription> filterColumns);

        #endregion

        #region Connection

        /// <summary>
        /// Opens the connection on the outermost call if it is closed; EndConnection closes it again
        /// only if it was opened here.
        /// </summary>
        public void BeginConnection()
        {
            if (connectionDepth++ == 0 && dbConnection.State != ConnectionState.Open)
            {
                dbConnection.Open();
                openedHere = true;
            }
        }

        public void EndConnection()
        {
            if (--connectionDepth == 0 && openedHere)
            {
                openedHere = false;
                dbConnection.Close();
            }
        }

        #endregion

        #region Naming

        /// <summary>
        /// Splits "schema.name" at the last dot outside quotes; quotes are kept, a name with no dot
        /// gives a null schema.
        /// </summary>
        public void ParseObjectName(string name, out string objectSchema, out string objectName)
        {
            bool quoted = false;
            int dot = -1;
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '"')
                    quoted = !quoted;
                else if (name[i] == '.' && !quoted)
                    dot = i;
            }
            objectSchema = dot < 0 ? null : name.Substring(0, dot);
            objectName = dot < 0 ? name : name.Substring(dot + 1);
        }

        internal string QuoteName(string name)
        {
            return Quote + name.Replace(Quote, Quote + Quote) + Quote;
        }

        internal string Unquote(string name)
        {
            if (name.Length > 1 && name.StartsWith(Quote) && name.EndsWith(Quote))
                return name.Substring(1, name.Length - 2).Replace(Quote + Quote, Quote);
            return name;
        }

        /// <summary>
        /// Full quoted name of a store object (scope info, scope config, sequence).
        /// </summary>
        public string GetFullName(SyncObjectType type)
        {
            string name;
            switch (type)
            {
                case SyncObjectType.ScopeInfo: name = "scope_info"; break;
                case SyncObjectType.ScopeConfig: name = "scope_config"; break;
                case SyncObjectType.Sequence: name = "sync_timestamp"; break;
                default: throw new ArgumentException("Not a store object: " + type, "type");
            }
            return MakeName(ObjectSchema, ObjectPrefix + name);
        }

        /// <summary>
        /// Full quoted name of an object made for one table: the table name with a suffix of the kind.
        /// </summary>
        public string GetFullName(SyncObjectType type, string tableName)
        {
            string suffix;
            switch (type)
            {
                case SyncObjectType.TrackingTable: suffix = "_tracking"; break;
                case SyncObjectType.SelectChangesProcedure: suffix = "_selectchanges"; break;
                case SyncObjectType.SelectRowProcedure: suffix = "_selectrow"; break;
                case SyncObjectType.InsertProcedure: suffix = "_insert"; break;
                case SyncObjectType.UpdateProcedure: suffix = "_update"; break;
                case SyncObjectType.DeleteProcedure: suffix = "_delete"; break;
                case SyncObjectType.InsertMetadataProcedure: suffix = "_insertmetadata"; break;
                case SyncObjectType.UpdateMetadataProcedure: suffix = "_updatemetadata"; break;
                case SyncObjectType.DeleteMetadataProcedure: suffix = "_deletemetadata"; break;
                case SyncObjectType.SelectMetadataProcedure: suffix = "_selectmetadata"; break;
                default: throw new ArgumentException("Not a table object: " + type, "type");
            }
            return GetTableObjectName(tableName, suffix);
        }

        /// <summary>
        /// Trigger name for an event ("insert", "update" or "delete").
        /// </summary>
        internal string GetTriggerName(string tableName, string triggerEvent)
        {
            return GetTableObjectName(tableName, "_" + triggerEvent + "_trigger");
        }

        /// <summary>
        /// Full quoted name of a user table as written by the caller, e.g. sync.orders or "S"."T".
        /// </summary>
        internal string GetQuotedTableName(string tableName)
        {
            string schema, name;
            ParseObjectName(tableName, out schema, out name);
            return MakeName(schema == null ? null : Unquote(schema), Unquote(name));
        }

        private string GetTableObjectName(string tableName, string suffix)
        {
            string schema, name;
            ParseObjectName(tableName, out schema, out name);
            if (!string.IsNullOrEmpty(ObjectSchema) || schema == null)
                schema = ObjectSchema;
            else
                schema = Unquote(schema);
            return MakeName(schema, ObjectPrefix + Unquote(name) + suffix);
        }

        /// <summary>
        /// Names longer than MaxNameLength are cut and end with a hash of the whole name, so they
        /// stay distinct.
        /// </summary>
        private string MakeName(string schema, string name)
        {
            if (name.Length > MaxNameLength)
            {
                uint hash = 2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                name = name.Substring(0, MaxNameLength - 9) + "_" + hash.ToString("x8", CultureInfo.InvariantCulture);
            }
            if (string.IsNullOrEmpty(schema))
                return QuoteName(name);
            return QuoteName(schema) + "." + QuoteName(name);
        }

        #endregion

        #region Objects

        internal bool ObjectExists(SyncObjectType type, string name)
        {
            switch (type)
            {
                case SyncObjectType.ScopeInfo:
                case SyncObjectType.ScopeConfig:
                case SyncObjectType.TrackingTable:
                    return TableExists(name);
                case SyncObjectType.Sequence:
                    return SequenceExists(name);
                case SyncObjectType.Trigger:
                    return TriggerExists(name);
                default:
                    return ProcedureExists(name);
            }
        }

        /// <summary>
        /// Scope info and scope config tables, made only when missing.
        /// </summary>
        public virtual void CreateStoreObjects()
        {
            CreateObject(SyncObjectType.ScopeInfo);
            CreateObject(SyncObjectType.ScopeConfig);
        }

        public virtual void DropStoreObjects()
        {
            DropObject(SyncObjectType.ScopeConfig);
            DropObject(SyncObjectType.ScopeInfo);
        }

        /// <summary>
        /// Adds the creation of a store object unless it exists.
        /// </summary>
        public void CreateObject(SyncObjectType type)
        {
            string name = GetFullName(type);
            if (!ObjectExists(type, name))
                CreateObject(type, name, null);
        }

        /// <summary>
        /// Adds the statement made from the template of the object type; values of the table being
        /// provisioned fill the placeholders that the parameters leave.
        /// </summary>
        public virtual void CreateObject(SyncObjectType type, string name, object parameters)
        {
            string text = GenerateTemplate(type.ToString(), name, parameters);
            if (tableValues != null)
                text = text.Inject(tableValues);
            AddStatement(text, null);
        }

        /// <summary>
        /// Adds the drop of a store object if it exists.
        /// </summary>
        public void DropObject(SyncObjectType type)
        {
            DropObject(type, GetFullName(type));
        }

        public void DropObject(SyncObjectType type, string name)
        {
            if (!ObjectExists(type, name))
                return;
            string template;
            switch (type)
            {
                case SyncObjectType.ScopeInfo:
                case SyncObjectType.ScopeConfig:
                case SyncObjectType.TrackingTable:
                    template = "DropTable";
                    break;
                case SyncObjectType.Sequence:
                    template = "DropSequence";
                    break;
                case SyncObjectType.Trigger:
                    template = "DropTrigger";
                    break;
                default:
                    template = "DropProcedure";
                    break;
            }
            AddStatement(GenerateTemplate(template, name, null), null);
        }

        /// <summary>
        /// Adds the drop of a trigger of the table if the trigger exists.
        /// </summary>
        public void DropTrigger(string tableName, string triggerName)
        {
            if (TriggerExists(triggerName))
                AddStatement(GenerateTemplate("DropTrigger", triggerName, new { TableName = GetQuotedTableName(tableName) }), null);
        }

        /// <summary>
        /// Sets the values of the table whose objects are made next; null ends the table.
        /// </summary>
        internal void SetTableValues(IDictionary<string, object> values)
        {
            tableValues = values;
        }

        /// <summary>
        /// Adds a statement from a template that makes no object (for example filling the tracking
        /// table); the values go to its "?" markers in order.
        /// </summary>
        internal void AddTemplate(string templateName, string name, params object[] values)
        {
            string text = GenerateTemplate(templateName, name, null);
            if (tableValues != null)
                text = text.Inject(tableValues);
            AddStatement(text, values);
        }

        #endregion

        #region Statements

        internal class SyncStatement
        {
            public string Text;
            public object[] Values;
        }

        internal List<SyncStatement> Statements
        {
            get { return statements; }
        }

        internal void AddStatement(string text, object[] values)
        {
            statements.Add(new SyncStatement { Text = text, Values = values });
        }

        internal void ClearStatements()
        {
            statements.Clear();
        }

        /// <summary>
        /// The collected statements as a script: values written as literals and every statement
        /// ended by the "@" terminator, since procedure and trigger bodies contain semicolons.
        /// </summary>
        internal string RenderScript()
        {
            StringBuilder script = new StringBuilder("--#SET TERMINATOR @");
            script.AppendLine();
            foreach (SyncStatement statement in statements)
            {
                string text = statement.Text;
                if (statement.Values != null)
                    foreach (object value in statement.Values)
                    {
                        int marker = text.IndexOf('?');
                        text = text.Substring(0, marker) + ToLiteral(value) + text.Substring(marker + 1);
                    }
                script.AppendLine();
                script.AppendLine(text);
                script.AppendLine("@");
            }
            return script.ToString();
        }

        private string ToLiteral(object value)
        {
            if (value == null)
                return "NULL";
            if (value is Guid)
                return EscapeGuid((Guid)value);
            if (value is string)
                return "'" + ((string)value).Replace("'", "''") + "'";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the collected statements in the given transaction, or in a new one that is committed
        /// at the end and rolled back on an error.
        /// </summary>
        internal void ApplyStatements(DbTransaction transaction)
        {
            BeginConnection();
            try
            {
                DbTransaction own = transaction == null ? dbConnection.BeginTransaction() : null;
                try
                {
                    foreach (SyncStatement statement in statements)
                        Execute(statement, transaction ?? own);
                    if (own != null)
                        own.Commit();
                }
                catch
                {
                    if (own != null)
                        own.Rollback();
                    throw;
                }
            }
            finally
            {
                EndConnection();
            }
        }

        /// <summary>
        /// Runs one statement; a Guid value is passed as its 16 bytes in ToByteArray order, the same
        /// bytes that EscapeGuid writes into a script.
        /// </summary>
        internal void Execute(SyncStatement statement, DbTransaction transaction)
        {
            DbCommand command = dbConnection.CreateCommand();
            command.CommandTimeout = CommandTimeout;
            command.Transaction = transaction;
            command.CommandText = statement.Text;
            if (statement.Values != null)
                for (int i = 0; i < statement.Values.Length; i++)
                {
                    object value = statement.Values[i];
                    DbParameter parameter = CreateParameter();
                    parameter.ParameterName = "p" + i.ToString(CultureInfo.InvariantCulture);
                    parameter.Value = value == null ? DBNull.Value : value is Guid ? ((Guid)value).ToByteArray() : value;
                    command.Parameters.Add(parameter);
                }
            command.ExecuteNonQuery();
        }

        #endregion

        #region Descriptions and configuration

        internal string LocalTimestamp
        {
            get { return LocalCreatePeerTimestamp; }
        }

        internal void DeriveCommandParameters(IDbCommand command)
        {
            DeriveParameters(command);
        }

        internal string ColumnName(DbSyncColumnDescription column)
        {
            return GetColumnName(column);
        }

        internal string ColumnTypeDefinition(DbSyncColumnDescription column)
        {
            return GetColumnTypeDefinition(column);
        }

        internal string ColumnTypeParameterDefinition(DbSyncColumnDescription column)
        {
            return GetColumnTypeParameterDefinition(column);
        }

        internal string FilterParameterDefinition(DbParameter filterParameter)
        {
            return GetFilterParameterDefinition(filterParameter);
        }

        /// <summary>
        /// Names of the columns that a table has in the database.
        /// </summary>
        internal List<string> GetColumnNames(string tableName)
        {
            List<string> names = new List<string>();
            foreach (DataRow row in GetSchemaColumns(tableName).Rows)
                names.Add(GetColumnName(row));
            return names;
        }

        /// <summary>
        /// Describes a table from the catalog; with columnNames, only the listed columns are taken.
        /// </summary>
        internal DbSyncTableDescription DescribeTable(string tableName, ICollection<string> columnNames)
        {
            BeginConnection();
            try
            {
                DataTable columns = GetSchemaColumns(tableName);
                if (columns.Rows.Count == 0)
                    throw new ArgumentException(string.Format("The table {0} is not found.", tableName), "tableName");
                List<string> keys = GetPrimaryKeys(tableName);

                DbSyncTableDescription table = new DbSyncTableDescription(tableName);
                foreach (DataRow row in columns.Rows)
                {
                    if (columnNames != null && !columnNames.Contains(row[KeyColumnName].ToString()))
                        continue;

                    string type;
                    int length, precision, scale;
                    bool nullable;
                    GetDataType(row, out type, out length, out precision, out scale, out nullable);
                    string name = GetColumnName(row);
                    DbSyncColumnDescription column = new DbSyncColumnDescription(name, type);
                    column.Size = length > 0 ? length.ToString(CultureInfo.InvariantCulture) : string.Empty;
                    column.Precision = precision;
                    column.Scale = scale;
                    column.IsNullable = nullable;
                    column.IsPrimaryKey = keys.Contains(name);
                    table.Columns.Add(column);
                }
                return table;
            }
            finally
            {
                EndConnection();
            }
        }

        /// <summary>
        /// True when the scope info table exists and has a row for the scope.
        /// </summary>
        internal bool ScopeExists(string scopeName)
        {
            BeginConnection();
            try
            {
                string scopeInfo = GetFullName(SyncObjectType.ScopeInfo);
                if (!TableExists(scopeInfo))
                    return false;
                DbCommand command = dbConnection.CreateCommand();
                command.CommandTimeout = CommandTimeout;
                command.CommandText = "SELECT 1 FROM " + scopeInfo + " WHERE sync_scope_name = ?";
                DbParameter parameter = CreateParameter();
                parameter.ParameterName = "sync_scope_name";
                parameter.Value = scopeName;
                command.Parameters.Add(parameter);
                return command.ExecuteScalar() != null;
            }
            finally
            {
                EndConnection();
            }
        }

        /// <summary>
        /// Reads the stored configurations of all scopes, or of the one named; none when the scope
        /// config table does not exist.
        /// </summary>
        internal List<SyncProviderScopeConfiguration> ReadScopeConfigurations(string scopeName)
        {
            List<SyncProviderScopeConfiguration> result = new List<SyncProviderScopeConfiguration>();
            BeginConnection();
            try
            {
                string scopeConfig = GetFullName(SyncObjectType.ScopeConfig);
                if (!TableExists(scopeConfig))
                    return result;
                DbCommand command = dbConnection.CreateCommand();
                command.CommandTimeout = CommandTimeout;
                command.CommandText = "SELECT sync_scope_name, config_data FROM " + scopeConfig;
                if (scopeName != null)
                {
                    command.CommandText += " WHERE sync_scope_name = ?";
                    DbParameter parameter = CreateParameter();
                    parameter.ParameterName = "sync_scope_name";
                    parameter.Value = scopeName;
                    command.Parameters.Add(parameter);
                }
                using (DbDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        result.Add(SyncProviderScopeConfiguration.FromXml(Convert.ToString(reader.GetValue(0)), Convert.ToString(reader.GetValue(1))));
                return result;
            }
            finally
            {
                EndConnection();
            }
        }

        #endregion
    }

    /// <summary>
    /// Compares column descriptions by their unquoted name.
    /// </summary>
    internal class TrakingTableColumnComparer : IEqualityComparer<DbSyncColumnDescription>
    {
        public bool Equals(DbSyncColumnDescription x, DbSyncColumnDescription y)
        {
            return string.Equals(x.UnquotedName, y.UnquotedName, StringComparison.Ordinal);
        }

        public int GetHashCode(DbSyncColumnDescription obj)
        {
            return obj.UnquotedName == null ? 0 : obj.UnquotedName.GetHashCode();
        }
    }
}
