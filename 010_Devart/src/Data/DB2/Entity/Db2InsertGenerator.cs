/*
 * Generates DB2 forms of DML statements on top of CommandResult, supplying identifier quoting,
 * clause separators, reserved words, parameter types and the returning clause. The returning
 * clause has two shapes. On Identity servers below major version 6 it appends a second SELECT that
 * finds the new row with IDENTITY_VAL_LOCAL(), and this works only for INSERT with exactly one
 * identity primary key. Otherwise it wraps the whole statement as SELECT columns FROM FINAL TABLE
 * ( or NEW TABLE ( ... ). WriteDefaultValues relies on this by reading the SQL only after the
 * clause is added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Common;
using Devart.Common.Entity;
using System.Linq;

namespace Devart.Data.DB2.Entity
{
    class Db2InsertGenerator : CommandResult
    {
        public Db2InsertGenerator(Db2VersionInfo versionInfo) : base(versionInfo)
        {
        }

        /// <summary>
        /// Emits DEFAULT VALUES, then the returning clause if one is requested. Parameters are
        /// copied onto the command only when IsParameterized() is false. The command text is set last, so it
        /// includes the returning SQL.
        /// </summary>
        protected override bool WriteDefaultValues(InsertCommand command, System.Data.Common.DbCommand dbCommand, DmlStatementContext context, System.Text.StringBuilder sql)
        {
            sql.Append(" DEFAULT VALUES ");
            // HasBody only gates the call; a null ReturningExpression still makes
            // AppendReturningClause return without writing.
            if (command.HasBody)
            {
                // In the wrapping shape this call inserts text at position 0 of sql, so sql must
                // already hold the full statement here.
                this.AppendReturningClause(sql, command, context, command.ReturningExpression);
            }
            if (!this.IsParameterized())
            {
                foreach (System.Data.Common.DbParameter parameter in context.GetParameters())
                {
                    dbCommand.Parameters.Add(parameter);
                }
            }
            dbCommand.CommandText = sql.ToString();
            return true;
        }

        protected override string QuoteIdentifier(string name)
        {
            return IdentifierQuoter.QuoteQualifiedName(name);
        }

        /// <summary>
        /// With the line-break option on, a bare '\n' is written when IsParameterized() holds and AppendLine
        /// otherwise; with the option off a single space separates clauses.
        /// </summary>
        protected override void AppendSeparator(System.Text.StringBuilder sql)
        {
            if (EntityProviderConfig.GetSqlFormatting().GetMultilineStatements())
            {
                if (IsParameterized())
                {
                    sql.Append('\n');
                    return;
                }
                sql.AppendLine();
                return;
            }
            sql.Append(' ');
        }

        internal override string EscapeIdentifier(string name)
        {
            return IdentifierQuoter.QuoteIfConfigured(name);
        }

        protected override bool SupportsDefaultValues
        {
            get { return true; }
        }

        protected override bool SupportsReturningClause
        {
            get { return true; }
        }

        protected override bool SupportsOutputParameters
        {
            get { return true; }
        }

        protected override List<string> ReservedWords()
        {
            // A new list is built on every call, so a caller can change it without affecting other
            // calls.
            return new List<string>(new string[] { "ORA_ROWSCN", "ROWNUM", "ROWID", "SYSDATE", "SYSTIMESTAMP", "UID", "USER" });
        }

        internal override DbParameterBase CreateParameter()
        {
            return new Db2Parameter();
        }

        protected override CommandBuilder CreateParameterFactory()
        {
            return new Db2ParameterTypeMapper();
        }

        protected override DmlStatementContext CreateContext(StringBuilder sql, ModificationCommandTree tree, bool flag)
        {
            // The context is given this generator's version info along with the SQL buffer and the
            // tree.
            return new ReturningContext(sql, tree, flag, Provider);
        }

        protected override void AppendReturningClause(StringBuilder sql, ModificationCommandTree tree, DmlStatementContext context, EntityExpression returning)
        {
            if (returning == null)
            {
                return;
            }
            // The target must be a TableDefinition, because the quoted table name is built from
            // it; anything else throws with the actual type name.
            TableDefinition dbDmlScanExpression = tree.Target.Expression as TableDefinition;
            if (dbDmlScanExpression == null)
            {
                throw new InvalidOperationException(string.Format("DbDmlScanExpression waiting, but '{0}' found.", tree.Target.Expression.GetType().FullName));
            }
            List<PropertyExpression> list = GetReturningOrKeyColumns(returning, dbDmlScanExpression);
            DbCommandTreeKind commandKind = tree.Kind;
            var str = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(list, new Func<PropertyExpression, string>(this.GetColumnName)));
            // Identity servers below major version 6 take the separate-SELECT route. Update is
            // refused there with NotSupportedException, and any other non-Insert kind throws
            // InvalidOperationException.
            if (this.Provider.ServerType == Db2TargetKind.Identity && this.Provider.Version.Major < 6)
            {
                if (commandKind == DbCommandTreeKind.Update)
                {
                    throw new NotSupportedException("The current connected DB2 server supports server generated columns only for INSERT statements.");
                }
                if (commandKind != DbCommandTreeKind.Insert)
                {
                    throw new InvalidOperationException(string.Format("Unexpected tree kind '{0}' for returning SQL generation.", commandKind));
                }
                // Only ColumnDefinition entries marked both primary key and identity are kept.
                // Zero matches hits the first NotSupportedException and two matches hits the
                // second, so exactly one key locates the row.
                var collection = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(System.Linq.Enumerable.OfType<ColumnDefinition>(list), x => x.IsPrimaryKey && x.IsIdentity), new Func<ColumnDefinition, string>(this.GetColumnName)));
                if (collection.Count == 0)
                {
                    throw new NotSupportedException("The current connected DB2 server can return server generated column values only if one of these columns is a primary key identity column.");
                }
                if (collection.Count > 1)
                {
                    throw new NotSupportedException("The current connected DB2 server can return value of only one server generated identity key column when executing INSERT statements. More than one key column is marked as server generated.");
                }
                // The semicolon ends the INSERT and starts a second statement. For returning
                // columns ID and NAME with ID as the identity key, and with no quoting, a ", "
                // separator and "=" as the equals operator, this appends "; SELECT ID, NAME FROM T
                // WHERE ID=IDENTITY_VAL_LOCAL()".
                sql.Append(";");
                this.AppendSeparatorIfMultiline(sql);
                sql.Append("SELECT ");
                this.AppendColumnList(str, sql);
                string defaultTableName = Db2SqlGenerator.Instance.GetQuotedTableName(dbDmlScanExpression);
                sql.Append(" FROM ");
                sql.Append(defaultTableName);
                sql.Append(" WHERE ");
                string columnName = IdentifierQuoter.QuoteIfConfigured(collection[0]);
                sql.Append(columnName);
                sql.Append(EntityProviderConfig.GetSqlFormatting().EqualsOperator);                
                sql.Append("IDENTITY_VAL_LOCAL()");
                return;
            }
            // The prefix is built separately and inserted at the front. For column ID on a
            // Sequence server, "INSERT INTO T ..." becomes "SELECT ID", a line break, "FROM FINAL
            // TABLE (", a line break, then "INSERT INTO T ...)". Other server types get NEW TABLE
            // instead.
            var defaultStringBuilder = new StringBuilder(50);
            defaultStringBuilder.Append("SELECT ");
            this.AppendColumnList(str, defaultStringBuilder);
            // These line breaks are written whatever the multiline formatting option says.
            defaultStringBuilder.AppendLine();
            if (this.Provider.ServerType == Db2TargetKind.Sequence)
            {
                defaultStringBuilder.Append("FROM FINAL TABLE (");
            }
            else
            {
                defaultStringBuilder.Append("FROM NEW TABLE (");
            }
            defaultStringBuilder.AppendLine();
            sql.Insert(0, defaultStringBuilder.ToString());
            sql.Append(")");
        }

        /// <summary>
        /// Writes the escaped column names with the configured separator between them. When the
        /// alias option is on and the escaped form differs from the unquoted name quoted again, it
        /// adds AS with that form.
        /// </summary>
        void AppendColumnList(List<string> columns, StringBuilder sql)
        {
            // The separator starts empty and is set only after the first column, so the list has
            // no leading separator.
            string str = string.Empty;
            foreach (string original in columns)
            {
                sql.Append(str);
                string str3 = IdentifierQuoter.QuoteIfConfigured(original);
                sql.Append(str3);
                if (!EntityProviderConfig.GetWorkarounds().GetDisableQuoting())
                {
                    string str2 = IdentifierQuoter.QuoteIfConfigured(IdentifierQuoter.RemoveQuotes(original));
                    if (str3 != str2)
                    {
                        sql.Append(" AS ");
                        sql.Append(str2);
                    }
                }
                str = EntityProviderConfig.GetSqlFormatting().GetListSeparator();
            }
        }

        protected override string GetTypeName(PrimitiveTypeKind kind)
        {
            throw new NotSupportedException();
        }

        internal Db2VersionInfo Provider
        {
            // The cast throws InvalidCastException if the options held by the base are not a
            // Db2VersionInfo.
            get { return (Db2VersionInfo)GetOptions(); }
        }

        string GetColumnName(PropertyExpression property)
        {
            return GetPropertyName(property);
        }

        /// <summary>
        /// The identity-key filter above uses this overload, because its Select works on
        /// ColumnDefinition elements.
        /// </summary>
        string GetColumnName(ColumnDefinition column)
        {
            return GetPropertyName(column);
        }
    }
}
