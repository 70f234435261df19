/*
 * Generates DB2 INSERT and update SQL for the entity layer. It extends StatementBuilder by
 * choosing the quoting, the separators, the parameter types and, above all, how values the server
 * generates are read back. Depending on server type and version, the returning columns are fetched
 * either by wrapping the whole statement in a SELECT over a new or final table, or by a follow-up
 * SELECT keyed on IDENTITY_VAL_LOCAL(). Options() exposes the Db2ServerVersion given to the
 * constructor, and most decisions read it.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
    #region DbUpdateTranslator

    class Db2InsertSqlGenerator : StatementBuilder
    {
        public Db2InsertSqlGenerator(Db2ServerVersion serverVersion) : base(serverVersion) {}

        /// <summary>
        /// Always produces an insert with DEFAULT VALUES and reports success. Returning SQL is
        /// added before CommandText is set, because the wrapping form changes text on both sides of
        /// what is already in sql.
        /// </summary>
        protected override bool TryBuildReturningInsert(InsertStatement statement, DbCommand command, ParameterCollector parameters, StringBuilder sql)
        {
            sql.Append(" DEFAULT VALUES ");
            
            if (statement.HasReturning())
            {
                AppendReturning(sql, statement, parameters, statement.ReturningExpression());
            }

            // Collected parameters are attached to the command only when IsParameterized() returns
            // false.
            if (!IsParameterized())
            {
                foreach (DbParameter dbParameter in parameters.e())
                    command.Parameters.Add(dbParameter);
            }

            command.CommandText = sql.ToString();
            return true;
        }

        protected override string FormatName(string name)
        {
            return IdentifierQuoter.QuoteQualifiedName(name);
        }

        /// <summary>
        /// When Configuration().p() is true, writes a line break: a bare '\n' for parameterized
        /// output, Environment.NewLine otherwise. When it is false, writes a single space.
        /// </summary>
        protected override void AppendSeparator(StringBuilder sql)
        {
            if (ProviderServices.Configuration().p())
            {
                if (IsParameterized())
                    sql.Append('\n');
                else
                    sql.AppendLine();
            }
            else
                sql.Append(' ');
        }

        internal override string QuoteIdentifier(string name)
        {
            return IdentifierQuoter.QuoteIfConfigured(name);
        }

        protected override bool CanUseDefaultUpdate()
        {
            return true;
        }

        protected override bool SupportsInsertDefaultValues()
        {
            return true;
        }

        protected override bool UsesReturningInsert()
        {
            return true;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generate SQL for method calls")]
        protected override void AppendReturning(StringBuilder sql, DmlTarget target, ParameterCollector parameters, DbExpression returning)
        {
            // No returning expression means nothing is appended and sql is left unchanged.
            if (returning == null)
                return;

            // Returned columns are resolved against a DmlScanExpression. Any other target
            // expression stops generation with the found type's name in the message.
            DmlScanExpression dbDmlScanExpression = target.f().Expression as DmlScanExpression;
            if (dbDmlScanExpression == null)
                throw new InvalidOperationException(string.Format("DbDmlScanExpression waiting, but '{0}' found.", target.f().Expression.GetType().FullName));

            List<PropertyExpression> list = GetResultColumns(returning, dbDmlScanExpression);
            ConflictResolution treeKind = target.a();

            List<string> result = list.Select<PropertyExpression, string>(column => GetColumnName(column)).ToList<string>();
            string tableName;
            string keyColumn;
            // With server type b, a major version of 5 takes this branch and adds a second
            // statement. Major 6, or any other server type, takes the wrapping branch below.
            if (Options().GetServerType() == Db2IdentityKind.b && Options().Version().Major < 6)
            {
                // Only ConflictResolution.Update continues here. Insert2 raises
                // NotSupportedException, and any other kind raises InvalidOperationException.
                if (treeKind == ConflictResolution.Insert2)
                    throw new NotSupportedException("The current connected DB2 server supports server generated columns only for INSERT statements.");
                if (treeKind != ConflictResolution.Update)
                    throw new InvalidOperationException(string.Format("Unexpected tree kind '{0}' for returning SQL generation.", treeKind));

                // The follow-up SELECT finds the row through one key. Exactly one returned column
                // must therefore be a ColumnDefinition2 that is both IsPrimaryKey and IsIdentity;
                // zero or several matches throw.
                List<string> keyColumns = list.OfType<ColumnDefinition2>().Where(column => column.IsPrimaryKey && column.IsIdentity).Select<ColumnDefinition2, string>(column => GetColumnName(column)).ToList<string>();
                if (keyColumns.Count == 0)
                    throw new NotSupportedException("The current connected DB2 server can return server generated column values only if one of these columns is a primary key identity column.");
                if (keyColumns.Count > 1)
                    throw new NotSupportedException("The current connected DB2 server can return value of only one server generated identity key column when executing INSERT statements. More than one key column is marked as server generated.");

                // Appends a second statement: SELECT of the columns FROM the table, WHERE the key
                // column, the text from Configuration().h(), then IDENTITY_VAL_LOCAL(), the DB2
                // function that gives the identity value most recently assigned in the session.
                sql.Append(";");
                AppendOptionalSeparator(sql);
                sql.Append("SELECT ");
                AppendColumnList(result, sql);
                tableName = Db2SqlGenerator.GetInstance().b(dbDmlScanExpression);

                sql.Append(" FROM ");
                sql.Append(tableName);

                sql.Append(" WHERE ");
                keyColumn = IdentifierQuoter.QuoteIfConfigured(keyColumns[0]);
                sql.Append(keyColumn);
                sql.Append(ProviderServices.Configuration().h());
                sql.Append("IDENTITY_VAL_LOCAL()");
            }
            else
            {
                // Wraps the existing statement. For columns ID and NAME, sql becomes SELECT
                // ID<separator>NAME, a line break, FROM NEW TABLE ( (or FROM FINAL TABLE ( for
                // server type c), a line break, the original statement, and a closing ')'.
                StringBuilder stringBuilder = new StringBuilder(50);
                stringBuilder.Append("SELECT ");
                AppendColumnList(result, stringBuilder);

                stringBuilder.AppendLine();
                if (Options().GetServerType() == Db2IdentityKind.c)
                    stringBuilder.Append("FROM FINAL TABLE (");
                else
                    stringBuilder.Append("FROM NEW TABLE (");
                stringBuilder.AppendLine();
                sql.Insert(0, stringBuilder.ToString());

                sql.Append(")");
            }
        }

        /// <summary>
        /// Each name is quoted by QuoteIfConfigured. When Features().c() is true, the QuoteIfNeeded
        /// form is compared with it and appended as an AS alias if the two differ. The separator is
        /// empty before the first name, so an empty list appends nothing.
        /// </summary>
        private void AppendColumnList(List<string> columns, StringBuilder sql)
        {
            string separator = string.Empty;
            foreach (string column in columns)
            {
                sql.Append(separator);

                string quoted = IdentifierQuoter.QuoteIfConfigured(column);
                sql.Append(quoted);
                if (ProviderServices.Features().c())
                {
                    string alias = IdentifierQuoter.QuoteIfNeeded(column);
                    if (quoted != alias)
                    {
                        sql.Append(" AS ");
                        sql.Append(alias);
                    }
                }
                separator = ProviderServices.Configuration().q();
            }
        }

        /// <summary>
        /// Returns a new list of seven names on every call, so a caller can change it without
        /// affecting later calls.
        /// </summary>
        protected override List<string> GetExcludedColumns()
        {
            return new List<string>(new string[]
            {
                "ORA_ROWSCN",
                "ROWNUM",
                "ROWID",
                "SYSDATE",
                "SYSTIMESTAMP",
                "UID",
                "USER"
            });
        }

        internal override Devart.Common.DbParameterBase CreateParameter()
        {
            return new EntityDb2Parameter();
        }

        protected override DialectSettings CreateDialect()
        {
            return new DB2ParameterCollector();
        }

        protected override ParameterCollector CreateSqlWriter(StringBuilder sql, DmlTarget target, bool isParameterized)
        {
            return new o(sql, target, isParameterized, this.Options());
        }

        /// <summary>
        /// Always throws, whatever kind is passed.
        /// </summary>
        protected override string RenderName(ObjectNameKind primitiveTypeKind)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Hides the base method and casts its options to Db2ServerVersion, which the constructor
        /// supplied.
        /// </summary>
        new internal Db2ServerVersion Options()
        {
            return (Db2ServerVersion)base.Options();
        }

        private string GetColumnName(PropertyExpression column)
        {
            return GetPropertyName(column);
        }

        /// <summary>
        /// Both overloads end in GetPropertyName. This one is picked when the static type is
        /// ColumnDefinition2.
        /// </summary>
        private string GetColumnName(ColumnDefinition2 column)
        {
            return GetPropertyName((PropertyExpression)column);
        }
    }

    #endregion
}
