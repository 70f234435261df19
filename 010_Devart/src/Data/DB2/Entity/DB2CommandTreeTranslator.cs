/*
 * Supplies the DB2 pieces to CommandTreeTranslator: DB2Command, a Db2InsertGenerator for
 * modifications and Db2CommandWrapper results, all tied to the server version given at
 * construction. Queries take their own path. Parameters are copied from the tree into the command,
 * and Db2SqlGenerator writes the SQL. Long identifiers are then swapped for short aliases, and
 * parameters the generator reports unused are removed before the text is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.DB2.Entity
{
    internal class DB2CommandTreeTranslator : CommandTreeTranslator
    {
        public DB2CommandTreeTranslator(CommandTree tree, Db2VersionInfo version) : base(tree)
        {
            ServerVersion = version;
        }

        private Db2VersionInfo ServerVersion { get; set; }

        protected override DbCommandBase CreateCommand()
        {
            return new DB2Command();
        }

        protected override CommandResult CreateSqlWriter()
        {
            return new Db2InsertGenerator(ServerVersion);
        }

        protected override BatchCommand CreateResult(CommandTree tree, DbCommandBase command, CommandResult writer)
        {
            return new Db2CommandWrapper(command, tree, writer.ResultColumns, writer);
        }

        protected override BatchCommand CreateQueryCommand(QueryCommandTree tree, DbCommandBase command)
        {
            List<ColumnInfo> columns = null;
            Db2SqlGenerator generator = new Db2SqlGenerator(ServerVersion);
            bool substituteParameters = EntityProviderConfig.QueryOptions.SubstituteParameters;

            // Parameters are added before the SQL is generated; the list is pruned afterwards
            // using the generator's UnusedParameters.
            foreach (ParameterReferenceExpression parameterReference in tree.Parameters)
            {
                Db2Parameter parameter = new Db2Parameter();
                parameter.ParameterName = parameterReference.ParameterName;
                parameter.PrimitiveTypeKind = parameterReference.TypeKind;
                parameter.DB2EntityDbType = (DB2EntityDbType)parameterReference.ProviderDbType;
                Db2ParameterTypeMapper.Instance.ApplyColumnFacets(parameter, (ColumnInfo)parameterReference);
                parameter.IsReplaceable = parameterReference.IsReplaceable;
                // A single replaceable parameter turns on value substitution for the whole
                // command, even when the global SubstituteParameters option is off.
                if (parameterReference.IsReplaceable)
                    substituteParameters = true;

                command.Parameters.Add(parameter);
            }

            string sql = generator.GenerateSql(tree, out columns);
            if (generator.LongIdentifiers.Count > 0)
                sql = ReplaceIdentifiersWithAliases(sql, generator);

            if (generator.UnusedParameters.Count > 0)
            {
                foreach (string parameterName in generator.UnusedParameters)
                    command.Parameters.RemoveAt(command.Parameters.IndexOf(parameterName));
            }

            command.CommandText = sql;

            // Query results get no tree and no writer, unlike the wrappers CreateResult builds for
            // modifications.
            Db2CommandWrapper result = new Db2CommandWrapper(command, null, columns, null);
            if (substituteParameters)
                result.SetValueConverter(generator.Factory);

            return result;
        }

        /// <summary>
        /// Gives each long identifier an alias R1, R2 and so on, skipping any alias already found
        /// in the SQL. The counter is not reset, so identifiers get distinct aliases. An occurrence
        /// is replaced only as a whole token: with identifier LongName, SELECT "LongName" FROM T
        /// becomes SELECT "R1" FROM T, while "LongNameX" is left alone.
        /// </summary>
        public string ReplaceIdentifiersWithAliases(string sql, Db2SqlGenerator generator)
        {
            int aliasNumber = 1;
            foreach (string identifier in generator.LongIdentifiers)
            {
                if (string.IsNullOrEmpty(identifier))
                    throw new InvalidOperationException("Invalid empty identifier.");

                string alias;
                do
                {
                    alias = "R" + aliasNumber++;
                }
                while (sql.Contains(alias));

                StringBuilder builder = new StringBuilder(sql.Length);
                int copiedUpTo = 0;
                int position = sql.IndexOf(identifier, 0);
                while (position >= 0)
                {
                    int end = position + identifier.Length;
                    string before = sql.Substring(0, position);
                    string after = sql.Substring(end, sql.Length - end);

                    bool replace;
                    // An odd number of quotes before the match means it lies inside a quoted name,
                    // and there it must fill the whole quotes. Outside quotes it must be bounded
                    // by whitespace, a dot, a comma or the string edge.
                    if (before.Split(new char[] { '"' }).Length % 2 == 0)
                    {
                        char previous = before.Length < 1 ? '"' : before[before.Length - 1];
                        char next = after.Length < 1 ? '"' : after[0];
                        replace = previous == '"' && next == '"';
                    }
                    else
                    {
                        char previous = before.Length < 1 ? ' ' : before[before.Length - 1];
                        char next = after.Length < 1 ? ' ' : after[0];
                        replace = (char.IsWhiteSpace(previous) || previous == '.' || previous == ',')
                            && (char.IsWhiteSpace(next) || next == '.' || next == ',');
                    }

                    if (replace)
                    {
                        builder.Append(sql.Substring(copiedUpTo, position - copiedUpTo));
                        builder.Append(alias);
                        copiedUpTo = end;
                    }

                    // The search resumes after the match whether or not it was replaced; text not
                    // yet copied is appended after the loop.
                    position = sql.IndexOf(identifier, end);
                }

                if (copiedUpTo < sql.Length)
                    builder.Append(sql.Substring(copiedUpTo, sql.Length - copiedUpTo));

                sql = builder.ToString();
            }

            return sql;
        }
    }
}
