/*
 * The sync provider's jobs on the database stand-in: describe, provision, deprovision, and the
 * provider's commands for a session. PostgreSQL runs the tables, sequence and rows of a
 * provisioning script; the DB2 triggers and SQL procedures are checked in the script text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Devart.Data.Synchronization;
using Microsoft.Synchronization;
using Microsoft.Synchronization.Data;
using Xunit;

namespace Devart.Data.DB2.Synchronization.Tests
{
    /// <summary>
    /// Exercises the DB2 sync classes on a live connection. Each test makes a fresh schema with
    /// SyncTestDb.CreateTables, describes its tables through DB2SyncDescriptionBuilder and
    /// provisions a scope from that description. Describe and Provision feed ApplyOnStandIn, which
    /// scripts the provisioning and executes every statement except triggers and procedures,
    /// handing those texts back so tests can count them or adapt them. Every test uses its own
    /// schema name (sync12a to sync12e), so the tracking tables, scope_info table and
    /// sync_timestamp sequence of one test stay apart from another's. The deprovisioning and
    /// session tests depend on this scripted setup having run first.
    /// </summary>
    public class SyncProviderTests
    {
        /// <summary>
        /// Builds a scope named scopeName with one table description per entry in tables, each read
        /// from the catalog through the given connection. Table order in the scope follows argument
        /// order, and the provisioning test later expects that order back from the stored scope.
        /// </summary>
        private static DbSyncScopeDescription Describe(DB2Connection connection, string scopeName, params string[] tables)
        {
            DbSyncScopeDescription scope = new DbSyncScopeDescription(scopeName);
            foreach (string table in tables)
                scope.Tables.Add(DB2SyncDescriptionBuilder.GetDescriptionForTable(table, connection));
            return scope;
        }

        /// <summary>
        /// Runs what PostgreSQL can of a provisioning: every statement but the triggers and
        /// procedures, through the sync connection's own Execute.
        /// </summary>
        private static List<string> ApplyOnStandIn(DB2SyncScopeProvisioning provisioning)
        {
            // Script is called for what it leaves in syncConnection.Statements, and its returned
            // text is ignored here. Scripting may be repeated until the scope is stored. After
            // this helper has stored it, a further Script call throws InvalidOperationException,
            // so each provisioning object goes through here once.
            provisioning.Script();
            List<string> routines = new List<string>();
            foreach (var statement in provisioning.syncConnection.Statements)
            {
                // Statements are sorted by their leading text only. A text starting exactly with
                // CREATE TRIGGER or CREATE PROCEDURE is kept back. Everything else, such as the
                // sequence, tracking tables and scope_info with its rows, is executed in script
                // order through the sync connection.
                if (statement.Text.StartsWith("CREATE TRIGGER") || statement.Text.StartsWith("CREATE PROCEDURE"))
                    routines.Add(statement.Text);
                else
                    provisioning.syncConnection.Execute(statement, null);
            }
            // The routine texts come back in script order. For the two-table scope of the
            // provisioning test the count is 2 * (3 + 9).
            return routines;
        }

        /// <summary>
        /// Provisions a scope in one step. ObjectSchema is set before scripting, so every object
        /// name produced is qualified with that schema, as in "sync12c"."sync_timestamp".
        /// </summary>
        private static void Provision(DB2Connection connection, string schema, string scopeName, params string[] tables)
        {
            DB2SyncScopeProvisioning provisioning = new DB2SyncScopeProvisioning(connection, Describe(connection, scopeName, tables));
            provisioning.ObjectSchema = schema;
            ApplyOnStandIn(provisioning);
        }

        /// <summary>
        /// The one-table description lists every column of orders in table order, with key and
        /// nullability as CreateTables defined them. The overload that takes a column collection
        /// keeps only the listed columns of items, both of them key columns, so note is left out
        /// and PkColumns counts 2.
        /// </summary>
        [Fact]
        public void DescribeTable_ReadsColumnsAndKeyFromCatalog()
        {
            using (DB2Connection connection = SyncTestDb.OpenConnection())
            {
                SyncTestDb.CreateTables(connection, "sync12a");

                DbSyncTableDescription table = DB2SyncDescriptionBuilder.GetDescriptionForTable("sync12a.orders", connection);
                Assert.Equal(new[] { "id", "name", "amount" }, Names(table.Columns));
                Assert.True(table.Columns["id"].IsPrimaryKey);
                Assert.False(table.Columns["name"].IsNullable);
                Assert.True(table.Columns["amount"].IsNullable);

                DbSyncTableDescription part = DB2SyncDescriptionBuilder.GetDescriptionForTable("sync12a.items",
                    new Collection<string> { "order_id", "line" }, connection);
                Assert.Equal(new[] { "order_id", "line" }, Names(part.Columns));
                Assert.Equal(2, new List<DbSyncColumnDescription>(part.PkColumns).Count);
            }
        }

        /// <summary>
        /// Checks the script text before running it, because the triggers and procedures are never
        /// executed. The asserts pin double-quoted names, the REFERENCING NEW AS n trigger head,
        /// sequence use through NEXT VALUE FOR, and upper-cased P_ parameter names, with order_id
        /// becoming P_ORDER_ID.
        /// </summary>
        [Fact]
        public void ProvisionScope_ScriptsDb2ObjectsAndStoresScope()
        {
            using (DB2Connection connection = SyncTestDb.OpenConnection())
            {
                SyncTestDb.CreateTables(connection, "sync12b");
                DB2SyncScopeProvisioning provisioning = new DB2SyncScopeProvisioning(connection,
                    Describe(connection, "orders_scope", "sync12b.orders", "sync12b.items"));
                provisioning.ObjectSchema = "sync12b";

                string script = provisioning.Script();
                // The sequence comes first: the triggers and the insert procedure use it.
                Assert.StartsWith("CREATE SEQUENCE \"sync12b\".\"sync_timestamp\"", script.Substring(script.IndexOf("CREATE")));
                // Carriage returns are stripped first so that the multi-line trigger head matches
                // with plain newlines whatever line ending the script uses.
                Assert.Contains("CREATE TRIGGER \"sync12b\".\"orders_insert_trigger\"\nAFTER INSERT ON \"sync12b\".\"orders\"\nREFERENCING NEW AS n", script.Replace("\r", ""));
                Assert.Contains("local_update_peer_timestamp = NEXT VALUE FOR \"sync12b\".\"sync_timestamp\"", script);
                Assert.Contains("CREATE PROCEDURE \"sync12b\".\"items_selectrow\" (IN P_ORDER_ID ", script);
                Assert.Contains("UPDATE \"sync12b\".\"orders\" m SET \"name\" = P_NAME, \"amount\" = P_AMOUNT", script);
                Assert.Contains("FROM \"sync12b\".\"scope_info\" s WHERE s.sync_scope_name = P_SYNC_SCOPE_NAME", script);
                Assert.Contains("VALUES (x'", script);

                List<string> routines = ApplyOnStandIn(provisioning);
                // Twelve routines per table for orders and items, 24 texts in all, split off by
                // ApplyOnStandIn and never run.
                Assert.Equal(2 * (3 + 9), routines.Count);
                Assert.True(provisioning.ScopeExists("orders_scope"));
                // The tracking table is filled for the row that was there before.
                Assert.Equal(1L, Convert.ToInt64(SyncTestDb.Scalar(connection, "SELECT COUNT(*) FROM sync12b.orders_tracking WHERE id = 1 AND sync_row_is_tombstone = 0")));
                // With the scope now stored, scripting the same provisioning again is refused
                // rather than producing a second script.
                Assert.Throws<InvalidOperationException>(() => provisioning.Script());

                // Reads the scope back from its stored configuration rather than from the catalog.
                // Table order and key flags must come out as described: orders first, and items
                // with line as a key column.
                DbSyncScopeDescription stored = DB2SyncDescriptionBuilder.GetDescriptionForScope("orders_scope", string.Empty, "sync12b", connection);
                Assert.Equal(new[] { "sync12b.orders", "sync12b.items" }, new[] { stored.Tables[0].GlobalName, stored.Tables[1].GlobalName });
                Assert.True(stored.Tables[1].Columns["line"].IsPrimaryKey);
            }
        }

        /// <summary>
        /// VARCHAR length and DECIMAL precision and scale are carried over unchanged from the
        /// catalog. CHAR is written as CHARACTER, both in the column list and in the procedure
        /// parameter list.
        /// </summary>
        [Fact]
        public void ProvisionScope_KeepsLengthsPrecisionAndScale()
        {
            using (DB2Connection connection = SyncTestDb.OpenConnection())
            {
                SyncTestDb.CreateTables(connection, "sync12e");
                // The three-part key mixes a variable-length, a fixed-length and a scaled decimal
                // column, so every kind of size has to survive into the script.
                SyncTestDb.Execute(connection, "CREATE TABLE sync12e.stock (sku VARCHAR(20) NOT NULL, site CHAR(3) NOT NULL, batch DECIMAL(9,2) NOT NULL, PRIMARY KEY (sku, site, batch))");
                DB2SyncScopeProvisioning provisioning = new DB2SyncScopeProvisioning(connection, Describe(connection, "stock_scope", "sync12e.stock"));
                provisioning.ObjectSchema = "sync12e";

                string script = provisioning.Script();
                Assert.Contains("\"sku\" VARCHAR(20) NOT NULL,\n  \"site\" CHARACTER(3) NOT NULL,\n  \"batch\" DECIMAL(9,2) NOT NULL", script.Replace("\r", ""));
                Assert.Contains("(IN P_SKU VARCHAR(20), IN P_SITE CHARACTER(3), IN P_BATCH DECIMAL(9,2)", script);
            }
        }

        /// <summary>
        /// Two scopes share orders. Deprovisioning the first must drop only what belongs to it
        /// alone and keep the shared orders tracking table; deprovisioning the second then removes
        /// the store objects as well.
        /// </summary>
        [Fact]
        public void DeprovisionScope_KeepsWhatAnotherScopeShares()
        {
            using (DB2Connection connection = SyncTestDb.OpenConnection())
            {
                SyncTestDb.CreateTables(connection, "sync12c");
                Provision(connection, "sync12c", "both", "sync12c.orders", "sync12c.items");
                Provision(connection, "sync12c", "orders_only", "sync12c.orders");

                DB2SyncScopeDeprovisioning deprovisioning = new DB2SyncScopeDeprovisioning(connection);
                deprovisioning.ObjectSchema = "sync12c";

                // Triggers: only the items triggers belong to "both" alone.
                deprovisioning.allConfigurationsCache = deprovisioning.syncConnection.ReadScopeConfigurations(null);
                // Loads every scope configuration into the deprovisioning object before the
                // private GetUniqueScopeTriggers is called. The configuration of "both" is picked
                // from them as the argument.
                SyncProviderScopeConfiguration both = deprovisioning.allConfigurationsCache.Find(c => c.ScopeName == "both");
                // The private method is reached by reflection. Its result maps a table's global
                // name to trigger names; only items appears because orders is also part of
                // orders_only, and entry 2 of its list is expected to be the delete trigger.
                var unique = (Dictionary<string, List<string>>)typeof(DB2SyncScopeDeprovisioning)
                    .GetMethod("GetUniqueScopeTriggers", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(deprovisioning, new object[] { both });
                Assert.Equal(new[] { "sync12c.items" }, new List<string>(unique.Keys));
                Assert.Equal("\"sync12c\".\"items_delete_trigger\"", unique["sync12c.items"][2]);

                // After "both" is removed, the items tracking table is gone while the orders one
                // stays for orders_only.
                deprovisioning.DeprovisionScope("both");
                Assert.False(deprovisioning.syncConnection.TableExists("\"sync12c\".\"items_tracking\""));
                Assert.True(deprovisioning.syncConnection.TableExists("\"sync12c\".\"orders_tracking\""));
                Assert.False(deprovisioning.syncConnection.ScopeExists("both"));
                Assert.True(deprovisioning.syncConnection.ScopeExists("orders_only"));

                // The last scope takes the store objects with it.
                deprovisioning.DeprovisionScope("orders_only");
                Assert.False(deprovisioning.syncConnection.TableExists("\"sync12c\".\"orders_tracking\""));
                Assert.False(deprovisioning.syncConnection.TableExists("\"sync12c\".\"scope_info\""));
                Assert.False(deprovisioning.syncConnection.SequenceExists("\"sync12c\".\"sync_timestamp\""));
                // Deprovisioning a scope that no longer exists raises ArgumentException.
                Assert.Throws<ArgumentException>(() => deprovisioning.DeprovisionScope("orders_only"));
            }
        }

        [Fact]
        public void Provider_SetsUpCommandsForSession()
        {
            using (DB2Connection connection = SyncTestDb.OpenConnection())
            using (DB2Connection remoteConnection = SyncTestDb.OpenConnection())
            {
                SyncTestDb.CreateTables(connection, "sync12d");
                DB2SyncScopeProvisioning provisioning = new DB2SyncScopeProvisioning(connection, Describe(connection, "s", "sync12d.orders"));
                provisioning.ObjectSchema = "sync12d";
                // PostgreSQL gets procedures with the heads of the DB2 ones, so parameters can be
                // derived from the database.
                foreach (string routine in ApplyOnStandIn(provisioning))
                    if (routine.StartsWith("CREATE PROCEDURE"))
                        SyncTestDb.Execute(connection, routine.Split('\n')[0] + " LANGUAGE plpgsql AS $$ BEGIN END $$");

                // Both providers name the same scope and schema over separate connections.
                // Synchronize is what makes them set up their adapters and scope ids, so every
                // assert comes after it.
                DB2SyncProvider local = new DB2SyncProvider("s", connection, string.Empty, "sync12d");
                DB2SyncProvider remote = new DB2SyncProvider("s", remoteConnection, string.Empty, "sync12d");
                new SyncOrchestrator { LocalProvider = local, RemoteProvider = remote, Direction = SyncDirectionOrder.UploadAndDownload }.Synchronize();

                // One adapter per table of the scope. Scope "s" holds only orders, whose key id
                // becomes the single row id column.
                DbSyncAdapter adapter = Assert.Single(local.SyncAdapters);
                Assert.Equal(new[] { "id" }, adapter.RowIdColumns);
                Assert.Equal("\"sync12d\".\"orders_insert\"", adapter.InsertCommand.CommandText);
                // sync_initialize is a DB2SyncParameter that stores a Boolean as an integer, so
                // setting true reads back as 1.
                var initialize = Assert.IsType<DB2SyncParameter>(adapter.SelectIncrementalChangesCommand.Parameters["sync_initialize"]);
                initialize.Value = true;
                Assert.Equal(1, initialize.Value);
                Assert.True(adapter.InsertCommand.Parameters.Contains("sync_row_count"));
                Assert.True(adapter.DeleteCommand.Parameters.Contains("sync_scope_name"));
                // Both providers read the same stored scope, so their local ids agree and are
                // positive.
                Assert.True(local.ScopeLocalId > 0);
                Assert.Equal(local.ScopeLocalId, remote.ScopeLocalId);

                // A provider for a scope name that was never provisioned makes Synchronize fail
                // with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => new SyncOrchestrator
                {
                    LocalProvider = new DB2SyncProvider("missing", connection, string.Empty, "sync12d"),
                    RemoteProvider = remote
                }.Synchronize());
            }
        }

        /// <summary>
        /// Collects each column's UnquotedName in enumeration order, so the asserts compare bare
        /// names like id rather than quoted forms.
        /// </summary>
        private static string[] Names(IEnumerable<DbSyncColumnDescription> columns)
        {
            List<string> names = new List<string>();
            foreach (DbSyncColumnDescription column in columns)
                names.Add(column.UnquotedName);
            return names.ToArray();
        }
    }
}
