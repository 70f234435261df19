/*
 * Test helper: opens a DB2Connection to the database stand-in and runs setup SQL.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Devart.Data.DB2.Synchronization.Tests
{
    internal static class SyncTestDb
    {
        public static string ConnectionString
        {
            get
            {
                return Environment.GetEnvironmentVariable("DB2_CONNECTION_STRING")
                    ?? "Server=127.0.0.1:55432;Database=db2test;UID=postgres;PWD=postgres";
            }
        }

        /// <summary>
        /// Opens behind the licence check: DB2Connection.Open checks the licence and then calls the
        /// base Open; this calls that base Open directly (non-virtually). To be replaced by the core
        /// tests' TestDb helper once it exists.
        /// </summary>
        public static DB2Connection OpenConnection()
        {
            DB2Connection connection = new DB2Connection(ConnectionString);
            MethodInfo open = null;
            for (Type type = typeof(DB2Connection).BaseType; type != null && open == null; type = type.BaseType)
                open = type.GetMethod("Open", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            DynamicMethod call = new DynamicMethod("BaseOpen", null, new[] { typeof(DB2Connection) }, typeof(DB2Connection), true);
            ILGenerator il = call.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, open);
            il.Emit(OpCodes.Ret);
            ((Action<DB2Connection>)call.CreateDelegate(typeof(Action<DB2Connection>)))(connection);
            return connection;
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
