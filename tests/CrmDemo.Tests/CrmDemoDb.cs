/*
 * The demo database of the tests: creates the demo tables once from the shipped script, and makes
 * data sets whose table connections are opened behind the licence check.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Devart.Data.DB2;
using Devart.Data.DB2.Tests;

namespace CrmDemo.Tests
{
    public sealed class CrmDemoDb
    {
        public CrmDemoDb()
        {
            string script = File.ReadAllText(Path.Combine(Path.GetDirectoryName(new Uri(typeof(CrmDemoDb).Assembly.CodeBase).LocalPath), "crm_demo.sql"));
            script = Regex.Replace(script, "--.*", "");
            using (DB2Connection connection = TestDb.Open())
            {
                foreach (string table in new[] { "Order_Details", "Products", "Product_Categories", "Orders", "Person Contact", "Company" })
                {
                    try { TestDb.Execute(connection, "DROP TABLE \"" + table + "\""); }
                    catch (Exception) { }
                }
                foreach (string statement in script.Split(';'))
                    if (statement.Trim().Length > 0)
                        TestDb.Execute(connection, statement);
            }
        }

        /// <summary>
        /// A new data set whose tables' own connections are already open, so the tables' Open and
        /// Update run on them.
        /// </summary>
        public static CrmDemoDataSet NewDataSet()
        {
            CrmDemoDataSet dataSet = new CrmDemoDataSet();
            foreach (DB2DataTable table in dataSet.Tables)
                TestDb.OpenBehindLicence(table.Connection);
            return dataSet;
        }

        public static void Close(CrmDemoDataSet dataSet)
        {
            foreach (DB2DataTable table in dataSet.Tables)
                table.Connection.Close();
        }

        public static void Execute(string sql, params object[] values)
        {
            using (DB2Connection connection = TestDb.Open())
            using (DB2Command command = new DB2Command(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.Add(new DB2Parameter("@p" + i, values[i]));
                command.ExecuteNonQuery();
            }
        }
    }
}
