/*
 * Stand-in for Sync Framework 2.1 (Microsoft.Synchronization.Data): the scope, table and column
 * descriptions that describe and provision a scope.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Synchronization.Data
{
    public class DbSyncScopeDescription
    {
        public DbSyncScopeDescription(string scopeName)
        {
            ScopeName = scopeName;
            Tables = new DbSyncTableDescriptionCollection();
        }

        public string ScopeName { get; set; }

        public DbSyncTableDescriptionCollection Tables { get; private set; }
    }

    public class DbSyncTableDescriptionCollection : Collection<DbSyncTableDescription>
    {
        public DbSyncTableDescription this[string globalName]
        {
            get
            {
                foreach (DbSyncTableDescription table in this)
                    if (table.GlobalName == globalName)
                        return table;
                return null;
            }
        }
    }

    public class DbSyncTableDescription
    {
        public DbSyncTableDescription(string tableName)
        {
            GlobalName = tableName;
            LocalName = tableName;
            Columns = new DbSyncColumnDescriptionCollection();
        }

        public string GlobalName { get; set; }

        public string LocalName { get; set; }

        public DbSyncColumnDescriptionCollection Columns { get; private set; }

        public IEnumerable<DbSyncColumnDescription> PkColumns
        {
            get
            {
                foreach (DbSyncColumnDescription column in Columns)
                    if (column.IsPrimaryKey)
                        yield return column;
            }
        }

        public IEnumerable<DbSyncColumnDescription> NonPkColumns
        {
            get
            {
                foreach (DbSyncColumnDescription column in Columns)
                    if (!column.IsPrimaryKey)
                        yield return column;
            }
        }
    }

    public class DbSyncColumnDescriptionCollection : Collection<DbSyncColumnDescription>
    {
        public DbSyncColumnDescription this[string name]
        {
            get
            {
                foreach (DbSyncColumnDescription column in this)
                    if (column.UnquotedName == name)
                        return column;
                return null;
            }
        }
    }

    public class DbSyncColumnDescription
    {
        public DbSyncColumnDescription()
        {
        }

        public DbSyncColumnDescription(string name, string type)
        {
            UnquotedName = name;
            Type = type;
        }

        /// <summary>
        /// Column name without quotes.
        /// </summary>
        public string UnquotedName { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Size as text, for example "50"; empty when the type has none.
        /// </summary>
        public string Size { get; set; }

        public int Precision { get; set; }

        public int Scale { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool IsNullable { get; set; }
    }
}
