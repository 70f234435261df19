/*
 * Supplies the DB2 source component's editor: it lists tables, views and columns from an open
 * connection and builds the SELECT text for a chosen table or view. The all-schemas check box
 * inherited from the base editor drives everything here. It picks the catalog query in
 * LoadTableNodes, the schema restriction in LoadColumnNodes, and whether BuildTableQuery and
 * BuildViewQuery add a schema prefix. Names are passed through QuoteIfNeed when the nodes are
 * loaded, so the query builders paste them in as they are.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.DB2.Design;

internal class DB2SourceDesigner : Common.Design.ConnectionManagerEditor
{
    private const string SelectQueryFormat = "SELECT * FROM {0}{1}";

    public DB2SourceDesigner(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool isNew)
        : base(serviceProvider, metaData, variables, connections, isNew)
    {
        // The resource name must match the embedded icon's manifest name exactly. Otherwise
        // GetManifestResourceStream returns null and no icon can be built.
        Icon = new System.Drawing.Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.DB2.Images.db2source.ico"));
    }

    public override Devart.Common.BaseDataAdapter CreateConnection(IDbConnection connection)
    {
        // The editor's command text is first expanded against the current package variables by
        // queryBuilder. The cast means only a DB2Connection is accepted; any other IDbConnection
        // throws InvalidCastException.
        return new Data.DB2.DB2DataAdapter(queryBuilder.Build(commandText, GetVariables()), (Data.DB2.DB2Connection)connection);
    }

    /// <summary>
    /// Returns an empty list for a null connection. Otherwise it runs one catalog query, chosen by
    /// server kind and by the all-schemas check box, and turns each row into a view node or a table
    /// node.
    /// </summary>
    protected override List<Common.Design.ConnectionItemBase> LoadTableNodes(IDbConnection connection)
    {
        List<Common.Design.ConnectionItemBase> nodes = new List<Common.Design.ConnectionItemBase>();
        if (connection != null)
        {
            bool allSchemas = allSchemasCheckBox.Checked;
            // The server kind is read from the live connection, so the catalog used always matches
            // the server actually connected to.
            Data.DB2.ServerKind serverKind = Data.DB2.DB2Utils.ParseServerType(((Data.DB2.DB2Connection)connection).GetServerType());
            string query;
            // ISeries servers are read from QSYS2.SYSTABLES. In all-schemas mode it drops rows
            // flagged SYSTEM_TABLE = 'N' is not met and skips a fixed list of system schemas.
            if (serverKind == Data.DB2.ServerKind.ISeries)
            {
                if (allSchemas)
                {
                    query = "SELECT TABLE_SCHEMA, TABLE_NAME, TYPE\r\n          FROM QSYS2.SYSTABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') AND SYSTEM_TABLE = 'N' AND TABLE_SCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM', 'QSYS2')\r\n          ORDER BY TABLE_SCHEMA, TABLE_NAME";
                }
                else
                {
                    query = "SELECT TABLE_SCHEMA, TABLE_NAME, TYPE\r\n          FROM QSYS2.SYSTABLES\r\n          WHERE TABLE_SCHEMA = CURRENT SCHEMA AND (TYPE = 'T' OR TYPE = 'V')\r\n          ORDER BY TABLE_NAME";
                }
            }
            else if (serverKind == Data.DB2.ServerKind.ZOS)
            {
                if (allSchemas)
                {
                    query = "SELECT CREATOR, TABNAME, TYPE\r\n          FROM SYSIBM.SYSTABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n          AND CREATOR NOT IN ('SYSADM', 'SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ', 'DB2ADMIN', 'SYSTEM')\r\n          ORDER BY CREATOR, TABNAME";
                }
                else
                {
                    query = "SELECT CREATOR, TABNAME, TYPE\r\n          FROM SYSIBM.SYSTABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') AND CREATOR = CURRENT SCHEMA\r\n          ORDER BY TABNAME";
                }
            }
            else if (allSchemas)
            {
                query = "SELECT TABSCHEMA, TABNAME, TYPE\r\n          FROM SYSCAT.TABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') \r\n          AND TABSCHEMA NOT IN ('SYSCAT', 'SYSFUN', 'SYSPROC', 'SYSPUBLIC', 'SYSIBM', 'SYSIBMADM', 'SYSSTAT', 'SYSTOOLS', 'SQLJ')\r\n          ORDER BY TABSCHEMA, TABNAME";
            }
            else
            {
                query = "SELECT TABSCHEMA, TABNAME, TYPE\r\n          FROM SYSCAT.TABLES\r\n          WHERE (TYPE = 'T' OR TYPE = 'V') AND TABSCHEMA = CURRENT SCHEMA\r\n          ORDER BY TABNAME";
            }

            // Every query above must return schema, name and type in that column order, because
            // the loop below reads them by ordinal 0, 1 and 2.
            Data.DB2.DB2Command command = new Data.DB2.DB2Command(query, (Data.DB2.DB2Connection)connection);
            using (Data.DB2.DB2DataReader reader = command.ExecuteDb2Reader())
            {
                while (reader.Read())
                {
                    Common.Design.ConnectionItemBase node;
                    // Only type 'V' (in any case) becomes a view; every other row, which here
                    // means 'T', becomes a table.
                    if (string.Equals(reader.GetString(2), "V", StringComparison.InvariantCultureIgnoreCase))
                    {
                        node = new Common.Design.ViewNode(Data.DB2.DB2Utils.QuoteIfNeed(reader.GetString(1)))
                        {
                            // Trailing blanks are trimmed from the schema before quoting, so a
                            // padded schema value gives the same name as an unpadded one. The
                            // table name is not trimmed.
                            Schema = Data.DB2.DB2Utils.QuoteIfNeed(reader.GetString(0).TrimEnd())
                        };
                        nodes.Add(node);
                    }
                    else
                    {
                        node = new Common.Design.TableNode(Data.DB2.DB2Utils.QuoteIfNeed(reader.GetString(1)))
                        {
                            Schema = Data.DB2.DB2Utils.QuoteIfNeed(reader.GetString(0).TrimEnd())
                        };
                        nodes.Add(node);
                    }
                }
            }
        }
        return nodes;
    }

    /// <summary>
    /// Column metadata comes from GetSchema("Columns") rather than a catalog query. The
    /// restrictions are the connection's database and a schema filter of "%" in all-schemas mode,
    /// or an empty string otherwise.
    /// </summary>
    protected override List<Common.Design.ColumnNode> LoadColumnNodes(IDbConnection connection)
    {
        List<Common.Design.ColumnNode> nodes = new List<Common.Design.ColumnNode>();
        if (connection != null)
        {
            string schemaFilter = allSchemasCheckBox.Checked ? "%" : string.Empty;
            foreach (DataRow row in ((Data.DB2.DB2Connection)connection).GetSchema("Columns", new[] { connection.Database, schemaFilter }).Rows)
            {
                // The `as string` casts turn DBNull or non-string cells into null instead of
                // throwing.
                string schema = row["TABLE_SCHEMA"] as string;
                string table = row["TABLE_NAME"] as string;
                string column = row["COLUMN_NAME"] as string;
                string dataType = row["DATA_TYPE_NAME"] as string;
                string nullable = row["IS_NULLABLE"] as string;

                Common.Design.ColumnNode columnNode = new Common.Design.ColumnNode(Data.DB2.DB2Utils.QuoteIfNeed(column), dataType);
                // A row with no schema falls back to the filter value. For example, with all
                // schemas checked an empty schema becomes "%".
                columnNode.Schema = Data.DB2.DB2Utils.QuoteIfNeed(string.IsNullOrEmpty(schema) ? schemaFilter : schema);
                columnNode.Parent = Data.DB2.DB2Utils.QuoteIfNeed(table);
                // Nullable is true only for "yes" in any case. A null or any other value gives
                // false.
                columnNode.Nullable = string.Equals(nullable, "yes", StringComparison.InvariantCultureIgnoreCase);
                nodes.Add(columnNode);
            }
        }
        return nodes;
    }

    protected override bool IsValidConnectionManager(ConnectionManager connectionManager)
    {
        if (connectionManager == null)
        {
            return false;
        }
        // Only a manager whose inner object is a DB2ConnectionManager is offered; a null manager
        // is rejected before InnerObject is touched.
        return connectionManager.InnerObject as DB2ConnectionManager != null;
    }

    protected override string BuildTableQuery(Common.Design.TableNode table)
    {
        // For example, with schema SALES and name ORDERS this gives "SELECT * FROM SALES.ORDERS"
        // when the box is checked. When it is unchecked it gives "SELECT * FROM ORDERS", which
        // then resolves against the connection's current schema, matching how the list was
        // filtered.
        string schemaPrefix = allSchemasCheckBox.Checked ? table.Schema + "." : string.Empty;
        return string.Format("SELECT * FROM {0}{1}", schemaPrefix, table.Name);
    }

    protected override string BuildViewQuery(Common.Design.ViewNode view)
    {
        // Built the same way as table queries, so a view's schema prefix also depends only on the
        // check box at the moment the query is built.
        string schemaPrefix = allSchemasCheckBox.Checked ? view.Schema + "." : string.Empty;
        return string.Format("SELECT * FROM {0}{1}", schemaPrefix, view.Name);
    }
}
