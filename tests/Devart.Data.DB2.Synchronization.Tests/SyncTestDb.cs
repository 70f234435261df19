/*
 * Test helper: opens a DB2Connection to the database stand-in and runs setup SQL.
 */

namespace Devart.Data.DB2.Synchronization.Tests
{
    internal static class SyncTestDb
    {
        /// <summary>
        /// Opens behind the licence check through the core tests' TestDb helper.
        /// </summary>
        public static DB2Connection OpenConnection()
        {
            return global::Devart.Data.DB2.Tests.TestDb.Open();
        }

        public static void Execute(DB2Connection connection, string sql)
        {
            using (DB2Command command = new DB2Command(sql, connection))
                command.ExecuteNonQuery();
        }

        public static object Scalar(DB2Connection connection, string sql)
        {
            using (DB2Command command = new DB2Command(sql, connection))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// A fresh schema with the two tables of the tests: orders (one row) and items.
        /// </summary>
        public static void CreateTables(DB2Connection connection, string schema)
        {
            Execute(connection, "DROP SCHEMA IF EXISTS " + schema + " CASCADE");
            Execute(connection, "CREATE SCHEMA " + schema);
            Execute(connection, "CREATE TABLE " + schema + ".orders (id INTEGER NOT NULL PRIMARY KEY, name VARCHAR(50) NOT NULL, amount NUMERIC(10,2))");
            Execute(connection, "CREATE TABLE " + schema + ".items (order_id INTEGER NOT NULL, line INTEGER NOT NULL, note VARCHAR(20), PRIMARY KEY (order_id, line))");
            Execute(connection, "INSERT INTO " + schema + ".orders VALUES (1, 'first', 10.50)");
        }
    }
}
